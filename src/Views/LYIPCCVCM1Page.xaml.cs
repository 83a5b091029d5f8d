/*
 * Code-behind for a Xamarin.Forms page whose layout comes from its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace lanlaLor.Views
{
    public partial class LYIPCCVCM1Page : ContentPage
    {
        public LYIPCCVCM1Page()
        {
            // Builds the XAML-declared controls; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
