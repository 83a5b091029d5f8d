/*
 * Xamarin.Forms content page whose controls are defined in its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace lanlaLor.Views
{
    public partial class LYIPCCPP2Page : ContentPage
    {
        public LYIPCCPP2Page()
        {
            // Loads the XAML layout; named controls are unset until this runs.
            InitializeComponent();
        }
    }
}
