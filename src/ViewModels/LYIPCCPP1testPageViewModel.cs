/*
 * Backs a page that shows live readings for eleven plant monitoring points, split into two groups:
 * points 3301 to 3306 on page 1 and points 3307 to 3311 on page 2. Each point has two tags. The
 * PE2 tag feeds the ...Value properties through getAsyncValueData, and the PE tag feeds the
 * ...Count properties through getAsyncCountData; both make two chained HTTP GETs against a web
 * API. Navigating to the page loads group 1 and starts a 30-second timer whose callback reloads,
 * on the main thread, whichever group IsPage1Running selects. The page commands switch that flag
 * and load their group at once, and leaving the page stops the timer.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Navigation;
using Syncfusion.SfChart.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using Xamarin.Forms;
using lanlaLor.Models;
using XFLib.Services;
using lanlaLor.Helpers;
using System.Linq;

namespace lanlaLor.ViewModels
{
    /// <summary>
    /// Implements INavigationAware so Prism calls OnNavigatedTo and OnNavigatedFrom as the page is
    /// shown and left, and those two methods own the refresh timer's lifecycle.
    /// </summary>
    public class LYIPCCPP1testPageViewModel : INotifyPropertyChanged, INavigationAware
    {
        /// <summary>
        /// Gains one LinkValue4 when a value read reports the Pt Created or Not Connect state.
        /// Entries are matched by state text plus the point's WebId, so repeated refreshes of the
        /// same point in the same state add nothing new. Nothing shown removes entries.
        /// </summary>
        public ObservableCollection<LinkValue4> valueData { get; set; } = new ObservableCollection<LinkValue4>();
        public ObservableCollection<LinkValue2> countData { get; set; } = new ObservableCollection<LinkValue2>();
        public string aiTags { get; set; }
        public string diTags { get; set; }
        /// <summary>
        /// Readings of the PE2 tags: a two-decimal number, the name of the point's state, or the
        /// empty string for an unlisted state name. Points 3301 to 3306 are set by the page 1
        /// loaders and points 3307 to 3311 by the page 2 loaders.
        /// </summary>
        public string LYIPCCPP13301HCLValue { get; set; }
        public string LYIPCCPP13302CL2Value { get; set; }
        public string LYIPCCPP13303CL2Value { get; set; }
        public string LYIPCCPP13304HCLValue { get; set; }
        public string LYIPCCPP13305HCLValue { get; set; }
        public string LYIPCCPP13306NH3Value { get; set; }
        public string LYIPCCPP13307NH3Value { get; set; }
        public string LYIPCCPP13308NH3Value { get; set; }
        public string LYIPCCPP13309CL2Value { get; set; }
        public string LYIPCCPP13310NH3Value { get; set; }
        public string LYIPCCPP13311NH3Value { get; set; }
        /// <summary>
        /// Set from the PE tag of the same point by getAsyncCountData, using the same page grouping
        /// as the Value properties.
        /// </summary>
        public string LYIPCCPP13301HCLCount { get; set; }
        public string LYIPCCPP13302CL2Count { get; set; }
        public string LYIPCCPP13303CL2Count { get; set; }
        public string LYIPCCPP13304HCLCount { get; set; }
        public string LYIPCCPP13305HCLCount { get; set; }
        public string LYIPCCPP13306NH3Count { get; set; }
        public string LYIPCCPP13307NH3Count { get; set; }
        public string LYIPCCPP13308NH3Count { get; set; }
        public string LYIPCCPP13309CL2Count { get; set; }
        public string LYIPCCPP13310NH3Count { get; set; }     
        public string LYIPCCPP13311NH3Count { get; set; }        
        public DelegateCommand Page1OpenTapCommand { get; set; }
        public DelegateCommand Page2OpenTapCommand { get; set; }
        /// <summary>
        /// Chooses which group the timer refreshes: true means 3301 to 3306 and false means 3307 to
        /// 3311. The commands keep IsPage2Running as its opposite, but the timer reads only this
        /// flag.
        /// </summary>
        public bool IsPage1Running { get; set; } = true;
        public bool IsPage2Running { get; set; } = false;
        /// <summary>
        /// Last numeric reading parsed by getAsyncValueData. Every call shares it, so after a load
        /// it holds the reading of the last point that returned a number.
        /// </summary>
        public double Jarr1 { get; set; }
        /// <summary>
        /// Timestamp text of the last value response that matched a known branch, overwritten by
        /// each point in turn.
        /// </summary>
        public string Jarr2 { get; set; }
        public string Jarr3 { get; set; }
        public string Jarr4 { get; set; }
        public double Jarr5 { get; set; }
        public string Jarr6 { get; set; }
        public string Jarr7 { get; set; }
        public string Jarr8 { get; set; }
        /// <summary>
        /// Busy flags: the initial loaders set IsRunning1 true and IsRunning2 false while fetching
        /// and swap them back when done, while the timer-driven reloads leave them alone.
        /// </summary>
        public bool IsRunning1 { get; set; } = false;
        public bool IsRunning2 { get; set; } = false;
        public event PropertyChangedEventHandler PropertyChanged;

        private readonly INavigationService navigationService;
        /// <summary>
        /// Created on the first OnNavigatedTo and kept for later visits, so at most one timer
        /// exists per view model.
        /// </summary>
        private StoppableTimer timerScheduled { get; set; }


        public LYIPCCPP1testPageViewModel(INavigationService navigationService)
        {
            this.navigationService = navigationService;

            // Switching to page 1 marks it active for the timer and loads its six points right
            // away instead of waiting for the next tick. The lambda given to OnFailure sets the
            // same idle flag state that a completed load ends with.
            Page1OpenTapCommand = new DelegateCommand(() =>
            {
                IsPage1Running = true;
                IsPage2Running = false;
                setAsyncData1().OnFailure(() => { IsRunning1 = false; IsRunning2 = true; });
            });
            // Same as the page 1 command, for the five points of group 2.
            Page2OpenTapCommand = new DelegateCommand(() =>
            {
                IsPage1Running = false;
                IsPage2Running = true;
                setAsyncData2().OnFailure(() => { IsRunning1 = false; IsRunning2 = true; });
            });

        }


        /// <summary>
        /// Stopping the timer here keeps it from issuing requests while the page is not shown;
        /// OnNavigatedTo starts it again on return.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            timerScheduled.Stop();
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // Loads group 1 on every arrival regardless of IsPage1Running, which the timer still
            // consults for its own reloads.
            setAsyncData1().OnFailure(() => { IsRunning1 = false; IsRunning2 = true; });
            if (timerScheduled == null)
            {
                    // The tick callback marshals each reload onto the main thread with
                    // Device.BeginInvokeOnMainThread, so properties bound to the view are assigned
                    // on the UI thread.
                    timerScheduled = new StoppableTimer(TimeSpan.FromSeconds(30), () =>
                    {
                        // The else branch covers every case where IsPage1Running is false, so
                        // exactly one group is reloaded per tick.
                        if (IsPage1Running)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                             {
                                 reSetAsyncData1();
                             });

                        }
                        else if (!IsPage1Running)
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
                // On a return visit the existing timer is stopped and started again rather than
                // replaced.
                timerScheduled.Stop();
                timerScheduled.Start();
            }

        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {

        }

        /// <summary>
        /// Loads the six group 1 points one after another: each awaited call finishes before the
        /// next begins, and each call makes two HTTP requests, so a full pass is 6 value calls plus
        /// 6 count calls, or 24 requests in series. An exception from any call ends the method
        /// there, leaving later properties with their previous values and the busy flags still in
        /// their loading state.
        /// </summary>
        private async Task setAsyncData1()
        {
            IsRunning1 = true;
            IsRunning2 = false;
            #region 從PITag看各設定點的Tags各值
            // Each tag is a JSON array holding one server and tag pair, which the fetch methods
            // deserialize into PITag, using only the first element.
            string LYIPCCPP13301HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3301_HCL_PE\"} ]";              
            string LYIPCCPP13302CL2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3302_CL2_PE\"} ]";
            string LYIPCCPP13303CL2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3303_CL2_PE\"} ]";
            string LYIPCCPP13304HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3304_HCL_PE\"} ]";
            string LYIPCCPP13305HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3305_HCL_PE\"} ]";
            string LYIPCCPP13306NH3PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3306_NH3_PE\"} ]";

            // The PE2 tags feed the displayed values, and the PE tags above feed the counts.
            string LYIPCCPP13301HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3301_HCL_PE2\"} ]";
            string LYIPCCPP13302CL2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3302_CL2_PE2\"} ]";
            string LYIPCCPP13303CL2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3303_CL2_PE2\"} ]";
            string LYIPCCPP13304HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3304_HCL_PE2\"} ]";
            string LYIPCCPP13305HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3305_HCL_PE2\"} ]";
            string LYIPCCPP13306NH3PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3306_NH3_PE2\"} ]";


            #endregion
            #region 一次塞入全部Data
            LYIPCCPP13301HCLValue = await getAsyncValueData(LYIPCCPP13301HCLPE2Tag);
            LYIPCCPP13302CL2Value = await getAsyncValueData(LYIPCCPP13302CL2PE2Tag);
            LYIPCCPP13303CL2Value = await getAsyncValueData(LYIPCCPP13303CL2PE2Tag);
            LYIPCCPP13304HCLValue = await getAsyncValueData(LYIPCCPP13304HCLPE2Tag);
            LYIPCCPP13305HCLValue = await getAsyncValueData(LYIPCCPP13305HCLPE2Tag);
            LYIPCCPP13306NH3Value = await getAsyncValueData(LYIPCCPP13306NH3PE2Tag);
            #endregion      

            #region 從PITag-count看各設定點的Tags各值
            LYIPCCPP13301HCLCount = await getAsyncCountData(LYIPCCPP13301HCLPETag);
            LYIPCCPP13302CL2Count = await getAsyncCountData(LYIPCCPP13302CL2PETag);
            LYIPCCPP13303CL2Count = await getAsyncCountData(LYIPCCPP13303CL2PETag);
            LYIPCCPP13304HCLCount = await getAsyncCountData(LYIPCCPP13304HCLPETag);
            LYIPCCPP13305HCLCount = await getAsyncCountData(LYIPCCPP13305HCLPETag);
            LYIPCCPP13306NH3Count = await getAsyncCountData(LYIPCCPP13306NH3PETag);
            #endregion              
            Task.WaitAll();
            // Reached only when every fetch above succeeded, and marks loading as finished.
            IsRunning1 = false;
            IsRunning2 = true;


        }
        /// <summary>
        /// Group 2 counterpart of setAsyncData1 for points 3307 to 3311: 5 value calls and 5 count
        /// calls make 20 requests in series, with the same busy-flag handling.
        /// </summary>
        private async Task setAsyncData2()
        {

            IsRunning1 = true;
            IsRunning2 = false;
            #region 從PITag看各設定點的Tags各值
            string LYIPCCPP13307NH3PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3307_NH3_PE\"} ]";
            string LYIPCCPP13308NH3PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3308_NH3_PE\"} ]";
            string LYIPCCPP13309CL2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3309_CL2_PE\"} ]";
            string LYIPCCPP13310NH3PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3310_NH3_PE\"} ]";
            string LYIPCCPP13311NH3PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3311_NH3_PE\"} ]";

            string LYIPCCPP13307NH3PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3307_NH3_PE2\"} ]";
            string LYIPCCPP13308NH3PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3308_NH3_PE2\"} ]";
            string LYIPCCPP13309CL2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3309_CL2_PE2\"} ]";
            string LYIPCCPP13310NH3PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3310_NH3_PE2\"} ]";
            string LYIPCCPP13311NH3PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3311_NH3_PE2\"} ]";
            #endregion
            #region 一次塞入全部Data
            LYIPCCPP13307NH3Value = await getAsyncValueData(LYIPCCPP13307NH3PE2Tag);
            LYIPCCPP13308NH3Value = await getAsyncValueData(LYIPCCPP13308NH3PE2Tag);
            LYIPCCPP13309CL2Value = await getAsyncValueData(LYIPCCPP13309CL2PE2Tag);
            LYIPCCPP13310NH3Value = await getAsyncValueData(LYIPCCPP13310NH3PE2Tag);
            LYIPCCPP13311NH3Value = await getAsyncValueData(LYIPCCPP13311NH3PE2Tag);
            #endregion

            #region 從PITag-count看各設定點的Tags各值
            LYIPCCPP13307NH3Count = await getAsyncCountData(LYIPCCPP13307NH3PETag);
            LYIPCCPP13308NH3Count = await getAsyncCountData(LYIPCCPP13308NH3PETag);
            LYIPCCPP13309CL2Count = await getAsyncCountData(LYIPCCPP13309CL2PETag);
            LYIPCCPP13310NH3Count = await getAsyncCountData(LYIPCCPP13310NH3PETag);
            LYIPCCPP13311NH3Count = await getAsyncCountData(LYIPCCPP13311NH3PETag);
            #endregion    
            Task.WaitAll();
            IsRunning1 = false;
            IsRunning2 = true;


        }

        /// <summary>
        /// Timer version of setAsyncData1 with the same tags and assignments, but it does not touch
        /// IsRunning1 or IsRunning2, so periodic refreshes do not toggle the busy indicators. Keep
        /// its tag list in step with setAsyncData1.
        /// </summary>
        private async Task reSetAsyncData1()
        {
            #region 從PITag看各設定點的Tags各值
            string LYIPCCPP13301HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3301_HCL_PE\"} ]";
            string LYIPCCPP13302CL2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3302_CL2_PE\"} ]";
            string LYIPCCPP13303CL2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3303_CL2_PE\"} ]";
            string LYIPCCPP13304HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3304_HCL_PE\"} ]";
            string LYIPCCPP13305HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3305_HCL_PE\"} ]";
            string LYIPCCPP13306NH3PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3306_NH3_PE\"} ]";

            string LYIPCCPP13301HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3301_HCL_PE2\"} ]";
            string LYIPCCPP13302CL2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3302_CL2_PE2\"} ]";
            string LYIPCCPP13303CL2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3303_CL2_PE2\"} ]";
            string LYIPCCPP13304HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3304_HCL_PE2\"} ]";
            string LYIPCCPP13305HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3305_HCL_PE2\"} ]";
            string LYIPCCPP13306NH3PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3306_NH3_PE2\"} ]";

            #endregion
            #region 一次塞入全部Data
            LYIPCCPP13301HCLValue = await getAsyncValueData(LYIPCCPP13301HCLPE2Tag);
            LYIPCCPP13302CL2Value = await getAsyncValueData(LYIPCCPP13302CL2PE2Tag);
            LYIPCCPP13303CL2Value = await getAsyncValueData(LYIPCCPP13303CL2PE2Tag);
            LYIPCCPP13304HCLValue = await getAsyncValueData(LYIPCCPP13304HCLPE2Tag);
            LYIPCCPP13305HCLValue = await getAsyncValueData(LYIPCCPP13305HCLPE2Tag);
            LYIPCCPP13306NH3Value = await getAsyncValueData(LYIPCCPP13306NH3PE2Tag);
            #endregion      

            #region 從PITag-count看各設定點的Tags各值
            LYIPCCPP13301HCLCount = await getAsyncCountData(LYIPCCPP13301HCLPETag);
            LYIPCCPP13302CL2Count = await getAsyncCountData(LYIPCCPP13302CL2PETag);
            LYIPCCPP13303CL2Count = await getAsyncCountData(LYIPCCPP13303CL2PETag);
            LYIPCCPP13304HCLCount = await getAsyncCountData(LYIPCCPP13304HCLPETag);
            LYIPCCPP13305HCLCount = await getAsyncCountData(LYIPCCPP13305HCLPETag);
            LYIPCCPP13306NH3Count = await getAsyncCountData(LYIPCCPP13306NH3PETag);
            #endregion
            Task.WaitAll();


        }
        /// <summary>
        /// Timer version of setAsyncData2, which likewise leaves the busy flags unchanged.
        /// </summary>
        private async Task reSetAsyncData2()
        {
            #region 從PITag看各設定點的Tags各值
            string LYIPCCPP13307NH3PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3307_NH3_PE\"} ]";
            string LYIPCCPP13308NH3PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3308_NH3_PE\"} ]";
            string LYIPCCPP13309CL2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3309_CL2_PE\"} ]";
            string LYIPCCPP13310NH3PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3310_NH3_PE\"} ]";
            string LYIPCCPP13311NH3PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3311_NH3_PE\"} ]";

            string LYIPCCPP13307NH3PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3307_NH3_PE2\"} ]";
            string LYIPCCPP13308NH3PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3308_NH3_PE2\"} ]";
            string LYIPCCPP13309CL2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3309_CL2_PE2\"} ]";
            string LYIPCCPP13310NH3PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3310_NH3_PE2\"} ]";
            string LYIPCCPP13311NH3PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3311_NH3_PE2\"} ]";
            #endregion
            #region 一次塞入全部Data
            LYIPCCPP13307NH3Value = await getAsyncValueData(LYIPCCPP13307NH3PE2Tag);
            LYIPCCPP13308NH3Value = await getAsyncValueData(LYIPCCPP13308NH3PE2Tag);
            LYIPCCPP13309CL2Value = await getAsyncValueData(LYIPCCPP13309CL2PE2Tag);
            LYIPCCPP13310NH3Value = await getAsyncValueData(LYIPCCPP13310NH3PE2Tag);
            LYIPCCPP13311NH3Value = await getAsyncValueData(LYIPCCPP13311NH3PE2Tag);
            #endregion

            #region 從PITag-count看各設定點的Tags各值
            LYIPCCPP13307NH3Count = await getAsyncCountData(LYIPCCPP13307NH3PETag);
            LYIPCCPP13308NH3Count = await getAsyncCountData(LYIPCCPP13308NH3PETag);
            LYIPCCPP13309CL2Count = await getAsyncCountData(LYIPCCPP13309CL2PETag);
            LYIPCCPP13310NH3Count = await getAsyncCountData(LYIPCCPP13310NH3PETag);
            LYIPCCPP13311NH3Count = await getAsyncCountData(LYIPCCPP13311NH3PETag);
            #endregion    
            Task.WaitAll();


        }
        /// <summary>
        /// Resolves a tag to a point and reads its current value in two steps: the first GET looks
        /// up the point by path, and the second follows the Value link from that response. A
        /// numeric value comes back with two decimals, and a state object comes back as its Name
        /// when that name is one of the listed ones.
        /// </summary>
        private async Task<string> getAsyncValueData(string valueTag)
        {
            try
            {
                string retValue = "";
                // The array must hold at least one entry, because only index 0 is read.
                var valueTags = JsonConvert.DeserializeObject<List<PITag>>(valueTag);
                using (HttpClient client = new HttpClient())
                {
                    // The verbatim string keeps the backslashes literal, so server S and tag T
                    // give the path query \\S\T.
                    string url = $@"https://pivision.plant.example/piwebapi/points?path=\\{valueTags[0].server}\{valueTags[0].tag}";
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", "<BASIC_AUTH_CREDENTIALS>");
                    HttpResponseMessage response = await client.GetAsync(url);
                    // A non-success status throws HttpRequestException here, and the catch block
                    // rethrows it to the caller.
                    response.EnsureSuccessStatusCode();
                    string responseBody = await response.Content.ReadAsStringAsync();
                    JObject Obj1 = JObject.Parse(responseBody);
                    // The point response carries the URL of the current value under Links.Value,
                    // so the second request needs no URL building of its own.
                    string getvalueurl = (Obj1["Links"]["Value"]).ToString();
                    HttpResponseMessage response2 = await client.GetAsync(getvalueurl);
                    response2.EnsureSuccessStatusCode();
                    string responseBody2 = await response2.Content.ReadAsStringAsync();
                    JObject Obj2 = JObject.Parse(responseBody2);
                    // A numeric Value is converted again into Jarr1 and formatted with two
                    // decimals; for example, 3.1 gives 3.10 and 7 gives 7.00.
                    if (double.TryParse((Obj2["Value"]).ToString(), out double a))
                    {
                        Jarr1 = Convert.ToDouble(Obj2["Value"]);
                        Jarr2 = (Convert.ToString(Obj2["Timestamp"]));
                        retValue = ((Jarr1).ToString("0.00"));
                    }
                    else if ((Convert.ToString(Obj2["Value"]["Name"])) == "Bad")
                    {
                        // When Value is not a number, it is read as an object whose Name gives the
                        // point's state. Each listed name is returned as text, and its timestamp
                        // is stored in Jarr2.
                        Jarr2 = (Convert.ToString(Obj2["Timestamp"]));
                        retValue = "Bad";                   
                    }
                    else if ((Convert.ToString(Obj2["Value"]["Name"])) == "Scan Off")
                    {
                        Jarr2 = (Convert.ToString(Obj2["Timestamp"]));
                        retValue = "Scan Off";
                    }
                    else if ((Convert.ToString(Obj2["Value"]["Name"])) == "Configure")
                    {
                        Jarr2 = (Convert.ToString(Obj2["Timestamp"]));
                        retValue = "Configure";
                    }
                    else if ((Convert.ToString(Obj2["Value"]["Name"])) == "No Data")
                    {
                        Jarr2 = (Convert.ToString(Obj2["Timestamp"]));
                        retValue = "No Data";
                    }
                    else if ((Convert.ToString(Obj2["Value"]["Name"])) == "I/O Timeout")
                    {
                        Jarr2 = (Convert.ToString(Obj2["Timestamp"]));
                        retValue = "I/O Timeout";
                    }
                    else if ((Convert.ToString(Obj2["Value"]["Name"])) == "Failed")
                    {
                        Jarr2 = (Convert.ToString(Obj2["Timestamp"]));
                        retValue = "Failed";
                    }
                    else if ((Convert.ToString(Obj2["Value"]["Name"])) == "Error")
                    {
                        Jarr2 = (Convert.ToString(Obj2["Timestamp"]));
                        retValue = "Error";
                    }
                    else if ((Convert.ToString(Obj2["Value"]["Name"])) == "Intf Shut")
                    {
                        Jarr2 = (Convert.ToString(Obj2["Timestamp"]));
                        retValue = "Intf Shut";
                    }
                    else if ((Convert.ToString(Obj2["Value"]["Name"])) == "snapfix")
                    {
                        Jarr2 = (Convert.ToString(Obj2["Timestamp"]));
                        retValue = "snapfix";
                    }
                    else if ((Convert.ToString(Obj2["Value"]["Name"])) == "Pt Created")
                    {
                        Jarr2 = (Convert.ToString(Obj2["Timestamp"]));
                        // Pt Created and Not Connect are also recorded in valueData once per state
                        // and WebId, with Count and ColumnSpan set to zero. A point that reports
                        // both states in turn gets one entry for each state.
                        if (!valueData.Any(v => v.Value == "Pt Created" && v.WebID == (Obj1["WebId"]).ToString()))
                        {
                            valueData.Add(new LinkValue4 { Value = "Pt Created", Count = 0, ColumnSpan = 0, WebID = (Obj1["WebId"]).ToString() });
                        }
                        retValue = "Pt Created";
                    }
                    else if ((Convert.ToString(Obj2["Value"]["Name"])) == "Not Connect")
                    {
                        Jarr2 = (Convert.ToString(Obj2["Timestamp"]));
                        if (!valueData.Any(v => v.Value == "Not Connect" && v.WebID == (Obj1["WebId"]).ToString()))
                        {
                            valueData.Add(new LinkValue4 { Value = "Not Connect", Count = 0, ColumnSpan = 0, WebID = (Obj1["WebId"]).ToString() });
                        }
                        retValue = "Not Connect";
                    }
                    else if ((Convert.ToString(Obj2["Value"]["Name"])) == "Arc Off-line")
                    {
                        Jarr2 = (Convert.ToString(Obj2["Timestamp"]));
                        retValue = "Arc Off-line";
                    }
                    else if ((Convert.ToString(Obj2["Value"]["Name"])) == "Comm Fail")
                    {
                        Jarr2 = (Convert.ToString(Obj2["Timestamp"]));
                        retValue = "Comm Fail";
                    }
                    else if ((Convert.ToString(Obj2["Value"]["Name"])) == "Bad Input")
                    {
                        Jarr2 = (Convert.ToString(Obj2["Timestamp"]));
                        retValue = "Bad Input";
                    }
                    else if ((Convert.ToString(Obj2["Value"]["Name"])) == "No Result")
                    {
                        Jarr2 = (Convert.ToString(Obj2["Timestamp"]));
                        retValue = "No Result";
                    }
                    else if ((Convert.ToString(Obj2["Value"]["Name"])) == "Shutdown")
                    {
                        Jarr2 = (Convert.ToString(Obj2["Timestamp"]));
                        retValue = "Shutdown";
                    }
                    else if ((Convert.ToString(Obj2["Value"]["Name"])) == "Calc Failed")
                    {
                        Jarr2 = (Convert.ToString(Obj2["Timestamp"]));
                        retValue = "Calc Failed";
                    }
                }
                // Stays empty when the state name matches none of the branches above.
                return retValue;
            }
            catch (Exception ex)
            {
                ex.ToString();
                // A bare throw rethrows the same exception with its stack trace, so callers see
                // the original HTTP or parse failure.
                throw;
            }
        }
        /// <summary>
        /// Makes the same point lookup as getAsyncValueData, then follows the point's Slope link
        /// instead of its Value link. There is no catch here, so non-success statuses and malformed
        /// JSON throw straight to the caller.
        /// </summary>
        private async Task<string> getAsyncCountData(string valueTag)
        {
            string retValue = "";
            using HttpClient client = new HttpClient();
            // Uses the same single-element tag array as getAsyncValueData, and likewise needs at
            // least one entry.
            var valueTags = JsonConvert.DeserializeObject<List<PITag>>(valueTag);
            string url = $@"https://pivision.plant.example/piwebapi/points?path=\\{valueTags[0].server}\{valueTags[0].tag}";
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", "<BASIC_AUTH_CREDENTIALS>");
            HttpResponseMessage response = await client.GetAsync(url);
            response.EnsureSuccessStatusCode();
            string responseBody = await response.Content.ReadAsStringAsync();
            JObject Obj1 = JObject.Parse(responseBody);

            // The Slope URL is taken from the first response, just as Links.Value is in
            // getAsyncValueData.
            string getslopeurl = (Obj1["Links"]["Slope"]).ToString();
            HttpResponseMessage response2 = await client.GetAsync(getslopeurl);
            response2.EnsureSuccessStatusCode();
            string responseBody2 = await response2.Content.ReadAsStringAsync();
            JObject Obj2 = JObject.Parse(responseBody2);

            return retValue;
        }

    }
}
