// Stand-in for the app maker's XFLib library, written from the app's callers in src/.
using System;
using System.IO;

namespace XFLib.Helpers.Constants
{
    public static class XFLibGlobal
    {
        /// <summary>JSON body of the last request a manager POSTed (LoginPageViewModel uploads it as a log).</summary>
        public static string HTTPRequestPayload = "";

        /// <summary>Base address of the backend; each manager appends its route (its name without "Manager").</summary>
        public static string ApiBaseAddress = "https://rtpmsapi.example/api/";

        /// <summary>Folder of the managers' JSON files.</summary>
        public static string DataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "lanlaLor");
    }
}
