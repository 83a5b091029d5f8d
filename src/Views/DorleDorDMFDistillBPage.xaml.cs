/*
 * Code-behind for a Xamarin.Forms page whose constructor loads the layout declared in its XAML.
 */
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using lanlaLor.ViewModels;
using Xamarin.Essentials;

namespace lanlaLor.Views
{
    public partial class DorleDorDMFDistillBPage : ContentPage
    {
        public DorleDorDMFDistillBPage()
        {
            // Builds the XAML-declared controls; named elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
