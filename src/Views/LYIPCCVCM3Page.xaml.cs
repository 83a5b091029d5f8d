/*
 * Code-behind for a XAML-defined Xamarin.Forms page, adding no logic beyond building it.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using Prism.Navigation;
using Prism.Commands;
using FFImageLoading.Forms;
using Syncfusion.DataSource;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.Buttons;
using Newtonsoft.Json;
using XFLib;
using lanlaLor.Models;
using lanlaLor.ViewModels;
namespace lanlaLor.Views
{
	public partial class LYIPCCVCM3Page : ContentPage
	{
		public LYIPCCVCM3Page()
        {
            // Loads the page's XAML markup; named elements stay null until this runs.
            InitializeComponent();
        }
	}
}
