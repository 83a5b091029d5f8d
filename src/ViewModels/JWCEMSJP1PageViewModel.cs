using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;//共通元件嚕
using System.Threading.Tasks;

using Xamarin.Forms;
using Prism.Navigation;
using XFLib.Services;
using lanlaLor.Models;
using Device = Xamarin.Forms.Device;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Net.Http;
using lanlaLor.Helpers;

namespace lanlaLor.ViewModels
{
    /// <summary>
    /// View model for the exhaust stack page. It loads six live readings on navigation and
    /// refreshes them every 30 seconds while the page is shown.
    /// </summary>
    public class JWCEMSJP1PageViewModel : INotifyPropertyChanged, INavigationAware, INavigatedAware
    {

        public event PropertyChangedEventHandler PropertyChanged;
        //計劃去回傳的數據集合
        ObservableCollection<LinkValue4> data = new ObservableCollection<LinkValue4>();
        public ObservableCollection<LinkValue4> Data { get { return data; } set { if (object.Equals(Data, value)) return; data = value; OnPropertyChanged(); } }

        //下列兩行用於被讀取的ai 與 di 的連結Tags
        string _aiTags;//模擬値
        /// <summary>
        /// Setters skip notification when the new value is ordinally equal, so bindings are not
        /// refreshed for unchanged text.
        /// </summary>
        public string aiTags { get { return _aiTags; } set { if (string.Equals(_aiTags, value, StringComparison.Ordinal)) return; _aiTags = value; OnPropertyChanged(); } }
        string _diTags;//數位値
        public string diTags { get { return _diTags; } set { if (string.Equals(_diTags, value, StringComparison.Ordinal)) return; _diTags = value; OnPropertyChanged(); } }

        string _JWCEMSJP1OPValue;
        public string JWCEMSJP1OPValue { get { return _JWCEMSJP1OPValue; } set { if (string.Equals(_JWCEMSJP1OPValue, value, StringComparison.Ordinal)) return; _JWCEMSJP1OPValue = value; OnPropertyChanged(); } }

        string _JWCEMSJP1TemperatureValue;
        public string JWCEMSJP1TemperatureValue { get { return _JWCEMSJP1TemperatureValue; } set { if (string.Equals(_JWCEMSJP1TemperatureValue, value, StringComparison.Ordinal)) return; _JWCEMSJP1TemperatureValue = value; OnPropertyChanged(); } }

        string _JWCEMSJP1FlowRateValue;
        public string JWCEMSJP1FlowRateValue { get { return _JWCEMSJP1FlowRateValue; } set { if (string.Equals(_JWCEMSJP1FlowRateValue, value, StringComparison.Ordinal)) return; _JWCEMSJP1FlowRateValue = value; OnPropertyChanged(); } }

        string _JWCEMSJP1SOxValue;
        public string JWCEMSJP1SOxValue { get { return _JWCEMSJP1SOxValue; } set { if (string.Equals(_JWCEMSJP1SOxValue, value, StringComparison.Ordinal)) return; _JWCEMSJP1SOxValue = value; OnPropertyChanged(); } }

        string _JWCEMSJP1NOxValue;
        public string JWCEMSJP1NOxValue { get { return _JWCEMSJP1NOxValue; } set { if (string.Equals(_JWCEMSJP1NOxValue, value, StringComparison.Ordinal)) return; _JWCEMSJP1NOxValue = value; OnPropertyChanged(); } }

        string _JWCEMSJP1O2Value;
        public string JWCEMSJP1O2Value { get { return _JWCEMSJP1O2Value; } set { if (string.Equals(_JWCEMSJP1O2Value, value, StringComparison.Ordinal)) return; _JWCEMSJP1O2Value = value; OnPropertyChanged(); } }

        string _JWCEMSJP1OPCount;
        public string JWCEMSJP1OPCount { get { return _JWCEMSJP1OPCount; } set { if (string.Equals(_JWCEMSJP1OPCount, value, StringComparison.Ordinal)) return; _JWCEMSJP1OPCount = value; OnPropertyChanged(); } }

