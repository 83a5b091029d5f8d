/*
 * Code-behind for a Xamarin.Forms page whose constructor just builds the layout compiled from its
 * XAML.
 */
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfChart.XForms;

namespace lanlaLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JWCEMSJP3Page : ContentPage
    {
        public JWCEMSJP3Page()
        {
            // Creates the controls declared in XAML; fields for named elements stay null until
            // this call.
            InitializeComponent();
        }
    }
}
