using Xamarin.Forms;

namespace lanlaLor.Views
{
    public partial class HistoricaltrendPage : ContentPage
    {
        public HistoricaltrendPage()
        {
            InitializeComponent();
        }
    }
}
