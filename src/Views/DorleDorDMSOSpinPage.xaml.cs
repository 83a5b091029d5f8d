/*
 * A Xamarin.Forms page whose code-behind only loads its XAML-declared layout when constructed.
 */
using Xamarin.Forms;

using Xamarin.Forms.Xaml;

using Acr.UserDialogs;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Prism.Behaviors;

namespace lanlaLor.Views
{
    public partial class DorleDorDMSOSpinPage : ContentPage
    {
        public DorleDorDMSOSpinPage()
        {
            // Creates the controls declared in the page's XAML, so they exist only after this
            // call.
            InitializeComponent();
        }
    }
}
