/*
 * A Xamarin.Forms page whose content comes from its XAML markup.
 */
using Xamarin.Forms;

namespace lanlaLor.Views
{
    public partial class TagTrendPage : ContentPage
    {
        public TagTrendPage()
        {
            // Builds the controls declared in the XAML.
            InitializeComponent();
        }
    }
}
