/*
 * Shows readings and counters for fourteen tags split across three tabs, fetched over HTTP from a
 * points endpoint and exposed as bindable strings. Each tab command marks the active tab through
 * the IsPageNRunning flags and runs that tab's setAsyncData method. That method raises the
 * IsRunning busy pair, resolves each tag to its links, and reads either the tag's current value or
 * its counter. Entering the page loads tab 1 and starts a 30-second StoppableTimer whose callback
 * re-reads the flagged tab through the reSetAsyncData variants, which leave the busy pair alone.
 * Leaving the page stops that timer.
 */
using System;
using Xamarin.Forms;
using System.Threading.Tasks;
using Prism.Navigation;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using lanlaLor.Views;
using System.ComponentModel;
using PropertyChanged;
using lanlaLor.Models;
using Prism.Commands;
using Xamarin.Essentials;
using XFLib.Services;
using System.Runtime.InteropServices.ComTypes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Http.Headers;
using lanlaLor.Helpers;
using System.Linq;

namespace lanlaLor.ViewModels
{
    /// <summary>
    /// The PropertyChanged library attribute makes each auto-property setter raise the
    /// PropertyChanged event declared below. Plain assignments such as LYIPCCVCM12506HCLValue = ...
    /// therefore reach bound views without explicit notify calls.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class LYIPCCVCM1PageViewModel : INotifyPropertyChanged, INavigationAware, INavigatedAware
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// getAsyncValueData adds one LinkValue4 to valueData for each point WebId that reports "Pt
        /// Created" or "Not Connect". It checks both Value and WebID before adding, so a point that
        /// stays in the same state across refreshes is listed once. In this class, entries are only
        /// ever added, never removed.
        /// </summary>
        public ObservableCollection<LinkValue4> valueData { get; set; } = new ObservableCollection<LinkValue4>();
        public ObservableCollection<LinkValue2> countData { get; set; } = new ObservableCollection<LinkValue2>();

        public string aiTags { get; set; }
        public string diTags { get; set; }

        /// <summary>
        /// These are display strings for the readings. Each holds a two-decimal number or a state
        /// name from getAsyncValueData, with " ppm" appended, and stays null until its tab's first
        /// load. Tab 1 fills 2506, 2507 and 2537–2540, tab 2 fills 2541–2546, and tab 3 fills 2547
        /// and 2548.
        /// </summary>
        public string LYIPCCVCM12506HCLValue { get; set; }
        public string LYIPCCVCM12507CL2Value { get; set; }
        public string LYIPCCVCM12537CL2Value { get; set; }
        public string LYIPCCVCM12538HCLValue { get; set; }
        public string LYIPCCVCM12539CL2Value { get; set; }
        public string LYIPCCVCM12540HCLValue { get; set; }

        public string LYIPCCVCM12541CL2Value { get; set; }
        public string LYIPCCVCM12542HCLValue { get; set; }
        public string LYIPCCVCM12543CL2Value { get; set; }
        public string LYIPCCVCM12544HCLValue { get; set; }
        public string LYIPCCVCM12545CL2Value { get; set; }
        public string LYIPCCVCM12546HCLValue { get; set; }


        public string LYIPCCVCM12547CL2Value { get; set; }
        public string LYIPCCVCM12548CL2Value { get; set; }

        /// <summary>
        /// Each count field holds counter text from getAsyncCountData with " 次" appended. It is
        /// read from the PE tag of the same number, while the matching Value field reads the PE2
        /// tag.
        /// </summary>
        public string LYIPCCVCM12506HCLCount { get; set; }
        public string LYIPCCVCM12507CL2Count { get; set; }
        public string LYIPCCVCM12537CL2Count { get; set; }
        public string LYIPCCVCM12538HCLCount { get; set; }
        public string LYIPCCVCM12539CL2Count { get; set; }
        public string LYIPCCVCM12540HCLCount { get; set; }
        public string LYIPCCVCM12541CL2Count { get; set; }
        public string LYIPCCVCM12542HCLCount { get; set; }
        public string LYIPCCVCM12543CL2Count { get; set; }
        public string LYIPCCVCM12544HCLCount { get; set; }
        public string LYIPCCVCM12545CL2Count { get; set; }
        public string LYIPCCVCM12546HCLCount { get; set; }
        public string LYIPCCVCM12547CL2Count { get; set; }
        public string LYIPCCVCM12548CL2Count { get; set; }


