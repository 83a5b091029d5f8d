/*
 * A navigation page whose XAML is compiled at build time and loaded by its constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace lanlaLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NaviPage : NavigationPage
    {
        public NaviPage()
        {
            InitializeComponent();
        }
    }
}
