/*
 * Xamarin.Forms page whose constructor only loads its XAML-declared layout.
 */
using Xamarin.Forms;
using lanlaLor.ViewModels;

namespace lanlaLor.Views
{
    public partial class JWEnvirProtectMonPage : ContentPage
    {
        public JWEnvirProtectMonPage()
        {
            // Builds the controls declared in the paired XAML markup.
            InitializeComponent();
        }
    }
}
