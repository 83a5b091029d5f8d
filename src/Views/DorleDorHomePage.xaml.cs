/*
 * Xamarin.Forms page code-behind that only loads its XAML layout.
 */
using Xamarin.Forms;

namespace lanlaLor.Views
{
    public partial class DorleDorHomePage : ContentPage
    {
        public DorleDorHomePage()
        {
            // Must run before any named XAML element is used.
            InitializeComponent();
        }
    }
}
