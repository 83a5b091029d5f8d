/*
 * A Xamarin.Forms content page whose only code loads its XAML-declared layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace lanlaLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JWNaOHFlakeBurnerPage : ContentPage
    {
        public JWNaOHFlakeBurnerPage()
        {
            // Without this call the controls declared in XAML are never created.
            InitializeComponent();
        }
    }
}
