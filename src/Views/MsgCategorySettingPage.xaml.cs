/*
 * Code-behind for a Xamarin.Forms page whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace lanlaLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MsgCategorySettingPage : ContentPage
    {
        public MsgCategorySettingPage()
        {
            // Builds the XAML-declared controls; omitting this call leaves the page blank.
            InitializeComponent();
        }       
    }
}
