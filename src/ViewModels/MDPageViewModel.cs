using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using PropertyChanged;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using lanlaLor.Events;
using lanlaLor.Models;
using XFLib.Models;
using XFLib.Services;

namespace lanlaLor.ViewModels
{
    /// <summary>
    /// The side menu: the logged-in user's id and the login's menu. An entry with sub-entries opens and shuts,
    /// any other entry opens its page in the detail.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class MDPageViewModel : INotifyPropertyChanged, INavigationAware
    {
        public event PropertyChangedEventHandler PropertyChanged;

        readonly INavigationService _navigationService;
        readonly LoginManager loginManager;
        readonly SystemStateManager systemStateManager;

        public string ID { get; set; }

        public ObservableCollection<MenuLevel1> MenuLevel1 { get; set; } = new ObservableCollection<MenuLevel1>();

        public DelegateCommand<MenuLevel1> MenuLevel1SelectedCommand { get; set; }

        public DelegateCommand<MenuLevel2> MenuLevel2SelectedCommand { get; set; }

        public MDPageViewModel(INavigationService navigationService, LoginManager loginManager, SystemStateManager systemStateManager, IEventAggregator eventAggregator)
        {
            _navigationService = navigationService;
            this.loginManager = loginManager;
            this.systemStateManager = systemStateManager;

            MenuLevel1SelectedCommand = new DelegateCommand<MenuLevel1>(async (x) =>
            {
                if (x.Type == MenuLevel1Type.Multiple)
                {
                    x.IsExpand = !x.IsExpand;
                    x.Status = x.IsExpand ? MenuLevel1Status.Expand : MenuLevel1Status.Collapse;
                    x.ExpandImage = ExpandImage(x.Status);
                }
                else
                {
                    // MenuLevel1 keeps no link; it is the login menu's entry of that name.
                    var menu = loginManager.Items.Data.menu.FirstOrDefault(m => m.Name == x.Name);
                    await HomeMenuPageViewModel.OpenMenuItemAsync(_navigationService, "NaviPage/HomeMenuPage/", x.Name, menu?.Link);
                }
            });

            MenuLevel2SelectedCommand = new DelegateCommand<MenuLevel2>(async (x) =>
            {
                await HomeMenuPageViewModel.OpenMenuItemAsync(_navigationService, "NaviPage/HomeMenuPage/", x.Name, x.Link);
            });

            eventAggregator.GetEvent<UnreadMsgCountEvent>().Subscribe(ShowUnreadMsgCount);
        }

        static string ExpandImage(MenuLevel1Status status) => status == MenuLevel1Status.Expand ? "arrow_up.png" : "arrow_down.png";

        /// <summary>
        /// The entry that opens the message list shows the unread message count as its badge.
        /// </summary>
        void ShowUnreadMsgCount(int count)
        {
            var item = MenuLevel1.FirstOrDefault(m => m.Name == "訊息列表");
            if (item != null)
            {
                item.HasBadge = count > 0;
                item.BadgeItem = count.ToString();
            }
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.GetNavigationMode() != NavigationMode.New)
            {
                return;
            }

            await loginManager.ReadFromFileAsync();

            ID = loginManager.Items.Data?.UID;

            MenuLevel1.Clear();
            if (loginManager.Items.Data?.menu == null)
            {
                return;
            }

            foreach (XFLib.Models.Menu menu in loginManager.Items.Data.menu)
            {
                MenuLevel1 level1 = new MenuLevel1
                {
                    Name = menu.Name,
                    ImageName = menu.Icon,
                    HasImage = !string.IsNullOrEmpty(menu.Icon),
                    Type = menu.Sub != null ? MenuLevel1Type.Multiple : MenuLevel1Type.Single,
                    Status = MenuLevel1Status.Collapse,
                    ExpandImage = menu.Sub != null ? ExpandImage(MenuLevel1Status.Collapse) : null,
                    HasExpand = menu.Sub != null,
                    HasLevel2Menu = menu.Sub != null,
                };

                if (menu.Sub != null)
                {
                    foreach (Sub sub in menu.Sub)
                    {
                        level1.Level2Items.Add(new MenuLevel2 { Name = sub.Name, ImageName = sub.Icon, Link = sub.Link });
                    }
                }

                MenuLevel1.Add(level1);
            }

            await systemStateManager.ReadFromFileAsync();
            ShowUnreadMsgCount(systemStateManager.Items.UnreadMsgCount);
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }
    }
}
