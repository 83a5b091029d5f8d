/*
 * Code-behind for a Xamarin.Forms page whose layout is defined in XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace lanlaLor.Views {
    public partial class LYIPCCPP3Page : ContentPage {
        public LYIPCCPP3Page() {
            // Loads the XAML layout; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
