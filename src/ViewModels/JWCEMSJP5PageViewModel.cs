using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Navigation;
using PropertyChanged;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using lanlaLor.Models;
using XFLib.Services;
using Xamarin.Forms;
using lanlaLor.Helpers;

namespace lanlaLor.ViewModels
{
    /// <summary>
    /// View model for one stack's emission screen. PropertyChanged.Fody weaves change notifications
    /// into these auto-properties, so plain assignments below update the bindings.
    /// </summary>
    public class JWCEMSJP5PageViewModel : INotifyPropertyChanged, INavigationAware
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<LinkValue4> Data { get; set; } = new ObservableCollection<LinkValue4>();

        public string aiTags { get; set; }
        public string diTags { get; set; }
        public string JWCEMSJP5OPValue { get; set; }
        public string JWCEMSJP5TemperatureValue { get; set; }
        public string JWCEMSJP5FlowRateValue { get; set; }
        public string JWCEMSJP5SOxValue { get; set; }
        public string JWCEMSJP5NOxValue { get; set; }
        public string JWCEMSJP5O2Value { get; set; }
        public string JWCEMSJP5OPCount { get; set; }
        public string JWCEMSJP5TemperatureCount { get; set; }
        public string JWCEMSJP5FlowRateCount { get; set; }
        public string JWCEMSJP5SOxCount { get; set; }
        public string JWCEMSJP5NOxCount { get; set; }
        public string JWCEMSJP5O2Count { get; set; }
        public List<PITag> aiJsonDataCollection { get; set; }
        public List<PITag> diJsonDataCollection { get; set; }
        public double Jarr1 { get; set; }
        public string Jarr2 { get; set; }
        public string Jarr3 { get; set; }
        public string Jarr4 { get; set; }
        public double Jarr5 { get; set; }
        public string Jarr6 { get; set; }
        public string Jarr7 { get; set; }
        public string Jarr8 { get; set; }
        public bool IsRunning1 { get; set; }
        public bool IsRunning2 { get; set; }

        private StoppableTimer timerScheduled { get; set; }

        private readonly INavigationService navigationService;

