/*
 * Page code-behind whose constructor only loads the XAML-declared layout.
 */
using Xamarin.Forms;

namespace lanlaLor.Views
{
    public partial class JWCWMSD02Page : ContentPage
    {
        public JWCWMSD02Page()
        {
            // Builds the controls declared in the paired XAML file.
            InitializeComponent();
        }
    }
}
