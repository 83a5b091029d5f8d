using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using lanlaLor.Models;
using lanlaLor.ViewModels;

namespace lanlaLor.Views
{
    public partial class AlertMessagePage : ContentPage
    {
        AlertMessagePageViewModel AlertMessagePageViewModel => BindingContext as AlertMessagePageViewModel;

        public AlertMessagePage()
        {
            InitializeComponent();
        }

        // A tapped message opens its trend.
        void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            listView.SelectedItem = null;
            AlertMessagePageViewModel?.ShowAlertTrendCommand.Execute((AlertPickerItem)e.Item);
        }

        // Reaching the last message loads the next page.
        void OnItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            if (e.Item == AlertMessagePageViewModel?.AlertPickerItems.LastOrDefault())
            {
                ((ICommand)AlertMessagePageViewModel.LoadMoreItemsCommand).Execute(null);
            }
        }

        async void OnRefreshing(object sender, System.EventArgs e)
        {
            await AlertMessagePageViewModel.PullToRefresh();
            listView.IsRefreshing = false;
        }
    }
}
