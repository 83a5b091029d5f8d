/*
 * Displays readings for eight points split over two pages: six on the first and two on the second.
 * Each point has two tags read from a web API. The PE2 tag gives a current value and the PE tag
 * gives a second string taken from its recorded-data reply, and both are written into bound
 * display strings. Arriving on the page loads the first group and starts a 30-second timer. Each
 * tick reloads the group that IsPage1Running or IsPage2Running selects, and the two tap commands
 * switch that choice and load their group at once.
 */
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Navigation;
using Syncfusion.SfChart.XForms;
using Syncfusion.XForms.Buttons;
using lanlaLor.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PropertyChanged;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Timers;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.ComponentModel;
using XFLib.Services;
using lanlaLor.Views;
using lanlaLor.Helpers;
using System.Linq;

namespace lanlaLor.ViewModels
{
    /// <summary>
    /// The PropertyChanged weaver adds change notification to the auto-property setters. That is
    /// how the bound labels, the busy flags and the page flags reach the view when the load methods
    /// assign them.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class LYIPCCUT2PageViewModel : INotifyPropertyChanged, INavigationAware, INavigatedAware
    {
        /// <summary>
        /// The weaver raises this event from the woven setters; nothing in this class raises it
        /// directly.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gains entries only inside getAsyncValueData. The duplicate check uses both Value and
        /// WebID, so a point sitting in one of those states on every tick is added once.
        /// </summary>
        public ObservableCollection<LinkValue4> valueData { get; set; } = new ObservableCollection<LinkValue4>();
        public ObservableCollection<LinkValue2> countData { get; set; } = new ObservableCollection<LinkValue2>();
        public string aiTags { get; set; }
        public string diTags { get; set; }

        /// <summary>
        /// Each holds a reading with " ppm" appended. A reading of 3.14159 becomes "3.14 ppm", a
        /// Bad state becomes "Bad ppm", and an unlisted state leaves just " ppm". Points 2512 to
        /// 2517 are written by the first-group loads and 2518 to 2519 by the second.
        /// </summary>
        public string LYIPCCUT22512NH3Value { get; set; }
        public string LYIPCCUT22513CL2Value { get; set; }
        public string LYIPCCUT22514HCLValue { get; set; }
        public string LYIPCCUT22515NH3Value { get; set; }
        public string LYIPCCUT22516CL2Value { get; set; }
        public string LYIPCCUT22517HCLValue { get; set; }
        public string LYIPCCUT22518HCLValue { get; set; }
        public string LYIPCCUT22519CL2Value { get; set; }


        /// <summary>
        /// Each holds the Units text of the point's recorded-data reply with " 次" appended, split
        /// between the two groups the same way as the value strings.
        /// </summary>
        public string LYIPCCUT22512NH3Count { get; set; }
        public string LYIPCCUT22513CL2Count { get; set; }
        public string LYIPCCUT22514HCLCount { get; set; }
        public string LYIPCCUT22515NH3Count { get; set; }
        public string LYIPCCUT22516CL2Count { get; set; }
        public string LYIPCCUT22517HCLCount { get; set; }
        public string LYIPCCUT22518HCLCount { get; set; }
        public string LYIPCCUT22519CL2Count { get; set; }

        public DelegateCommand Page1OpenTapCommand { get; set; }
        public DelegateCommand Page2OpenTapCommand { get; set; }

        /// <summary>
        /// These select which group the timer reloads. Page one is tested first, so if both were
        /// true only the first group would refresh. The initial true matches the first-group load
        /// done in OnNavigatedTo.
        /// </summary>
        public bool IsPage1Running { get; set; } = true;
        public bool IsPage2Running { get; set; } = false;


        /// <summary>
        /// Jarr1, Jarr2 and Jarr3 are shared by every read and overwritten each time. After a load
        /// they describe whichever read last set them, not any particular point.
        /// </summary>
        public double Jarr1 { get; set; }
        public string Jarr2 { get; set; }
        public string Jarr3 { get; set; }
        public string Jarr4 { get; set; }
        public double Jarr5 { get; set; }
        public string Jarr6 { get; set; }
        public string Jarr7 { get; set; }
        public string Jarr8 { get; set; }
        /// <summary>
        /// The initial and tap-driven loads set IsRunning1 true and IsRunning2 false while running
        /// and swap them back at the end. Timer reloads never touch them.
        /// </summary>
        public bool IsRunning1 { get; set; }
        public bool IsRunning2 { get; set; }
        /// <summary>
        /// Created on the first OnNavigatedTo and reused afterwards, so there is one timer per view
        /// model.
        /// </summary>
        private StoppableTimer timerScheduled { get; set; }
        private readonly INavigationService navigationService;

        public LYIPCCUT2PageViewModel(INavigationService navigationService)
        {


            this.navigationService = navigationService;
            // Each tap switches the timer's target group before loading, so the next tick
            // refreshes the page just shown. The load is not awaited; the lambda given to
            // OnFailure puts the busy pair back to its idle values.
            Page1OpenTapCommand = new DelegateCommand(() =>
            {
                IsPage1Running = true;
                IsPage2Running = false;
                setAsyncData1().OnFailure(() => { IsRunning1 = false; IsRunning2 = true; });
            });

            Page2OpenTapCommand = new DelegateCommand(() =>
            {
                IsPage1Running = false;
                IsPage2Running = true;
                setAsyncData2().OnFailure(() => { IsRunning1 = false; IsRunning2 = true; });
            });
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Stops ticks from issuing requests while the page is not shown; the next
            // OnNavigatedTo starts it again.
            timerScheduled.Stop();
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // This always loads the first group on arrival, even if page two was selected before.
            // The page flags are not reset, so later ticks may still refresh page two.
            setAsyncData1().OnFailure(() => { IsRunning1 = false; IsRunning2 = true; });
            if (timerScheduled == null)
            {
                // The callback only checks the page flags and posts work. All requests happen
                // inside the posted reload.
                timerScheduled = new StoppableTimer(TimeSpan.FromSeconds(30), () =>
                {

                    if (IsPage1Running)
                    {
                        // The reload runs on the UI thread because it assigns bound properties and
                        // can add to valueData. Its task is not awaited, so an exception from a
                        // tick never reaches the busy flags.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            reSetAsyncData1();
                        });

                    }
                    else if (IsPage2Running)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            reSetAsyncData2();
                        });
                    }

                });
                timerScheduled.Start();
            }
            else
            {
                // On a later arrival the existing timer is stopped and started again rather than
                // replaced.
                timerScheduled.Stop();
                timerScheduled.Start();
            }
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {

        }

        /// <summary>
        /// 分析儀數值
        /// </summary>
        private async Task setAsyncData1()
        {
            // Set before the first request so the busy state covers the whole sequence.
            IsRunning1 = true;
            IsRunning2 = false;

            // Each string is a one-element JSON array whose server and tag become the lookup path.
            // The PE tags feed the count strings and the PE2 tags feed the value strings.
            var LYIPCCUT22512NH3PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT2_2512_NH3_PE\"} ]";
            var LYIPCCUT22513CL2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT2_2513_CL2_PE\"} ]";
            var LYIPCCUT22514HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT2_2514_HCL_PE\"} ]";
            var LYIPCCUT22515NH3PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT2_2515_NH3_PE\"} ]";
            var LYIPCCUT22516CL2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT2_2516_CL2_PE\"} ]";
            var LYIPCCUT22517HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT2_2517_HCL_PE\"} ]";


            var LYIPCCUT22512NH3PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT2_2512_NH3_PE2\"} ]";
            var LYIPCCUT22513CL2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT2_2513_CL2_PE2\"} ]";
            var LYIPCCUT22514HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT2_2514_HCL_PE2\"} ]";
            var LYIPCCUT22515NH3PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT2_2515_NH3_PE2\"} ]";
            var LYIPCCUT22516CL2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT2_2516_CL2_PE2\"} ]";
            var LYIPCCUT22517HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT2_2517_HCL_PE2\"} ]";


            // Each await completes two HTTP requests before the next read starts, so this load
            // makes 24 sequential requests. If one throws, the remaining reads are skipped:
            // properties already assigned keep their new text and the rest keep their old text.
            LYIPCCUT22512NH3Value = await getAsyncValueData(LYIPCCUT22512NH3PE2Tag) + " ppm";
            LYIPCCUT22513CL2Value = await getAsyncValueData(LYIPCCUT22513CL2PE2Tag) + " ppm";
            LYIPCCUT22514HCLValue = await getAsyncValueData(LYIPCCUT22514HCLPE2Tag) + " ppm";
            LYIPCCUT22515NH3Value = await getAsyncValueData(LYIPCCUT22515NH3PE2Tag) + " ppm";
            LYIPCCUT22516CL2Value = await getAsyncValueData(LYIPCCUT22516CL2PE2Tag) + " ppm";
            LYIPCCUT22517HCLValue = await getAsyncValueData(LYIPCCUT22517HCLPE2Tag) + " ppm";


            LYIPCCUT22512NH3Count = await getAsyncCountData(LYIPCCUT22512NH3PETag) + " 次";
            LYIPCCUT22513CL2Count = await getAsyncCountData(LYIPCCUT22513CL2PETag) + " 次";
            LYIPCCUT22514HCLCount = await getAsyncCountData(LYIPCCUT22514HCLPETag) + " 次";
            LYIPCCUT22515NH3Count = await getAsyncCountData(LYIPCCUT22515NH3PETag) + " 次";
            LYIPCCUT22516CL2Count = await getAsyncCountData(LYIPCCUT22516CL2PETag) + " 次";
            LYIPCCUT22517HCLCount = await getAsyncCountData(LYIPCCUT22517HCLPETag) + " 次";



            Task.WaitAll();
            // Reached only when all twelve reads returned without throwing.
            IsRunning1 = false;
            IsRunning2 = true;
        }

        /// <summary>
        /// Same sequence as setAsyncData1, limited to points 2518 and 2519: four reads, eight
        /// requests.
        /// </summary>
        private async Task setAsyncData2()
        {
            IsRunning1 = true;
            IsRunning2 = false;

            var LYIPCCUT22518HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT2_2518_HCL_PE\"} ]";
            var LYIPCCUT22519CL2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT2_2519_CL2_PE\"} ]";
            var LYIPCCUT22518HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT2_2518_HCL_PE2\"} ]";
            var LYIPCCUT22519CL2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT2_2519_CL2_PE2\"} ]";


            LYIPCCUT22518HCLValue = await getAsyncValueData(LYIPCCUT22518HCLPE2Tag) + " ppm";
            LYIPCCUT22519CL2Value = await getAsyncValueData(LYIPCCUT22519CL2PE2Tag) + " ppm";

            LYIPCCUT22518HCLCount = await getAsyncCountData(LYIPCCUT22518HCLPETag) + " 次";
            LYIPCCUT22519CL2Count = await getAsyncCountData(LYIPCCUT22519CL2PETag) + " 次";

            Task.WaitAll();
            IsRunning1 = false;
            IsRunning2 = true;
        }

        /// <summary>
        /// Timer counterpart of setAsyncData1, with the same tags and order. It leaves IsRunning1
        /// and IsRunning2 alone, so periodic refreshes do not flip the busy state.
        /// </summary>
        private async Task reSetAsyncData1()
        {

            var LYIPCCUT22512NH3PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT2_2512_NH3_PE\"} ]";
            var LYIPCCUT22513CL2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT2_2513_CL2_PE\"} ]";
            var LYIPCCUT22514HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT2_2514_HCL_PE\"} ]";
            var LYIPCCUT22515NH3PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT2_2515_NH3_PE\"} ]";
            var LYIPCCUT22516CL2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT2_2516_CL2_PE\"} ]";
            var LYIPCCUT22517HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT2_2517_HCL_PE\"} ]";


            var LYIPCCUT22512NH3PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT2_2512_NH3_PE2\"} ]";
            var LYIPCCUT22513CL2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT2_2513_CL2_PE2\"} ]";
            var LYIPCCUT22514HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT2_2514_HCL_PE2\"} ]";
            var LYIPCCUT22515NH3PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT2_2515_NH3_PE2\"} ]";
            var LYIPCCUT22516CL2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT2_2516_CL2_PE2\"} ]";
            var LYIPCCUT22517HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT2_2517_HCL_PE2\"} ]";



            LYIPCCUT22512NH3Value = await getAsyncValueData(LYIPCCUT22512NH3PE2Tag) + " ppm";
            LYIPCCUT22513CL2Value = await getAsyncValueData(LYIPCCUT22513CL2PE2Tag) + " ppm";
            LYIPCCUT22514HCLValue = await getAsyncValueData(LYIPCCUT22514HCLPE2Tag) + " ppm";
            LYIPCCUT22515NH3Value = await getAsyncValueData(LYIPCCUT22515NH3PE2Tag) + " ppm";
            LYIPCCUT22516CL2Value = await getAsyncValueData(LYIPCCUT22516CL2PE2Tag) + " ppm";
            LYIPCCUT22517HCLValue = await getAsyncValueData(LYIPCCUT22517HCLPE2Tag) + " ppm";


            LYIPCCUT22512NH3Count = await getAsyncCountData(LYIPCCUT22512NH3PETag) + " 次";
            LYIPCCUT22513CL2Count = await getAsyncCountData(LYIPCCUT22513CL2PETag) + " 次";
            LYIPCCUT22514HCLCount = await getAsyncCountData(LYIPCCUT22514HCLPETag) + " 次";
            LYIPCCUT22515NH3Count = await getAsyncCountData(LYIPCCUT22515NH3PETag) + " 次";
            LYIPCCUT22516CL2Count = await getAsyncCountData(LYIPCCUT22516CL2PETag) + " 次";
            LYIPCCUT22517HCLCount = await getAsyncCountData(LYIPCCUT22517HCLPETag) + " 次";



            Task.WaitAll();
        }
        /// <summary>
        /// Timer counterpart of setAsyncData2, with the same four reads and no busy-flag changes.
        /// </summary>
        private async Task reSetAsyncData2()
        {

            var LYIPCCUT22518HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT2_2518_HCL_PE\"} ]";
            var LYIPCCUT22519CL2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT2_2519_CL2_PE\"} ]";
            var LYIPCCUT22518HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT2_2518_HCL_PE2\"} ]";
            var LYIPCCUT22519CL2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT2_2519_CL2_PE2\"} ]";

            LYIPCCUT22518HCLValue = await getAsyncValueData(LYIPCCUT22518HCLPE2Tag) + " ppm";
            LYIPCCUT22519CL2Value = await getAsyncValueData(LYIPCCUT22519CL2PE2Tag) + " ppm";

            LYIPCCUT22518HCLCount = await getAsyncCountData(LYIPCCUT22518HCLPETag) + " 次";
            LYIPCCUT22519CL2Count = await getAsyncCountData(LYIPCCUT22519CL2PETag) + " 次";
            Task.WaitAll();
        }

        /// <summary>
        /// Returns one point's current value as text: a number with two decimals, the name of a
        /// listed digital state, or an empty string otherwise. It first GETs the point by path,
        /// then follows the Value link from that reply with the same client. The Basic header set
        /// once therefore goes with both requests.
        /// </summary>
        private async Task<string> getAsyncValueData(string valueTag)
        {
            try
            {

                string value = "";
                // Only the first array element is used. An empty array makes this indexer throw,
                // and the catch below rethrows the exception.
                var model = JsonConvert.DeserializeObject<List<PITag>>(valueTag)[0];
                using (var client = new HttpClient())
                {
                    // The escaped format yields path=\\server\tag; for example, server LYRTPMS and
                    // tag LY_UT2_2512_NH3_PE2 give \\LYRTPMS\LY_UT2_2512_NH3_PE2.
                    var apiUri = string.Format("https://pivision.example/piwebapi/points?path=\\\\{0}\\{1}", model.server, model.tag);
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", "BASIC_AUTH_CREDENTIALS_PLACEHOLDER");
                    var response = await client.GetAsync(apiUri);
                    // A non-success status throws here, so the second request is never sent.
                    response.EnsureSuccessStatusCode();

                    var bodyStr = await response.Content.ReadAsStringAsync();
                    var Obj1 = JObject.Parse(bodyStr);

                    // The point reply carries links to related resources; the Value link returns
                    // the current reading together with its Timestamp.
                    string ValueStr = (Obj1["Links"]["Value"]).ToString();
                    var response2 = await client.GetAsync(ValueStr);
                    response2.EnsureSuccessStatusCode();

                    var bodyStr2 = await response2.Content.ReadAsStringAsync();
                    var tempObj = JObject.Parse(bodyStr2);

                    double v;
                    // A numeric Value parses and is formatted. For example, 3.14159 sets Jarr1 to
                    // 3.14159 and returns "3.14". A digital state arrives as an object, so its
                    // JSON text does not parse and control moves on to the name checks.
                    if (double.TryParse(tempObj["Value"].ToString(), out v))
                    {
                        Jarr1 = Convert.ToDouble(tempObj["Value"].Value<JValue>());
                        Jarr2 = Convert.ToString(tempObj["Timestamp"].Value<JValue>());
                        value = Jarr1.ToString("0.00");
                    }
                    else if (Convert.ToString(tempObj["Value"]["Name"].Value<JValue>()) == "Bad")
                    {
                        Jarr2 = Convert.ToString(tempObj["Timestamp"].Value<JValue>());
                        value = "Bad";
                    }
                    else if (Convert.ToString(tempObj["Value"]["Name"].Value<JValue>()) == "Scan Off")
                    {
                        Jarr2 = Convert.ToString(tempObj["Timestamp"].Value<JValue>());
                        value = "Scan Off";
                    }
                    else if (Convert.ToString(tempObj["Value"]["Name"].Value<JValue>()) == "Configure")
                    {
                        Jarr2 = Convert.ToString(tempObj["Timestamp"].Value<JValue>());
                        value = "Configure";
                    }
                    else if (Convert.ToString(tempObj["Value"]["Name"].Value<JValue>()) == "No Data")
                    {
                        Jarr2 = Convert.ToString(tempObj["Timestamp"].Value<JValue>());
                        value = "No Data";
                    }
                    else if (Convert.ToString(tempObj["Value"]["Name"].Value<JValue>()) == "I/O Timeout")
                    {
                        Jarr2 = Convert.ToString(tempObj["Timestamp"].Value<JValue>());
                        value = "I/O Timeout";
                    }
                    else if (Convert.ToString(tempObj["Value"]["Name"].Value<JValue>()) == "Failed")
                    {
                        Jarr2 = Convert.ToString(tempObj["Timestamp"].Value<JValue>());
                        value = "Failed";
                    }
                    else if (Convert.ToString(tempObj["Value"]["Name"].Value<JValue>()) == "Error")
                    {
                        Jarr2 = Convert.ToString(tempObj["Timestamp"].Value<JValue>());
                        value = "Error";
                    }
                    else if (Convert.ToString(tempObj["Value"]["Name"].Value<JValue>()) == "Intf Shut")
                    {
                        Jarr2 = Convert.ToString(tempObj["Timestamp"].Value<JValue>());
                        value = "Intf Shut";
                    }
                    else if (Convert.ToString(tempObj["Value"]["Name"].Value<JValue>()) == "snapfix")
                    {
                        Jarr2 = Convert.ToString(tempObj["Timestamp"].Value<JValue>());
                        value = "snapfix";
                    }
                    else if (Convert.ToString(tempObj["Value"]["Name"].Value<JValue>()) == "Pt Created")
                    {
                        Jarr2 = Convert.ToString(tempObj["Timestamp"].Value<JValue>());
                        // These two states also append an entry to valueData, once per point and
                        // state. Nothing here removes entries.
                        if (!valueData.Any(v => v.Value == "Pt Created" && v.WebID == Obj1["WebId"].ToString()))
                        {
                            valueData.Add(new LinkValue4 { Value = "Pt Created", Count = 0, ColumnSpan = 0, WebID = Obj1["WebId"].ToString() });
                        }
                        value = "Pt Created";
                    }
                    else if (Convert.ToString(tempObj["Value"]["Name"].Value<JValue>()) == "Not Connect")
                    {
                        Jarr2 = Convert.ToString(tempObj["Timestamp"].Value<JValue>());
                        if (!valueData.Any(v => v.Value == "Not Connect" && v.WebID == Obj1["WebId"].ToString()))
                        {
                            valueData.Add(new LinkValue4 { Value = "Not Connect", Count = 0, ColumnSpan = 0, WebID = Obj1["WebId"].ToString() });
                        }
                        value = "Not Connect";
                    }
                    else if (Convert.ToString(tempObj["Value"]["Name"].Value<JValue>()) == "Arc Off-line")
                    {
                        Jarr2 = Convert.ToString(tempObj["Timestamp"].Value<JValue>());
                        value = "Arc Off-line";
                    }
                    else if (Convert.ToString(tempObj["Value"]["Name"].Value<JValue>()) == "Comm Fail")
                    {
                        Jarr2 = Convert.ToString(tempObj["Timestamp"].Value<JValue>());
                        value = "Comm Fail";
                    }
                    else if (Convert.ToString(tempObj["Value"]["Name"].Value<JValue>()) == "Bad Input")
                    {
                        Jarr2 = Convert.ToString(tempObj["Timestamp"].Value<JValue>());
                        value = "Bad Input";
                    }
                    else if (Convert.ToString(tempObj["Value"]["Name"].Value<JValue>()) == "No Result")
                    {
                        Jarr2 = Convert.ToString(tempObj["Timestamp"].Value<JValue>());
                        value = "No Result";
                    }
                    else if (Convert.ToString(tempObj["Value"]["Name"].Value<JValue>()) == "Shutdown")
                    {
                        Jarr2 = Convert.ToString(tempObj["Timestamp"].Value<JValue>());
                        value = "Shutdown";
                    }
                    else if (Convert.ToString(tempObj["Value"]["Name"].Value<JValue>()) == "Calc Failed")
                    {
                        Jarr2 = Convert.ToString(tempObj["Timestamp"].Value<JValue>());
                        value = "Calc Failed";
                    }
                }
                // Empty when the value was neither numeric nor a listed state name.
                return value;
            }
            catch (Exception ex)
            {

                ex.ToString();
                // A bare throw keeps the original stack trace, so the awaiting load method sees
                // the exception as raised and stops its sequence there.
                throw;
            }
        }

        /// <summary>
        /// Uses the same two-step lookup as getAsyncValueData but follows the Recorded link. It
        /// returns that reply's Units field as text, with no number parsing or state handling.
        /// </summary>
        private async Task<string> getAsyncCountData(string valueTag)
        {
            try
            {
                string value = "";
                var model = JsonConvert.DeserializeObject<List<PITag>>(valueTag)[0];
                using (var client = new HttpClient())
                {
                    var apiUri = string.Format("https://pivision.example/piwebapi/points?path=\\\\{0}\\{1}", model.server, model.tag);
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", "BASIC_AUTH_CREDENTIALS_PLACEHOLDER");
                    var response = await client.GetAsync(apiUri);
                    response.EnsureSuccessStatusCode();

                    var bodyStr = await response.Content.ReadAsStringAsync();
                    var Obj1 = JObject.Parse(bodyStr);

                    //茲計績測數次
                    string ValueStr = (Obj1["Links"]["Recorded"]).ToString();
                    var response2 = await client.GetAsync(ValueStr);
                    response2.EnsureSuccessStatusCode();

                    var bodyStr2 = await response2.Content.ReadAsStringAsync();
                    var tempJObj = JObject.Parse(bodyStr2);
                    // Jarr3 and the returned string both come from Units. If Units is a JSON null,
                    // its Value is null and the ToString call below throws, which the catch
                    // rethrows.
                    Jarr3 = Convert.ToString(tempJObj["Units"].Value<JValue>());

                    value = tempJObj["Units"].Value<JValue>().Value.ToString();
                }
                return value;
            }
            catch (Exception ex)
            {
                ex.ToString();
                // As in getAsyncValueData, the rethrow ends the calling load, and later points in
                // the group keep their previous text.
                throw;
            }
        }
    }
}
