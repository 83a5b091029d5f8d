/*
 * Defines a Xamarin.Forms page whose layout is declared in XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace lanlaLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JWCWMSD0345Page : ContentPage
    {
        public JWCWMSD0345Page()
        {
            // Loads the XAML layout; it must run before any named elements are used.
            InitializeComponent();
        }
    }
}
