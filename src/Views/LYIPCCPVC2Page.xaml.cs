/*
 * A Xamarin.Forms page whose content comes from its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace lanlaLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LYIPCCPVC2Page : ContentPage
    {
        public LYIPCCPVC2Page()
        {
            // Builds the XAML-declared controls; they stay unset until this runs.
            InitializeComponent();
        }
    }
}
