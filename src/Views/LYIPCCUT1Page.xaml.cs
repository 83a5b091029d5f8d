using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace lanlaLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LYIPCCUT1Page : ContentPage
    {
        public LYIPCCUT1Page()
        {
            // Builds the XAML layout; named elements are null until this runs.
            // Builds the XAML layout; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