        string _JWCEMSJP1TemperatureCount;
        public string JWCEMSJP1TemperatureCount { get { return _JWCEMSJP1TemperatureCount; } set { if (string.Equals(_JWCEMSJP1TemperatureCount, value, StringComparison.Ordinal)) return; _JWCEMSJP1TemperatureCount = value; OnPropertyChanged(); } }

        string _JWCEMSJP1FlowRateCount;
        public string JWCEMSJP1FlowRateCount { get { return _JWCEMSJP1FlowRateCount; } set { if (string.Equals(_JWCEMSJP1FlowRateCount, value, StringComparison.Ordinal)) return; _JWCEMSJP1FlowRateCount = value; OnPropertyChanged(); } }

        string _JWCEMSJP1SOxCount;
        public string JWCEMSJP1SOxCount { get { return _JWCEMSJP1SOxCount; } set { if (string.Equals(_JWCEMSJP1SOxCount, value, StringComparison.Ordinal)) return; _JWCEMSJP1SOxCount = value; OnPropertyChanged(); } }

        string _JWCEMSJP1NOxCount;
        public string JWCEMSJP1NOxCount { get { return _JWCEMSJP1NOxCount; } set { if (string.Equals(_JWCEMSJP1NOxCount, value, StringComparison.Ordinal)) return; _JWCEMSJP1NOxCount = value; OnPropertyChanged(); } }

        string _JWCEMSJP1O2Count;
        public string JWCEMSJP1O2Count { get { return _JWCEMSJP1O2Count; } set { if (string.Equals(_JWCEMSJP1O2Count, value, StringComparison.Ordinal)) return; _JWCEMSJP1O2Count = value; OnPropertyChanged(); } }

        List<PITag> _aiJsonDataCollection;//模擬値
        public List<PITag> aiJsonDataCollection { get { return _aiJsonDataCollection; } set { if (Equals(_aiJsonDataCollection, value)) return; _aiJsonDataCollection = value; OnPropertyChanged(); } }

        List<PITag> _diJsonDataCollection;//數位値
        public List<PITag> diJsonDataCollection { get { return _diJsonDataCollection; } set { if (Equals(_diJsonDataCollection, value)) return; _diJsonDataCollection = value; OnPropertyChanged(); } }

        double _Jarr1;
        /// <summary>
        /// Exact comparison is used here, so any change in the double raises a notification.
        /// </summary>
        public double Jarr1 { get { return _Jarr1; } set { if (_Jarr1 == value) return; _Jarr1 = value; OnPropertyChanged(); } }

        string _Jarr2;
        public string Jarr2 { get { return _Jarr2; } set { if (string.Equals(_Jarr2, value, StringComparison.Ordinal)) return; _Jarr2 = value; OnPropertyChanged(); } }

        string _Jarr3;
        public string Jarr3 { get { return _Jarr3; } set { if (string.Equals(_Jarr3, value, StringComparison.Ordinal)) return; _Jarr3 = value; OnPropertyChanged(); } }

        string _Jarr4;
        public string Jarr4 { get { return _Jarr4; } set { if (string.Equals(_Jarr4, value, StringComparison.Ordinal)) return; _Jarr4 = value; OnPropertyChanged(); } }

        double _Jarr5;
        public double Jarr5 { get { return _Jarr5; } set { if (_Jarr5 == value) return; _Jarr5 = value; OnPropertyChanged(); } }

        string _Jarr6;
        public string Jarr6 { get { return _Jarr6; } set { if (string.Equals(_Jarr6, value, StringComparison.Ordinal)) return; _Jarr6 = value; OnPropertyChanged(); } }

        string _Jarr7;
        public string Jarr7 { get { return _Jarr7; } set { if (string.Equals(_Jarr7, value, StringComparison.Ordinal)) return; _Jarr7 = value; OnPropertyChanged(); } }

        string _Jarr8;
        public string Jarr8 { get { return _Jarr8; } set { if (string.Equals(_Jarr8, value, StringComparison.Ordinal)) return; _Jarr8 = value; OnPropertyChanged(); } }

        bool _IsRunning1;
        public bool IsRunning1 { get { return _IsRunning1; } set { if (_IsRunning1 == value) return; _IsRunning1 = value; OnPropertyChanged(); } }

