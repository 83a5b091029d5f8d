/*
 * Lets the user pick a hidden home menu item to show again. Each time the page is navigated to,
 * the manager's items are reloaded from file and copies of the hidden ones, sorted by Order, fill
 * MenuItems. Tapping one marks the matching manager item as shown at the end of the order, saves
 * the file, publishes a refresh event and returns to the previous page.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using XFLib.Services;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using lanlaLor.Events;
using lanlaLor.Models;
using Syncfusion.ListView.XForms;

namespace lanlaLor.ViewModels
{
    public class AddMenuItemPageViewModel : INotifyPropertyChanged, INavigationAware
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private readonly INavigationService _navigationService;
        private readonly MItemManager mItemManager;
        private readonly LoginManager loginManager;
        private readonly IEventAggregator eventAggregator;

        /// <summary>
        /// The commands are built here so their lambdas capture the manager, event aggregator and
        /// navigation service passed in.
        /// </summary>
        public AddMenuItemPageViewModel(INavigationService navigationService, MItemManager MItemManager, LoginManager LoginManager, IEventAggregator eventAggregator)
        {
            _navigationService = navigationService;
            this.mItemManager = MItemManager;
            this.loginManager = LoginManager;
            this.eventAggregator = eventAggregator;

            // Tapped rows are copies made by RefreshMenuItem, so the manager's own item is looked
            // up by Name, and that entry is the one changed and saved.
            ItemTapCommand = new DelegateCommand<ItemTappedEventArgs>(async (x) =>
            {
                HomeMenuItem item = x.ItemData as HomeMenuItem;

                var response = mItemManager.Items.FirstOrDefault(m => m.Name == item.Name);

                // When no manager item has that name, nothing is saved or published and the page
                // just goes back.
                if (response != null)
                {
                    // Order becomes one more than the number of items already shown: with three
                    // shown items the loop runs three times and order ends at 4, placing the new
                    // item last.
                    int order = 1;
                    foreach (var itemOrder in mItemManager.Items.Where(m => m.IsShow))
                    {
                        order++;
                    }

                    response.IsShow = true;
                    response.Order = order;

                    // Saved before the refresh event is published, so the change is on file by the
                    // time subscribers are told to refresh.
                    await mItemManager.WriteToFileAsync(false);

                    eventAggregator.GetEvent<RefreshMenuItemsEvent>().Publish(new RefreshMenuItemsPayload { IsRefresh = true });
                }
                await _navigationService.GoBackAsync();
            });

            CancelCommand = new DelegateCommand(async () =>
            {
                await _navigationService.GoBackAsync();
            });

        }

        #region -- Public Properties --

        /// <summary>
        /// Bound list of hidden items, cleared and refilled in place rather than replaced.
        /// </summary>
        public ObservableCollection<HomeMenuItem> MenuItems { get; set; } = new ObservableCollection<HomeMenuItem>();

        public HomeMenuItem MenuSelectedItem { get; set; }

        #endregion

        #region -- Public Command Properties --

        public DelegateCommand<ItemTappedEventArgs> ItemTapCommand { get; set; }

        public DelegateCommand CancelCommand { get; set; }

        #endregion

        #region -- INavigation implementations --

        public void OnNavigatedFrom(INavigationParameters parameters)
        {


        }

        public async void OnNavigatedTo(INavigationParameters parameters)
        {

            // Reloads on each arrival at the page, so the list follows the file rather than
            // earlier state.
            await RefreshMenuItem();

        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }

        public async Task RefreshMenuItem()
        {
            // The file is read before the list is cleared, so the rebuilt list comes from the
            // freshly read items.
            await mItemManager.ReadFromFileAsync(false);

            MenuItems.Clear();

            var itemList = mItemManager.Items.Where(x => !x.IsShow).OrderBy(x => x.Order);

            foreach (var item in itemList)
            {
                // Each field is copied into a new HomeMenuItem, so the list holds no reference to
                // the manager's objects and Name is the only link back.
                HomeMenuItem acctItem = new HomeMenuItem
                {
                    Name = item.Name,
                    ImageName = item.ImageName,
                    HasBadge = item.HasBadge,
                    BadgeItem = item.BadgeItem,
                    Link = item.Link,
                    IsShow = item.IsShow,
                    Order = item.Order
                };
                MenuItems.Add(acctItem);
            }

        }
        #endregion


    }
}
