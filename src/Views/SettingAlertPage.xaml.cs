/*
 * A content page whose constructor loads the compiled XAML that defines its layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace lanlaLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingAlertPage : ContentPage
    {
        public SettingAlertPage()
        {
            InitializeComponent();
        }
    }
}
