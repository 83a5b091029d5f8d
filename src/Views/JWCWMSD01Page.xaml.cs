/*
 * Code-behind for a Xamarin.Forms content page.
 */
namespace lanlaLor.Views {
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    public partial class JWCWMSD01Page : ContentPage {
        public JWCWMSD01Page() {
            // Loads the page's XAML-defined layout.
            this.InitializeComponent();
        }
    }
}