        bool _IsRunning2;
        public bool IsRunning2 { get { return _IsRunning2; } set { if (_IsRunning2 == value) return; _IsRunning2 = value; OnPropertyChanged(); } }

        StoppableTimer _timerScheduled;
        private StoppableTimer timerScheduled { get { return _timerScheduled; } set { if (Equals(_timerScheduled, value)) return; _timerScheduled = value; OnPropertyChanged(); } }

        private readonly INavigationService navigationService;

        public JWCEMSJP1PageViewModel(INavigationService navigationService)
        {
            this.navigationService = navigationService;
        }

        /// <summary>
        /// Stops polling while the page is not shown. OnNavigatedTo restarts it.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            timerScheduled.Stop();
        }

        /// <summary>
        /// The first load starts immediately, then the timer repeats every 30 seconds. On a later
        /// return to the page the existing timer is restarted rather than replaced, so only one
        /// timer polls at a time.
        /// </summary>
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            setAsyncData().OnFailure(() => { IsRunning1 = false; IsRunning2 = true; });
            if (timerScheduled == null)
            {
                timerScheduled = new StoppableTimer(TimeSpan.FromSeconds(30), () =>
               {
                   // The setters raise PropertyChanged for bound views, so the refresh is
                   // marshalled onto the main thread.
                   Device.BeginInvokeOnMainThread(() =>
                  {
                      reSetAsyncData();

                  });
               });
                timerScheduled.Start();
            }
            else
            {
                timerScheduled.Stop();
                timerScheduled.Start();
            }
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {


        }

        async Task setAsyncData()
        {
            // IsRunning1 drives the busy indicator and IsRunning2 the content. Only this first
            // load toggles them, so the 30-second refreshes update values without showing the
            // indicator again.
            IsRunning1 = true;
            IsRunning2 = false;
            string JWCEMSJP1OPTag = "[ { \"server\": \"JWRTPMS\",\"tag\": \"JUT-CEMS-JP1-OPACITY-PV\"} ]";
            string JWCEMSJP1TemperatureTag = "[ { \"server\": \"JWRTPMS\",\"tag\": \"JUT-CEMS-JP1-TEMP-PV\"} ]";
            string JWCEMSJP1FlowRateTag = "[ { \"server\": \"JWRTPMS\",\"tag\": \"JUT-CEMS-JP1-FLOW-PV\"} ]";
            string JWCEMSJP1SOxTag = "[ { \"server\": \"JWRTPMS\",\"tag\": \"JUT-CEMS-JP1-SOx-PV\"} ]";
            string JWCEMSJP1NOxTag = "[ { \"server\": \"JWRTPMS\",\"tag\": \"JUT-CEMS-JP1-NOx-PV\"} ]";
            string JWCEMSJP1O2Tag = "[ { \"server\": \"JWRTPMS\",\"tag\": \"JUT-CEMS-JP1-O2-PV\"} ]";

            // The awaits run one after another, so the six tags are fetched sequentially.
            List<string> JWCEMSJP1OPValueAndCount = await getAsyncData(JWCEMSJP1OPTag);
            List<string> JWCEMSJP1TemperatureValueAndCount = await getAsyncData(JWCEMSJP1TemperatureTag);
            List<string> JWCEMSJP1FlowRateValueAndCount = await getAsyncData(JWCEMSJP1FlowRateTag);
            List<string> JWCEMSJP1SOxValueAndCount = await getAsyncData(JWCEMSJP1SOxTag);
            List<string> JWCEMSJP1NOxValueAndCount = await getAsyncData(JWCEMSJP1NOxTag);
            List<string> JWCEMSJP1O2ValueAndCount = await getAsyncData(JWCEMSJP1O2Tag);


            Task.WaitAll();

            // Index 0 is the value and index 1 is the count, which is not used here. The unit
            // suffix is appended to status words as well, e.g. "Bad %".
            JWCEMSJP1OPValue = JWCEMSJP1OPValueAndCount[0] + " %";                            //JWCEMSJP1OPValue
            JWCEMSJP1TemperatureValue = JWCEMSJP1TemperatureValueAndCount[0] + " ℃";          //JWCEMSJP1TemperatureValue
            JWCEMSJP1FlowRateValue = JWCEMSJP1FlowRateValueAndCount[0] + " Nm3/hr";           //JWCEMSJP1FlowRateValue
            JWCEMSJP1SOxValue = JWCEMSJP1SOxValueAndCount[0] + " PPM";                        //JWCEMSJP1SOxValue
            JWCEMSJP1NOxValue = JWCEMSJP1NOxValueAndCount[0] + " PPM";                        //JWCEMSJP1NOxValue
            JWCEMSJP1O2Value = JWCEMSJP1O2ValueAndCount[0] + " %";                         //JWCEMSJP1O2Value

            IsRunning1 = false;
            IsRunning2 = true;
        }