        public JWCEMSJP5PageViewModel(INavigationService navigationService)
        {
            this.navigationService = navigationService;
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            timerScheduled.Stop();
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // The first load is started and not awaited, so the timer is set up while the six
            // requests are still running.
            setAsyncData().OnFailure(() => { IsRunning1 = false; IsRunning2 = true; });

            // The timer is created once per view model, and returning to the page restarts it, so
            // a single refresh loop runs per instance.
            if (timerScheduled == null)
            {
                timerScheduled = new StoppableTimer(TimeSpan.FromSeconds(30), () =>
                {
                    // The timer callback is marshalled to the main thread, so the bound value
                    // properties are always assigned from the UI thread.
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

        /// <summary>
        /// First load only: the IsRunning1/IsRunning2 pair is flipped before and after the fetch,
        /// and the periodic refresh leaves it alone.
        /// </summary>
        private async Task setAsyncData()
        {
            IsRunning1 = true;
            IsRunning2 = false;

            // Each tag string is a JSON array of server/tag objects that getAsyncData deserializes
            // into PITag items.
            string JWCEMSJP5OPTag = "[ { \"server\": \"JWRTPMS\",\"tag\": \"JUT-CEMS-JP5-OPACITY-PV\"} ]";
            string JWCEMSJP5TemperatureTag = "[ { \"server\": \"JWRTPMS\",\"tag\": \"JUT-CEMS-JP5-TEMP-PV\"} ]";
            string JWCEMSJP5FlowRateTag = "[ { \"server\": \"JWRTPMS\",\"tag\": \"JUT-CEMS-JP5-FLOW-PV\"} ]";
            string JWCEMSJP5SOxTag = "[ { \"server\": \"JWRTPMS\",\"tag\": \"JUT-CEMS-JP5-SOx-PV\"} ]";
            string JWCEMSJP5NOxTag = "[ { \"server\": \"JWRTPMS\",\"tag\": \"JUT-CEMS-JP5-NOx-PV\"} ]";
            string JWCEMSJP5O2Tag = "[ { \"server\": \"JWRTPMS\",\"tag\": \"JUT-CEMS-JP5-O2-PV\"} ]";

            // The six points are fetched one after another, and each await completes before the
            // next request starts.
            List<string> JWCEMSJP5OPValueAndCount = await getAsyncData(JWCEMSJP5OPTag);
            List<string> JWCEMSJP5TemperatureValueAndCount = await getAsyncData(JWCEMSJP5TemperatureTag);
            List<string> JWCEMSJP5FlowRateValueAndCount = await getAsyncData(JWCEMSJP5FlowRateTag);
            List<string> JWCEMSJP5SOxValueAndCount = await getAsyncData(JWCEMSJP5SOxTag);
            List<string> JWCEMSJP5NOxValueAndCount = await getAsyncData(JWCEMSJP5NOxTag);
            List<string> JWCEMSJP5O2ValueAndCount = await getAsyncData(JWCEMSJP5O2Tag);

            Task.WaitAll();

            // Index 0 is the value and index 1 the count, which is not shown. The unit is appended
            // to whatever text came back, so "Bad" shows as "Bad %" and an empty result shows as "
            // %".
            JWCEMSJP5OPValue = JWCEMSJP5OPValueAndCount[0] + " %";
            JWCEMSJP5TemperatureValue = JWCEMSJP5TemperatureValueAndCount[0] + " ℃";
            JWCEMSJP5FlowRateValue = JWCEMSJP5FlowRateValueAndCount[0] + " Nm3/hr";
            JWCEMSJP5SOxValue = JWCEMSJP5SOxValueAndCount[0] + " PPM";
            JWCEMSJP5NOxValue = JWCEMSJP5NOxValueAndCount[0] + " PPM";
            JWCEMSJP5O2Value = JWCEMSJP5O2ValueAndCount[0] + " %";

            IsRunning1 = false;
            IsRunning2 = true;
        }

        /// <summary>
        /// Same fetch as setAsyncData, used by the 30-second timer, without touching the IsRunning
        /// flags.
        /// </summary>
        private async Task reSetAsyncData()
        {
            string JWCEMSJP5OPTag = "[ { \"server\": \"JWRTPMS\",\"tag\": \"JUT-CEMS-JP5-OPACITY-PV\"} ]";
            string JWCEMSJP5TemperatureTag = "[ { \"server\": \"JWRTPMS\",\"tag\": \"JUT-CEMS-JP5-TEMP-PV\"} ]";
            string JWCEMSJP5FlowRateTag = "[ { \"server\": \"JWRTPMS\",\"tag\": \"JUT-CEMS-JP5-FLOW-PV\"} ]";
            string JWCEMSJP5SOxTag = "[ { \"server\": \"JWRTPMS\",\"tag\": \"JUT-CEMS-JP5-SOx-PV\"} ]";
            string JWCEMSJP5NOxTag = "[ { \"server\": \"JWRTPMS\",\"tag\": \"JUT-CEMS-JP5-NOx-PV\"} ]";
            string JWCEMSJP5O2Tag = "[ { \"server\": \"JWRTPMS\",\"tag\": \"JUT-CEMS-JP5-O2-PV\"} ]";

            List<string> JWCEMSJP5OPValueAndCount = await getAsyncData(JWCEMSJP5OPTag);
            List<string> JWCEMSJP5TemperatureValueAndCount = await getAsyncData(JWCEMSJP5TemperatureTag);
            List<string> JWCEMSJP5FlowRateValueAndCount = await getAsyncData(JWCEMSJP5FlowRateTag);
            List<string> JWCEMSJP5SOxValueAndCount = await getAsyncData(JWCEMSJP5SOxTag);
            List<string> JWCEMSJP5NOxValueAndCount = await getAsyncData(JWCEMSJP5NOxTag);
            List<string> JWCEMSJP5O2ValueAndCount = await getAsyncData(JWCEMSJP5O2Tag);

            Task.WaitAll();

            JWCEMSJP5OPValue = JWCEMSJP5OPValueAndCount[0] + " %";
            JWCEMSJP5TemperatureValue = JWCEMSJP5TemperatureValueAndCount[0] + " ℃";
            JWCEMSJP5FlowRateValue = JWCEMSJP5FlowRateValueAndCount[0] + " Nm3/hr";
            JWCEMSJP5SOxValue = JWCEMSJP5SOxValueAndCount[0] + " PPM";
            JWCEMSJP5NOxValue = JWCEMSJP5NOxValueAndCount[0] + " PPM";
            JWCEMSJP5O2Value = JWCEMSJP5O2ValueAndCount[0] + " %";
        }

        /// <summary>
        /// Returns a two-item list, value then count. In every branch shown, count is "0" or empty.
        /// When several tags are passed, each pass overwrites value, so only the last tag's result
        /// is returned.
        /// </summary>
        private async Task<List<string>> getAsyncData(string tagInformation)
        {
            try
            {
                string value = "";
                string count = "";
                List<string> valueAndCount = new List<string>();

                // Overwrites the shared aiJsonDataCollection property on every call.
                aiJsonDataCollection = JsonConvert.DeserializeObject<List<PITag>>(tagInformation);

                // A new client is created per call and disposed when the loop ends.
                using (var client = new HttpClient())
                {
                    for (int i = 0; i < aiJsonDataCollection.Count; i++)
                    {
                        // Builds a path of the form \\server\tag. For example, JWRTPMS with
                        // JUT-CEMS-JP5-TEMP-PV gives path=\\JWRTPMS\JUT-CEMS-JP5-TEMP-PV.
                        string restUrl = string.Format("https://piserver.example/piwebapi/points?path=\\\\{0}\\{1}", aiJsonDataCollection[i].server, aiJsonDataCollection[i].tag);
                        // The header is reassigned on each pass, replacing the previous value.
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", "BASIC_CREDENTIALS_PLACEHOLDER");

                        // Only HttpRequestException is swallowed here, so value and count keep
                        // their earlier contents, which are empty for the first tag. Other
                        // exceptions escape to the outer catch.
                        try
                        {
                            // Two requests per point: the point lookup returns a Links.Value URL,
                            // and that URL returns the current value and timestamp.
                            var response = await client.GetAsync(restUrl);
                            // A non-success status throws HttpRequestException, which the inner
                            // catch absorbs.
                            response.EnsureSuccessStatusCode();

                            string content = await response.Content.ReadAsStringAsync();
                            JObject results = JObject.Parse(content);

                            // If Links or Value is missing, this throws NullReferenceException,
                            // which the inner catch does not handle.
                            string valueUrl = results["Links"]["Value"].ToString();

                            var valueResponse = await client.GetAsync(valueUrl);
                            valueResponse.EnsureSuccessStatusCode();

                            string valueContent = await valueResponse.Content.ReadAsStringAsync();

                            JObject valueResults = JObject.Parse(valueContent);

                            double number;
                            // A numeric Value parses here. Otherwise Value is an object whose Name
                            // holds a state text such as "Bad".
                            bool success = Double.TryParse(valueResults["Value"].ToString(), out number);

                            if (success == true)
                            {
                                Jarr1 = Convert.ToDouble(valueResults["Value"].Value<JValue>());
                                Jarr2 = Convert.ToString(valueResults["Timestamp"].Value<JValue>());
                                // Two decimals. For example, 12.3456 becomes "12.35".
                                value = Jarr1.ToString("0.00");
                                count = "0";
                            }
                            else
                            {
                                // State names are matched by exact, case-sensitive text. A name
                                // not listed below leaves value and count unchanged from before
                                // this point.
                                if (Convert.ToString(valueResults["Value"]["Name"].Value<JValue>()) == "Bad")
                                {
                                    // Jarr2 receives the timestamp for status states as well as
                                    // for numeric values.
                                    Jarr2 = Convert.ToString(valueResults["Timestamp"].Value<JValue>());
                                    value = "Bad";
                                    count = "0";
                                }
                                else if (Convert.ToString(valueResults["Value"]["Name"].Value<JValue>()) == "Scan Off")
                                {
                                    Jarr2 = Convert.ToString(valueResults["Timestamp"].Value<JValue>());
                                    value = "Scan Off";
                                    count = "0";
                                }
                                else if (Convert.ToString(valueResults["Value"]["Name"].Value<JValue>()) == "Configure")
                                {
                                    Jarr2 = Convert.ToString(valueResults["Timestamp"].Value<JValue>());
                                    value = "Configure";
                                    count = "0";
                                }
                                else if (Convert.ToString(valueResults["Value"]["Name"].Value<JValue>()) == "No Data")
                                {
                                    Jarr2 = Convert.ToString(valueResults["Timestamp"].Value<JValue>());
                                    value = "No Data";
                                    count = "0";
                                }
                                else if (Convert.ToString(valueResults["Value"]["Name"].Value<JValue>()) == "I/O Timeout")
                                {
                                    Jarr2 = Convert.ToString(valueResults["Timestamp"].Value<JValue>());
                                    value = "I/O Timeout";
                                    count = "0";
                                }
                                else if (Convert.ToString(valueResults["Value"]["Name"].Value<JValue>()) == "Failed")
                                {
                                    Jarr2 = Convert.ToString(valueResults["Timestamp"].Value<JValue>());
                                    value = "Failed";
                                    count = "0";
                                }
                                else if (Convert.ToString(valueResults["Value"]["Name"].Value<JValue>()) == "Error")
                                {
                                    Jarr2 = Convert.ToString(valueResults["Timestamp"].Value<JValue>());
                                    value = "Error";
                                    count = "0";
                                }
                                else if (Convert.ToString(valueResults["Value"]["Name"].Value<JValue>()) == "Intf Shut")
                                {
                                    Jarr2 = Convert.ToString(valueResults["Timestamp"].Value<JValue>());
                                    value = "Intf Shut";
                                    count = "0";
                                }
                                else if (Convert.ToString(valueResults["Value"]["Name"].Value<JValue>()) == "snapfix")
                                {
                                    Jarr2 = Convert.ToString(valueResults["Timestamp"].Value<JValue>());
                                    value = "snapfix";
                                    count = "0";
                                }
                                else if (Convert.ToString(valueResults["Value"]["Name"].Value<JValue>()) == "Pt Created")
                                {
                                    Jarr2 = Convert.ToString(valueResults["Timestamp"].Value<JValue>());
                                    // Only "Pt Created" and "Not Connect" add an entry to Data,
                                    // using the WebId from the point lookup. Data is appended to
                                    // and not cleared, so each fetch that sees one of these states
                                    // adds a new entry.
                                    Data.Add(new LinkValue4 { Value = "Pt Created", Count = 0, ColumnSpan = 0, WebID = results["WebId"].ToString() });
                                    value = "Pt Created";
                                    count = "0";
                                }
                                else if (Convert.ToString(valueResults["Value"]["Name"].Value<JValue>()) == "Not Connect")
                                {
                                    Jarr2 = Convert.ToString(valueResults["Timestamp"].Value<JValue>());
                                    Data.Add(new LinkValue4 { Value = "Not Connect", Count = 0, ColumnSpan = 0, WebID = results["WebId"].ToString() });
                                    value = "Not Connect";
                                    count = "0";
                                }
                                else if (Convert.ToString(valueResults["Value"]["Name"].Value<JValue>()) == "Arc Off-line")
                                {
                                    Jarr2 = Convert.ToString(valueResults["Timestamp"].Value<JValue>());
                                    value = "Arc Off-line";
                                    count = "0";
                                }
                                else if (Convert.ToString(valueResults["Value"]["Name"].Value<JValue>()) == "Comm Fail")
                                {
                                    Jarr2 = Convert.ToString(valueResults["Timestamp"].Value<JValue>());
                                    value = "Comm Fail";
                                    count = "0";
                                }
                                else if (Convert.ToString(valueResults["Value"]["Name"].Value<JValue>()) == "Bad Input")
                                {
                                    Jarr2 = Convert.ToString(valueResults["Timestamp"].Value<JValue>());
                                    value = "Bad Input";
                                    count = "0";
                                }
                                else if (Convert.ToString(valueResults["Value"]["Name"].Value<JValue>()) == "No Result")
                                {
                                    Jarr2 = Convert.ToString(valueResults["Timestamp"].Value<JValue>());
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

                // Value first, then count. Callers read index 0.
                valueAndCount.Add(value);
                valueAndCount.Add(count);

                return valueAndCount;
            }
            catch (Exception)
            {
                // Rethrows with the stack trace intact, so any failure other than
                // HttpRequestException reaches the awaiting caller.
                throw;
            }
        }
    }
}
