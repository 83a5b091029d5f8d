/*
 * Xamarin.Forms page whose content comes entirely from its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace lanlaLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DorleDorDMSOPolyPage : ContentPage
    {
        public DorleDorDMSOPolyPage()
        {
            // Without this call the page shows nothing.
            InitializeComponent();
        }
    }
}
