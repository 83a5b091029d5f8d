using Xamarin.Forms;
using Syncfusion.SfChart.XForms;

namespace lanlaLor.Views
{
    public partial class JWCEMSJP3Page : ContentPage
    {
        /// <summary>
        /// BindingContext comes from Prism's XAML autowiring, so none is set here.
        /// </summary>
        public JWCEMSJP3Page()
        {
            InitializeComponent();
        }
    }
}
