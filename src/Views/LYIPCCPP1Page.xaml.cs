/*
 * Code-behind for a Xamarin.Forms page whose content is declared in XAML.
 */
using Xamarin.Forms;

namespace lanlaLor.Views
{
    public partial class LYIPCCPP1Page : ContentPage
    {
        public LYIPCCPP1Page()
        {
            // Loads the XAML-declared controls; without it the page stays empty.
            InitializeComponent();
        }
    }
}
