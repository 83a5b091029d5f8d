using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace lanlaLor.Views
{
   [XamlCompilation(XamlCompilationOptions.Compile)]
   public partial class LYIPCCPP11Page : ContentPage
   {
      /// <summary>
      /// Created by the view model locator; AutowireViewModel in the XAML binds its view model.
      /// </summary>
      public LYIPCCPP11Page()
      {
         // Builds the XAML layout; named elements stay null until this runs.
         // Builds the overlay and table from the compiled XAML; bindings need it.
         InitializeComponent();
      }
   }
}
