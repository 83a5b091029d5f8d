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
    public class HomeMenuPageViewModel : INotifyPropertyChanged, INavigationAware
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private readonly INavigationService _navigationService;
        private readonly MItemManager mItemManager;
        private readonly IEventAggregator eventAggregator;
        private readonly SystemStateManager systemStateManager;

        public HomeMenuPageViewModel(INavigationService navigationService, MItemManager MItemManager, IEventAggregator eventAggregator, SystemStateManager systemStateManager)
        {
            _navigationService = navigationService;
            this.mItemManager = MItemManager;
            this.eventAggregator = eventAggregator;
            this.systemStateManager = systemStateManager;

            AddMenuItemCommand = new DelegateCommand(async () =>
            {
                await _navigationService.NavigateAsync("AddMenuItemPage");
            });

            ItemTapCommand = new DelegateCommand<ItemTappedEventArgs>(async (x) =>
            {
                HomeMenuItem item = x.ItemData as HomeMenuItem;

                await OpenMenuItemAsync(_navigationService, "", item.Name, item.Link);
            });

            // Hides the entry; the entries still shown are numbered again in their order.
            RemoveCommand = new DelegateCommand<HomeMenuItem>(async (item) =>
            {
                var response = mItemManager.Items.FirstOrDefault(m => m.Name == item.Name);

                if (response != null)
                {
                    response.IsShow = false;

                    MenuItems.Remove(MenuItems.FirstOrDefault(m => m.Name == item.Name));
                    await SaveOrder();
                }
            });

            // On the drop the entry moves to its new place and the shown entries are numbered in the new order.
            DragCommand = new DelegateCommand<ItemDraggingEventArgs>(async (x) =>
            {
                if (x.Action != DragAction.Drop || x.OldIndex == x.NewIndex)
                {
                    return;
                }

                MenuItems.Move(x.OldIndex, x.NewIndex);
                await SaveOrder();
            });

            eventAggregator.GetEvent<RefreshMenuItemsEvent>().Subscribe(async (payload) =>
            {
                if (payload.IsRefresh)
                {
                    await RefreshMenuItem();
                }
            });

            eventAggregator.GetEvent<UnreadMsgCountEvent>().Subscribe(ShowUnreadMsgCount);
        }

        #region -- Public Properties --

        public ObservableCollection<HomeMenuItem> MenuItems { get; set; } = new ObservableCollection<HomeMenuItem>();

        public HomeMenuItem MenuSelectedItem { get; set; }

        #endregion

        #region -- Public Command Properties --

        public DelegateCommand AddMenuItemCommand { get; set; }

        public DelegateCommand<ItemTappedEventArgs> ItemTapCommand { get; set; }

        public DelegateCommand<HomeMenuItem> RemoveCommand { get; set; }

        public DelegateCommand<ItemDraggingEventArgs> DragCommand { get; set; }

        #endregion

        /// <summary>
        /// Opens a menu entry (home menu and side menu alike): the entries whose Link the login empties open their page
        /// by name, any other entry opens WebPage with its Link and its Name as title. prefix goes before the page name.
        /// </summary>
        public static Task<INavigationResult> OpenMenuItemAsync(INavigationService navigationService, string prefix, string name, string link)
        {
            string page = null;
            switch (name)
            {
                case "訊息設定":
                    page = "MsgCategorySettingPage";
                    break;
                case "訊息列表":
                    page = "AlertMessagePage";
                    break;
                case "環境監控":
                    page = "EnvirProtectMonHomePage";
                    break;
                case "仁武台麗朗廠":
                    page = "DorleDorHomePage";
                    break;
                case "仁武鹼廠":
                    page = "JWNaOHHomePage";
                    break;
            }

            if (page != null)
            {
                return navigationService.NavigateAsync(prefix + page);
            }

            return navigationService.NavigateAsync(prefix + "WebPage", new NavigationParameters
            {
                { "Title", name },
                { "Link", link }
            });
        }

        #region -- INavigation implementations --

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.GetNavigationMode() == NavigationMode.New)
            {
                await RefreshMenuItem();
            }

            // Splash passes Page=AlertMessagePage when the app was opened from a notification.
            if (parameters.ContainsKey("Page"))
            {
                await _navigationService.NavigateAsync(parameters.GetValue<string>("Page"));
            }
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }

        /// <summary>
        /// Re-reads the file and lists only shown items by Order, as new objects.
        /// </summary>
        public async Task RefreshMenuItem()
        {
            await mItemManager.ReadFromFileAsync(false);

            MenuItems.Clear();

            var itemList = mItemManager.Items.Where(x => x.IsShow).OrderBy(x => x.Order);

            foreach (var item in itemList)
            {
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

            await systemStateManager.ReadFromFileAsync();
            ShowUnreadMsgCount(systemStateManager.Items.UnreadMsgCount);
        }
        #endregion

        /// <summary>
        /// The entry that opens the message list shows the unread message count as its badge.
        /// </summary>
        void ShowUnreadMsgCount(int count)
        {
            var item = MenuItems.FirstOrDefault(m => m.Name == "訊息列表");
            if (item != null)
            {
                item.HasBadge = count > 0;
                item.BadgeItem = count.ToString();
            }
        }

        /// <summary>
        /// Numbers the shown entries 1, 2, ... in the order of MenuItems and saves them.
        /// </summary>
        async Task SaveOrder()
        {
            int order = 1;
            foreach (var item in MenuItems)
            {
                item.Order = order++;

                var response = mItemManager.Items.FirstOrDefault(m => m.Name == item.Name);
                if (response != null)
                {
                    response.Order = item.Order;
                }
            }

            await mItemManager.WriteToFileAsync(false);
        }
    }
}