        /// <summary>
        /// Refresh path called by the timer. It re-reads the same six tags as setAsyncData but
        /// leaves the busy flags untouched.
        /// </summary>
        async Task reSetAsyncData()
        {

            string JWCEMSJP1OPTag = "[ { \"server\": \"JWRTPMS\",\"tag\": \"JUT-CEMS-JP1-OPACITY-PV\"} ]";
            string JWCEMSJP1TemperatureTag = "[ { \"server\": \"JWRTPMS\",\"tag\": \"JUT-CEMS-JP1-TEMP-PV\"} ]";
            string JWCEMSJP1FlowRateTag = "[ { \"server\": \"JWRTPMS\",\"tag\": \"JUT-CEMS-JP1-FLOW-PV\"} ]";
            string JWCEMSJP1SOxTag = "[ { \"server\": \"JWRTPMS\",\"tag\": \"JUT-CEMS-JP1-SOx-PV\"} ]";
            string JWCEMSJP1NOxTag = "[ { \"server\": \"JWRTPMS\",\"tag\": \"JUT-CEMS-JP1-NOx-PV\"} ]";
            string JWCEMSJP1O2Tag = "[ { \"server\": \"JWRTPMS\",\"tag\": \"JUT-CEMS-JP1-O2-PV\"} ]";

            List<string> JWCEMSJP1OPValueAndCount = await getAsyncData(JWCEMSJP1OPTag);
            List<string> JWCEMSJP1TemperatureValueAndCount = await getAsyncData(JWCEMSJP1TemperatureTag);
            List<string> JWCEMSJP1FlowRateValueAndCount = await getAsyncData(JWCEMSJP1FlowRateTag);
            List<string> JWCEMSJP1SOxValueAndCount = await getAsyncData(JWCEMSJP1SOxTag);
            List<string> JWCEMSJP1NOxValueAndCount = await getAsyncData(JWCEMSJP1NOxTag);
            List<string> JWCEMSJP1O2ValueAndCount = await getAsyncData(JWCEMSJP1O2Tag);

            Task.WaitAll();

            JWCEMSJP1OPValue = JWCEMSJP1OPValueAndCount[0] + " %";                    //JWCEMSJP1OPValue
            JWCEMSJP1TemperatureValue = JWCEMSJP1TemperatureValueAndCount[0] + " ℃";     //JWCEMSJP1TemperatureValue
            JWCEMSJP1FlowRateValue = JWCEMSJP1FlowRateValueAndCount[0] + " Nm3/hr";    //JWCEMSJP1FlowRateValue
            JWCEMSJP1SOxValue = JWCEMSJP1SOxValueAndCount[0] + " PPM";                    //JWCEMSJP1SOxValue
            JWCEMSJP1NOxValue = JWCEMSJP1NOxValueAndCount[0] + " PPM";                    //JWCEMSJP1NOxValue
            JWCEMSJP1O2Value = JWCEMSJP1O2ValueAndCount[0] + " %";                  //JWCEMSJP1O2Value

        }

