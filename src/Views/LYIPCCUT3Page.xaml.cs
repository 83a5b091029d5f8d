/*
 * A page built from compiled XAML, with no code-behind logic beyond loading its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XFLib;
using lanlaLor.ViewModels;
namespace lanlaLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LYIPCCUT3Page : ContentPage
    {
        public LYIPCCUT3Page()
        {
            // Builds the XAML-declared controls; named elements stay null until this runs.
            InitializeComponent();
        }

    }
}
