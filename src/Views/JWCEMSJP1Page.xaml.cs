/*
 * Content page whose layout is defined by its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace lanlaLor.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class JWCEMSJP1Page : ContentPage
	{
		public JWCEMSJP1Page()
		{
			// Builds the controls declared in that XAML.
			InitializeComponent();
		}
	}
}
