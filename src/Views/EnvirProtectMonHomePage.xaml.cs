/*
 * Xamarin.Forms page code-behind whose constructor only loads the page's XAML layout.
 */
using Xamarin.Forms;

namespace lanlaLor.Views
{
    public partial class EnvirProtectMonHomePage : ContentPage
    {
        public EnvirProtectMonHomePage()
        {
            InitializeComponent();
        }
    }
}
