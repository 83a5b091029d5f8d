// Stand-in for Xamarin.Essentials.VersionTracking (the served Xamarin.Essentials throws on this platform),
// written from the app's caller LoginPageViewModel: Track() and CurrentVersion, the version of the running app,
// read from the assembly of Application.Current (the app project's <Version>).
using System.Reflection;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    public static class VersionTracking
    {
        static string currentVersion;

        public static void Track()
        {
            currentVersion = ReadAppVersion();
        }

        public static string CurrentVersion => currentVersion ?? ReadAppVersion();

        static string ReadAppVersion()
        {
            var assembly = Application.Current?.GetType().Assembly ?? Assembly.GetEntryAssembly();
            var informational = assembly?.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
            // The SDK may append "+<source revision>" to the informational version; the app version is the part before it.
            return informational?.Split('+')[0] ?? assembly?.GetName().Version?.ToString();
        }
    }
}
