/*
 * Xamarin.Forms page with no logic of its own beyond building its compiled XAML layout.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace lanlaLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JWCEMSJP5Page : ContentPage
    {
        public JWCEMSJP5Page()
        {
            // Builds the layout defined in XAML; without this call the page's content stays empty.
            InitializeComponent();
        }
    }
}
