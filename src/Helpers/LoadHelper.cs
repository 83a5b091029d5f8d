using System;
using System.Threading.Tasks;

namespace lanlaLor.Helpers
{
    public static class LoadHelper
    {
        /// <summary>
        /// For a load that a page starts without awaiting it: runs loadFailed on the calling thread
        /// when the load throws, so the page can take its busy indicator down.
        /// </summary>
        public static async void OnFailure(this Task load, Action loadFailed)
        {
            try
            {
                await load;
            }
            catch (Exception)
            {
                loadFailed();
            }
        }
    }
}
