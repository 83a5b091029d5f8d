using System.Threading.Tasks;
using Prism.Events;
using XFLib.Services;
using lanlaLor.Events;

namespace lanlaLor.Helpers
{
    public static class SystemStateManagerHelper
    {
        /// <summary>
        /// Adds the change to the saved unread message count, saves it and publishes the new count.
        /// </summary>
        public static async Task UpdateUnreadMsgCountAsync(SystemStateManager systemStateManager, int change, IEventAggregator eventAggregator)
        {
            await systemStateManager.ReadFromFileAsync();
            systemStateManager.Items.UnreadMsgCount += change;
            await systemStateManager.WriteToFileAsync();
            eventAggregator.GetEvent<UnreadMsgCountEvent>().Publish(systemStateManager.Items.UnreadMsgCount);
        }
    }
}
