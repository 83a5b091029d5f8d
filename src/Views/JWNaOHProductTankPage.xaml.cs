/*
 * Code-behind for a content page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace lanlaLor.Views
{

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class JWNaOHProductTankPage : ContentPage
    {
        public JWNaOHProductTankPage()
        {
            // Builds the controls declared in XAML; without this call the page stays empty.
            InitializeComponent();
        }
	}
}