        /// <summary>
        /// These commands are bound to the three tab buttons. Each sets exactly one IsPageNRunning
        /// flag to true, clears the other two, and then runs that tab's first load.
        /// </summary>
        public DelegateCommand Page1OpenTapCommand { get; set; }
        public DelegateCommand Page2OpenTapCommand { get; set; }
        public DelegateCommand Page3OpenTapCommand { get; set; }

        /// <summary>
        /// Construction and every command leave exactly one of these flags true. The timer callback
        /// tests them in the order 1, 2, 3 and refreshes only the first true one, so tab 1 is the
        /// refreshed tab until another command runs.
        /// </summary>
        public bool IsPage1Running { get; set; } = true;
        public bool IsPage2Running { get; set; } = false;
        public bool IsPage3Running { get; set; } = false;



        /// <summary>
        /// Jarr1 holds the last numeric reading parsed by getAsyncValueData. It is shared by every
        /// tag, so after a batch it holds whichever fetch finished last, not a per-tag value.
        /// </summary>
        public double Jarr1 { get; set; }
        /// <summary>
        /// Jarr2 holds the Timestamp of the last value response that matched one of the branches in
        /// getAsyncValueData.
        /// </summary>
        public string Jarr2 { get; set; }
        public string Jarr3 { get; set; }
        public string Jarr4 { get; set; }

        public double Jarr5 { get; set; }

        public string Jarr6 { get; set; }
        public string Jarr7 { get; set; }
        /// <summary>
        /// Jarr8 holds the raw counter text of the most recent getAsyncCountData call. It is
        /// assigned in the same statement that sets that call's return value.
        /// </summary>
        public string Jarr8 { get; set; }

        /// <summary>
        /// Every assignment in this class sets this busy pair to opposite values. IsRunning1 is
        /// true while a setAsyncData method is loading, and IsRunning2 is true once it finishes or
        /// the OnFailure handler runs. Both flags start false, and the reSetAsyncData methods never
        /// change them.
        /// </summary>
        public bool IsRunning1 { get; set; }
        public bool IsRunning2 { get; set; } = false;

        /// <summary>
        /// timerScheduled is created on the first OnNavigatedTo and reused after that. It is null
        /// before then.
        /// </summary>
        StoppableTimer timerScheduled { set; get; }
        readonly INavigationService navigationService;

        /// <summary>
        /// Prism injects the navigation service here. The commands are built, but no data loads
        /// until OnNavigatedTo or a tab command runs.
        /// </summary>
        public LYIPCCVCM1PageViewModel(INavigationService navigationService)
        {
            this.navigationService = navigationService;

            // The tab flag is set before the load starts, so a timer tick that fires during the
            // load already refreshes tab 1. The handler passed to OnFailure puts the busy pair
            // into its finished state.
            Page1OpenTapCommand = new DelegateCommand(() =>
            {
                IsPage1Running = true;
                IsPage2Running = false;
                IsPage3Running = false;
                setAsyncData1().OnFailure(() => { IsRunning1 = false; IsRunning2 = true; });
            });

            Page2OpenTapCommand = new DelegateCommand(() =>
            {
                IsPage1Running = false;
                IsPage2Running = true;
                IsPage3Running = false;
                setAsyncData2().OnFailure(() => { IsRunning1 = false; IsRunning2 = true; });
            });

            Page3OpenTapCommand = new DelegateCommand(() =>
            {
                IsPage1Running = false;
                IsPage2Running = false;
                IsPage3Running = true;
                setAsyncData3().OnFailure(() => { IsRunning1 = false; IsRunning2 = true; });
            });
        }

        /// <summary>
        /// Stopping the timer keeps background refreshes from running while the page is not shown.
        /// This method relies on OnNavigatedTo having already created timerScheduled.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {


