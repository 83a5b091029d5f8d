/*
 * Xamarin.Forms page whose constructor only builds its layout from XAML.
 */
using Xamarin.Forms;

namespace lanlaLor.Views
{
    public partial class LYIPCCPP1testPage : ContentPage
    {
        public LYIPCCPP1testPage()
        {
            // Creates the controls declared in the page's XAML markup.
            InitializeComponent();
        }
    }
}
