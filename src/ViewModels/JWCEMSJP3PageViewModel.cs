using Acr.UserDialogs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Navigation;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Collections.ObjectModel;
using lanlaLor.Models;
using XFLib.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Threading;
using lanlaLor.Helpers;

namespace lanlaLor.ViewModels
{
    using System.ComponentModel;
    /// <summary>
    /// View model for one stack's monitor screen. It reads six historian points and exposes each as
    /// a display string with its unit appended.
    /// </summary>
    public class JWCEMSJP3PageViewModel : INotifyPropertyChanged, INavigationAware
    {

        #region ===<各參數>===
        private readonly INavigationService navigationService;
        /// <summary>
        /// Items are added only for the "Pt Created" and "Not Connect" statuses, including on timed
        /// refreshes. This class never removes items.
        /// </summary>
        ObservableCollection<LinkValue4> data = new ObservableCollection<LinkValue4>();
        /// <summary>
        /// Equals here compares references, so assigning the same collection instance raises no
        /// change event.
        /// </summary>
        public ObservableCollection<LinkValue4> Data { get { return data; } set { if (Equals(Data, value)) return; data = value; OnPropertyChanged(new PropertyChangedEventArgs(nameof(Data))); } }

        private string _aiTags = "";

        public string aiTags
        {
            get => _aiTags;
            set
            {
                // An ordinal compare skips the event when the text is unchanged, so a refresh that
                // returns the same reading does not notify the bindings. Every string property
                // below follows this pattern.
                if (string.Equals(_aiTags, value, StringComparison.Ordinal))
                    return;
                _aiTags = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(aiTags)));
            }
        }

        private string _diTags = "";

        public string diTags
        {
            get => _diTags;
            set
            {
                if (string.Equals(_diTags, value, StringComparison.Ordinal))
                    return;
                _diTags = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(diTags)));
            }
        }

        private string _jwcemsjp3opValue = "";

        public string JWCEMSJP3OPValue
        {
            get => _jwcemsjp3opValue;
            set
            {
                if (string.Equals(_jwcemsjp3opValue, value, StringComparison.Ordinal))
                    return;
                _jwcemsjp3opValue = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(JWCEMSJP3OPValue)));
            }
        }

        private string _jwcemsjp3tempValue = "";
        public string JWCEMSJP3TemperatureValue
        {
            get => _jwcemsjp3tempValue;
            set
            {
                if (string.Equals(_jwcemsjp3tempValue, value, StringComparison.Ordinal))
                    return;
                _jwcemsjp3tempValue = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(JWCEMSJP3TemperatureValue)));
            }
        }

        private string _jwcemsjp3FlowRateValue = "";
        public string JWCEMSJP3FlowRateValue
        {
            get => _jwcemsjp3FlowRateValue;
            set
            {
                if (string.Equals(_jwcemsjp3FlowRateValue, value, StringComparison.Ordinal))
                    return;
                _jwcemsjp3FlowRateValue = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(JWCEMSJP3FlowRateValue)));
            }
        }

        private string _jwcemsjp3SOxValue = "";
        public string JWCEMSJP3SOxValue
        {
            get => _jwcemsjp3SOxValue;
            set
            {
                if (string.Equals(_jwcemsjp3SOxValue, value, StringComparison.Ordinal))
                    return;
                _jwcemsjp3SOxValue = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(JWCEMSJP3SOxValue)));
            }
        }

        private string _jwcemsjp3NOxValue = "";
        public string JWCEMSJP3NOxValue
        {
            get => _jwcemsjp3NOxValue;
            set
            {
                if (string.Equals(_jwcemsjp3NOxValue, value, StringComparison.Ordinal))
                    return;
                _jwcemsjp3NOxValue = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(JWCEMSJP3NOxValue)));
            }
        }

        private string _jwcemsjp3O2Value = "";
        public string JWCEMSJP3O2Value
        {
            get => _jwcemsjp3O2Value;
            set
            {
                if (string.Equals(_jwcemsjp3O2Value, value, StringComparison.Ordinal))
                    return;
                _jwcemsjp3O2Value = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(JWCEMSJP3O2Value)));
            }
        }

        private string _jwcemsjp3OPCount = "";
        public string JWCEMSJP3OPCount
        {
            get => _jwcemsjp3OPCount;
            set
            {
                if (string.Equals(_jwcemsjp3OPCount, value, StringComparison.Ordinal))
                    return;
                _jwcemsjp3OPCount = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(JWCEMSJP3OPCount)));
            }
        }

        private string _jwcemsjp3tempCount = "";
        public string JWCEMSJP3TemperatureCount
        {
            get => _jwcemsjp3tempCount;
            set
            {
                if (string.Equals(_jwcemsjp3tempCount, value, StringComparison.Ordinal))
                    return;
                _jwcemsjp3tempCount = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(JWCEMSJP3TemperatureCount)));
            }
        }

        private string _jwcemsjp3FlowRateCount = "";
        public string JWCEMSJP3FlowRateCount
        {
            get => _jwcemsjp3FlowRateCount;
            set
            {
                if (string.Equals(_jwcemsjp3FlowRateCount, value, StringComparison.Ordinal))
                    return;
                _jwcemsjp3FlowRateCount = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(JWCEMSJP3FlowRateCount)));
            }
        }

        private string _jwcemsjp3SOxCount = "";
        public string JWCEMSJP3SOxCount
        {
            get => _jwcemsjp3SOxCount;
            set
            {
                if (string.Equals(_jwcemsjp3SOxCount, value, StringComparison.Ordinal))
                    return;
                _jwcemsjp3SOxCount = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(JWCEMSJP3SOxCount)));
            }
        }

        private string _jwcemsjp3NOxCount = "";
        public string JWCEMSJP3NOxCount
        {
            get => _jwcemsjp3NOxCount;
            set
            {
                if (string.Equals(_jwcemsjp3NOxCount, value, StringComparison.Ordinal))
                    return;
                _jwcemsjp3NOxCount = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(JWCEMSJP3NOxCount)));
            }
        }

        private string _jwcemsjp3O2Count = "";
        public string JWCEMSJP3O2Count
        {
            get => _jwcemsjp3O2Count;
            set
            {
                if (string.Equals(_jwcemsjp3O2Count, value, StringComparison.Ordinal))
                    return;
                _jwcemsjp3O2Count = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(JWCEMSJP3O2Count)));
            }
        }

        /// <summary>
        /// Every getAsyncData call replaces this list with the parsed tag list, and the request
        /// loop reads from it across awaits. That is only consistent while calls do not overlap.
        /// </summary>
        private List<PITag> _aiJsonDataCollection = null;
        public List<PITag> aiJsonDataCollection
        {
            get => _aiJsonDataCollection;
            set
            {
                if (Equals(_aiJsonDataCollection, value))
                    return;
                _aiJsonDataCollection = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(aiJsonDataCollection)));
            }
        }

        private List<PITag> _diJsonDataCollection = null;
        public List<PITag> diJsonDataCollection
        {
            get => _diJsonDataCollection;
            set
            {
                if (Equals(_diJsonDataCollection, value))
                    return;
                _diJsonDataCollection = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(diJsonDataCollection)));
            }
        }

        private double _Jarr1 = 0.0;
        public double Jarr1
        {
            get => _Jarr1;
            set
            {
                // This is exact double equality. NaN never equals itself, so assigning NaN always
                // raises the event.
                if (_Jarr1 == value)
                    return;
                _Jarr1 = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Jarr1)));
            }
        }

        /// <summary>
        /// Holds the timestamp text of the most recently read point, whether it was numeric or a
        /// status.
        /// </summary>
        private string _Jarr2 = "";
        public string Jarr2
        {
            get => _Jarr2;
            set
            {
                if (string.Equals(_Jarr2, value, StringComparison.Ordinal))
                    return;
                _Jarr2 = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Jarr2)));
            }
        }

        private string _Jarr3 = "";
        public string Jarr3
        {
            get => _Jarr3;
            set
            {
                if (string.Equals(_Jarr3, value, StringComparison.Ordinal))
                    return;
                _Jarr3 = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Jarr3)));
            }
        }

        private string _Jarr4 = "";
        public string Jarr4
        {
            get => _Jarr4;
            set
            {
                if (string.Equals(_Jarr4, value, StringComparison.Ordinal))
                    return;
                _Jarr4 = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Jarr4)));
            }
        }

        private double _Jarr5 = 0.0;
        public double Jarr5
        {
            get => _Jarr5;
            set
            {
                if (_Jarr5 == value)
                    return;
                _Jarr5 = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Jarr5)));
            }
        }

        private string _Jarr6 = "";
        public string Jarr6
        {
            get => _Jarr6;
            set
            {
                if (string.Equals(_Jarr6, value, StringComparison.Ordinal))
                    return;
                _Jarr6 = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Jarr6)));
            }
        }

        private string _Jarr7 = "";
        public string Jarr7
        {
            get => _Jarr7;
            set
            {
                if (string.Equals(_Jarr7, value, StringComparison.Ordinal))
                    return;
                _Jarr7 = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Jarr7)));
            }
        }

        private string _Jarr8 = "";
        public string Jarr8
        {
            get => _Jarr8;
            set
            {
                if (string.Equals(_Jarr8, value, StringComparison.Ordinal))
                    return;
                _Jarr8 = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Jarr8)));
            }
        }

        /// <summary>
        /// IsRunning1 is true during the first load and IsRunning2 after it. Only setAsyncData
        /// changes them.
        /// </summary>
        private bool _IsRunning1 = false;
        public bool IsRunning1
        {
            get => _IsRunning1;
            set
            {
                if (_IsRunning1 == value)
                    return;
                _IsRunning1 = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsRunning1)));
            }
        }

        private bool _IsRunning2 = false;
        public bool IsRunning2
        {
            get => _IsRunning2;
            set
            {
                if (_IsRunning2 == value)
                    return;
                _IsRunning2 = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsRunning2)));
            }
        }

        private StoppableTimer _timerScheduled = null;
        private StoppableTimer timerScheduled
        {
            get => _timerScheduled;
            set
            {
                if (Equals(_timerScheduled, value))
                    return;
                _timerScheduled = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(timerScheduled)));
            }
        }

        #endregion

        #region ===<初始化與結束>===
        public JWCEMSJP3PageViewModel(INavigationService navigationService)
        {
            this.navigationService = navigationService;
        }

        /// <summary>
        /// Stops refreshes while the page is not shown. This relies on OnNavigatedTo having run
        /// first, because that is the only place the timer is created.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            timerScheduled.Stop();
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // Not awaited, so the timer is created and started while the first load is still in
            // progress.
            setAsyncData().OnFailure(() => { IsRunning1 = false; IsRunning2 = true; });

            if (timerScheduled == null)
            {
                // Refreshes every 30 seconds. The work is sent to the main thread because the
                // property changes it raises drive the bound controls.
                timerScheduled = new StoppableTimer(TimeSpan.FromSeconds(30), () =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // The returned task is discarded, so the callback does not wait for the
                        // refresh to finish.
                        reSetAsyncData();
                    });
                });
                timerScheduled.Start();


            }
            else
            {
                //已建立則啟動
                timerScheduled.Stop();
                // Stopping before starting restarts the full 30-second interval when the page is
                // shown again.
                timerScheduled.Start();
            }

        }

        /// <summary>
        /// Prism calls this before navigation completes. There is nothing to prepare here.
        /// </summary>
        public void OnNavigatingTo(INavigationParameters parameters)
        {

        }

        /// <summary>
        /// Initial load: shows the busy state, fetches all six points, and then switches to the
        /// loaded state.
        /// </summary>
        private async Task setAsyncData()
        {
            IsRunning1 = true;
            IsRunning2 = false;
            // Each string is a one-element JSON array that getAsyncData deserializes into a PITag
            // list. The same six strings are repeated in reSetAsyncData and must stay in step with
            // it.
            String JWCEMSJP3OPTag = "[ { \"server\": \"JWRTPMS\",\"tag\": \"JUT-CEMS-JP3-OPACITY-PV\"} ]";
            String JWCEMSJP3TemperatureTag = "[ { \"server\": \"JWRTPMS\",\"tag\": \"JUT-CEMS-JP3-TEMP-PV\"} ]";
            String JWCEMSJP3FlowRateTag = "[ { \"server\": \"JWRTPMS\",\"tag\": \"JUT-CEMS-JP3-FLOW-PV\"} ]";
            String JWCEMSJP3SOxTag = "[ { \"server\": \"JWRTPMS\",\"tag\": \"JUT-CEMS-JP3-SOx-PV\"} ]";
            String JWCEMSJP3NOxTag = "[ { \"server\": \"JWRTPMS\",\"tag\": \"JUT-CEMS-JP3-NOx-PV\"} ]";
            String JWCEMSJP3O2Tag = "[ { \"server\": \"JWRTPMS\",\"tag\": \"JUT-CEMS-JP3-O2-PV\"} ]";

            // The six fetches run one after another, so the screen fills only after all twelve
            // requests finish. Running them one at a time also keeps getAsyncData's shared tag
            // list from being overwritten mid-call.
            List<string> JWCEMSJP3OPValueAndCount = await getAsyncData(JWCEMSJP3OPTag);
            List<string> JWCEMSJP3TemperatureValueAndCount = await getAsyncData(JWCEMSJP3TemperatureTag);
            List<string> JWCEMSJP3FlowRateValueAndCount = await getAsyncData(JWCEMSJP3FlowRateTag);
            List<string> JWCEMSJP3SOxValueAndCount = await getAsyncData(JWCEMSJP3SOxTag);
            List<string> JWCEMSJP3NOxValueAndCount = await getAsyncData(JWCEMSJP3NOxTag);
            List<string> JWCEMSJP3O2ValueAndCount = await getAsyncData(JWCEMSJP3O2Tag);

            Task.WaitAll();

            // Element 0 is the display text. For a reading of 3.14159 this becomes "3.14 %". A
            // status becomes, for example, "Bad %". A failed request leaves only " %".
            JWCEMSJP3OPValue = JWCEMSJP3OPValueAndCount[0] + " %";

            JWCEMSJP3TemperatureValue = JWCEMSJP3TemperatureValueAndCount[0] + " ℃";

            JWCEMSJP3FlowRateValue = JWCEMSJP3FlowRateValueAndCount[0] + " Nm3/hr";

            JWCEMSJP3SOxValue = JWCEMSJP3SOxValueAndCount[0] + " PPM";

            JWCEMSJP3NOxValue = JWCEMSJP3NOxValueAndCount[0] + " PPM";

            JWCEMSJP3O2Value = JWCEMSJP3O2ValueAndCount[0] + " %";

            // If any fetch above throws, these lines are skipped and the caller's OnFailure step
            // resets the flags.
            IsRunning1 = false;
            IsRunning2 = true;
        }

        /// <summary>
        /// Timed refresh. It does the same fetches as setAsyncData but leaves the busy flags alone,
        /// so the screen is not blanked every 30 seconds.
        /// </summary>
        private async Task reSetAsyncData()
        {
            String JWCEMSJP3OPTag = "[ { \"server\": \"JWRTPMS\",\"tag\": \"JUT-CEMS-JP3-OPACITY-PV\"} ]";
            String JWCEMSJP3TemperatureTag = "[ { \"server\": \"JWRTPMS\",\"tag\": \"JUT-CEMS-JP3-TEMP-PV\"} ]";
            String JWCEMSJP3FlowRateTag = "[ { \"server\": \"JWRTPMS\",\"tag\": \"JUT-CEMS-JP3-FLOW-PV\"} ]";
            String JWCEMSJP3SOxTag = "[ { \"server\": \"JWRTPMS\",\"tag\": \"JUT-CEMS-JP3-SOx-PV\"} ]";
            String JWCEMSJP3NOxTag = "[ { \"server\": \"JWRTPMS\",\"tag\": \"JUT-CEMS-JP3-NOx-PV\"} ]";
            String JWCEMSJP3O2Tag = "[ { \"server\": \"JWRTPMS\",\"tag\": \"JUT-CEMS-JP3-O2-PV\"} ]";

            List<string> JWCEMSJP3OPValueAndCount = await getAsyncData(JWCEMSJP3OPTag);
            List<string> JWCEMSJP3TemperatureValueAndCount = await getAsyncData(JWCEMSJP3TemperatureTag);
            List<string> JWCEMSJP3FlowRateValueAndCount = await getAsyncData(JWCEMSJP3FlowRateTag);
            List<string> JWCEMSJP3SOxValueAndCount = await getAsyncData(JWCEMSJP3SOxTag);
            List<string> JWCEMSJP3NOxValueAndCount = await getAsyncData(JWCEMSJP3NOxTag);
            List<string> JWCEMSJP3O2ValueAndCount = await getAsyncData(JWCEMSJP3O2Tag);

            Task.WaitAll();

            JWCEMSJP3OPValue = JWCEMSJP3OPValueAndCount[0] + " %";

            JWCEMSJP3TemperatureValue = JWCEMSJP3TemperatureValueAndCount[0] + " ℃";

            JWCEMSJP3FlowRateValue = JWCEMSJP3FlowRateValueAndCount[0] + " Nm3/hr";

            JWCEMSJP3SOxValue = JWCEMSJP3SOxValueAndCount[0] + " PPM";

            JWCEMSJP3NOxValue = JWCEMSJP3NOxValueAndCount[0] + " PPM";

            JWCEMSJP3O2Value = JWCEMSJP3O2ValueAndCount[0] + " %";
        }

        #endregion

       
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // Copying to a local means the null check and the call use the same delegate even if a
            // handler is removed in between.
            PropertyChangedEventHandler handler = PropertyChanged;
            handler?.Invoke(this, eventArgs);
        }

        /// <summary>
        /// Returns a two-item list: the value text and the count. The count is "0" after any read,
        /// whether numeric or a status. Both items are empty strings if the request failed. Parse
        /// and JSON shape errors propagate to the caller.
        /// </summary>
        async Task<List<string>> getAsyncData(String tagInformation)
        {
            try
            {
                String value = ""; //描述
                String count = ""; //判斷值
                List<string> valueAndCount = new List<string>();

                //===讀設定檔===

                aiJsonDataCollection = JsonConvert.DeserializeObject<List<PITag>>(tagInformation);
                //===OPC取資料===

                using (var client = new HttpClient())
                {
                    // With the one-tag lists used here this runs once. With several tags, value
                    // and count are overwritten each time, so only the last point read is
                    // returned.
                    for (int i = 0; i < aiJsonDataCollection.Count; i++)
                    {
                        try
                        {
                            // The path is \\server\tag. For example, server JWRTPMS and tag
                            // JUT-CEMS-JP3-TEMP-PV give path=\\JWRTPMS\JUT-CEMS-JP3-TEMP-PV.
                            string getUrl = $"https://pivision.example/piwebapi/points?path=\\\\{aiJsonDataCollection[i].server}\\{aiJsonDataCollection[i].tag}";

                            // This is set on every pass, before both requests that use this
                            // client.
                            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", "<BASIC_AUTH_CREDENTIALS>");

                            //===獲取資料===
                            var response1 = await client.GetAsync(getUrl);
                            // A non-success status throws HttpRequestException, which the catch
                            // below turns into skipping this point.
                            response1.EnsureSuccessStatusCode();

                            string returnValue = await response1.Content.ReadAsStringAsync();

                            // A body that is not a JSON object throws here. The inner catch does
                            // not handle that, so it reaches the caller.
                            JObject DataObj1 = JObject.Parse(returnValue);

                            //===取得value的url然後GET===
                            string valueUrl = DataObj1["Links"]["Value"].ToString();

                            // The point lookup does not carry the reading itself. Its Links.Value
                            // URL is requested as-is to get the current value and timestamp.
                            var response2 = await client.GetAsync(valueUrl);
                            response2.EnsureSuccessStatusCode();

                            string valueString = await response2.Content.ReadAsStringAsync();

                            JObject DataObj2 = JObject.Parse(valueString);

                            // A numeric reading parses as a double, using the current culture.
                            // Otherwise the historian returns a status object whose Name is
                            // matched below.
                            if (Double.TryParse(DataObj2["Value"].ToString(), out double temp_double))
                            {
                                Jarr1 = Convert.ToDouble(DataObj2["Value"].Value<JValue>());
                                Jarr2 = Convert.ToString(DataObj2["Timestamp"].Value<JValue>());

                                // Two decimals are kept, so 3.14159 is shown as "3.14".
                                value = Jarr1.ToString("0.00");
                                count = "0";
                            }
                            else
                            {

                                // Each known status name sets value to that name and moves to the
                                // next tag. An unlisted name leaves value as it was before this
                                // pass.
                                if (Convert.ToString(DataObj2["Value"]["Name"].Value<JValue>()) == "Bad")
                                {
                                    Jarr2 = Convert.ToString(DataObj2["Timestamp"].Value<JValue>());

                                    value = "Bad";
                                    count = "0";
                                    continue;
                                }

                                if (Convert.ToString(DataObj2["Value"]["Name"].Value<JValue>()) == "Scan Off")
                                {
                                    Jarr2 = Convert.ToString(DataObj2["Timestamp"].Value<JValue>());

                                    value = "Scan Off";
                                    count = "0";
                                    continue;
                                }

                                if (Convert.ToString(DataObj2["Value"]["Name"].Value<JValue>()) == "Configure")
                                {
                                    Jarr2 = Convert.ToString(DataObj2["Timestamp"].Value<JValue>());

                                    value = "Configure";
                                    count = "0";
                                    continue;
                                }

                                if (Convert.ToString(DataObj2["Value"]["Name"].Value<JValue>()) == "No Data")
                                {
                                    Jarr2 = Convert.ToString(DataObj2["Timestamp"].Value<JValue>());

                                    value = "No Data";
                                    count = "0";
                                    continue;
                                }

                                if (Convert.ToString(DataObj2["Value"]["Name"].Value<JValue>()) == "I/O Timeout")
                                {
                                    Jarr2 = Convert.ToString(DataObj2["Timestamp"].Value<JValue>());

                                    value = "I/O Timeout";
                                    count = "0";
                                    continue;
                                }

                                if (Convert.ToString(DataObj2["Value"]["Name"].Value<JValue>()) == "Failed")
                                {
                                    Jarr2 = Convert.ToString(DataObj2["Timestamp"].Value<JValue>());

                                    value = "Failed";
                                    count = "0";
                                    continue;
                                }

                                if (Convert.ToString(DataObj2["Value"]["Name"].Value<JValue>()) == "Error")
                                {
                                    Jarr2 = Convert.ToString(DataObj2["Timestamp"].Value<JValue>());

                                    value = "Error";
                                    count = "0";
                                    continue;
                                }

                                if (Convert.ToString(DataObj2["Value"]["Name"].Value<JValue>()) == "Intf Shut")
                                {
                                    Jarr2 = Convert.ToString(DataObj2["Timestamp"].Value<JValue>());

                                    value = "Intf Shut";
                                    count = "0";
                                    continue;
                                }

                                if (Convert.ToString(DataObj2["Value"]["Name"].Value<JValue>()) == "snapfix")
                                {
                                    Jarr2 = Convert.ToString(DataObj2["Timestamp"].Value<JValue>());

                                    value = "snapfix";
                                    count = "0";
                                    continue;
                                }

                                if (Convert.ToString(DataObj2["Value"]["Name"].Value<JValue>()) == "Pt Created")
                                {
                                    Jarr2 = Convert.ToString(DataObj2["Timestamp"].Value<JValue>());
                                    // Only this status and "Not Connect" also record the point's
                                    // WebId in Data.
                                    Data.Add(new LinkValue4 { Value = "Pt Created", Count = 0, ColumnSpan = 0, WebID = DataObj1["WebId"].ToString() });
                                    value = "Pt Created";
                                    count = "0";
                                    continue;
                                }

                                if (Convert.ToString(DataObj2["Value"]["Name"].Value<JValue>()) == "Not Connect")
                                {
                                    Jarr2 = Convert.ToString(DataObj2["Timestamp"].Value<JValue>());
                                    Data.Add(new LinkValue4 { Value = "Not Connect", Count = 0, ColumnSpan = 0, WebID = DataObj1["WebId"].ToString() });
                                    value = "Not Connect";
                                    count = "0";
                                    continue;
                                }

                                if (Convert.ToString(DataObj2["Value"]["Name"].Value<JValue>()) == "Arc Off-line")
                                {
                                    Jarr2 = Convert.ToString(DataObj2["Timestamp"].Value<JValue>());

                                    value = "Arc Off-line";
                                    count = "0";
                                    continue;
                                }

                                if (Convert.ToString(DataObj2["Value"]["Name"].Value<JValue>()) == "Comm Fail")
                                {
                                    Jarr2 = Convert.ToString(DataObj2["Timestamp"].Value<JValue>());

                                    value = "Comm Fail";
                                    count = "0";
                                    continue;
                                }

                                if (Convert.ToString(DataObj2["Value"]["Name"].Value<JValue>()) == "Bad Input")
                                {
                                    Jarr2 = Convert.ToString(DataObj2["Timestamp"].Value<JValue>());

                                    value = "Bad Input";
                                    count = "0";
                                    continue;
                                }

                                if (Convert.ToString(DataObj2["Value"]["Name"].Value<JValue>()) == "No Result")
                                {
                                    Jarr2 = Convert.ToString(DataObj2["Timestamp"].Value<JValue>());

                                    value = "No Result";
                                    count = "0";
                                    continue;
                                }
                            }
                        }
                        catch (HttpRequestException)
                        {
                            // The failed point is skipped, and value and count keep what they held
                            // before. On the first pass that is the empty string.
                            continue;
                        }

                    }

                    // The list is built only after the loop, so a status branch's continue still
                    // has its value returned.
                    valueAndCount.Add(value);
                    valueAndCount.Add(count);
                    return valueAndCount;


                }//end of using
            }
            catch (Exception)
            {
                // A bare throw rethrows without resetting the stack trace. With no handler in the
                // callers shown, the exception ends the load.
                throw;
            }
        }

    }
}
