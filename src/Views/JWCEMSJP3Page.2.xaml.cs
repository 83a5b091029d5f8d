using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace lanlaLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JWCEMSJP3Page : ContentPage
    {
        public JWCEMSJP3Page()
        {
            // Builds the controls declared in the XAML, which the attribute above compiles at
            // build time.
            InitializeComponent();
        }
    }
}
