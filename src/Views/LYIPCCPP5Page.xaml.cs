/*
 * A Xamarin.Forms page whose constructor only loads its compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.DataSource;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace lanlaLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LYIPCCPP5Page : ContentPage
    {
        public LYIPCCPP5Page()
        {
            // Builds the XAML-declared controls; fields for named elements stay null until this
            // runs.
            InitializeComponent();
        }
    }
}
