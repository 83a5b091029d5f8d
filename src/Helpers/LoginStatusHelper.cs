using System.Threading.Tasks;
using Prism.Events;
using Prism.Services;
using XFLib.Models;
using XFLib.Services;

namespace lanlaLor.Helpers
{
    public static class LoginStatusHelper
    {
        /// <summary>
        /// Asks the server whether the saved login still holds, as the start does. True when the user
        /// must log in again: no saved login, a failed query, or an expired token.
        /// </summary>
        public static async Task<bool> CheckLoginStatusAsync(LoginManager loginManager, LoginStatusManager loginStatusManager,
            IPageDialogService dialogService, IEventAggregator eventAggregator, SystemStateManager systemStateManager)
        {
            await loginManager.ReadFromFileAsync();
            if (loginManager.Items.Data == null)
            {
                return true;
            }

            LoginStatusQueryString queryString = new LoginStatusQueryString
            {
                Uid = loginManager.Items.Data.UID,
                Token = loginManager.Items.Data.Token,
            };

            ManagerResult managerResult = await loginStatusManager.GetAsync(queryString);
            if (!managerResult.Success)
            {
                return true;
            }
            return loginStatusManager.Items?.Data?.IsTokenExpired != false;
        }
    }
}
