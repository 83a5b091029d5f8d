/*
 * Xamarin.Forms page whose constructor only loads its XAML-declared layout.
 */
using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;


namespace lanlaLor.Views
{
    public partial class JWCWMSD04Page : Xamarin.Forms.ContentPage
    {
	public JWCWMSD04Page()
	{
		// Named XAML elements stay null until this call runs.
		InitializeComponent();
	}
    }
}
