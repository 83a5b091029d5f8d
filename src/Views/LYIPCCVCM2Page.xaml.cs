/*
 * A Xamarin.Forms page whose layout comes entirely from its XAML.
 */
using Xamarin.Forms;

namespace lanlaLor.Views
{
    public partial class LYIPCCVCM2Page : ContentPage
    {
        public LYIPCCVCM2Page()
        {
            // Loads the XAML layout; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
