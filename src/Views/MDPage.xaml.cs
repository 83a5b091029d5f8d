/*
 * Code-behind for a master-detail page whose XAML is compiled at build time; its constructor only
 * builds the declared layout.
 */
using Prism.Commands;
using Prism.Mvvm;
using lanlaLor.ViewModels;
using XFLib;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics;

namespace lanlaLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MDPage : MasterDetailPage
    {
        public MDPage()
        {
            // Elements declared in the XAML exist only after this call, so any later setup must
            // follow it.
            InitializeComponent();
        }
    }
}
