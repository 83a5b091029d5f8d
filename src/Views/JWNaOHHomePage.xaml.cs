/*
 * Code-behind for a Xamarin.Forms page whose layout is defined in XAML.
 */
using Xamarin.Forms;

namespace lanlaLor.Views
{
    public partial class JWNaOHHomePage : ContentPage
    {
        public JWNaOHHomePage()
        {
            // Builds the page's controls from its paired XAML markup.
            InitializeComponent();
        }
    }
}
