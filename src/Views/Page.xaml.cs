/*
 * Xamarin.Forms page whose content is defined by its XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace lanlaLor.Views
{
    public partial class LYIPCCPP4Page : ContentPage
    {
        public LYIPCCPP4Page()
        {
            // Loads the XAML-defined layout into this page.
            InitializeComponent();
        }
    }
}
