/*
 * Backs the login screen: it checks the entered credentials, picks the push-notification platform
 * and handle, sends a login request, and then confirms the returned token with a separate status
 * query. Each failure stage shows an alert, blanks the account, password and unread count on the
 * system state, and saves the login store with its data set to null. On success it saves the
 * credentials and unread count, rebuilds and saves the menu list from the login response, and
 * resets navigation to the home menu. Navigating to the page reloads system state from file and
 * refreshes the version text.
 */
using lanlaLor.Helpers;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials;
using System.ComponentModel;
using PropertyChanged;
using Prism.Navigation;
using Prism.Commands;

using XFLib.Models;
using XFLib.Services;
using Prism.Services;
using Acr.UserDialogs;
using Newtonsoft.Json;

namespace lanlaLor.ViewModels
{
    /// <summary>
    /// The Fody attribute weaves PropertyChanged raising into every auto-property setter, so bound
    /// values such as VersionColor update the view without hand-written setters.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class LoginPageViewModel : INotifyPropertyChanged, INavigationAware
    {
        #region NotifyCommand 內容更新
        public string UserID { get; set; } = "";
        public string Password { get; set; } = "";
        /// <summary>
        /// Fixed 300-unit row height for the logo area, exposed for binding.
        /// </summary>
        public GridLength ShowLogoImageGridHeight { get; set; } = new GridLength(300);

        public DelegateCommand LoginCommand { get; set; }

        #endregion

        #region INotifyPropertyChanged / MVVM Property setting with IsBusy
        /// <summary>
        /// Declared so the class satisfies INotifyPropertyChanged; the woven setters raise it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        readonly INavigationService _navigationService;
        readonly IPageDialogService dialogService;
        readonly LoginManager loginManager;
        readonly MItemManager MItemManager;
        readonly SystemStateManager systemStateManager;
        readonly LoginStatusManager loginStatusManager;

        /// <summary>
        /// Holds the result of whichever manager call ran last; the login flow reuses it for the
        /// login and then the status query.
        /// </summary>
        ManagerResult managerResult;

        public LogDataManager LogDataManager { get; }

        public DelegateCommand EnableLogCommand { get; set; }

        /// <summary>
        /// Turns on the extra diagnostic upload after login; only EnableLogCommand sets it, and
        /// nothing here turns it off.
        /// </summary>
        public bool EnableLog { get; set; } = false;

        public bool GetPrivacy { get; set; }

        /// <summary>
        /// Despite its name, the login flow fills this with the serialized request, minus the
        /// password, so it can be shown.
        /// </summary>
        public string iOSAzureNotificationRegisterError { get; set; }
        public string iOSAzureNotificationHandle { get; set; }

        public string VersionInfo { get; set; }
        public Color VersionColor { get; set; } = Color.Black;

        public LoginPageViewModel(
            INavigationService navigationService,
            IPageDialogService dialogService,
            LoginManager loginManager,
            MItemManager MItemManager,
            SystemStateManager systemStateManager,
            LoginStatusManager loginStatusManager,
            SourceIPManager sourceIPManager,
            LogDataManager logDataManager
            )
        {
            _navigationService = navigationService;
            this.dialogService = dialogService;
            this.loginManager = loginManager;
            this.MItemManager = MItemManager;
            this.systemStateManager = systemStateManager;
            this.loginStatusManager = loginStatusManager;

            LogDataManager = logDataManager;

            // Seeded from NotificationHelp, then replaced two lines down by the stored handle
            // token.
            iOSAzureNotificationHandle = NotificationHelp.Token;

            iOSAzureNotificationRegisterError = "";

            iOSAzureNotificationHandle = MainHelper.PSNHandleManager.Items.Token;

            // Switching the version text to red gives visible confirmation that logging is now on.
            EnableLogCommand = new DelegateCommand(() =>
            {
                VersionColor = Color.Red;
                EnableLog = true;
            });

            LoginCommand = new DelegateCommand(LoginCommandExecute);
        }

        async void LoginCommandExecute()
        {
            // Blank or null fields stop here with an alert, before any token lookup or network
            // call.
            if (string.IsNullOrEmpty(UserID) || string.IsNullOrEmpty(Password))
            {
                await dialogService.DisplayAlertAsync("錯誤", "請輸入帳號與密碼", "確定");
                return;
            }

            string osToken = systemStateManager.Items.Token;

            // iOS always uses "apns"; any other platform uses "gcm" only when Google Play is
            // present and otherwise aborts before the spinner appears.
            string platform = "gcm";
            if (Device.RuntimePlatform == "iOS")
            {
                platform = "apns";
                osToken = MainHelper.PSNHandleManager.Items.Token;
            }
            else
            {
                if (MainHelper.PSNHandleManager.Items.HasGooglePlay)
                {
                    platform = "gcm";
                    osToken = MainHelper.PSNHandleManager.Items.Token;
                }
                else
                {
                    await dialogService.DisplayAlertAsync("錯誤", "該裝置沒有安裝 Google Play 服務軟體", "確定");
                    return;
                }
            }


            // Blocking spinner with a black mask and no cancel button; the finally block disposes
            // it on every exit from the try, including the early returns.
            var loading = UserDialogs.Instance.Loading("請稍後，系統登入驗證中...", null, null, true, MaskType.Black);

            try
            {
                // Saves the push handle store before the request is built from it.
                await MainHelper.PSNHandleManager.WriteToFileAsync();

                // 透過登入驗證取得使用者所有資訊
                LoginQueryString loginQueryString = new LoginQueryString
                {
                    Uid = UserID,
                    Pwd = Password,
                    Token = "",
                    DeviceInfo = new Deviceinfo
                    {
                        InstallationID = "",
                        Platform = platform,
                        PNSBundleID = "tw.com.dravolix.rtpms.rtpms",
                        PNSHandle = osToken,
                        TagBuiltIn = "",
                        TagCustom = "",
                    }
                };

                // Builds a copy with Pwd blanked, so the JSON placed in the bound property carries
                // the user ID and device info but never the password.
                var json = JsonConvert.SerializeObject(new LoginQueryString
                {
                    Uid = loginQueryString.Uid,
                    Pwd = "",
                    Token = loginQueryString.Token,
                    DeviceInfo = loginQueryString.DeviceInfo
                });

                iOSAzureNotificationRegisterError = json;

                // managerResult.Success reports whether the call itself succeeded; the checks
                // below then inspect the stored response in loginManager.Items.
                managerResult = await loginManager.GetAsync(loginQueryString);

                try
                {
                    // The log upload runs inside its own empty catch, so a failure in it never
                    // blocks or changes the login outcome.
                    if (EnableLog)
                    {
                        await LogDataManager.GetAsync(new LogDataQueryString
                        {
                            HttpRequestLog = XFLib.Helpers.Constants.XFLibGlobal.HTTPRequestPayload,
                            GetHandlerTime = DateTime.Now,
                            Handle = $"{NotificationHelp.Token} ({NotificationHelp.TokenGetTime})",
                            LocalHandler = MainHelper.PSNHandleManager.Items.Token ?? ""
                        });
                    }
                }
                catch { }

                // First of five ordered failure checks: call result, server IsSuccessful flag,
                // error inside Data, status call result, then token expiry. Each one resets the
                // same fields and returns.
                if (managerResult.Success == false)
                {
                    await dialogService.DisplayAlertAsync("錯誤1", "身分驗證失敗 :  " + managerResult.Message, "確定");

                    // login information
                    systemStateManager.Items.Account = "";
                    // These resets change systemStateManager only in memory; only the login store
                    // is written back here.
                    systemStateManager.Items.Password = "";
                    systemStateManager.Items.UnreadMsgCount = 0;

                    // Clearing Data before saving leaves no stale menu or token in the stored
                    // login file.
                    loginManager.Items.Data = null;
                    await loginManager.WriteToFileAsync();

                    return;
                }

                // 如果沒有登入驗證
                if (loginManager.Items.IsSuccessful == false)
                {
                    await dialogService.DisplayAlertAsync("錯誤2", "身分驗證失敗 : " + loginManager.Items.ErrMsg + "(" + loginManager.Items.ErrCode, "確定");

                    // login information
                    systemStateManager.Items.Account = "";
                    systemStateManager.Items.Password = "";
                    systemStateManager.Items.UnreadMsgCount = 0;

                    loginManager.Items.Data = null;
                    await loginManager.WriteToFileAsync();

                    return;
                }

                // 有登入驗證，但是有錯誤回覆
                if (loginManager.Items.Data.ErrMsg != null)
                {
                    // Reached only when IsSuccessful is true; a non-null ErrMsg inside Data still
                    // counts as a failure.
                    await dialogService.DisplayAlertAsync("錯誤3", "身分驗證失敗 : " + loginManager.Items.Data.ErrMsg + "(" + loginManager.Items.Data.ErrCode, "確定");

                    // login information
                    systemStateManager.Items.Account = "";
                    systemStateManager.Items.Password = "";
                    systemStateManager.Items.UnreadMsgCount = 0;

                    loginManager.Items.Data = null;
                    await loginManager.WriteToFileAsync();

                    return;
                }

                // token validation
                LoginStatusQueryString loginStatusQueryString = new LoginStatusQueryString
                {
                    Uid = loginManager.Items.Data.UID,
                    Token = loginManager.Items.Data.Token,
                };

                // Second round trip: asks the server whether the UID and token just issued are
                // valid.
                managerResult = await loginStatusManager.GetAsync(loginStatusQueryString);

                if (managerResult.Success == false)
                {
                    UserDialogs.Instance.Alert("身分驗證失敗 : " + managerResult.Message);

                    // login information
                    systemStateManager.Items.Account = "";
                    systemStateManager.Items.Password = "";
                    systemStateManager.Items.UnreadMsgCount = 0;

                    loginManager.Items.Data = null;
                    await loginManager.WriteToFileAsync();

                    return;
                }

                // IsTokenExpired
                if (loginStatusManager?.Items?.Data?.IsTokenExpired == true)
                {
                    UserDialogs.Instance.Alert("驗證存取權杖失敗");

                    // login information
                    systemStateManager.Items.Account = "";
                    systemStateManager.Items.Password = "";
                    systemStateManager.Items.UnreadMsgCount = 0;

                    loginManager.Items.Data = null;
                    await loginManager.WriteToFileAsync();

                    return;
                }
            }
            finally
            {
                loading?.Dispose();
            }

            // login information
            systemStateManager.Items.Account = UserID;
            systemStateManager.Items.Password = Password;
            systemStateManager.Items.UnreadMsgCount = loginManager.Items.Data.UnreadMsgCount;

            await systemStateManager.WriteToFileAsync();

            // The menu must be built and saved before navigation, since the home page follows
            // right after.
            await BuildMenuPageItems();

            // The leading slash gives an absolute Prism URI, which replaces the navigation stack
            // so Back does not return to login.
            await _navigationService.NavigateAsync("/MDPage/NaviPage/HomeMenuPage");
        }

        /// <summary>
        /// Rebuilds the menu from loginManager.Items.Data.menu. Top-level entries with an icon are
        /// added, and sub-entries are added after their parent whatever the parent's icon.
        /// </summary>
        async Task BuildMenuPageItems()
        {
            await MItemManager.ReadFromFileAsync();

            // The list read from file is cleared at once, so the saved menu always matches only
            // the latest login.
            MItemManager.Items.Clear();


            MItem m;
            // One counter runs across parents and children. Example: A with an icon and two subs,
            // then B without an icon and one sub, gives A=1, its subs 2 and 3, and B's sub 4, with
            // no number for B.
            int i = 1;
            foreach (XFLib.Models.Menu menu in loginManager.Items.Data.menu)
            {
                if (!string.IsNullOrEmpty(menu.Icon))
                {
                    m = new MItem { Name = menu.Name, BadgeItem = "", HasBadge = false, ImageName = menu.Icon, IsShow = true, Order = i++, Link = menu.Link };
                    // Four named entries keep their place and icon but lose their link.
                    if (m.Name == "訊息設定" || m.Name == "訊息列表" || m.Name == "仁武台麗朗廠" || m.Name == "環境監控")
                    {
                        m.Link = "";
                    }

                    MItemManager.Items.Add(m);
                }
                if (menu.Sub != null)
                {
                    foreach (Sub sub in menu.Sub)
                    {
                        m = new MItem { Name = sub.Name, BadgeItem = "", HasBadge = false, ImageName = sub.Icon, IsShow = true, Order = i++, Link = sub.Link };
                        MItemManager.Items.Add(m);
                    }
                }
            }
            // Saves the rebuilt list so the menu page can read it from file.
            await MItemManager.WriteToFileAsync();
        }
        #region INavigationAware
        public void OnNavigatedFrom(INavigationParameters parameters)
        {

        }

        /// <summary>
        /// async void: the file read is not awaited by Prism, so bindings may see old state
        /// briefly.
        /// </summary>
        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            await systemStateManager.ReadFromFileAsync();

            // Track records this launch's version; CurrentVersion then supplies the text shown on
            // the page.
            VersionTracking.Track();
            VersionInfo = VersionTracking.CurrentVersion;
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {

        }

        #endregion
    }
}
