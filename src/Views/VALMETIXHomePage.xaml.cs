/*
 * Xamarin.Forms page whose constructor only builds the layout declared in its XAML.
 */
namespace lanlaLor.Views {
    using global::Xamarin.Forms;

    public partial class VALMETIXHomePage : global::Xamarin.Forms.ContentPage
    {
        public VALMETIXHomePage()
        {
            // Must run before any XAML-named element is used.
            InitializeComponent();
        }
    }
}
