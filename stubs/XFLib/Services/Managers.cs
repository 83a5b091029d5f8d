// Stand-in for the app maker's XFLib library, written from the app's callers in src/.
using System.Collections.Generic;
using XFLib.Models;

namespace XFLib.Services
{
    // Backend managers: GetAsync POSTs to XFLibGlobal.ApiBaseAddress + the name without "Manager".

    public class LoginManager : ManagerBase<LoginQueryString, ApiResponse<LoginData>>
    {
        // The next start (SplashPage) reads the login back from the file.
        protected override bool SavesAnswer => true;
    }

    public class LoginStatusManager : ManagerBase<LoginStatusQueryString, ApiResponse<LoginStatusData>> { }

    public class LogDataManager : ManagerBase<LogDataQueryString, ApiResponse<object>> { }

    /// <summary>Injected into LoginPageViewModel; none of its members is called.</summary>
    public class SourceIPManager { }

    public class MsgRecordGetManager : ManagerBase<object, ApiResponse<List<MsgRecordDatum>>> { }

    public class MsgRecordReadBatchManager : ManagerBase<MsgRecordReadBatchQueryString, ApiResponse<object>> { }

    public class MsgCategoryManager : ManagerBase<MsgCategoryQueryString, ApiResponse<List<Datum>>> { }

    public class MsgSubscriptionManager : ManagerBase<MsgSubscriptionQueryString, ApiResponse<List<MsgSubscriptionDatum>>>
    {
        // MsgCategorySubscriptionPage reads what MsgCategorySettingPage fetched from the file.
        protected override bool SavesAnswer => true;
    }

    public class MsgSubscriptionListManager : ManagerBase<MsgSubscriptionListQueryString, ApiResponse<List<Msgsettinglist>>>
    {
        protected override bool SavesAnswer => true;
    }

    /// <summary>Only its Items.ErrMsg is read; it is never called.</summary>
    public class MsgSubscriptionUpdateManager : ManagerBase<object, ApiResponse<object>> { }

    public class MsgUpdateSubBatchManager : ManagerBase<MsgUpdateSubBatchQueryString, ApiResponse<object>> { }

    /// <summary>PI point of a tag; its answer is the point itself.</summary>
    public class PITagManager : ManagerBase<PITagQueryString, PIPoint> { }

    public class PIInterpolatedDataManager : PIInterpolatedManagerBase<PIInterpolatedData> { }

    public class PIInterpolatedDataDigitalManager : PIInterpolatedManagerBase<PIInterpolatedDataDigital> { }

    // Managers kept only on the device.

    public class SystemStateManager : FileManager<SystemState> { }

    public class MItemManager : FileManager<List<MItem>> { }

    /// <summary>Push handles, filled by the platform's push services; Items exists from the start for them to fill.</summary>
    public class PSNHandleManager : FileManager<PSNHandle>
    {
        public PSNHandleManager()
        {
            Items = new PSNHandle();
        }
    }
}
