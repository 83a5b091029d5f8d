/*
 * Xamarin.Forms content page whose constructor only builds its XAML-declared layout.
 */
using Xamarin.Forms;
using Prism.Navigation;
using Acr.UserDialogs;

namespace lanlaLor.Views
{
	public partial class DorleDorDMFDistillAPage : ContentPage
	{
		public DorleDorDMFDistillAPage()
		{
			// Creates the controls declared in the page's XAML markup.
			InitializeComponent();
		}
	}
}
