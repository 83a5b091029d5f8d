using XFLib.Services;

namespace lanlaLor.Helpers
{
    public static class MainHelper
    {
        /// <summary>
        /// The push handles, filled by the platform's push services and read from the start.
        /// </summary>
        public static PSNHandleManager PSNHandleManager { get; } = new PSNHandleManager();
    }
}
