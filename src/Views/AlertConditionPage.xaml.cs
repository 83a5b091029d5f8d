/*
 * Code-behind for a Xamarin.Forms page; its constructor only builds the page's XAML-declared
 * controls.
 */
namespace lanlaLor.Views
{
    public partial class AlertConditionPage : Xamarin.Forms.ContentPage
    {
        public AlertConditionPage()
        {
            InitializeComponent();
        }
    }
}