        /// <summary>
        /// Reads the current reading for the tags in tagInformation, a JSON array of {server, tag}
        /// objects. It returns [value, count]: value is either a two-decimal number or a status
        /// word, and count is always "0".
        /// </summary>
        async Task<List<string>> getAsyncData(string tagInformation)
        {

            bool result;

            // Errors other than HttpRequestException, such as malformed JSON or a missing Links or
            // Value field, propagate to the caller. The assignments in the caller then do not run.
            try
            {
                // The JSON keys "server" and "tag" must match the PITag members used below, or
                // they deserialize as null and the URL is malformed.
                aiJsonDataCollection = JsonConvert.DeserializeObject<List<PITag>>(tagInformation);
                string value = "", count = "";
                List<string> valueAndCount = new List<string>();

                var handler = new HttpClientHandler();
                // A new client is created for each call and disposed on exit, so nothing is shared
                // between refreshes.
                using (var client = new HttpClient(handler))
                {
                    // value and count are overwritten on each pass, so with several tags the
                    // result reflects the last tag processed. Every caller passes a one-element
                    // array, so the result belongs to that tag.
                    for (int i = 0; i < aiJsonDataCollection.Count; i++)
                    {
                        try
                        {
                            // The point path is "\\server\tag"; the C# literal "\\\\" yields two
                            // backslashes. For server JWRTPMS and tag JUT-CEMS-JP1-O2-PV the query
                            // becomes path=\\JWRTPMS\JUT-CEMS-JP1-O2-PV.
                            string tagUrl = "https://pivision.example/piwebapi/points?path=\\\\" + aiJsonDataCollection[i].server + "\\" + aiJsonDataCollection[i].tag;

                            // The header sits on DefaultRequestHeaders, so both requests for a tag
                            // carry Basic authentication.
                            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", "<BASIC_AUTH_CREDENTIALS>");//Authorization AD的帳密

                            var response = await client.GetAsync(tagUrl);
                            // A non-2xx status throws HttpRequestException, which the catch below
                            // swallows. That tag then keeps its previous value, "" if none, and
                            // the page shows only the unit, e.g. " %".
                            response.EnsureSuccessStatusCode(); // 設置http status code是不是200~299
                            var contents = await response.Content.ReadAsStringAsync();

                            // The first response describes the point, and its Links.Value URL is
                            // where the current reading lives. A second request follows, so each
                            // tag costs two round trips.
                            var Obj1 = JObject.Parse(contents);//上面響應的內容存進obj

                            string invokeUrl = Obj1["Links"]["Value"].ToString();//將tag的web讀進invokeUrl

                            var response1 = await client.GetAsync(invokeUrl);
                            response1.EnsureSuccessStatusCode(); // 設置http status code是不是200~299

                            var contents1 = await response1.Content.ReadAsStringAsync();

                            var Obj2 = JObject.Parse(contents1);
                            //----下結果值判斷----
                            double JsonResult;
                            // A numeric reading parses here. When it does not, Value is an object
                            // whose Name is a status word, and the checks below look for it.
                            result = double.TryParse(Obj2["Value"].ToString(), out JsonResult);
                            if (result == true)
                            {
                                // Jarr1 and Jarr2 hold the last numeric reading and its timestamp.
                                // Jarr2 is also updated for status readings.
                                Jarr1 = System.Convert.ToDouble(Obj2["Value"]);
                                Jarr2 = System.Convert.ToString(Obj2["Timestamp"]);
                                // Numeric readings are shown to two decimals, e.g. 12.3456 becomes
                                // "12.35".
                                value = Jarr1.ToString("0.00");
                                count = "0";
                                continue;
                            }
                            else
                            {
                                // Each status branch copies the status word as the displayed value
                                // and ends the pass with continue. A Name not listed here leaves
                                // value as it was, which is "" for the first tag.
                                if (System.Convert.ToString(Obj2["Value"]["Name"]) == "Bad")
                                {
                                    Jarr2 = System.Convert.ToString(Obj2["Timestamp"]);
                                    value = "Bad";
                                    count = "0";
                                    continue;
                                }
                                if (System.Convert.ToString(Obj2["Value"]["Name"]) == "Scan Off")
                                {
                                    Jarr2 = System.Convert.ToString(Obj2["Timestamp"]);
                                    value = "Scan Off";
                                    count = "0";
                                    continue;
                                }
                                if (System.Convert.ToString(Obj2["Value"]["Name"]) == "Configure")
                                {
                                    Jarr2 = System.Convert.ToString(Obj2["Timestamp"]);
                                    value = "Configure";
                                    count = "0";
                                    continue;
                                }
                                if (System.Convert.ToString(Obj2["Value"]["Name"]) == "No Data")
                                {
                                    Jarr2 = System.Convert.ToString(Obj2["Timestamp"]);
                                    value = "No Data";
                                    count = "0";
                                    continue;
                                }
                                if (System.Convert.ToString(Obj2["Value"]["Name"]) == "I/O Timeout")
                                {
                                    Jarr2 = System.Convert.ToString(Obj2["Timestamp"]);
                                    value = "I/O Timeout";
                                    count = "0";
                                    continue;
                                }
                                if (System.Convert.ToString(Obj2["Value"]["Name"]) == "Failed")
                                {
                                    Jarr2 = System.Convert.ToString(Obj2["Timestamp"]);
                                    value = "Failed";
                                    count = "0";
                                    continue;
                                }
                                if (System.Convert.ToString(Obj2["Value"]["Name"]) == "Error")
                                {
                                    Jarr2 = System.Convert.ToString(Obj2["Timestamp"]);
                                    value = "Error";
                                    count = "0";
                                    continue;
                                }
                                if (System.Convert.ToString(Obj2["Value"]["Name"]) == "Intf Shut")
                                {
                                    Jarr2 = System.Convert.ToString(Obj2["Timestamp"]);
                                    value = "Intf Shut";
                                    count = "0";
                                    continue;
                                }
                                if (System.Convert.ToString(Obj2["Value"]["Name"]) == "snapfix")
                                {
                                    Jarr2 = System.Convert.ToString(Obj2["Timestamp"]);
                                    value = "snapfix";
                                    count = "0";
                                    continue;
                                }
                                if (System.Convert.ToString(Obj2["Value"]["Name"]) == "Pt Created")
                                {
                                    Jarr2 = System.Convert.ToString(Obj2["Timestamp"]);
                                    // Only "Pt Created" and "Not Connect" add an entry to Data,
                                    // keyed by the WebId from the first response. Nothing in this
                                    // class removes entries, so they accumulate across refreshes.
                                    Data.Add(new LinkValue4{ Value = "Pt Created", Count = 0, ColumnSpan = 0, WebID = Obj1["WebId"].ToString()});
                                    value = "Pt Created";
                                    count = "0";
                                    continue;
                                }
                                if (System.Convert.ToString(Obj2["Value"]["Name"]) == "Not Connect")
                                {
                                    Jarr2 = System.Convert.ToString(Obj2["Timestamp"]);
                                    Data.Add(new LinkValue4{ Value = "Not Connect", Count = 0, ColumnSpan = 0, WebID = Obj1["WebId"].ToString()});
                                    value = "Not Connect";
                                    count = "0";
                                    continue;
                                }
                                if (System.Convert.ToString(Obj2["Value"]["Name"]) == "Arc Off-line")
                                {
                                    Jarr2 = System.Convert.ToString(Obj2["Timestamp"]);
                                    value = "Arc Off-line";
                                    count = "0";
                                    continue;
                                }
                                if (System.Convert.ToString(Obj2["Value"]["Name"]) == "Comm Fail")
                                {
                                    Jarr2 = System.Convert.ToString(Obj2["Timestamp"]);
                                    value = "Comm Fail";
                                    count = "0";
                                    continue;
                                }
                                if (System.Convert.ToString(Obj2["Value"]["Name"]) == "Bad Input")
                                {
                                    Jarr2 = System.Convert.ToString(Obj2["Timestamp"]);
                                    value = "Bad Input";
                                    count = "0";
                                    continue;
                                }
                                if (System.Convert.ToString(Obj2["Value"]["Name"]) == "No Result")
                                {
                                    Jarr2 = System.Convert.ToString(Obj2["Timestamp"]);
                                    value = "No Result";
                                    count = "0";
                                }
                            }
                        }
                        catch (HttpRequestException)
                        {
                        }
                    }

                }
                valueAndCount.Add(value);
                valueAndCount.Add(count);

                return valueAndCount;
            }
            catch (Exception e) { throw; }
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PropertyChanged.Fody", "3.2.9.0")]
        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // The handler is copied to a local first, so a subscriber removed between the null
            // check and the call cannot cause a null invocation.
            PropertyChangedEventHandler propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, eventArgs);
            }
        }

    }
}
