using Prism.Commands;
using Prism.Navigation;
using PropertyChanged;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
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

        public string ID { get; set; }

        public ObservableCollection<MenuLevel1> MenuLevel1 { get; set; } = new ObservableCollection<MenuLevel1>();

        public DelegateCommand<MenuLevel1> MenuLevel1SelectedCommand { get; set; }

        public DelegateCommand<MenuLevel2> MenuLevel2SelectedCommand { get; set; }

        public MDPageViewModel(INavigationService navigationService, LoginManager loginManager)
        {
            _navigationService = navigationService;
            this.loginManager = loginManager;

            MenuLevel1SelectedCommand = new DelegateCommand<MenuLevel1>(async (x) =>
            {
                if (x.Type == MenuLevel1Type.Multiple)
                {
                    x.IsExpand = !x.IsExpand;
                    x.Status = x.IsExpand ? MenuLevel1Status.Expand : MenuLevel1Status.Collapse;
                }
                else
                {
                    // MenuLevel1 keeps no link; it is the login menu's entry of that name.
                    var menu = loginManager.Items.Data.menu.FirstOrDefault(m => m.Name == x.Name);
                    await HomeMenuPageViewModel.OpenMenuItemAsync(_navigationService, "NaviPage/", x.Name, menu?.Link);
                }
            });

            MenuLevel2SelectedCommand = new DelegateCommand<MenuLevel2>(async (x) =>
            {
                await HomeMenuPageViewModel.OpenMenuItemAsync(_navigationService, "NaviPage/", x.Name, x.Link);
            });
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
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }
    }
}
