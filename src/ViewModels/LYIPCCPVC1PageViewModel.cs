/*
 * Loads readings for a group of plant points from a web API and exposes them as display strings
 * for a two-page monitoring screen, refreshing them every 30 seconds while the page is shown.
 * Navigating to the page loads the first group and starts or restarts a StoppableTimer, and
 * navigating away stops it. The two tap commands flip IsPage1Running and IsPage2Running, and those
 * flags pick both the group loaded now and the reSet method the timer runs later. Each point is
 * read through getAsyncValueData, which gives the current value or its status name, and
 * getAsyncCountData, which counts the items under the point's data link. The set methods toggle
 * IsRunning1 and IsRunning2 around a load, but the timed reSet methods leave them untouched.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Mvvm;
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
using System.Linq;
using lanlaLor.Helpers;

namespace lanlaLor.ViewModels
{
    /// <summary>
    /// RTPMS - PVC1製程監控PageViewModel
    /// </summary>
    /// 
    [AddINotifyPropertyChangedInterface]
    public class LYIPCCPVC1PageViewModel : INotifyPropertyChanged, INavigationAware
    {
        readonly INavigationService navigationService;

        /// <summary>
        /// The AddINotifyPropertyChangedInterface weaving raises this event whenever an
        /// auto-property below is assigned, so assigning a property is enough to update the bound
        /// view.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Grows by one entry per point WebId that reported "Pt Created" or "Not Connect" in
        /// getAsyncValueData. Entries are checked for duplicates and never removed here.
        /// </summary>
        public ObservableCollection<LinkValue4> valueData { get; set; } = new ObservableCollection<LinkValue4>();
        /// <summary>
        /// Gains a zero entry each time getAsyncCountData finds an empty Items array. Unlike
        /// valueData there is no duplicate check, so repeated refreshes of an empty point keep
        /// adding entries.
        /// </summary>
        public ObservableCollection<LinkValue2> countData { get; set; } = new ObservableCollection<LinkValue2>();
        public string aiTags { get; set; }
        public string diTags { get; set; }
        /// <summary>
        /// The value strings are the formatted reading or status name plus " ppm", for example
        /// "12.35 ppm" or "Bad ppm". If no branch in getAsyncValueData matched, the string is just
        /// " ppm".
        /// </summary>
        public string LYIPCCPVC12520CL2Value { get; set; }
        public string LYIPCCPVC12521HCLValue { get; set; }
        public string LYIPCCPVC12522CL2Value { get; set; }
        public string LYIPCCPVC12523HCLValue { get; set; }
        public string LYIPCCPVC12524CL2Value { get; set; }
        public string LYIPCCPVC12525HCLValue { get; set; }
        public string LYIPCCPVC12526CL2Value { get; set; }
        public string LYIPCCPVC12527HCLValue { get; set; }
        /// <summary>
        /// The count strings are the item count plus " 次", for example "3 次". If getAsyncCountData
        /// returned null after an error, C# concatenation treats null as empty and the string
        /// becomes " 次".
        /// </summary>
        public string LYIPCCPVC12520CL2Count { get; set; }
        public string LYIPCCPVC12521HCLCount { get; set; }
        public string LYIPCCPVC12522CL2Count { get; set; }
        public string LYIPCCPVC12523HCLCount { get; set; }
        public string LYIPCCPVC12524CL2Count { get; set; }
        public string LYIPCCPVC12525HCLCount { get; set; }
        public string LYIPCCPVC12526CL2Count { get; set; }
        public string LYIPCCPVC12527HCLCount { get; set; }
        public DelegateCommand Page1OpenTapCommand { get; set; }
        public DelegateCommand Page2OpenTapCommand { get; set; }
        /// <summary>
        /// Exactly one of these two flags is true after any command. The timer callback reads them
        /// to decide which group to refresh, and page 1 is the default before any tap.
        /// </summary>
        public bool IsPage1Running { get; set; } = true;
        public bool IsPage2Running { get; set; } = false;
        /// <summary>
        /// Overwritten by every numeric read in getAsyncValueData. It therefore holds only the last
        /// point read, not a per-point value.
        /// </summary>
        public double Jarr1 { get; set; }
        /// <summary>
        /// Timestamp of the last value read by getAsyncValueData, whether it was numeric or a
        /// status. It is shared by all points, so the last call wins.
        /// </summary>
        public string Jarr2 { get; set; }
        public string Jarr3 { get; set; }
        public string Jarr4 { get; set; }
        public double Jarr5 { get; set; }
        public string Jarr6 { get; set; }
        public string Jarr7 { get; set; }
        public string Jarr8 { get; set; }
        /// <summary>
        /// Always set as a complementary pair: IsRunning1 is true while setAsyncData1 or
        /// setAsyncData2 is loading, and IsRunning2 is true otherwise. The OnFailure handlers
        /// restore the idle state.
        /// </summary>
        public bool IsRunning1 { get; set; }
        public bool IsRunning2 { get; set; }

        /// <summary>
        /// Created on the first OnNavigatedTo and reused on later visits. OnNavigatedFrom
        /// dereferences it without a check.
        /// </summary>
        private StoppableTimer timerScheduled { get; set; }

        public LYIPCCPVC1PageViewModel(INavigationService navigationService)
        {
            this.navigationService = navigationService;
            Page1OpenTapCommand = new DelegateCommand(() => {

                IsPage1Running = true;
                IsPage2Running = false;
                // The returned Task is not awaited. Instead, the handler passed to OnFailure
                // resets the busy flags so the view leaves its loading state.
                setAsyncData1().OnFailure(() => { IsRunning1 = false; IsRunning2 = true; });

            });
            // Same sequence as the page 1 command, but for the group with points 2526 and 2527.
            // Setting IsPage2Running also redirects the 30-second timer to reSetAsyncData2.
            Page2OpenTapCommand = new DelegateCommand(() => {

                IsPage1Running = false;
                IsPage2Running = true;
                setAsyncData2().OnFailure(() => { IsRunning1 = false; IsRunning2 = true; });

            });
        }

        /// <summary>
        /// Stops the periodic refresh so no requests are issued while the page is not shown. A
        /// later OnNavigatedTo restarts it.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            timerScheduled.Stop();
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // An immediate load always covers page 1's group, even if IsPage2Running was left true
            // by an earlier visit. In that case the timer will refresh page 2's group afterwards.
            setAsyncData1().OnFailure(() => { IsRunning1 = false; IsRunning2 = true; });
            if (timerScheduled == null)
            {
                // The callback runs every 30 seconds and checks the page flags only at fire time,
                // so switching pages changes what the next tick refreshes without rebuilding the
                // timer.
                timerScheduled = new XFLib.Services.StoppableTimer(TimeSpan.FromSeconds(30), () =>
                {
                    if (IsPage1Running == true)
                    {
                        // The reload is marshalled to the main thread because it assigns bound
                        // properties and adds to bound ObservableCollections.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            reSetAsyncData1();
                        });
                    }
                    else if (IsPage2Running == true)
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
                // On a return visit the existing timer is stopped and started again, so the next
                // tick is scheduled afresh rather than creating a second timer.
                timerScheduled.Stop();
                timerScheduled.Start();
            }
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {

        }

        /// <summary>
        /// Loads the six value and six count readings for points 2520 to 2525. Each await completes
        /// before the next starts, so the twelve calls run one after another, each making two HTTP
        /// requests.
        /// </summary>
        private async Task setAsyncData1()
        {

            // Marks the view as busy. If a call throws, the final reset below is skipped and only
            // the caller's OnFailure handler clears the flag.
            IsRunning1 = true;
            IsRunning2 = false;
            // Each tag string is a JSON array with one server/tag object. The "_PE" tags feed the
            // counts and the "_PE2" tags feed the values.
            string LYIPCCPVC12520CL2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PVC1_2520_CL2_PE\"} ]";
            string LYIPCCPVC12521HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PVC1_2521_HCL_PE\"} ]";
            string LYIPCCPVC12522CL2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PVC1_2522_CL2_PE\"} ]";
            string LYIPCCPVC12523HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PVC1_2523_HCL_PE\"} ]";
            string LYIPCCPVC12524CL2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PVC1_2524_CL2_PE\"} ]";
            string LYIPCCPVC12525HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PVC1_2525_HCL_PE\"} ]";
            string LYIPCCPVC12520CL2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PVC1_2520_CL2_PE2\"} ]";
            string LYIPCCPVC12521HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PVC1_2521_HCL_PE2\"} ]";
            string LYIPCCPVC12522CL2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PVC1_2522_CL2_PE2\"} ]";
            string LYIPCCPVC12523HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PVC1_2523_HCL_PE2\"} ]";
            string LYIPCCPVC12524CL2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PVC1_2524_CL2_PE2\"} ]";
            string LYIPCCPVC12525HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PVC1_2525_HCL_PE2\"} ]";

            // A property changes as soon as its own request finishes, so the view fills in point
            // by point rather than all at once.
            LYIPCCPVC12520CL2Value = await getAsyncValueData(LYIPCCPVC12520CL2PE2Tag) + " ppm";
            LYIPCCPVC12521HCLValue = await getAsyncValueData(LYIPCCPVC12521HCLPE2Tag) + " ppm";
            LYIPCCPVC12522CL2Value = await getAsyncValueData(LYIPCCPVC12522CL2PE2Tag) + " ppm";
            LYIPCCPVC12523HCLValue = await getAsyncValueData(LYIPCCPVC12523HCLPE2Tag) + " ppm";
            LYIPCCPVC12524CL2Value = await getAsyncValueData(LYIPCCPVC12524CL2PE2Tag) + " ppm";
            LYIPCCPVC12525HCLValue = await getAsyncValueData(LYIPCCPVC12525HCLPE2Tag) + " ppm";

            // getAsyncCountData catches its own errors, so a failed count shows " 次" and the load
            // goes on. A failed value read instead rethrows and ends the method here.
            LYIPCCPVC12520CL2Count = await getAsyncCountData(LYIPCCPVC12520CL2PETag) + " 次";
            LYIPCCPVC12521HCLCount = await getAsyncCountData(LYIPCCPVC12521HCLPETag) + " 次";
            LYIPCCPVC12522CL2Count = await getAsyncCountData(LYIPCCPVC12522CL2PETag) + " 次";
            LYIPCCPVC12523HCLCount = await getAsyncCountData(LYIPCCPVC12523HCLPETag) + " 次";
            LYIPCCPVC12524CL2Count = await getAsyncCountData(LYIPCCPVC12524CL2PETag) + " 次";
            LYIPCCPVC12525HCLCount = await getAsyncCountData(LYIPCCPVC12525HCLPETag) + " 次";

            // Task.WhenAll with no arguments returns an already completed task, so this line does
            // not wait on any of the reads above.
            await Task.WhenAll();

            // Marks the load as finished. This is reached only if every getAsyncValueData call
            // succeeded.
            IsRunning1 = false;
            IsRunning2 = true;
        }

        /// <summary>
        /// Page 2 counterpart of setAsyncData1, covering points 2526 and 2527 with the same
        /// busy-flag handling and the same value/count split.
        /// </summary>
        private async Task setAsyncData2()
        {

            IsRunning1 = true;
            IsRunning2 = false;
            string LYIPCCPVC12526CL2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PVC1_2526_CL2_PE\"} ]";
            string LYIPCCPVC12527HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PVC1_2527_HCL_PE\"} ]";
            string LYIPCCPVC12526CL2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PVC1_2526_CL2_PE2\"} ]";
            string LYIPCCPVC12527HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PVC1_2527_HCL_PE2\"} ]";

            LYIPCCPVC12526CL2Value = await getAsyncValueData(LYIPCCPVC12526CL2PE2Tag) + " ppm";
            LYIPCCPVC12527HCLValue = await getAsyncValueData(LYIPCCPVC12527HCLPE2Tag) + " ppm";

            LYIPCCPVC12526CL2Count = await getAsyncCountData(LYIPCCPVC12526CL2PETag) + " 次";
            LYIPCCPVC12527HCLCount = await getAsyncCountData(LYIPCCPVC12527HCLPETag) + " 次";

            await Task.WhenAll();

            IsRunning1 = false;
            IsRunning2 = true;
        }

        /// <summary>
        /// Timer-driven refresh of page 1's group. It uses the same tags and assignments as
        /// setAsyncData1 but leaves IsRunning1 and IsRunning2 unchanged, so periodic refreshes do
        /// not show the loading state.
        /// </summary>
        private async Task reSetAsyncData1()
        {
            string LYIPCCPVC12520CL2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PVC1_2520_CL2_PE\"} ]";
            string LYIPCCPVC12521HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PVC1_2521_HCL_PE\"} ]";
            string LYIPCCPVC12522CL2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PVC1_2522_CL2_PE\"} ]";
            string LYIPCCPVC12523HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PVC1_2523_HCL_PE\"} ]";
            string LYIPCCPVC12524CL2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PVC1_2524_CL2_PE\"} ]";
            string LYIPCCPVC12525HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PVC1_2525_HCL_PE\"} ]";
            string LYIPCCPVC12520CL2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PVC1_2520_CL2_PE2\"} ]";
            string LYIPCCPVC12521HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PVC1_2521_HCL_PE2\"} ]";
            string LYIPCCPVC12522CL2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PVC1_2522_CL2_PE2\"} ]";
            string LYIPCCPVC12523HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PVC1_2523_HCL_PE2\"} ]";
            string LYIPCCPVC12524CL2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PVC1_2524_CL2_PE2\"} ]";
            string LYIPCCPVC12525HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PVC1_2525_HCL_PE2\"} ]";

            LYIPCCPVC12520CL2Value = await getAsyncValueData(LYIPCCPVC12520CL2PE2Tag) + " ppm";
            LYIPCCPVC12521HCLValue = await getAsyncValueData(LYIPCCPVC12521HCLPE2Tag) + " ppm";
            LYIPCCPVC12522CL2Value = await getAsyncValueData(LYIPCCPVC12522CL2PE2Tag) + " ppm";
            LYIPCCPVC12523HCLValue = await getAsyncValueData(LYIPCCPVC12523HCLPE2Tag) + " ppm";
            LYIPCCPVC12524CL2Value = await getAsyncValueData(LYIPCCPVC12524CL2PE2Tag) + " ppm";
            LYIPCCPVC12525HCLValue = await getAsyncValueData(LYIPCCPVC12525HCLPE2Tag) + " ppm";

            LYIPCCPVC12520CL2Count = await getAsyncCountData(LYIPCCPVC12520CL2PETag) + " 次";
            LYIPCCPVC12521HCLCount = await getAsyncCountData(LYIPCCPVC12521HCLPETag) + " 次";
            LYIPCCPVC12522CL2Count = await getAsyncCountData(LYIPCCPVC12522CL2PETag) + " 次";
            LYIPCCPVC12523HCLCount = await getAsyncCountData(LYIPCCPVC12523HCLPETag) + " 次";
            LYIPCCPVC12524CL2Count = await getAsyncCountData(LYIPCCPVC12524CL2PETag) + " 次";
            LYIPCCPVC12525HCLCount = await getAsyncCountData(LYIPCCPVC12525HCLPETag) + " 次";

            await Task.WhenAll();
        }

        /// <summary>
        /// Timer-driven refresh of page 2's group, with no busy-flag changes.
        /// </summary>
        private async Task reSetAsyncData2()
        {
            string LYIPCCPVC12526CL2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PVC1_2526_CL2_PE\"} ]";
            string LYIPCCPVC12527HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PVC1_2527_HCL_PE\"} ]";
            string LYIPCCPVC12526CL2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PVC1_2526_CL2_PE2\"} ]";
            string LYIPCCPVC12527HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PVC1_2527_HCL_PE2\"} ]";

            LYIPCCPVC12526CL2Value = await getAsyncValueData(LYIPCCPVC12526CL2PE2Tag) + " ppm";
            LYIPCCPVC12527HCLValue = await getAsyncValueData(LYIPCCPVC12527HCLPE2Tag) + " ppm";

            LYIPCCPVC12526CL2Count = await getAsyncCountData(LYIPCCPVC12526CL2PETag) + " 次";
            LYIPCCPVC12527HCLCount = await getAsyncCountData(LYIPCCPVC12527HCLPETag) + " 次";

            await Task.WhenAll();
        }

        /// <summary>
        /// Resolves a point by path, follows its Links.Value URL and turns the reply into a display
        /// string. A number becomes a two-decimal string, and a recognised status object becomes
        /// its Name.
        /// </summary>
        private async Task<string> getAsyncValueData(string valueTag)
        {
            try
            {
                string value = "";

                // Only the first array element is used. An empty array makes the index below
                // throw, and the catch rethrows that exception.
                List<PITag> pITags = (List<PITag>)JsonConvert.DeserializeObject(valueTag, typeof(List<PITag>));
                PITag pITag = pITags[0];

                HttpClient _httpClient;
                using (_httpClient = new HttpClient())
                {
                    // The non-verbatim format collapses to a \\server\tag path. For example,
                    // server LYRTPMS and tag LY_PVC1_2520_CL2_PE2 give
                    // path=\\LYRTPMS\LY_PVC1_2520_CL2_PE2.
                    var url1 = string.Format("https://pivision.example/piwebapi/points?path=\\\\{0}\\{1}", pITag.server, pITag.tag);
                    // Set on the client's default headers so it is also sent with the second
                    // request, to the link URL below.
                    _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", "<BASIC_AUTH_CREDENTIALS>");
                    HttpResponseMessage response = await _httpClient.GetAsync(url1);
                    // Throws on a non-success status, which ends the read through the rethrowing
                    // catch.
                    response.EnsureSuccessStatusCode();
                    string results = await response.Content.ReadAsStringAsync();
                    JObject Obj1 = JObject.Parse(results);

                    // The point lookup reply carries a Links object. Its Value entry is an
                    // absolute URL that returns the point's current value, so it is requested as
                    // is.
                    string pointWebID = Obj1["Links"]["Value"].ToString();
                    HttpResponseMessage response2 = await _httpClient.GetAsync(pointWebID);
                    response2.EnsureSuccessStatusCode();
                    string results2 = await response2.Content.ReadAsStringAsync();

                    // The Value field is either a plain number or an object whose Name holds a
                    // status. The branches below tell these cases apart.
                    JObject Obj2 = JObject.Parse(results2);

                    //判斷value是否為數值
                    if (double.TryParse(Obj2["Value"].ToString(), out double result))
                    {
                        // Reached when the Value token's text parses as a double. For example,
                        // 12.345 is stored in Jarr1 and formatted as "12.35".
                        Jarr1 = Convert.ToDouble(Obj2["Value"]);
                        Jarr2 = Convert.ToString(Obj2["Timestamp"]);
                        value = Jarr1.ToString("0.00");
                    }
                    else if (Convert.ToString(Obj2["Value"]["Name"]) == "Bad")
                    {
                        // From here on, each recognised status Name sets the shared timestamp and
                        // returns the Name itself. If the Name matches none of them, value stays
                        // "" and the caller shows only the unit.
                        Jarr2 = Convert.ToString(Obj2["Timestamp"]);
                        value = "Bad";
                    }
                    else if (Convert.ToString(Obj2["Value"]["Name"]) == "Scan Off")
                    {
                        Jarr2 = Convert.ToString(Obj2["Timestamp"]);
                        value = "Scan Off";
                    }
                    else if (Convert.ToString(Obj2["Value"]["Name"]) == "Configure")
                    {
                        Jarr2 = Convert.ToString(Obj2["Timestamp"]);
                        value = "Configure";
                    }
                    else if (Convert.ToString(Obj2["Value"]["Name"]) == "No Data")
                    {
                        Jarr2 = Convert.ToString(Obj2["Timestamp"]);
                        value = "No Data";
                    }
                    else if (Convert.ToString(Obj2["Value"]["Name"]) == "I/O Timeout")
                    {
                        Jarr2 = Convert.ToString(Obj2["Timestamp"]);
                        value = "I/O Timeout";
                    }
                    else if (Convert.ToString(Obj2["Value"]["Name"]) == "Failed")
                    {
                        Jarr2 = Convert.ToString(Obj2["Timestamp"]);
                        value = "Failed";
                    }
                    else if (Convert.ToString(Obj2["Value"]["Name"]) == "Error")
                    {
                        Jarr2 = Convert.ToString(Obj2["Timestamp"]);
                        value = "Error";
                    }
                    else if (Convert.ToString(Obj2["Value"]["Name"]) == "Intf Shut")
                    {
                        Jarr2 = Convert.ToString(Obj2["Timestamp"]);
                        value = "Intf Shut";
                    }
                    else if (Convert.ToString(Obj2["Value"]["Name"]) == "snapfix")
                    {
                        Jarr2 = Convert.ToString(Obj2["Timestamp"]);
                        value = "snapfix";
                    }
                    else if (Convert.ToString(Obj2["Value"]["Name"]) == "Pt Created")
                    {
                        Jarr2 = Convert.ToString(Obj2["Timestamp"]);
                        // The point is identified by the WebId from the first reply. The Any check
                        // keeps a single "Pt Created" entry per point across repeated refreshes.
                        if (!valueData.Any(v => v.Value == "Pt Created" && v.WebID == Obj1["WebId"].ToString()))
                        {
                            valueData.Add(new LinkValue4()
                            {
                                Value = "Pt Created",
                                Count = 0,
                                ColumnSpan = 0,
                                WebID = Obj1["WebId"].ToString()
                            });
                        }

                        value = "Pt Created";

                    }
                    else if (Convert.ToString(Obj2["Value"]["Name"]) == "Not Connect")
                    {
                        Jarr2 = Convert.ToString(Obj2["Timestamp"]);
                        // Same duplicate check as for "Pt Created", keyed on the status text and
                        // the point's WebId.
                        if (!valueData.Any(v => v.Value == "Not Connect" && v.WebID == Obj1["WebId"].ToString()))
                        {
                            valueData.Add(new LinkValue4()
                            {
                                Value = "Not Connect",
                                Count = 0,
                                ColumnSpan = 0,
                                WebID = Obj1["WebId"].ToString()
                            });
                        }

                        value = "Not Connect";
                    }
                    else if (Convert.ToString(Obj2["Value"]["Name"]) == "Arc Off-line")
                    {
                        Jarr2 = Convert.ToString(Obj2["Timestamp"]);
                        value = "Arc Off-line";
                    }
                    else if (Convert.ToString(Obj2["Value"]["Name"]) == "Comm Fail")
                    {
                        Jarr2 = Convert.ToString(Obj2["Timestamp"]);
                        value = "Comm Fail";
                    }
                    else if (Convert.ToString(Obj2["Value"]["Name"]) == "Bad Input")
                    {
                        Jarr2 = Convert.ToString(Obj2["Timestamp"]);
                        value = "Bad Input";
                    }
                    else if (Convert.ToString(Obj2["Value"]["Name"]) == "No Result")
                    {
                        Jarr2 = Convert.ToString(Obj2["Timestamp"]);
                        value = "No Result";
                    }
                    else if (Convert.ToString(Obj2["Value"]["Name"]) == "Shutdown")
                    {
                        Jarr2 = Convert.ToString(Obj2["Timestamp"]);
                        value = "Shutdown";
                    }
                    else if (Convert.ToString(Obj2["Value"]["Name"]) == "Calc Failed")
                    {
                        Jarr2 = Convert.ToString(Obj2["Timestamp"]);
                        value = "Calc Failed";
                    }
                }

                return value;
            }
            catch (Exception ex)
            {
                ex.ToString();
                // Rethrows with the original stack. The set methods then stop before their final
                // flag reset, and the timed refreshes lose the exception in their unawaited task.
                throw;
            }

        }

        /// <summary>
        /// Resolves the point the same way as getAsyncValueData but follows its Links.Data URL
        /// instead, and returns how many items that reply contains, as a string.
        /// </summary>
        private async Task<string> getAsyncCountData(string valueTag)
        {
            HttpClient _httpClient;
            using (_httpClient = new HttpClient())
            {
                try
                {
                    string count = "";
                    // Same single-element tag format as for values. An empty array throws here and
                    // is handled by the catch below.
                    System.Collections.Generic.List<PITag> pITags = (List<PITag>)JsonConvert.DeserializeObject(valueTag, typeof(List<PITag>));
                    PITag pITag = pITags[0];
                    // The verbatim string produces the same \\server\tag path as the escaped
                    // format in getAsyncValueData.
                    var url2 = string.Format(@"https://pivision.example/piwebapi/points?path=\\{0}\{1}", pITag.server, pITag.tag);
                    _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", "<BASIC_AUTH_CREDENTIALS>");
                    HttpResponseMessage response1 = await _httpClient.GetAsync(url2);
                    response1.EnsureSuccessStatusCode();//如果某HTTP Request请求不响应的话，EnsureSucccessStatusCode()将抛出异常。 
                    string results = await response1.Content.ReadAsStringAsync();

                    JObject Obj1 = JObject.Parse(results);
                    // Links.Data points at the point's data items rather than its current value.
                    // Only the number of items is used here, not their contents.
                    string baseValue1 = Obj1["Links"]["Data"].ToString();

                    //Connect with url and Get method.  
                    HttpResponseMessage response = await _httpClient.GetAsync(baseValue1);
                    //Response Check.   
                    response.EnsureSuccessStatusCode();
                    string results2 = await response.Content.ReadAsStringAsync();
                    JObject Obj2 = JObject.Parse(results2);
                    // The cast assumes Items is an array. A missing Items field makes Jarr null,
                    // so reading Count throws and the method returns null.
                    JArray Jarr = (JArray)Obj2["Items"];

                    if (Jarr.Count < 1)
                    {
                        // Adds a zero entry to countData alongside the "0" result, once for every
                        // empty reply.
                        countData.Add(new LinkValue2()
                        {
                            Value = 0,
                            Count = 0,
                            ColumnSpan = 0,
                        });
                        count = "0";
                    }
                    else
                    {
                        // For example, an Items array holding three entries yields "3", which the
                        // caller shows as "3 次".
                        count = Jarr.Count.ToString();
                    }

                    return count;
                }
                catch (Exception ex)
                {
                    ex.ToString();
                    // Any failure, whether parsing, network or a bad status, gives null instead of
                    // an exception. The caller's load therefore continues and shows the count as "
                    // 次".
                    return null;
                }
            }
        }

    }
}
