/*
 * Code-behind for a Xamarin.Forms page whose content is defined in its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace lanlaLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JWCEMSJP4Page : ContentPage
    {
        public JWCEMSJP4Page()
        {
            // Builds the XAML-declared controls, so named elements are null until this runs.
            InitializeComponent();
        }
    }
}
