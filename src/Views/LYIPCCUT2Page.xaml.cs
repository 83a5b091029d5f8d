using Xamarin.Forms;
using Syncfusion.SfListView.XForms;
using Syncfusion.SfPullToRefresh.XForms;

using Prism;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Common;
using Prism.Events;
using Prism.Logging;
using Prism.Unity;
using Prism.Services;
using Prism.Services.Dialogs;
using Prism.Navigation;

using XFLib;
using lanlaLor.Model;
using lanlaLor.Service;
using lanlaLor.ViewModels;
using static LibChart;

namespace lanlaLor.Views
{
    public partial class LYIPCCUT2Page : ContentPage
    {
        public LYIPCCUT2Page()
        {
            // Builds the layout declared in XAML; named elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
