using lanlaLor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace lanlaLor.Views
{
    public partial class LYIPCCPP6Page : ContentPage
    {
        public LYIPCCPP6Page()
        {
            // Builds the page from its XAML markup; without this call the page stays empty.
            InitializeComponent();
        }
    }
}
