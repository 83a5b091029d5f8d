/*
 * Code-behind for a page whose content is built from its XAML.
 */
using Xamarin.Forms;

namespace lanlaLor.Views
{
    public partial class WebPage : ContentPage
    {
        public WebPage()
        {
            InitializeComponent();
        }
    }
}
