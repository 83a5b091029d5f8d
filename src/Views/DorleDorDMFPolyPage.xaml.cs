/*
 * A Xamarin.Forms page whose layout is defined in paired XAML.
 */
using Xamarin.Forms;

namespace lanlaLor.Views {
	public partial class DorleDorDMFPolyPage : ContentPage {
		public DorleDorDMFPolyPage () {
			// Builds the XAML-declared controls, which exist only after this call.
			InitializeComponent();
		}
	}

}
