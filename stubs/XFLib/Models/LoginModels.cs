// Stand-in for the app maker's XFLib library, written from the app's callers in src/.
using System;
using System.Collections.Generic;

namespace XFLib.Models
{
    public class LoginQueryString
    {
        public string Uid { get; set; }
        public string Pwd { get; set; }
        public string Token { get; set; }
        public Deviceinfo DeviceInfo { get; set; }
    }

    public class Deviceinfo
    {
        public string InstallationID { get; set; }
        public string Platform { get; set; }
        public string PNSBundleID { get; set; }
        public string PNSHandle { get; set; }
        public string TagBuiltIn { get; set; }
        public string TagCustom { get; set; }
    }

    public class LoginData
    {
        public string UID { get; set; }
        public string Token { get; set; }
        public string ErrMsg { get; set; }
        public string ErrCode { get; set; }
        public int UnreadMsgCount { get; set; }
        public List<Menu> menu { get; set; }
        public List<Msgsettinglist> MsgSettingList { get; set; }
    }

    public class Menu
    {
        public string Name { get; set; }
        public string Icon { get; set; }
        public string Link { get; set; }
        public List<Sub> Sub { get; set; }
    }

    public class Sub
    {
        public string Name { get; set; }
        public string Icon { get; set; }
        public string Link { get; set; }
    }

    public class Msgsettinglist
    {
        public string SiteCode { get; set; }
        public string SiteName { get; set; }
        public List<Plantlist> PlantList { get; set; }
    }

    public class Plantlist
    {
        public string PlantCode { get; set; }
        public string PlantName { get; set; }
    }

    public class LoginStatusQueryString
    {
        public string Uid { get; set; }
        public string Token { get; set; }
    }

    public class LoginStatusData
    {
        public bool IsTokenExpired { get; set; }
    }

    public class LogDataQueryString
    {
        public string HttpRequestLog { get; set; }
        public DateTime GetHandlerTime { get; set; }
        public string Handle { get; set; }
        public string LocalHandler { get; set; }
    }

    /// <summary>What the app keeps about the signed-in user (SystemStateManager's file).</summary>
    public class SystemState
    {
        public string Token { get; set; }
        public string Account { get; set; }
        public string Password { get; set; }
        public int UnreadMsgCount { get; set; }
    }

    /// <summary>A home-menu entry (MItemManager's file).</summary>
    public class MItem
    {
        public string Name { get; set; }
        public string BadgeItem { get; set; }
        public bool HasBadge { get; set; }
        public string ImageName { get; set; }
        public bool IsShow { get; set; }
        public int Order { get; set; }
        public string Link { get; set; }
    }

    /// <summary>Push handles; "" means not received yet (SplashPage waits while a handle is "").</summary>
    public class PSNHandle
    {
        public string Token { get; set; } = "";
        public bool HasGooglePlay { get; set; }
        public string BaiduChannelId { get; set; } = "";
        public string BaiduUserId { get; set; } = "";
    }
}
