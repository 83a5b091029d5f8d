/*
 * Drives a settings page where the user picks a site, then a plant, then a message category, and
 * then searches the server for matching subscription settings. Sites and plants come from the
 * MsgSettingList held in the login data, while categories are fetched from the server for each
 * plant. Refreshing one level clears every list below it, so the choices stay consistent from the
 * top down. Each command reads the bound selected item, so the binding must update it before the
 * command runs. A search that finds rows navigates to MsgCategorySubscriptionPage, and the update
 * command downloads the site list again, saves it and rebuilds the site picker.
 */
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Acr.UserDialogs;
using PropertyChanged;
using System;
using System.Linq;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Essentials;



using XFLib.Services;


using lanlaLor.Models;
using lanlaLor.Views;
using XFLib.Models;

using Device = Xamarin.Forms.Device;
using Syncfusion.ListView.XForms;

namespace lanlaLor.ViewModels
{
    /// <summary>
    /// Prism calls OnNavigatedTo when the page appears and OnNavigatedFrom when it is left. The
    /// three Source collections feed the cascading pickers, and the SelectedItem properties hold
    /// the current choice in each one.
    /// </summary>
    public class MsgCategorySettingPageViewModel : INotifyPropertyChanged, INavigationAware, INavigatedAware
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<MsgSubscriptionItem> SiteCodeSource { get; set; } = new ObservableCollection<MsgSubscriptionItem>();
        public ObservableCollection<MsgSubscriptionItem> PlantSource { get; set; } = new ObservableCollection<MsgSubscriptionItem>();
        public ObservableCollection<MsgSubscriptionItem> MsgCategorySource { get; set; } = new ObservableCollection<MsgSubscriptionItem>();
        public MsgSubscriptionItem SiteCodeSelectedItem { get; set; } //SiteName
        public MsgSubscriptionItem PlantSelectedItem { get; set; } //PlantName
        public MsgSubscriptionItem MsgCategorySelectedItem { get; set; } //MsgCategory
        public DelegateCommand SiteCodeCommand { get; set; }
        public DelegateCommand PlantCommand { get; set; }
        public DelegateCommand UpdateListCommand { get; set; }
        public DelegateCommand MsgCategoryCommand { get; set; }
        public DelegateCommand SearchCommand { get; set; }
        /// <summary>
        /// Bound to the category picker. It is set false whenever a new site is chosen, and after
        /// categories load it is true only if at least one category was returned.
        /// </summary>
        public bool MsgCategoryPickerEnable { get; set; } = true;
        private readonly INavigationService _navigationService;
        private readonly LoginManager loginManager;
        private readonly MsgCategoryManager msgCategoryManager;
        private readonly IPageDialogService dialogService;
        private readonly MsgSubscriptionManager msgSubscriptionManager;
        private readonly MsgUpdateSubBatchManager msgUpdateSubBatchManager;
        private readonly MsgSubscriptionListManager msgSubscriptionListManager;
        /// <summary>
        /// Scratch variable that holds the picker item most recently built by the refresh methods.
        /// </summary>
        private MsgSubscriptionItem AlertPickerItem = null;
        /// <summary>
        /// Shared by all server calls and overwritten by each one, so every check reads it straight
        /// after its own await.
        /// </summary>
        private ManagerResult managerResult;
        bool isOnNavigatedFrom = false;
        public MsgCategorySettingPageViewModel(INavigationService navigationService,
                                       LoginManager LoginManager,
                                       MsgCategoryManager MsgCategoryManager,
                                       IPageDialogService dialogService,
                                       MsgSubscriptionManager MsgSubscriptionManager,
                                       MsgUpdateSubBatchManager msgUpdateSubBatchManager,
                                       MsgSubscriptionListManager msgSubscriptionListManager)
        {
            _navigationService = navigationService;
            loginManager = LoginManager;
            msgCategoryManager = MsgCategoryManager;
            this.dialogService = dialogService;
            msgSubscriptionManager = MsgSubscriptionManager;
            this.msgUpdateSubBatchManager = msgUpdateSubBatchManager;
            this.msgSubscriptionListManager = msgSubscriptionListManager;
            // Choosing a site rebuilds the plant list and empties the category list. The category
            // picker stays disabled until a plant is chosen and categories come back.
            SiteCodeCommand = new DelegateCommand(() =>
            {
                RefreshPlantData();
                MsgCategoryPickerEnable = false;
            });
            PlantCommand = new DelegateCommand(async () =>
            {
                //取得訊息類別
                await RefreshMsgCategoryData();
            });
            MsgCategoryCommand = new DelegateCommand(() =>
            {

            });
            SearchCommand = new DelegateCommand(async () =>
            {
                await LoadSubscriptions();

            });
            // Downloads the user's site and plant list again, replaces the copy in the login data,
            // saves it to file, and then rebuilds the site picker.
            UpdateListCommand = new DelegateCommand(async () =>
            {
                using (UserDialogs.Instance.Loading("請稍後，取得訊息設定清單中...", null, null, true, MaskType.Black))
                {
                    MsgSubscriptionListQueryString msgSubscriptionListQueryString = new MsgSubscriptionListQueryString()
                    {
                        Token = loginManager.Items.Data.Token,
                    };
                    managerResult = await this.msgSubscriptionListManager.GetAsync(msgSubscriptionListQueryString);
                    // Failure is checked at two levels: the call itself (ManagerResult) and the
                    // response's IsSuccessful flag. Either one shows an alert and leaves the
                    // stored list unchanged.
                    if (managerResult.Success == false)
                    {
                        await dialogService.DisplayAlertAsync("警告", "取得訊息設定清單失敗 : " + managerResult.Message, "確定");
                        return;
                    }
                    if (msgSubscriptionListManager.Items.IsSuccessful == false)
                    {
                        await dialogService.DisplayAlertAsync("警告", "取得訊息設定清單失敗 : " + msgSubscriptionListManager.Items.ErrMsg, "確定");
                        return;
                    }
                    if (managerResult.Success == true && msgSubscriptionListManager.Items.IsSuccessful == true)
                    {

                        // The list is saved before RefreshSiteData runs, so the pickers are
                        // rebuilt from the same data that was persisted. All three pickers are
                        // cleared, so earlier selections no longer match any listed item.
                        loginManager.Items.Data.MsgSettingList = msgSubscriptionListManager.Items.Data;
                        await this.loginManager.WriteToFileAsync(false);
                        RefreshSiteData();
                    }
                }
            }
        );
        }
        /// <summary>
        /// Checks the site, then the plant, then the category, and shows one alert for the first
        /// missing choice. It then queries subscriptions for the selected plant and opens the
        /// subscription page only when rows come back.
        /// </summary>
        private async Task LoadSubscriptions()
        {
            if (SiteCodeSelectedItem == null)
            {
                await dialogService.DisplayAlertAsync("警告", "請選擇廠區", "確定");
                return;
            }
            if (PlantSelectedItem == null)
            {
                await dialogService.DisplayAlertAsync("警告", "請選擇生產廠", "確定");
                return;
            }
            // A category is required only when the plant has categories. With an empty category
            // list, the search goes ahead with no category.
            if (MsgCategorySelectedItem == null && MsgCategorySource.Count !=0)
            {
                await dialogService.DisplayAlertAsync("警告", "請選擇訊息類別", "確定");
                return;
            }
            using (UserDialogs.Instance.Loading("請稍後，取得訂閱訊息設定中...", null, null, true, MaskType.Black))
            {
                MsgSubscriptionQueryString msgSubscriptionQueryString = new MsgSubscriptionQueryString()
                {
                    Token = loginManager.Items.Data.Token,
                    PlantCode = PlantSelectedItem.ID
                };
                // With categories present, the check above guarantees MsgCategorySelectedItem is
                // set. Otherwise an empty category code is sent.
                if (MsgCategorySource.Count !=0)
                {
                    msgSubscriptionQueryString.MsgCategoryCode = MsgCategorySelectedItem.ID;
                }
                else
                {
                    msgSubscriptionQueryString.MsgCategoryCode = "";
                }
                this.managerResult = await this.msgSubscriptionManager.GetAsync(msgSubscriptionQueryString);
                // These failure branches show an alert but do not return. The combined check below
                // is what keeps navigation from happening after a failure.
                if (this.managerResult.Success == false)
                {
                    await this.dialogService.DisplayAlertAsync("警告", "取得訂閱訊息設定失敗 : " + this.managerResult.Message, "確定");
                }
                else if (this.msgSubscriptionManager.Items.IsSuccessful == false)
                {
                    await this.dialogService.DisplayAlertAsync("警告", $"取得訂閱訊息設定失敗 : {this.msgSubscriptionManager.Items.ErrMsg}", "確定");
                }
                if (this.managerResult.Success == true && this.msgSubscriptionManager.Items.IsSuccessful == true)
                {
                    // A successful call with zero rows counts as nothing found: an alert is shown
                    // and the page stays where it is.
                    if (this.msgSubscriptionManager.Items.Data.Count == 0)
                    {
                        await this.dialogService.DisplayAlertAsync("警告", "搜尋不到任何訂閱訊息資料", "確定");
                        return;
                    }
                    // Navigation happens inside the using block, so the loading dialog is disposed
                    // only after NavigateAsync completes.
                    await this._navigationService.NavigateAsync("MsgCategorySubscriptionPage");
                }
            }
        }

