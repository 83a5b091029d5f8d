using Prism;
using Prism.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace lanlaLor.Views
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeMenuPage : ContentPage
    {
        public HomeMenuPage()
        {
            InitializeComponent();
          
            // Runs after InitializeComponent, which creates listView; false keeps drag-reordering
            // from auto-scrolling when the item is dragged outside the list.
            listView.AutoScroller.AllowOutsideScroll = false;
        }

        
    }
}
