/*
 * Loads readings for fourteen historian points, split across three tabs, into bindable string
 * properties, and refreshes the visible tab's points every 30 seconds. Each point has two JSON tag
 * descriptors. The one ending PE2 goes through getAsyncValueData for the current value, the one
 * ending PE goes through getAsyncCountData for a count, and each result is stored with a unit
 * suffix. The tab commands set the IsPage flags and load that tab's points at once, and the timer
 * callback reads the same flags to pick which reSetAsyncData method to run. The setAsyncData
 * methods also toggle IsRunning1 and IsRunning2 around the load, while the reSetAsyncData methods
 * fetch the same points without touching those flags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.Http.Headers;

using Syncfusion.ListView.XForms;
using Syncfusion.SfChart.XForms;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using lanlaLor.Views;
using lanlaLor.Models;

using XFLib.Services;

using Acr.UserDialogs;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using PropertyChanged;

using System.Net.Http;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using lanlaLor.Helpers;
using System.Linq;


namespace lanlaLor.ViewModels
{
    public partial class LYIPCCVCM3PageViewModel : INotifyPropertyChanged, INavigationAware
    {
        /// <summary>
        /// Event required by INotifyPropertyChanged, the interface through which views bind to this
        /// view model.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Holds point entries recorded by getAsyncValueData. Each entry carries Count and
        /// ColumnSpan of 0 and is matched by its Value and WebID pair when checking for duplicates.
        /// </summary>
        public ObservableCollection<LinkValue4> valueData { get; set; } = new ObservableCollection<LinkValue4>();

        public ObservableCollection<LinkValue2> countData { get; set; } = new ObservableCollection<LinkValue2>();

        public string aiTags { get; set; }

        public string diTags { get; set; }

        /// <summary>
        /// Current-value text for each point, written as the result of getAsyncValueData plus a
        /// unit suffix. For example, a reading of 3.14159 from the 2570 OPACITY PE2 tag becomes
        /// "3.14 %", and a named state such as "Bad" becomes "Bad %".
        /// </summary>
        public string LYIPCCVCM32570OPACITYValue { get; set; }

        public string LYIPCCVCM32571SOXValue { get; set; }

        public string LYIPCCVCM32572NOXValue { get; set; }

        public string LYIPCCVCM32573TEMPValue { get; set; }

        public string LYIPCCVCM32574FLOWValue { get; set; }

        public string LYIPCCVCM32575O2Value { get; set; }

        public string LYIPCCVCM32576COValue { get; set; }

        public string LYIPCCVCM32577OPACITYValue { get; set; }

        public string LYIPCCVCM32578SOXValue { get; set; }

        public string LYIPCCVCM32579NOXValue { get; set; }

        public string LYIPCCVCM32580TEMPValue { get; set; }

        public string LYIPCCVCM32581FLOWValue { get; set; }

        public string LYIPCCVCM32582O2Value { get; set; }

        public string LYIPCCVCM32583COValue { get; set; }

        /// <summary>
        /// Count text for each point: the string returned by getAsyncCountData for the point's PE
        /// tag, followed by a space and the count suffix. It covers the same point numbers, 2570 to
        /// 2583, as the Value properties.
        /// </summary>
        public string LYIPCCVCM32570OPACITYCount { get; set; }

        public string LYIPCCVCM32571SOXCount { get; set; }

        public string LYIPCCVCM32572NOXCount { get; set; }

        public string LYIPCCVCM32573TEMPCount { get; set; }

        public string LYIPCCVCM32574FLOWCount { get; set; }

        public string LYIPCCVCM32575O2Count { get; set; }

        public string LYIPCCVCM32576COCount { get; set; }

        public string LYIPCCVCM32577OPACITYCount { get; set; }

        public string LYIPCCVCM32578SOXCount { get; set; }

        public string LYIPCCVCM32579NOXCount { get; set; }

        public string LYIPCCVCM32580TEMPCount { get; set; }

        public string LYIPCCVCM32581FLOWCount { get; set; }

        public string LYIPCCVCM32582O2Count { get; set; }

        public string LYIPCCVCM32583COCount { get; set; }

        /// <summary>
        /// Bound tab commands, all three built in the constructor. Each one marks its tab as the
        /// running one and starts that tab's full load.
        /// </summary>
        public DelegateCommand Page1OpenTapCommand { get; set; }

        public DelegateCommand Page2OpenTapCommand { get; set; }

        public DelegateCommand Page3OpenTapCommand { get; set; }

        /// <summary>
        /// Exactly one of the three IsPage flags is true after any command runs. Page 1 starts
        /// true, so the timer refreshes the page-1 points that OnNavigatedTo loads before any tab
        /// is tapped.
        /// </summary>
        public bool IsPage1Running { get; set; } = true;

        public bool IsPage2Running { get; set; }

        public bool IsPage3Running { get; set; }

        /// <summary>
        /// Last numeric reading parsed by getAsyncValueData. Every call shares it, so after a load
        /// it holds the value of the last point whose reading was a number.
        /// </summary>
        public double Jarr1 { get; set; }

        /// <summary>
        /// Timestamp text of the last point read by getAsyncValueData, set for numeric readings and
        /// for every listed named state.
        /// </summary>
        public string Jarr2 { get; set; }

        public string Jarr3 { get; set; }

        public string Jarr4 { get; set; }

        public double Jarr5 { get; set; }

        public string Jarr6 { get; set; }

        public string Jarr7 { get; set; }

        public string Jarr8 { get; set; }

        /// <summary>
        /// Set true, with IsRunning2 set false, at the start of each setAsyncData method. Both are
        /// swapped back at the method's end or in the OnFailure callback. Both flags start false.
        /// </summary>
        public bool IsRunning1 { get; set; }

        public bool IsRunning2 { get; set; }

        /// <summary>
        /// Created once, on the first OnNavigatedTo, and reused on every later visit.
        /// </summary>
        StoppableTimer timerScheduled { get; set; } = null;

        private readonly INavigationService navigationService;

        /// <summary>
        /// Stores the navigation service and builds the three tab commands; no data is loaded until
        /// OnNavigatedTo.
        /// </summary>
        public LYIPCCVCM3PageViewModel(INavigationService navigationService)
        {
            this.navigationService = navigationService;

            this.Page1OpenTapCommand = new DelegateCommand(() =>
            {
                // The flags change before the load starts, so a timer tick arriving during the
                // load already refreshes the newly chosen tab.
                IsPage1Running = true;
                IsPage2Running = false;
                IsPage3Running = false;

                // The load task is not awaited. It is handed to OnFailure with a callback that
                // puts the IsRunning flags back into the same state a finished load leaves them
                // in.
                setAsyncData1().OnFailure(() => { IsRunning1 = false; IsRunning2 = true; });
            });

            this.Page2OpenTapCommand = new DelegateCommand(() =>
            {
                IsPage1Running = false;
                IsPage2Running = true;
                IsPage3Running = false;

                setAsyncData2().OnFailure(() => { IsRunning1 = false; IsRunning2 = true; });
            });

            this.Page3OpenTapCommand = new DelegateCommand(() =>
            {
                IsPage1Running = false;
                IsPage2Running = false;
                IsPage3Running = true;

                setAsyncData3().OnFailure(() => { IsRunning1 = false; IsRunning2 = true; });
            });
        }

        /// <summary>
        /// Stops the refresh timer while this page is not shown; OnNavigatedTo restarts it.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            timerScheduled.Stop();
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // Loads the page-1 points on every arrival, the same way Page1OpenTapCommand does, but
            // without changing the IsPage flags.
            setAsyncData1().OnFailure(() => { IsRunning1 = false; IsRunning2 = true; });

            // The first arrival builds a timer that fires every 30 seconds. Later arrivals only
            // stop and start the existing one.
            if (timerScheduled == null)
            {
                timerScheduled = new StoppableTimer(TimeSpan.FromSeconds(30.0), () =>
                {
                    // Only the first true flag in page order is acted on, so at most one tab's
                    // points are fetched per tick.
                    if (IsPage1Running)
                    {
                        // The refresh is started on the main thread, so the property writes and
                        // any valueData.Add in getAsyncValueData begin there. The returned task is
                        // not awaited.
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

                // The callback captures this view model, so it reads the IsPage flags as they
                // stand when each tick fires.
                timerScheduled.Start();
            }
            else
            {
                // Stop followed by Start restarts the existing timer for the new visit.
                timerScheduled.Stop();
                timerScheduled.Start();
            }
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }

        /// <summary>
        /// Full load for the page-1 points 2570 to 2575, used by OnNavigatedTo and
        /// Page1OpenTapCommand.
        /// </summary>
        async Task setAsyncData1()
        {
            // The flags are set before the first await, so they change synchronously inside the
            // command or OnNavigatedTo call that started the load.
            IsRunning1 = true;
            IsRunning2 = false;

            // Each tag string is a one-element JSON array naming a server and a point.
            // getAsyncValueData deserializes it and reads only the first element.
            string LYIPCCVCM32570OPACITYPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2570_OPACITY_PE\"} ]";
            string LYIPCCVCM32571SOXPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2571_SOX_PE\"} ]";
            string LYIPCCVCM32572NOXPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2572_NOX_PE\"} ]";
            string LYIPCCVCM32573TEMPPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2573_TEMP_PE\"} ]";
            string LYIPCCVCM32574FLOWPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2574_FLOW_PE\"} ]";
            string LYIPCCVCM32575O2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2575_O2_PE\"} ]";

            // The PE2 descriptors feed the current values, and the PE descriptors feed the counts.
            string LYIPCCVCM32570OPACITYPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2570_OPACITY_PE2\"} ]";
            string LYIPCCVCM32571SOXPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2571_SOX_PE2\"} ]";
            string LYIPCCVCM32572NOXPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2572_NOX_PE2\"} ]";
            string LYIPCCVCM32573TEMPPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2573_TEMP_PE2\"} ]";
            string LYIPCCVCM32574FLOWPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2574_FLOW_PE2\"} ]";
            string LYIPCCVCM32575O2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2575_O2_PE2\"} ]";

            // Each await finishes before the next starts, so the six values are fetched one after
            // another, in this order, and all of them land before any count is requested. An
            // exception from any call stops the method there and leaves the remaining properties
            // with their previous text.
            LYIPCCVCM32570OPACITYValue = (await getAsyncValueData(LYIPCCVCM32570OPACITYPE2Tag)) + " %";
            LYIPCCVCM32571SOXValue = (await getAsyncValueData(LYIPCCVCM32571SOXPE2Tag)) + " ppm";
            LYIPCCVCM32572NOXValue = (await getAsyncValueData(LYIPCCVCM32572NOXPE2Tag)) + " ppm";
            LYIPCCVCM32573TEMPValue = (await getAsyncValueData(LYIPCCVCM32573TEMPPE2Tag)) + " ℃";
            LYIPCCVCM32574FLOWValue = (await getAsyncValueData(LYIPCCVCM32574FLOWPE2Tag)) + " m/s";
            LYIPCCVCM32575O2Value = (await getAsyncValueData(LYIPCCVCM32575O2PE2Tag)) + " vol%";

            // The count for each point comes from its PE tag, with the count suffix appended.
            LYIPCCVCM32570OPACITYCount = (await getAsyncCountData(LYIPCCVCM32570OPACITYPETag)) + " 次";
            LYIPCCVCM32571SOXCount = (await getAsyncCountData(LYIPCCVCM32571SOXPETag)) + " 次";
            LYIPCCVCM32572NOXCount = (await getAsyncCountData(LYIPCCVCM32572NOXPETag)) + " 次";
            LYIPCCVCM32573TEMPCount = (await getAsyncCountData(LYIPCCVCM32573TEMPPETag)) + " 次";
            LYIPCCVCM32574FLOWCount = (await getAsyncCountData(LYIPCCVCM32574FLOWPETag)) + " 次";
            LYIPCCVCM32575O2Count = (await getAsyncCountData(LYIPCCVCM32575O2PETag)) + " 次";

            Task.WaitAll();
            
            // Reached only when every fetch above has completed without an exception.
            IsRunning1 = false;
            IsRunning2 = true;
        }

        /// <summary>
        /// Same steps as setAsyncData1, for the page-2 points 2576 to 2581; started from
        /// Page2OpenTapCommand.
        /// </summary>
        async Task setAsyncData2()
        {
            IsRunning1 = true;
            IsRunning2 = false;

            string LYIPCCVCM32576COPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2576_CO_PE\"} ]";
            string LYIPCCVCM32577OPACITYPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2577_OPACITY_PE\"} ]";
            string LYIPCCVCM32578SOXPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2578_SOX_PE\"} ]";
            string LYIPCCVCM32579NOXPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2579_NOX_PE\"} ]";
            string LYIPCCVCM32580TEMPPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2580_TEMP_PE\"} ]";
            string LYIPCCVCM32581FLOWPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2581_FLOW_PE\"} ]";

            string LYIPCCVCM32576COPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2576_CO_PE2\"} ]";
            string LYIPCCVCM32577OPACITYPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2577_OPACITY_PE2\"} ]";
            string LYIPCCVCM32578SOXPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2578_SOX_PE2\"} ]";
            string LYIPCCVCM32579NOXPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2579_NOX_PE2\"} ]";
            string LYIPCCVCM32580TEMPPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2580_TEMP_PE2\"} ]";
            string LYIPCCVCM32581FLOWPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2581_FLOW_PE2\"} ]";

            LYIPCCVCM32576COValue = (await getAsyncValueData(LYIPCCVCM32576COPE2Tag)) + " ppm";
            LYIPCCVCM32577OPACITYValue = (await getAsyncValueData(LYIPCCVCM32577OPACITYPE2Tag)) + " %";
            LYIPCCVCM32578SOXValue = (await getAsyncValueData(LYIPCCVCM32578SOXPE2Tag)) + " ppm";
            LYIPCCVCM32579NOXValue = (await getAsyncValueData(LYIPCCVCM32579NOXPE2Tag)) + " ppm";
            LYIPCCVCM32580TEMPValue = (await getAsyncValueData(LYIPCCVCM32580TEMPPE2Tag)) + " ℃";
            LYIPCCVCM32581FLOWValue = (await getAsyncValueData(LYIPCCVCM32581FLOWPE2Tag)) + " m/s";

            LYIPCCVCM32576COCount = (await getAsyncCountData(LYIPCCVCM32576COPETag)) + " 次";
            LYIPCCVCM32577OPACITYCount = (await getAsyncCountData(LYIPCCVCM32577OPACITYPETag)) + " 次";
            LYIPCCVCM32578SOXCount = (await getAsyncCountData(LYIPCCVCM32578SOXPETag)) + " 次";
            LYIPCCVCM32579NOXCount = (await getAsyncCountData(LYIPCCVCM32579NOXPETag)) + " 次";
            LYIPCCVCM32580TEMPCount = (await getAsyncCountData(LYIPCCVCM32580TEMPPETag)) + " 次";
            LYIPCCVCM32581FLOWCount = (await getAsyncCountData(LYIPCCVCM32581FLOWPETag)) + " 次";

            Task.WaitAll();

            IsRunning1 = false;
            IsRunning2 = true;
        }

        /// <summary>
        /// Same steps, for the two page-3 points 2582 and 2583; started from Page3OpenTapCommand.
        /// </summary>
        async Task setAsyncData3()
        {
            IsRunning1 = true;
            IsRunning2 = false;

            string LYIPCCVCM32582O2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2582_O2_PE\"} ]";
            string LYIPCCVCM32583COPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2583_CO_PE\"} ]";

            string LYIPCCVCM32582O2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2582_O2_PE2\"} ]";
            string LYIPCCVCM32583COPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2583_CO_PE2\"} ]";

            LYIPCCVCM32582O2Value = (await getAsyncValueData(LYIPCCVCM32582O2PE2Tag)) + " vol%";
            LYIPCCVCM32583COValue = (await getAsyncValueData(LYIPCCVCM32583COPE2Tag)) + " ppm";

            LYIPCCVCM32582O2Count = (await getAsyncCountData(LYIPCCVCM32582O2PETag)) + " 次";
            LYIPCCVCM32583COCount = (await getAsyncCountData(LYIPCCVCM32583COPETag)) + " 次";

            Task.WaitAll();

            IsRunning1 = false;
            IsRunning2 = true;
        }

        /// <summary>
        /// Timer refresh of the page-1 points: the same fetches, in the same order, as
        /// setAsyncData1, but with the IsRunning flags left as they are.
        /// </summary>
        async Task reSetAsyncData1()
        {
            string LYIPCCVCM32570OPACITYPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2570_OPACITY_PE\"} ]";
            string LYIPCCVCM32571SOXPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2571_SOX_PE\"} ]";
            string LYIPCCVCM32572NOXPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2572_NOX_PE\"} ]";
            string LYIPCCVCM32573TEMPPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2573_TEMP_PE\"} ]";
            string LYIPCCVCM32574FLOWPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2574_FLOW_PE\"} ]";
            string LYIPCCVCM32575O2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2575_O2_PE\"} ]";

            string LYIPCCVCM32570OPACITYPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2570_OPACITY_PE2\"} ]";
            string LYIPCCVCM32571SOXPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2571_SOX_PE2\"} ]";
            string LYIPCCVCM32572NOXPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2572_NOX_PE2\"} ]";
            string LYIPCCVCM32573TEMPPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2573_TEMP_PE2\"} ]";
            string LYIPCCVCM32574FLOWPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2574_FLOW_PE2\"} ]";
            string LYIPCCVCM32575O2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2575_O2_PE2\"} ]";

            LYIPCCVCM32570OPACITYValue = (await getAsyncValueData(LYIPCCVCM32570OPACITYPE2Tag)) + " %";
            LYIPCCVCM32571SOXValue = (await getAsyncValueData(LYIPCCVCM32571SOXPE2Tag)) + " ppm";
            LYIPCCVCM32572NOXValue = (await getAsyncValueData(LYIPCCVCM32572NOXPE2Tag)) + " ppm";
            LYIPCCVCM32573TEMPValue = (await getAsyncValueData(LYIPCCVCM32573TEMPPE2Tag)) + " ℃";
            LYIPCCVCM32574FLOWValue = (await getAsyncValueData(LYIPCCVCM32574FLOWPE2Tag)) + " m/s";
            LYIPCCVCM32575O2Value = (await getAsyncValueData(LYIPCCVCM32575O2PE2Tag)) + " vol%";

            LYIPCCVCM32570OPACITYCount = (await getAsyncCountData(LYIPCCVCM32570OPACITYPETag)) + " 次";
            LYIPCCVCM32571SOXCount = (await getAsyncCountData(LYIPCCVCM32571SOXPETag)) + " 次";
            LYIPCCVCM32572NOXCount = (await getAsyncCountData(LYIPCCVCM32572NOXPETag)) + " 次";
            LYIPCCVCM32573TEMPCount = (await getAsyncCountData(LYIPCCVCM32573TEMPPETag)) + " 次";
            LYIPCCVCM32574FLOWCount = (await getAsyncCountData(LYIPCCVCM32574FLOWPETag)) + " 次";
            LYIPCCVCM32575O2Count = (await getAsyncCountData(LYIPCCVCM32575O2PETag)) + " 次";

            Task.WaitAll();
        }

        /// <summary>
        /// Timer refresh of the page-2 points, matching setAsyncData2 without the IsRunning flag
        /// changes.
        /// </summary>
        async Task reSetAsyncData2()
        {
            string LYIPCCVCM32576COPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2576_CO_PE\"} ]";
            string LYIPCCVCM32577OPACITYPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2577_OPACITY_PE\"} ]";
            string LYIPCCVCM32578SOXPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2578_SOX_PE\"} ]";
            string LYIPCCVCM32579NOXPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2579_NOX_PE\"} ]";
            string LYIPCCVCM32580TEMPPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2580_TEMP_PE\"} ]";
            string LYIPCCVCM32581FLOWPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2581_FLOW_PE\"} ]";

            string LYIPCCVCM32576COPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2576_CO_PE2\"} ]";
            string LYIPCCVCM32577OPACITYPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2577_OPACITY_PE2\"} ]";
            string LYIPCCVCM32578SOXPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2578_SOX_PE2\"} ]";
            string LYIPCCVCM32579NOXPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2579_NOX_PE2\"} ]";
            string LYIPCCVCM32580TEMPPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2580_TEMP_PE2\"} ]";
            string LYIPCCVCM32581FLOWPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2581_FLOW_PE2\"} ]";

            LYIPCCVCM32576COValue = (await getAsyncValueData(LYIPCCVCM32576COPE2Tag)) + " ppm";
            LYIPCCVCM32577OPACITYValue = (await getAsyncValueData(LYIPCCVCM32577OPACITYPE2Tag)) + " %";
            LYIPCCVCM32578SOXValue = (await getAsyncValueData(LYIPCCVCM32578SOXPE2Tag)) + " ppm";
            LYIPCCVCM32579NOXValue = (await getAsyncValueData(LYIPCCVCM32579NOXPE2Tag)) + " ppm";
            LYIPCCVCM32580TEMPValue = (await getAsyncValueData(LYIPCCVCM32580TEMPPE2Tag)) + " ℃";
            LYIPCCVCM32581FLOWValue = (await getAsyncValueData(LYIPCCVCM32581FLOWPE2Tag)) + " m/s";

            LYIPCCVCM32576COCount = (await getAsyncCountData(LYIPCCVCM32576COPETag)) + " 次";
            LYIPCCVCM32577OPACITYCount = (await getAsyncCountData(LYIPCCVCM32577OPACITYPETag)) + " 次";
            LYIPCCVCM32578SOXCount = (await getAsyncCountData(LYIPCCVCM32578SOXPETag)) + " 次";
            LYIPCCVCM32579NOXCount = (await getAsyncCountData(LYIPCCVCM32579NOXPETag)) + " 次";
            LYIPCCVCM32580TEMPCount = (await getAsyncCountData(LYIPCCVCM32580TEMPPETag)) + " 次";
            LYIPCCVCM32581FLOWCount = (await getAsyncCountData(LYIPCCVCM32581FLOWPETag)) + " 次";

            Task.WaitAll();
        }

        /// <summary>
        /// Timer refresh of the two page-3 points, matching setAsyncData3 without the IsRunning
        /// flag changes.
        /// </summary>
        async Task reSetAsyncData3()
        {
            string LYIPCCVCM32582O2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2582_O2_PE\"} ]";
            string LYIPCCVCM32583COPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2583_CO_PE\"} ]";

            string LYIPCCVCM32582O2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2582_O2_PE2\"} ]";
            string LYIPCCVCM32583COPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_VCM3_2583_CO_PE2\"} ]";

            LYIPCCVCM32582O2Value = (await getAsyncValueData(LYIPCCVCM32582O2PE2Tag)) + " vol%";
            LYIPCCVCM32583COValue = (await getAsyncValueData(LYIPCCVCM32583COPE2Tag)) + " ppm";

            LYIPCCVCM32582O2Count = (await getAsyncCountData(LYIPCCVCM32582O2PETag)) + " 次";
            LYIPCCVCM32583COCount = (await getAsyncCountData(LYIPCCVCM32583COPETag)) + " 次";

            Task.WaitAll();
        }

        /// <summary>
        /// Resolves one point's current value in two requests: a lookup of the point by path, whose
        /// response carries the point WebId and a link to its value, then a GET of that link.
        /// Returns the number formatted with two decimals, the name of a recognised state, or the
        /// initial empty value for any other state name. Exceptions from deserializing, HTTP or
        /// JSON access are rethrown to the caller.
        /// </summary>
        async Task<string> getAsyncValueData(string valueTag)
        {
            try
            {
                string value = "";

                // Only the first array element is used; an empty array makes the _tag[0] access
                // throw.
                List<PITag> _tag = JsonConvert.DeserializeObject<List<PITag>>(valueTag);
                string _server = _tag[0].server;
                string _tag1 = _tag[0].tag;

                // One client per call, disposed when the block ends. Both requests below share it
                // and its Authorization header.
                using (HttpClient client = new HttpClient())
                {
                    // The format string produces two backslashes, the server, one backslash and
                    // the point. For example, server S and tag T give path=\\S\T.
                    var url = string.Format("https://historian.example/piwebapi/points?path=\\\\{0}\\{1}", _server, _tag1);

                    // Basic authentication header, sent with both requests made through this
                    // client.
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", "<BASIC_AUTH_CREDENTIALS>");

                    HttpResponseMessage response = await client.GetAsync(url);
                    // A non-success status throws HttpRequestException, which reaches the catch
                    // below and is rethrown.
                    response.EnsureSuccessStatusCode();     //200

                    var responseBody = await response.Content.ReadAsStringAsync();

                    JObject Obj1 = JObject.Parse(responseBody);
                    // Links.Value in the lookup response holds the URL of the point's current
                    // value. A missing Links or Value key makes this line throw.
                    string url1 = Obj1["Links"]["Value"].ToString();

                    // Second request, to the value link taken from the first response.
                    HttpResponseMessage response1 = await client.GetAsync(url1);
                    response1.EnsureSuccessStatusCode();     //200

                    var responseBody1 = await response1.Content.ReadAsStringAsync();
                    JObject Obj = JObject.Parse(responseBody1);

                    double a2;
                    // A Value that parses as a double is treated as a numeric reading. Otherwise
                    // Value is expected to be an object whose Name is a state, checked in the
                    // branches below. A plain JSON string that is not numeric would make those
                    // Name lookups throw, since it has no child keys.
                    if (double.TryParse(Obj["Value"].ToString(), out a2))
                    {
                        Jarr1 = Convert.ToDouble(Obj["Value"].Value<JValue>());
                        Jarr2 = Convert.ToString(Obj["Timestamp"].Value<JValue>());

                        // Formats with two decimals: for example, 3.14159 gives "3.14" and 12
                        // gives "12.00".
                        value = Jarr1.ToString("0.00");
                    }
                    else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Bad")
                    {
                        // Each named-state branch records the timestamp and returns the state name
                        // itself, while Jarr1 keeps the previous numeric reading. A Name not
                        // listed in these branches leaves value at its initial text, so the caller
                        // shows only the unit suffix.
                        Jarr2 = Convert.ToString(Obj["Timestamp"].Value<JValue>());

                        value = "Bad";
                    }
                    else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Scan Off")
                    {
                        Jarr2 = Convert.ToString(Obj["Timestamp"].Value<JValue>());

                        value = "Scan Off";
                    }
                    else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Configure")
                    {
                        Jarr2 = Convert.ToString(Obj["Timestamp"].Value<JValue>());

                        value = "Configure";
                    }
                    else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "No Data")
                    {
                        Jarr2 = Convert.ToString(Obj["Timestamp"].Value<JValue>());

                        value = "No Data";
                    }
                    else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "I/O Timeout")
                    {
                        Jarr2 = Convert.ToString(Obj["Timestamp"].Value<JValue>());

                        value = "I/O Timeout";
                    }
                    else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Failed")
                    {
                        Jarr2 = Convert.ToString(Obj["Timestamp"].Value<JValue>());

                        value = "Failed";
                    }
                    else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Error")
                    {
                        Jarr2 = Convert.ToString(Obj["Timestamp"].Value<JValue>());

                        value = "Error";
                    }
                    else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Intf Shut")
                    {
                        Jarr2 = Convert.ToString(Obj["Timestamp"].Value<JValue>());

                        value = "Intf Shut";
                    }
                    else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "snapfix")
                    {
                        Jarr2 = Convert.ToString(Obj["Timestamp"].Value<JValue>());

                        value = "snapfix";
                    }
                    else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Pt Created")
                    {
                        Jarr2 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                        // Only "Pt Created" and "Not Connect" add an entry to valueData, keyed by
                        // the WebId from the first response, once per point and state. Nothing here
                        // removes them.
                        if (!valueData.Any(v => v.Value == "Pt Created" && v.WebID == Obj1["WebId"].ToString()))
                        {
                            valueData.Add(
                                new LinkValue4 { Value = "Pt Created", Count = 0, ColumnSpan = 0, WebID = Obj1["WebId"].ToString() });
                        }

                        value = "Pt Created";
                    }
                    else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Not Connect")
                    {
                        Jarr2 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                        // Same once-per-point add as the Pt Created branch, keyed on the Not
                        // Connect state and the WebId from the lookup response.
                        if (!valueData.Any(v => v.Value == "Not Connect" && v.WebID == Obj1["WebId"].ToString()))
                        {
                            valueData.Add(
                                new LinkValue4 { Value = "Not Connect", Count = 0, ColumnSpan = 0, WebID = Obj1["WebId"].ToString() });
                        }

                        value = "Not Connect";
                    }
                    else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Arc Off-line")
                    {
                        Jarr2 = Convert.ToString(Obj["Timestamp"].Value<JValue>());

                        value = "Arc Off-line";
                    }
                    else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Comm Fail")
                    {
                        Jarr2 = Convert.ToString(Obj["Timestamp"].Value<JValue>());

                        value = "Comm Fail";
                    }
                    else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Bad Input")
                    {
                        Jarr2 = Convert.ToString(Obj["Timestamp"].Value<JValue>());

                        value = "Bad Input";
                    }
                    else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "No Result")
                    {
                        Jarr2 = Convert.ToString(Obj["Timestamp"].Value<JValue>());

                        value = "No Result";
                    }
                    else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Shutdown")
                    {
                        Jarr2 = Convert.ToString(Obj["Timestamp"].Value<JValue>());

                        value = "Shutdown";
                    }
                    else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Calc Failed")
                    {
                        Jarr2 = Convert.ToString(Obj["Timestamp"].Value<JValue>());

                        value = "Calc Failed";
                    }
                }

                // Reached for a numeric value, any listed state, or an unlisted state; in the last
                // case value is still its initial empty text.
                return value;
            }
            catch (Exception c)
            {
                c.ToString();
                // The bare throw rethrows the original exception with its stack trace, so the
                // calling setAsyncData or reSetAsyncData method stops at the failing point.
                throw;
            }
        }
    }
}