        #region 繼承介面
        //--------------------------------------------------
        // 繼承 INavigatedAware 離開View
        // 執行此方法通常因為頁面變更或關閉
        //--------------------------------------------------            
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            isOnNavigatedFrom = true;
        }

        //--------------------------------------------------
        //繼承 INavigationAware 進入View
        //--------------------------------------------------    
        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            try
            {
                if (this.loginManager.Items == null)
                {
                    await this.loginManager.ReadFromFileAsync(false);
                    this.RefreshSiteData();
                }
            }
            catch (Exception)
            {
                // Any failure while reading the file is rethrown unchanged.
                throw;
            }
        }


        //--------------------------------------------------
        // 繼承 INavigationAware
        //--------------------------------------------------
        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }
        #endregion

        #region Method
        //--------------------------------------------------
        // 刷新訂閱訊息資料
        //--------------------------------------------------
        public void RefreshSiteData()
        {
            SiteCodeSource.Clear();
            PlantSource.Clear();
            MsgCategorySource.Clear();
            foreach (XFLib.Models.Msgsettinglist item in loginManager.Items.Data.MsgSettingList)
            {
                AlertPickerItem = new MsgSubscriptionItem()
                {
                    Name = item.SiteName,
                    ID = item.SiteCode
                };
                SiteCodeSource.Add(AlertPickerItem);
            }
        }
        //--------------------------------------------------
        // 刷新廠區訊息資料
        //--------------------------------------------------
        public void RefreshPlantData()
        {
            PlantSource.Clear();
            MsgCategorySource.Clear();
            if (SiteCodeSelectedItem == null)
            {
                return;
            }

            // FirstOrDefault picks the first match, so if two entries share a SiteCode only the
            // first one's plants appear.
            XFLib.Models.Msgsettinglist msgSettingList = loginManager.Items.Data.MsgSettingList.FirstOrDefault(x => x.SiteCode == SiteCodeSelectedItem.ID);
            if (msgSettingList != null)
            {
                foreach (XFLib.Models.Plantlist item3 in msgSettingList.PlantList)
                {
                    AlertPickerItem = new MsgSubscriptionItem()
                    {
                        Name = item3.PlantName,
                        ID = item3.PlantCode
                    };
                    PlantSource.Add(AlertPickerItem);
                }
            }
        }
        //--------------------------------------------------
        // 刷新訊息類別訊息資料
        //--------------------------------------------------
        public async Task RefreshMsgCategoryData()
        {
            MsgCategorySource.Clear();
            // This return, like the failure returns below, skips the enable update at the end, so
            // the picker keeps whatever state it had.
            if (PlantSelectedItem == null)
            {
                return;
            }
            using (UserDialogs.Instance.Loading("請稍後，取得訊息類別中...", null, null, true, MaskType.Black))
            {
                MsgCategoryQueryString msgCategoryQueryString = new MsgCategoryQueryString()
                {
                    Token = loginManager.Items.Data.Token,
                    PlantCode = PlantSelectedItem.ID
                };
                this.managerResult = await this.msgCategoryManager.GetAsync(msgCategoryQueryString);
                if (this.managerResult.Success == false)
                {
                    await this.dialogService.DisplayAlertAsync("警告", "取得訊息類別失敗 : " + this.managerResult.Message, "確定");
                    return;
                }
                else if (this.msgCategoryManager.Items.IsSuccessful == false)
                {
                    await this.dialogService.DisplayAlertAsync("警告", $"取得訊息類別失敗 : {this.msgCategoryManager.Items.ErrMsg}", "確定");
                    return;
                }
            }
            // Reached only when both checks above passed, because each failure path returns.
            if (this.managerResult.Success == true && this.msgCategoryManager.Items.IsSuccessful == true)
            {
                foreach (XFLib.Models.Datum item3 in this.msgCategoryManager.Items.Data)
                {
                    AlertPickerItem = new MsgSubscriptionItem()
                    {
                        Name = item3.MsgCategoryName,
                        ID = item3.MsgCategoryCode
                    };
                    MsgCategorySource.Add(AlertPickerItem);
                }
            }
            // For example, 3 categories enable the picker, while 0 disable it and let
            // LoadSubscriptions search with an empty category code.
            if (MsgCategorySource.Count == 0)
            {
                MsgCategoryPickerEnable = false;
            }
            else
            {
                MsgCategoryPickerEnable = true;
            }
        }

        public async Task GetMsgCatetory()
        {
        }
        #endregion
    }
}
