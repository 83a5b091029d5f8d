/*
 * Once the splash page is navigated to, it loads saved login and system state, then polls every
 * 200 ms on a background task until push-notification handles exist. On iOS it waits for the
 * device token. On other platforms it waits for the token when Google Play is present, then for
 * both Baidu IDs. The handles are saved and DoProcessing routes the app. Without saved login data
 * it goes to the login page. Otherwise it verifies the stored UID and token, and opens the home
 * menu only when the check succeeds and the token is not expired.
 */
using Acr.UserDialogs;
using PropertyChanged;

using Prism.Navigation;

using System.Threading.Tasks;

using Xamarin.Essentials;
using Xamarin.Forms;

using XFLib.Models;
using XFLib.Services;

namespace lanlaLor.ViewModels
{
    /// <summary>
    /// The attribute adds property-change notifications, so a page bound to WaitForPSNHandleMessage
    /// shows each waiting stage as the text changes.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class SplashPageViewModel : INavigatedAware, INavigationAware
    {
        private readonly INavigationService _navigationService;

        private readonly LoginManager loginManager;
        private readonly LoginStatusManager loginStatusManager;
        private readonly SystemStateManager systemStateManager;

        public string WaitForPSNHandleMessage { get; set; }

        /// <summary>
        /// Holds the latest login-status result and is replaced on each check in DoProcessing.
        /// </summary>
        private ManagerResult managerResult = new ManagerResult();

        public SplashPageViewModel(
            INavigationService navigationService,

            LoginManager loginManager,
            LoginStatusManager loginStatusManager,
            SystemStateManager systemStateManager

            )
        {
            _navigationService = navigationService;

            this.loginManager = loginManager;
            this.loginStatusManager = loginStatusManager;
            this.systemStateManager = systemStateManager;
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            WaitForPSNHandleMessage = "等候推播權杖中，請稍後...";

            await loginManager.ReadFromFileAsync();           //  讀取檔案存檔，供啟始下一步
            await systemStateManager.ReadFromFileAsync();     //  讀取檔案存檔，供啟始下一步

            // Each loop ends only when the awaited fields are filled in, so the splash page stays
            // until the push services report back.
            await Task.Run(async () =>                        //  等候推播回傳
            {
                if (Xamarin.Forms.Device.RuntimePlatform == Device.iOS)
                {
                    do
                    {
                        await Task.Delay(200);
                    } while (lanlaLor.Helpers.MainHelper.PSNHandleManager.Items.Token == "");
                }
                else
                {
                    // Without Google Play the token wait is skipped and only the Baidu IDs are
                    // awaited; with it, the token comes first, then the Baidu IDs.
                    if (lanlaLor.Helpers.MainHelper.PSNHandleManager.Items.HasGooglePlay)
                    {
                        //  擁有GooglePlay 服務
                        do
                        {
                            await Task.Delay(200);
                        } while (lanlaLor.Helpers.MainHelper.PSNHandleManager.Items.Token == "");
                    }

                    //  百度推播
                    WaitForPSNHandleMessage = "等候 百度推播 權杖中，請稍後...";
                    // The loop keeps going while either the channel ID or the user ID is still
                    // empty, so both must arrive.
                    do
                    {
                        await Task.Delay(200);
                    } while (lanlaLor.Helpers.MainHelper.PSNHandleManager.Items.BaiduChannelId == "" ||
                             lanlaLor.Helpers.MainHelper.PSNHandleManager.Items.BaiduUserId == "");
                }

                // The handles are saved before the message is cleared and before DoProcessing
                // runs.
                await lanlaLor.Helpers.MainHelper.PSNHandleManager.WriteToFileAsync();
                WaitForPSNHandleMessage = "";             //  百度ID 產生
            });

            DoProcessing();
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }

        public async void DoProcessing()
        {
            await lanlaLor.Helpers.MainHelper.PSNHandleManager.WriteToFileAsync();

            // Without saved login data there is no UID or token to verify, so the app goes
            // straight to the login page.
            if (loginManager.Items.Data == null)
            {
                await _navigationService.NavigateAsync("/LoginPage");
            }
            else
            {
                // The loading dialog closes when this block exits, which comes after whichever
                // navigation the branches below start.
                using (UserDialogs.Instance.Loading("請稍後，登入驗證中...", null, null, true, MaskType.Black))
                {
                    LoginStatusQueryString queryString = new LoginStatusQueryString
                    {
                        Uid = loginManager.Items.Data.UID,
                        Token = loginManager.Items.Data.Token,
                    };

                    managerResult = await loginStatusManager.GetAsync(queryString);

                    // A failed request leads to the login page, as an expired token does below,
                    // and the notification-launch flag is cleared.
                    if (!managerResult.Success)
                    {
                        await _navigationService.NavigateAsync("/LoginPage");
                        NotificationHelp.LaunchFromNotification = false;
                    }
                    else if (loginStatusManager?.Items?.Data?.IsTokenExpired == false)
                    {
                        // The flag is cleared before navigating, so only this launch opens the
                        // alert message page.
                        if (NotificationHelp.LaunchFromNotification)
                        {
                            NotificationHelp.LaunchFromNotification = false;
                            await _navigationService.NavigateAsync("/MDPage/NaviPage/HomeMenuPage?Page=AlertMessagePage");
                        }
                        else
                        {
                            await _navigationService.NavigateAsync("/MDPage/NaviPage/HomeMenuPage");
                        }
                    }
                    else
                    {
                        await _navigationService.NavigateAsync("/LoginPage");
                        NotificationHelp.LaunchFromNotification = false;
                    }
                }
            }
        }
    }
}
