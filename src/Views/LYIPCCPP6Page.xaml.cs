using lanlaLor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Prism.Unity;
using Prism.Ioc;
using lanlaLor.Views;
using Prism.Navigation;

namespace lanlaLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LYIPCCPP6Page : ContentPage
    {
        /// <summary>
        /// All values on this page come through bindings; the page itself holds no logic.
        /// </summary>
        public LYIPCCPP6Page()
        {
            // Builds the page from its XAML markup; without this call the page stays empty.
            // Loads the XAML layout; named controls stay null until this runs.
            InitializeComponent();
        }
    }
}
