/*
 * Code-behind for a Xamarin.Forms page whose layout lives in its paired XAML file.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Acr.UserDialogs;
using Prism.Services;
using XFLib;

namespace lanlaLor.Views
{
    public partial class LYIPCCPVC1Page : ContentPage
    {
        public LYIPCCPVC1Page()
        {
            // Builds the controls from the XAML, and named elements stay null until this runs.
            InitializeComponent();
            
        }
    }
}
