/*
 * Code-behind for a Xamarin.Forms page with no logic of its own.
 */
namespace lanlaLor.Views
{
    public partial class JWNaOHTrendPage : Xamarin.Forms.ContentPage
    {
        /// <summary>
        /// InitializeComponent builds the controls declared in the page's XAML markup.
        /// </summary>
        public JWNaOHTrendPage() => InitializeComponent();
    }
}