            timerScheduled.Stop();
        }

        /// <summary>
        /// Each arrival loads tab 1 without changing the IsPageNRunning flags. If tab 2 was the
        /// last tab selected, the first load shows tab 1 data, but the timer goes on refreshing tab
        /// 2.
        /// </summary>
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // 頁面進場
            setAsyncData1().OnFailure(() => { IsRunning1 = false; IsRunning2 = true; });

            // Only the first arrival builds the timer; later arrivals stop and restart the
            // existing one. Repeated navigation therefore reuses a single timer and callback
            // instead of adding another.
            if (timerScheduled == null)
            {
                // The timer is built with a 30-second interval. Its callback reads the tab flags
                // at tick time, so switching tabs changes what the next tick refreshes without
                // rebuilding the timer.
                timerScheduled = new StoppableTimer(TimeSpan.FromSeconds(30), () =>
                {
                    if (IsPage1Running)
                    {
                        // The refresh is posted with BeginInvokeOnMainThread. The property
                        // setters, their PropertyChanged events and any valueData additions
                        // therefore all happen on the UI thread that the bindings observe.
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
                    else if (IsPage3Running)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            reSetAsyncData3();
                        });
                    }


                });
                timerScheduled.Start();
            }
            else
            {
                // Stop followed by Start restarts the existing timer when the user returns to the
                // page.
                timerScheduled.Stop();
                timerScheduled.Start();
            }
        }
        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }

     

        // For Page 1
        private async Task setAsyncData1()
        {
            // The busy flags go up before the fetches and come down only after the last one.
            // Fetches run one after another: twelve tags at two requests each make 24 sequential
            // requests for this tab. If any request throws, the remaining fields keep their old
            // text and the caller's OnFailure step resets the busy flags.
            IsRunning1 = true;
            IsRunning2 = false;

            // Each tag string is a JSON array holding one server/tag object. The fetch helpers
            // deserialize it and read only element 0. For example, LYIPCCVCM12506HCLPE2Tag becomes
            // the lookup path \\LYRTPMS\LY_VCM1_2506_HCL_PE2 in the points URL.
            string LYIPCCVCM12506HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2506_HCL_PE\"} ]";

            string LYIPCCVCM12507CL2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2507_CL2_PE\"} ]";

            string LYIPCCVCM12537CL2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2537_CL2_PE\"} ]";

            string LYIPCCVCM12538HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2538_HCL_PE\"} ]";

            string LYIPCCVCM12539CL2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2539_CL2_PE\"} ]";

            string LYIPCCVCM12540HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2540_HCL_PE\"} ]";


            // The PE2 strings feed the Value fields and the PE strings feed the Count fields. When
            // adding a tag, keep the two lists aligned by number, or a reading will sit next to
            // another tag's counter.
            string LYIPCCVCM12506HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2506_HCL_PE2\"} ]";

            string LYIPCCVCM12507CL2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2507_CL2_PE2\"} ]";

            string LYIPCCVCM12537CL2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2537_CL2_PE2\"} ]";

            string LYIPCCVCM12538HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2538_HCL_PE2\"} ]";

            string LYIPCCVCM12539CL2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2539_CL2_PE2\"} ]";

            string LYIPCCVCM12540HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2540_HCL_PE2\"} ]";

            // Worked results: a reading of 3.14159 becomes "3.14 ppm", and a Bad state becomes
            // "Bad ppm". A state name outside the recognised list returns "", so the field shows "
            // ppm".
            LYIPCCVCM12506HCLValue = await getAsyncValueData(LYIPCCVCM12506HCLPE2Tag) + " ppm";
            LYIPCCVCM12507CL2Value = await getAsyncValueData(LYIPCCVCM12507CL2PE2Tag) + " ppm";
            LYIPCCVCM12537CL2Value = await getAsyncValueData(LYIPCCVCM12537CL2PE2Tag) + " ppm";
            LYIPCCVCM12538HCLValue = await getAsyncValueData(LYIPCCVCM12538HCLPE2Tag) + " ppm";
            LYIPCCVCM12539CL2Value = await getAsyncValueData(LYIPCCVCM12539CL2PE2Tag) + " ppm";
            LYIPCCVCM12540HCLValue = await getAsyncValueData(LYIPCCVCM12540HCLPE2Tag) + " ppm";

            // Counter text is used unformatted: a counter Value of 42 becomes "42 次", and a
            // missing Value becomes " 次".
            LYIPCCVCM12506HCLCount = await getAsyncCountData(LYIPCCVCM12506HCLPETag) + " 次";
            LYIPCCVCM12507CL2Count = await getAsyncCountData(LYIPCCVCM12507CL2PETag) + " 次";
            LYIPCCVCM12537CL2Count = await getAsyncCountData(LYIPCCVCM12537CL2PETag) + " 次";
            LYIPCCVCM12538HCLCount = await getAsyncCountData(LYIPCCVCM12538HCLPETag) + " 次";
            LYIPCCVCM12539CL2Count = await getAsyncCountData(LYIPCCVCM12539CL2PETag) + " 次";
            LYIPCCVCM12540HCLCount = await getAsyncCountData(LYIPCCVCM12540HCLPETag) + " 次";



            System.Threading.Tasks.Task.WaitAll();

            // The busy pair flips to finished only here, after all twelve fields are written. An
            // exception from any fetch skips these lines.
            IsRunning1 = false;
            IsRunning2 = true;
        }

        // For Page 2
        private async Task setAsyncData2()
        {
            // This follows the same flow as setAsyncData1 for tab 2's six tags. It raises the busy
            // pair, runs six value fetches and then six counter fetches one after another, and
            // then lowers the pair.
            IsRunning1 = true;
            IsRunning2 = false;

            string LYIPCCVCM12541CL2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2541_CL2_PE\"} ]";

            string LYIPCCVCM12542HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2542_HCL_PE\"} ]";

            string LYIPCCVCM12543CL2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2543_CL2_PE\"} ]";

            string LYIPCCVCM12544HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2544_HCL_PE\"} ]";

            string LYIPCCVCM12545CL2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2545_CL2_PE\"} ]";

            string LYIPCCVCM12546HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2546_HCL_PE\"} ]";


            string LYIPCCVCM12541CL2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2541_CL2_PE2\"} ]";

            string LYIPCCVCM12542HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2542_HCL_PE2\"} ]";

            string LYIPCCVCM12543CL2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2543_CL2_PE2\"} ]";

            string LYIPCCVCM12544HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2544_HCL_PE2\"} ]";

            string LYIPCCVCM12545CL2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2545_CL2_PE2\"} ]";

            string LYIPCCVCM12546HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2546_HCL_PE2\"} ]";


            LYIPCCVCM12541CL2Value = await getAsyncValueData(LYIPCCVCM12541CL2PE2Tag) + " ppm";
            LYIPCCVCM12542HCLValue = await getAsyncValueData(LYIPCCVCM12542HCLPE2Tag) + " ppm";
            LYIPCCVCM12543CL2Value = await getAsyncValueData(LYIPCCVCM12543CL2PE2Tag) + " ppm";
            LYIPCCVCM12544HCLValue = await getAsyncValueData(LYIPCCVCM12544HCLPE2Tag) + " ppm";
            LYIPCCVCM12545CL2Value = await getAsyncValueData(LYIPCCVCM12545CL2PE2Tag) + " ppm";
            LYIPCCVCM12546HCLValue = await getAsyncValueData(LYIPCCVCM12546HCLPE2Tag) + " ppm";


            LYIPCCVCM12541CL2Count = await getAsyncCountData(LYIPCCVCM12541CL2PETag) + " 次";
            LYIPCCVCM12542HCLCount = await getAsyncCountData(LYIPCCVCM12542HCLPETag) + " 次";
            LYIPCCVCM12543CL2Count = await getAsyncCountData(LYIPCCVCM12543CL2PETag) + " 次";
            LYIPCCVCM12544HCLCount = await getAsyncCountData(LYIPCCVCM12544HCLPETag) + " 次";
            LYIPCCVCM12545CL2Count = await getAsyncCountData(LYIPCCVCM12545CL2PETag) + " 次";
            LYIPCCVCM12546HCLCount = await getAsyncCountData(LYIPCCVCM12546HCLPETag) + " 次";
           

            System.Threading.Tasks.Task.WaitAll();

            IsRunning1 = false;
            IsRunning2 = true;
        }

        // For Page 3
        private async Task setAsyncData3()
        {
            // Tab 3 has two tags. Two value fetches and two counter fetches, each made of two HTTP
            // requests, give eight sequential requests before the busy pair flips back.
            IsRunning1 = true;
            IsRunning2 = false;

            string LYIPCCVCM12547CL2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2547_CL2_PE\"} ]";

            string LYIPCCVCM12548CL2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2548_CL2_PE\"} ]";

            string LYIPCCVCM12547CL2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2547_CL2_PE2\"} ]";

            string LYIPCCVCM12548CL2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2548_CL2_PE2\"} ]";


            LYIPCCVCM12547CL2Value = await getAsyncValueData(LYIPCCVCM12547CL2PE2Tag) + " ppm";
            LYIPCCVCM12548CL2Value = await getAsyncValueData(LYIPCCVCM12548CL2PE2Tag) + " ppm";



            LYIPCCVCM12547CL2Count = await getAsyncCountData(LYIPCCVCM12547CL2PETag) + " 次";
            LYIPCCVCM12548CL2Count = await getAsyncCountData(LYIPCCVCM12548CL2PETag) + " 次";


            System.Threading.Tasks.Task.WaitAll();

            IsRunning1 = false;
            IsRunning2 = true;
        }

        /// <summary>
        /// This is the timer-driven refresh for tab 1. It uses the same tags and order as
        /// setAsyncData1 but never touches IsRunning1 or IsRunning2, so background refreshes show
        /// no busy indicator. Fields are overwritten one at a time as each fetch completes, so the
        /// view can briefly mix new and old readings.
        /// </summary>
        private async Task reSetAsyncData1()
        {

            string LYIPCCVCM12506HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2506_HCL_PE\"} ]";

            string LYIPCCVCM12507CL2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2507_CL2_PE\"} ]";

            string LYIPCCVCM12537CL2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2537_CL2_PE\"} ]";

            string LYIPCCVCM12538HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2538_HCL_PE\"} ]";

            string LYIPCCVCM12539CL2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2539_CL2_PE\"} ]";

            string LYIPCCVCM12540HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2540_HCL_PE\"} ]";


            string LYIPCCVCM12506HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2506_HCL_PE2\"} ]";

            string LYIPCCVCM12507CL2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2507_CL2_PE2\"} ]";

            string LYIPCCVCM12537CL2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2537_CL2_PE2\"} ]";

            string LYIPCCVCM12538HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2538_HCL_PE2\"} ]";

            string LYIPCCVCM12539CL2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2539_CL2_PE2\"} ]";

            string LYIPCCVCM12540HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2540_HCL_PE2\"} ]";


            LYIPCCVCM12506HCLValue = await getAsyncValueData(LYIPCCVCM12506HCLPE2Tag) + " ppm";
            LYIPCCVCM12507CL2Value = await getAsyncValueData(LYIPCCVCM12507CL2PE2Tag) + " ppm";
            LYIPCCVCM12537CL2Value = await getAsyncValueData(LYIPCCVCM12537CL2PE2Tag) + " ppm";
            LYIPCCVCM12538HCLValue = await getAsyncValueData(LYIPCCVCM12538HCLPE2Tag) + " ppm";
            LYIPCCVCM12539CL2Value = await getAsyncValueData(LYIPCCVCM12539CL2PE2Tag) + " ppm";
            LYIPCCVCM12540HCLValue = await getAsyncValueData(LYIPCCVCM12540HCLPE2Tag) + " ppm";

            LYIPCCVCM12506HCLCount = await getAsyncCountData(LYIPCCVCM12506HCLPETag) + " 次";
            LYIPCCVCM12507CL2Count = await getAsyncCountData(LYIPCCVCM12507CL2PETag) + " 次";
            LYIPCCVCM12537CL2Count = await getAsyncCountData(LYIPCCVCM12537CL2PETag) + " 次";
            LYIPCCVCM12538HCLCount = await getAsyncCountData(LYIPCCVCM12538HCLPETag) + " 次";
            LYIPCCVCM12539CL2Count = await getAsyncCountData(LYIPCCVCM12539CL2PETag) + " 次";
            LYIPCCVCM12540HCLCount = await getAsyncCountData(LYIPCCVCM12540HCLPETag) + " 次";


            System.Threading.Tasks.Task.WaitAll();
        }

        /// <summary>
        /// This is the timer-driven refresh for tab 2. It rewrites the same twelve fields as
        /// setAsyncData2 in the same order and leaves the busy pair unchanged.
        /// </summary>
        private async Task reSetAsyncData2()
        {

            string LYIPCCVCM12541CL2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2541_CL2_PE\"} ]";

            string LYIPCCVCM12542HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2542_HCL_PE\"} ]";

            string LYIPCCVCM12543CL2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2543_CL2_PE\"} ]";

            string LYIPCCVCM12544HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2544_HCL_PE\"} ]";

            string LYIPCCVCM12545CL2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2545_CL2_PE\"} ]";

            string LYIPCCVCM12546HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2546_HCL_PE\"} ]";


            string LYIPCCVCM12541CL2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2541_CL2_PE2\"} ]";

            string LYIPCCVCM12542HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2542_HCL_PE2\"} ]";

            string LYIPCCVCM12543CL2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2543_CL2_PE2\"} ]";

            string LYIPCCVCM12544HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2544_HCL_PE2\"} ]";

            string LYIPCCVCM12545CL2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2545_CL2_PE2\"} ]";

            string LYIPCCVCM12546HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2546_HCL_PE2\"} ]";


            LYIPCCVCM12541CL2Value = await getAsyncValueData(LYIPCCVCM12541CL2PE2Tag) + " ppm";
            LYIPCCVCM12542HCLValue = await getAsyncValueData(LYIPCCVCM12542HCLPE2Tag) + " ppm";
            LYIPCCVCM12543CL2Value = await getAsyncValueData(LYIPCCVCM12543CL2PE2Tag) + " ppm";
            LYIPCCVCM12544HCLValue = await getAsyncValueData(LYIPCCVCM12544HCLPE2Tag) + " ppm";
            LYIPCCVCM12545CL2Value = await getAsyncValueData(LYIPCCVCM12545CL2PE2Tag) + " ppm";
            LYIPCCVCM12546HCLValue = await getAsyncValueData(LYIPCCVCM12546HCLPE2Tag) + " ppm";


            LYIPCCVCM12541CL2Count = await getAsyncCountData(LYIPCCVCM12541CL2PETag) + " 次";
            LYIPCCVCM12542HCLCount = await getAsyncCountData(LYIPCCVCM12542HCLPETag) + " 次";
            LYIPCCVCM12543CL2Count = await getAsyncCountData(LYIPCCVCM12543CL2PETag) + " 次";
            LYIPCCVCM12544HCLCount = await getAsyncCountData(LYIPCCVCM12544HCLPETag) + " 次";
            LYIPCCVCM12545CL2Count = await getAsyncCountData(LYIPCCVCM12545CL2PETag) + " 次";
            LYIPCCVCM12546HCLCount = await getAsyncCountData(LYIPCCVCM12546HCLPETag) + " 次";


            System.Threading.Tasks.Task.WaitAll();
        }

        /// <summary>
        /// This is the timer-driven refresh for tab 3. It rewrites the four tab 3 fields in the
        /// same order as setAsyncData3 and leaves the busy pair unchanged.
        /// </summary>
        private async Task reSetAsyncData3()
        {

            string LYIPCCVCM12547CL2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2547_CL2_PE\"} ]";

            string LYIPCCVCM12548CL2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2548_CL2_PE\"} ]";

            string LYIPCCVCM12547CL2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2547_CL2_PE2\"} ]";

            string LYIPCCVCM12548CL2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM1_2548_CL2_PE2\"} ]";


            LYIPCCVCM12547CL2Value = await getAsyncValueData(LYIPCCVCM12547CL2PE2Tag) + " ppm";
            LYIPCCVCM12548CL2Value = await getAsyncValueData(LYIPCCVCM12548CL2PE2Tag) + " ppm";



            LYIPCCVCM12547CL2Count= await getAsyncCountData(LYIPCCVCM12547CL2PETag) + " 次";
            LYIPCCVCM12548CL2Count= await getAsyncCountData(LYIPCCVCM12548CL2PETag) + " 次";


            System.Threading.Tasks.Task.WaitAll();
        }

        /// <summary>
        /// The method resolves a tag to its current reading with two GETs. The points lookup by
        /// path returns the point's JSON, and the Links.Value URL in that JSON is then fetched for
        /// the reading. A numeric Value is formatted to two decimals. Otherwise Value is treated as
        /// an object, and its Name is matched against a fixed list of state names, each returned
        /// unchanged. A name outside the list leaves the result as "".
        /// </summary>
        private async Task<string> getAsyncValueData(string valueTag)
        {
            try
            {



                string value = "";

                // Only the first array element is used. An empty array makes pi[0] throw
                // ArgumentOutOfRangeException, which the catch below passes on.
                List<PITag> pi = JsonConvert.DeserializeObject<List<PITag>>(valueTag);
                PITag id = pi[0];

                // Each call creates its own HttpClient with a Basic Authorization header, and both
                // requests below share that header. The using block disposes the client when the
                // call ends.
                using (var client = new HttpClient())
                {
                    // The C# literal "\\\\" yields two backslashes and "\\" yields one, so server
                    // S and tag T produce the query path=\\S\T.
                    var webIdUrl = string.Format("https://pivision.example/piwebapi/points?path=\\\\{0}\\{1}", id.server, id.tag);

                    client.DefaultRequestHeaders.Authorization =
                        new AuthenticationHeaderValue(
                            "Basic", "BASE64_CREDENTIALS_PLACEHOLDER");

                    var response = await client.GetAsync(webIdUrl);

                    // EnsureSuccessStatusCode throws HttpRequestException on any non-success
                    // status. That aborts this fetch and every later fetch in the calling batch.
                    response.EnsureSuccessStatusCode();

                    var responseBody = await response.Content.ReadAsStringAsync();

                    JObject Obj1 = JObject.Parse(responseBody);

                    // The second request uses the Value link exactly as the server returned it. If
                    // Links is missing, indexing the null token throws NullReferenceException.
                    string value_url = Obj1["Links"]["Value"].ToString();

                    var response2 = await client.GetAsync(value_url);

                    response2.EnsureSuccessStatusCode();

                    JObject Obj2 = JObject.Parse(await response2.Content.ReadAsStringAsync());

                    // double.TryParse on the token's text picks the branch. The text "3.14159"
                    // parses, so Jarr1 becomes 3.14159 and value becomes "3.14". When Value is a
                    // JSON object, its text does not parse and the Name checks below run.
                    if (double.TryParse(Obj2["Value"].ToString(), out _))
                    {
                        Jarr1 = Convert.ToDouble(Obj2["Value"]);
                        Jarr2 = Convert.ToString(Obj2["Timestamp"]);

                        value = Jarr1.ToString("0.00");
                    }
                    else if (Convert.ToString(Obj2["Value"]["Name"]) == "Bad")
                    {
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
                        // The Any check is keyed on both the state text and the point's WebId, so
                        // repeated refreshes in the same state add nothing. A point that moves
                        // between the two states gets one entry for each state.
                        if (!valueData.Any(v => v.Value == "Pt Created" && v.WebID == Obj1["WebId"].ToString()))
                        {
                            // New entries start with Count and ColumnSpan at 0, and nothing in
                            // this class changes them later.
                            valueData.Add(new LinkValue4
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
                        if (!valueData.Any(v => v.Value == "Not Connect" && v.WebID == Obj1["WebId"].ToString()))
                        {
                            valueData.Add(new LinkValue4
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

                // Callers append " ppm" to whatever comes back, state names and the empty string
                // included.
                return value;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// This uses the same two-step lookup as getAsyncValueData but follows Links.Counter
        /// instead of Links.Value. It returns the Value token's text as it is, with no numeric
        /// check, formatting or state handling, and it adds nothing to valueData.
        /// </summary>
        private async Task<string> getAsyncCountData(string valueTag)
        {
            try
            {



                string value = "";

                List<PITag> pi = JsonConvert.DeserializeObject<List<PITag>>(valueTag);
                PITag id = pi[0];

                // As in getAsyncValueData, this call uses its own client and header, disposed at
                // the end of the using block.
                using (var client = new System.Net.Http.HttpClient())
                {
                    var webIdUrl = string.Format("https://pivision.example/piwebapi/points?path=\\\\{0}\\{1}", id.server, id.tag);

                    client.DefaultRequestHeaders.Authorization =
                        new AuthenticationHeaderValue("Basic", "BASE64_CREDENTIALS_PLACEHOLDER");

                    var response = await client.GetAsync(webIdUrl);

                    response.EnsureSuccessStatusCode();

                    var responseBody = await response.Content.ReadAsStringAsync();

                    JObject Obj1 = JObject.Parse(responseBody);

                    // If the point JSON has no Counter link under Links, indexing returns null and
                    // the ToString call throws NullReferenceException.
                    string counter_url = Obj1["Links"]["Counter"].ToString();

                    var response2 = await client.GetAsync(counter_url);

                    response2.EnsureSuccessStatusCode();

                    JObject Obj2 = JObject.Parse(await response2.Content.ReadAsStringAsync());

                    // Convert.ToString turns a missing Value token into "". A numeric counter such
                    // as 42 becomes "42", and an object Value becomes its JSON text.
                    value = Jarr8 = Convert.ToString(Obj2["Value"]);


                }

                return value;
            }
            catch (Exception)
            {
                // The exception is rethrown unchanged, so a failed counter read stops the rest of
                // the calling batch.
                throw;
            }
        }
    }
}
