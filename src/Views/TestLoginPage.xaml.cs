/*
 * Code-behind for a Xamarin.Forms page whose layout comes entirely from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace lanlaLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TestLoginPage : ContentPage
    {
        public TestLoginPage()
        {
            // Builds the XAML-declared controls; named elements stay unset until this call runs.
            InitializeComponent();
        }
    }
}
