/*
 * Xamarin.Forms page whose constructor only loads the layout declared in its XAML.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace lanlaLor.Views
{
	public partial class DorleDorRawMaterInventPage : ContentPage
	{
		public DorleDorRawMaterInventPage()
		{
			// Must run first, because named XAML elements stay null until this call.
			InitializeComponent();
		}
	}
}
