/*
 * A Xamarin.Forms page whose layout comes from its paired XAML, built when the page is
 * constructed.
 */
using Xamarin.Forms;

using Prism;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Events;
using Prism.Unity;
using Prism.Services;
using Prism.Navigation;

using XFLib;
using lanlaLor.ViewModels;

namespace lanlaLor.Views
{
    public partial class LYIPCCUT2Page : ContentPage
    {
        public LYIPCCUT2Page()
        {
            // Builds the controls declared in the XAML; fields for named elements stay null until
            // this runs.
            InitializeComponent();
        }
    }
}
