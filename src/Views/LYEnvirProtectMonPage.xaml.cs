/*
 * Backs a Xamarin.Forms page whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Prism;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using lanlaLor.ViewModels;

namespace lanlaLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LYEnvirProtectMonPage : ContentPage
    {
        public LYEnvirProtectMonPage()
        {
            // Builds the XAML-defined controls, so named elements exist only after this call.
            InitializeComponent();
        }
    }
}
