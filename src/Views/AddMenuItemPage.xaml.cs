using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace lanlaLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddMenuItemPage : ContentPage
    {
        public AddMenuItemPage()
        {
            InitializeComponent();
        }
    }
}
