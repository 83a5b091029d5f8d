/*
 * A Xamarin.Forms content page whose constructor does nothing but call InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Diagnostics;

namespace lanlaLor.Views
{
    public partial class JWCWMSHomePage : global::Xamarin.Forms.ContentPage
    {
        public JWCWMSHomePage() => InitializeComponent();
    }
}
