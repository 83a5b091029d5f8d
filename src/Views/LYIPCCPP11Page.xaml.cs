using Xamarin.Forms;

namespace lanlaLor.Views
{
   public partial class LYIPCCPP11Page : ContentPage
   {
      public LYIPCCPP11Page()
      {
         // Builds the XAML layout; named elements stay null until this runs.
         InitializeComponent();
      }
   }
}
