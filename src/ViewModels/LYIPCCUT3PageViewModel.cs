/*
 * Fetches the latest readings and recorded values for a fixed set of tags over HTTP and exposes
 * them as unit-suffixed display strings for a two-page monitoring screen. Navigating to the page
 * loads the first group of six tag pairs at once and starts or restarts a 30-second timer; each
 * tick refreshes whichever group IsPage1Running or IsPage2Running selects, on the main thread. The
 * two tap commands switch that selection and load the chosen group immediately. Every tag goes
 * through getAsyncValueData or getAsyncCountData, which both resolve the tag to its point record
 * first and then follow a link from that record. IsRunning1 and IsRunning2 are flipped as an
 * opposite pair around the initial and tap-driven loads only.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;
using lanlaLor.Models;
using XFLib.Services;
using lanlaLor.Helpers;
using System.Linq;

namespace lanlaLor.ViewModels
{
    /// <summary>
    /// Implements INotifyPropertyChanged itself for bindings and INavigationAware so that arriving
    /// on and leaving the page drive loading and the refresh timer.
    /// </summary>
    public class LYIPCCUT3PageViewModel : INotifyPropertyChanged, INavigationAware
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so each setter below notifies
        /// under its own name without passing a string.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Items are appended here only when a value fetch sees the "Pt Created" or "Not Connect"
        /// state, once per point and state.
        /// </summary>
        private ObservableCollection<LinkValue4> valueData_ = new ObservableCollection<LinkValue4>();
        /// <summary>
        /// Equality here is by reference, so assigning the same collection instance raises nothing,
        /// and bindings keep watching the old instance until a different one is assigned.
        /// </summary>
        public ObservableCollection<LinkValue4> valueData
        {
            get => valueData_;
            set
            {
                // Skipping the notification on an equal value avoids needless rebinding when the
                // same instance is set again.
                if (object.Equals(valueData_, value))
                    return;

                valueData_ = value;
                OnPropertyChanged();
            }
        }


        private ObservableCollection<LinkValue2> countData_ = new ObservableCollection<LinkValue2>();
        public ObservableCollection<LinkValue2> countData
        {
            get => countData_;
            set
            {
                if (object.Equals(countData_, value))
                    return;

                countData_ = value;
                OnPropertyChanged();
            }
        }

        private string aITAG;
        public string aiTags
        {
            get => aITAG;
            set
            {
                if (string.Equals(aITAG, value, StringComparison.Ordinal))
                    return;

                aITAG = value;
                OnPropertyChanged();
            }
        }

        private string dITAG;
        public string diTags
        {
            get => dITAG;
            set
            {
                if (string.Equals(dITAG, value, StringComparison.Ordinal))
                    return;

                dITAG = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Each Value property holds the text built by the load and refresh methods: the formatted
        /// reading or state name from getAsyncValueData plus a unit, e.g. a reading of 12.3456 on
        /// the opacity tag becomes "12.35 %".
        /// </summary>
        private string LYIPCCUT32584OPACITYValue_;
        public string LYIPCCUT32584OPACITYValue
        {
            get => LYIPCCUT32584OPACITYValue_;
            set
            {
                // Ordinal comparison means a refresh that produces identical text raises no
                // PropertyChanged, so a 30-second tick with unchanged readings causes no UI
                // update.
                if (string.Equals(LYIPCCUT32584OPACITYValue_, value, StringComparison.Ordinal))
                    return;

                LYIPCCUT32584OPACITYValue_ = value;
                OnPropertyChanged();
            }
        }
        private string LYIPCCUT32585SoxValue_;
        public string LYIPCCUT32585SoxValue
        {
            get => LYIPCCUT32585SoxValue_;
            set
            {
                if (string.Equals(LYIPCCUT32585SoxValue_, value, StringComparison.Ordinal))
                    return;

                LYIPCCUT32585SoxValue_ = value;
                OnPropertyChanged();
            }
        }
        private string LYIPCCUT32586NoxValue_;
        public string LYIPCCUT32586NoxValue
        {
            get => LYIPCCUT32586NoxValue_;
            set
            {
                if (string.Equals(LYIPCCUT32586NoxValue_, value, StringComparison.Ordinal))
                    return;

                LYIPCCUT32586NoxValue_ = value;
                OnPropertyChanged();
            }
        }
        private string LYIPCCUT32587TEMPValue_;
        public string LYIPCCUT32587TEMPValue
        {
            get => LYIPCCUT32587TEMPValue_;
            set
            {
                if (string.Equals(LYIPCCUT32587TEMPValue_, value, StringComparison.Ordinal))
                    return;

                LYIPCCUT32587TEMPValue_ = value;
                OnPropertyChanged();
            }
        }
        private string LYIPCCUT32588FLOWValue_;
        public string LYIPCCUT32588FLOWValue
        {
            get => LYIPCCUT32588FLOWValue_;
            set
            {
                if (string.Equals(LYIPCCUT32588FLOWValue_, value, StringComparison.Ordinal))
                    return;

                LYIPCCUT32588FLOWValue_ = value;
                OnPropertyChanged();
            }
        }
        private string LYIPCCUT32589O2Value_;
        public string LYIPCCUT32589O2Value
        {
            get => LYIPCCUT32589O2Value_;
            set
            {
                if (string.Equals(LYIPCCUT32589O2Value_, value, StringComparison.Ordinal))
                    return;

                LYIPCCUT32589O2Value_ = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Only the page-2 methods write the CO value and count; the page-1 load and refresh leave
        /// them alone.
        /// </summary>
        private string LYIPCCUT32590COValue_;
        public string LYIPCCUT32590COValue
        {
            get => LYIPCCUT32590COValue_;
            set
            {
                if (string.Equals(LYIPCCUT32590COValue_, value, StringComparison.Ordinal))
                    return;

                LYIPCCUT32590COValue_ = value;
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// Each Count property holds the newest recorded value of the matching _PE tag, turned into
        /// text by getAsyncCountData with " 次" appended, e.g. a recorded 3 becomes "3 次".
        /// </summary>
        private string LYIPCCUT32584OPACITYCount_;
        public string LYIPCCUT32584OPACITYCount
        {
            get => LYIPCCUT32584OPACITYCount_;
            set
            {
                if (string.Equals(LYIPCCUT32584OPACITYCount_, value, StringComparison.Ordinal))
                    return;

                LYIPCCUT32584OPACITYCount_ = value;
                OnPropertyChanged();
            }
        }
        private string LYIPCCUT32585SoxCount_;
        public string LYIPCCUT32585SoxCount
        {
            get => LYIPCCUT32585SoxCount_;
            set
            {
                if (string.Equals(LYIPCCUT32585SoxCount_, value, StringComparison.Ordinal))
                    return;

                LYIPCCUT32585SoxCount_ = value;
                OnPropertyChanged();
            }
        }
        private string LYIPCCUT32586NoxCount_;
        public string LYIPCCUT32586NoxCount
        {
            get => LYIPCCUT32586NoxCount_;
            set
            {
                if (string.Equals(LYIPCCUT32586NoxCount_, value, StringComparison.Ordinal))
                    return;

                LYIPCCUT32586NoxCount_ = value;
                OnPropertyChanged();
            }
        }
        private string LYIPCCUT32587TEMPCount_;
        public string LYIPCCUT32587TEMPCount
        {
            get => LYIPCCUT32587TEMPCount_;
            set
            {
                if (string.Equals(LYIPCCUT32587TEMPCount_, value, StringComparison.Ordinal))
                    return;

                LYIPCCUT32587TEMPCount_ = value;
                OnPropertyChanged();
            }
        }
        private string LYIPCCUT32588FLOWCount_;
        public string LYIPCCUT32588FLOWCount
        {
            get => LYIPCCUT32588FLOWCount_;
            set
            {
                if (string.Equals(LYIPCCUT32588FLOWCount_, value, StringComparison.Ordinal))
                    return;

                LYIPCCUT32588FLOWCount_ = value;
                OnPropertyChanged();
            }
        }
        private string LYIPCCUT32589O2Count_;
        public string LYIPCCUT32589O2Count
        {
            get => LYIPCCUT32589O2Count_;
            set
            {
                if (string.Equals(LYIPCCUT32589O2Count_, value, StringComparison.Ordinal))
                    return;

                LYIPCCUT32589O2Count_ = value;
                OnPropertyChanged();
            }
        }
        private string LYIPCCUT32590COCount_;
        public string LYIPCCUT32590COCount
        {
            get => LYIPCCUT32590COCount_;
            set
            {
                if (string.Equals(LYIPCCUT32590COCount_, value, StringComparison.Ordinal))
                    return;

                LYIPCCUT32590COCount_ = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Page1OpenTapCommand and Page2OpenTapCommand are assigned once in the constructor.
        /// </summary>
        private DelegateCommand page1OpenTapCommand;
        public DelegateCommand Page1OpenTapCommand
        {
            get => page1OpenTapCommand;
            set
            {
                if (object.Equals(page1OpenTapCommand, value))
                    return;

                page1OpenTapCommand = value;
                OnPropertyChanged();
            }
        }
        private DelegateCommand page2OpenTapCommand;
        public DelegateCommand Page2OpenTapCommand
        {
            get => page2OpenTapCommand;
            set
            {
                if (object.Equals(page2OpenTapCommand, value))
                    return;

                page2OpenTapCommand = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Read by the timer callback to decide which group to refresh; page 1 wins if both are
        /// true. It starts true so the first ticks refresh the six-tag group that OnNavigatedTo
        /// loads.
        /// </summary>
        private bool isPage1Running = true;
        public bool IsPage1Running
        {
            get => isPage1Running;
            set
            {
                if (isPage1Running == value)
                    return;

                isPage1Running = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Set true only by Page2OpenTapCommand, which also clears IsPage1Running, so the timer
        /// then refreshes the CO pair.
        /// </summary>
        private bool isPage2Running = false;
        public bool IsPage2Running
        {
            get => isPage2Running;
            set
            {
                if (isPage2Running == value)
                    return;

                isPage2Running = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Jarr1 and Jarr2 are overwritten by every getAsyncValueData call that sees a number, so
        /// after a batch they hold the last numeric reading and its timestamp, not those of any
        /// particular tag. Jarr2 is also written for each recognized state.
        /// </summary>
        private double jarr1_;
        public double Jarr1
        {
            get => jarr1_;
            set
            {
                if (jarr1_ == value)
                    return;

                jarr1_ = value;
                OnPropertyChanged();
            }
        }
        private string jarr2_;
        public string Jarr2
        {
            get => jarr2_;
            set
            {
                if (string.Equals(jarr2_, value, StringComparison.Ordinal))
                    return;

                jarr2_ = value;
                OnPropertyChanged();
            }
        }
        private string jarr3_;
        public string Jarr3
        {
            get => jarr3_;
            set
            {
                if (string.Equals(jarr3_, value, StringComparison.Ordinal))
                    return;

                jarr3_ = value;
                OnPropertyChanged();
            }
        }
        private string jarr4_;
        public string Jarr4
        {
            get => jarr4_;
            set
            {
                if (string.Equals(jarr4_, value, StringComparison.Ordinal))
                    return;

                jarr4_ = value;
                OnPropertyChanged();
            }
        }
        private double jarr5_;
        public double Jarr5
        {
            get => jarr5_;
            set
            {
                if (jarr5_ == value)
                    return;

                jarr5_ = value;
                OnPropertyChanged();
            }
        }
        private string jarr6_;
        public string Jarr6
        {
            get => jarr6_;
            set
            {
                if (string.Equals(jarr6_, value, StringComparison.Ordinal))
                    return;

                jarr6_ = value;
                OnPropertyChanged();
            }
        }
        private string jarr7_;
        public string Jarr7
        {
            get => jarr7_;
            set
            {
                if (string.Equals(jarr7_, value, StringComparison.Ordinal))
                    return;

                jarr7_ = value;
                OnPropertyChanged();
            }
        }
        private string jarr8_;
        public string Jarr8
        {
            get => jarr8_;
            set
            {
                if (string.Equals(jarr8_, value, StringComparison.Ordinal))
                    return;

                jarr8_ = value;
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// Set to true while setAsyncData1 or setAsyncData2 runs and back to false when it ends,
        /// with IsRunning2 always the opposite; timer refreshes leave both untouched.
        /// </summary>
        private bool isRunning1 = false;
        public bool IsRunning1
        {
            get => isRunning1;
            set
            {
                if (isRunning1 == value)
                    return;

                isRunning1 = value;
                OnPropertyChanged();
            }
        }
        private bool isRunning2 = false;
        public bool IsRunning2
        {
            get => isRunning2;
            set
            {
                if (isRunning2 == value)
                    return;

                isRunning2 = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Created on the first OnNavigatedTo and reused on later visits; its setter raises
        /// PropertyChanged even though the property is private.
        /// </summary>
        private StoppableTimer timerScheduled_;
        private StoppableTimer timerScheduled
        {
            get => timerScheduled_;
            set
            {
                if (object.Equals(timerScheduled_, value))
                    return;

                timerScheduled_ = value;
                OnPropertyChanged();
            }
        }
        private readonly INavigationService navigationService;
     
      
        /// <summary>
        /// The commands are built once per view model instance; the navigation service is only
        /// stored.
        /// </summary>
        public LYIPCCUT3PageViewModel(INavigationService navigationService)
        {
            
            this.navigationService = navigationService;
          
            // The page flags are set before fetching so the next timer tick already refreshes page
            // 1's group. The returned Task goes to OnFailure with a callback that puts
            // IsRunning1/IsRunning2 back to false/true, because an exception inside setAsyncData1
            // skips its own final reset.
            Page1OpenTapCommand = new DelegateCommand(() =>
            {
                IsPage1Running = true;
                IsPage2Running = false;
                setAsyncData1().OnFailure(() => { IsRunning1 = false; IsRunning2 = true; });
            });
            // Same as the page 1 command but for the CO group: page 2 becomes the target of later
            // ticks and its two fetches start at once.
            Page2OpenTapCommand = new DelegateCommand(() =>
            {
                IsPage1Running = false;
                IsPage2Running = true;
                setAsyncData2().OnFailure(() => { IsRunning1 = false; IsRunning2 = true; });
            });

        }

        /// <summary>
        /// Leaving the page stops periodic refresh; OnNavigatedTo starts the timer again on return.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        { 

            // Stopping here keeps ticks from fetching for a page that is no longer shown.
            timerScheduled.Stop();
        }


        /// <summary>
        /// Runs on each arrival at the page, including returns from other pages.
        /// </summary>
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // Always loads page 1's group on arrival, whatever the page flags currently say; the
            // ticks that follow obey the flags.
            setAsyncData1().OnFailure(() => { IsRunning1 = false; IsRunning2 = true; });

            // The timer is built only on the first arrival; later arrivals stop and start the
            // existing one, so repeat visits never create a second timer.
            if (timerScheduled == null)
            {
                //定時刷新資料，等待時間為30秒
                timerScheduled = new StoppableTimer(TimeSpan.FromSeconds(30), () =>
                {
                // The flags are read when the tick fires, so a tap that switched pages changes
                // what the next tick refreshes.
                if (IsPage1Running == true)
                {
                    // Marshalled to the main thread because the refresh sets bound properties and
                    // may add to valueData, an ObservableCollection bound to the UI. The Task
                    // returned by the refresh is discarded, so an exception ends that refresh
                    // unobserved here and later properties keep their previous text.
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
                timerScheduled.Stop();
                timerScheduled.Start();
            }
        }


        /// <summary>
        /// Does nothing; all loading happens in OnNavigatedTo.
        /// </summary>
        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }

        /// <summary>
        /// Initial and tap-driven load of page 1: twelve fetches run one after another, each making
        /// two HTTP requests, so 24 requests in sequence. Each property updates as soon as its own
        /// fetch finishes. The _PE2 tags feed the Value properties and the _PE tags the Count
        /// properties.
        /// </summary>
        private async Task setAsyncData1()
        {
            IsRunning1 = true;
            IsRunning2 = false;

            // Each tag is a one-element JSON array of an object with server and tag fields; the
            // fetch methods read only its first element.
            string LYIPCCUT32584OPACITYPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT3_2584_OPACITY_PE\"} ]";
            string LYIPCCUT32585SoxPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT3_2585_Sox_PE\"} ]";
            string LYIPCCUT32586NoxPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT3_2586_Nox_PE\"} ]";
            string LYIPCCUT32587TEMPPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT3_2587_TEMP_PE\"} ]";
            string LYIPCCUT32588FLOWPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT3_2588_FLOW_PE\"} ]";
            string LYIPCCUT32589O2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT3_2589_O2_PE\"} ]";

            string getLYIPCCUT32584OPACITYValueTag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT3_2584_OPACITY_PE2\"} ]";
            string LYIPCCUT32585SoxPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT3_2585_Sox_PE2\"} ]";
            string LYIPCCUT32586NoxPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT3_2586_Nox_PE2\"} ]";
            string LYIPCCUT32587TEMPPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT3_2587_TEMP_PE2\"} ]";
            string LYIPCCUT32588FLOWPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT3_2588_FLOW_PE2\"} ]";
            string LYIPCCUT32589O2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT3_2589_O2_PE2\"} ]";

            // The unit is appended to whatever the fetch returns; a state name outside the
            // recognized list returns an empty string, leaving only the unit, e.g. " %".
            LYIPCCUT32584OPACITYValue = await getAsyncValueData(getLYIPCCUT32584OPACITYValueTag) + " %";
            LYIPCCUT32585SoxValue = await getAsyncValueData(LYIPCCUT32585SoxPE2Tag) + " ppm";
            LYIPCCUT32586NoxValue = await getAsyncValueData(LYIPCCUT32586NoxPE2Tag) + " ppm";
            LYIPCCUT32587TEMPValue = await getAsyncValueData(LYIPCCUT32587TEMPPE2Tag) + " ℃";
            LYIPCCUT32588FLOWValue = await getAsyncValueData(LYIPCCUT32588FLOWPE2Tag) + " M/s";
            LYIPCCUT32589O2Value = await getAsyncValueData(LYIPCCUT32589O2PE2Tag) + " %";

            // Counts are fetched only after all six values, so an exception in any value fetch
            // leaves every Count with the text from the previous load.
            LYIPCCUT32584OPACITYCount = await getAsyncCountData(LYIPCCUT32584OPACITYPETag) + " 次";
            LYIPCCUT32585SoxCount = await getAsyncCountData(LYIPCCUT32585SoxPETag) + " 次";
            LYIPCCUT32586NoxCount = await getAsyncCountData(LYIPCCUT32586NoxPETag) + " 次";
            LYIPCCUT32587TEMPCount = await getAsyncCountData(LYIPCCUT32587TEMPPETag) + " 次";
            LYIPCCUT32588FLOWCount = await getAsyncCountData(LYIPCCUT32588FLOWPETag) + " 次";
            LYIPCCUT32589O2Count = await getAsyncCountData(LYIPCCUT32589O2PETag) + " 次";

            Task.WaitAll();
            // Reached only if every fetch succeeded; on an exception the OnFailure callback does
            // this reset instead.
            IsRunning1 = false;
            IsRunning2 = true;
        }

        /// <summary>
        /// Page-2 counterpart of setAsyncData1: the same flow for the single CO tag pair, two
        /// fetches and four requests.
        /// </summary>
        private async Task setAsyncData2()
        {
            IsRunning1 = true;
            IsRunning2 = false;

            string LYIPCCUT32590COPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT3_2590_CO_PE\"} ]";
            string LYIPCCUT32590COValuerTag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT3_2590_CO_PE2\"} ]";

            LYIPCCUT32590COValue = await getAsyncValueData(LYIPCCUT32590COValuerTag) + " ppm";
            LYIPCCUT32590COCount = await getAsyncCountData(LYIPCCUT32590COPETag) + " 次";

            Task.WaitAll();
            IsRunning1 = false;
            IsRunning2 = true;
        }

        /// <summary>
        /// Timer-driven refresh of page 1: same tags and order as setAsyncData1 but without
        /// touching IsRunning1/IsRunning2, so the UI's running state does not flicker every 30
        /// seconds.
        /// </summary>
        private async Task reSetAsyncData1()
        {
            string LYIPCCUT32584OPACITYPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT3_2584_OPACITY_PE\"} ]";
            string LYIPCCUT32585SoxPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT3_2585_Sox_PE\"} ]";
            string LYIPCCUT32586NoxPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT3_2586_Nox_PE\"} ]";
            string LYIPCCUT32587TEMPPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT3_2587_TEMP_PE\"} ]";
            string LYIPCCUT32588FLOWPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT3_2588_FLOW_PE\"} ]";
            string LYIPCCUT32589O2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT3_2589_O2_PE\"} ]";

            string getLYIPCCUT32584OPACITYValueTag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT3_2584_OPACITY_PE2\"} ]";
            string LYIPCCUT32585SoxPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT3_2585_Sox_PE2\"} ]";
            string LYIPCCUT32586NoxPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT3_2586_Nox_PE2\"} ]";
            string LYIPCCUT32587TEMPPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT3_2587_TEMP_PE2\"} ]";
            string LYIPCCUT32588FLOWPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT3_2588_FLOW_PE2\"} ]";
            string LYIPCCUT32589O2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT3_2589_O2_PE2\"} ]";

            LYIPCCUT32584OPACITYValue = await getAsyncValueData(getLYIPCCUT32584OPACITYValueTag) + " %";
            LYIPCCUT32585SoxValue = await getAsyncValueData(LYIPCCUT32585SoxPE2Tag) + " ppm";
            LYIPCCUT32586NoxValue = await getAsyncValueData(LYIPCCUT32586NoxPE2Tag) + " ppm";
            LYIPCCUT32587TEMPValue = await getAsyncValueData(LYIPCCUT32587TEMPPE2Tag) + " ℃";
            LYIPCCUT32588FLOWValue = await getAsyncValueData(LYIPCCUT32588FLOWPE2Tag) + " M/s";
            LYIPCCUT32589O2Value = await getAsyncValueData(LYIPCCUT32589O2PE2Tag) + " %";

            LYIPCCUT32584OPACITYCount = await getAsyncCountData(LYIPCCUT32584OPACITYPETag) + " 次";
            LYIPCCUT32585SoxCount = await getAsyncCountData(LYIPCCUT32585SoxPETag) + " 次";
            LYIPCCUT32586NoxCount = await getAsyncCountData(LYIPCCUT32586NoxPETag) + " 次";
            LYIPCCUT32587TEMPCount = await getAsyncCountData(LYIPCCUT32587TEMPPETag) + " 次";
            LYIPCCUT32588FLOWCount = await getAsyncCountData(LYIPCCUT32588FLOWPETag) + " 次";
            LYIPCCUT32589O2Count = await getAsyncCountData(LYIPCCUT32589O2PETag) + " 次";

            Task.WaitAll();
        }

        /// <summary>
        /// Timer-driven refresh of the CO pair, mirroring setAsyncData2 without the flag changes.
        /// </summary>
        private async Task reSetAsyncData2()
        {
            string LYIPCCUT32590COPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT3_2590_CO_PE\"} ]";
            string LYIPCCUT32590COValuerTag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_UT3_2590_CO_PE2\"} ]";

            LYIPCCUT32590COValue = await getAsyncValueData(LYIPCCUT32590COValuerTag) + " ppm";
            LYIPCCUT32590COCount = await getAsyncCountData(LYIPCCUT32590COPETag) + " 次";

            Task.WaitAll();
        }

        /// <summary>
        /// Two-step lookup: the tag path returns the point record, whose Links.Value URL then
        /// returns the current value. A numeric value is stored in Jarr1/Jarr2 and returned with
        /// two decimals; otherwise the value is an object whose Name is matched against a fixed
        /// list of state names and returned unchanged. A name outside that list returns the empty
        /// string and leaves Jarr2 as it was.
        /// </summary>
        private async Task<string> getAsyncValueData(string valueTag)
        {
            try
            {
                string Value = "";

                // An empty array makes paths[0] throw, which the catch below passes on to the
                // caller.
                List<PITag> paths = JsonConvert.DeserializeObject<List<PITag>>(valueTag);
                var path = paths[0];

                // The format string's escaped backslashes produce a path of the form \\server\tag
                // inside the query.
                var queryString = string.Format("https://pivision.example/piwebapi/points?path=\\\\{0}\\{1}", path.server, path.tag);
                // A new HttpClient is made per call and disposed when the block ends; both
                // requests of this call share it and its Basic authorization header.
                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", "BASIC_AUTH_CREDENTIALS_PLACEHOLDER");

                    //httpclient發出request這一個動作是非同步執行，所以要加上await讓它
                    HttpResponseMessage response = await client.GetAsync(queryString);
                    //如果這一行發生例外，表示對方網站有問題
                    response.EnsureSuccessStatusCode();
                    //取得json格式字串
                    string responseBody = await response.Content.ReadAsStringAsync();
                    //jsonobject格式
                    JObject Obj1 = JObject.Parse(responseBody);
                    //這個value的網址
                    string queryStringl2 = Obj1["Links"]["Value"].ToString();

                    // The second request follows the link taken from the first response; a
                    // non-success status throws HttpRequestException, as with the first request.
                    HttpResponseMessage response2 = await client.GetAsync(queryStringl2);
                    response2.EnsureSuccessStatusCode();
                    string responseBody2 = await response2.Content.ReadAsStringAsync();
                    JObject Obj2 = JObject.Parse(responseBody2);
                    Double d;
                    // TryParse on the token's text separates plain numbers from the object form:
                    // an object's text is JSON, which fails to parse and falls through to the Name
                    // checks. E.g. 12.3456 sets Jarr1 to 12.3456 and returns "12.35".
                    if (double.TryParse(Obj2["Value"].ToString(), out d))
                    {
                        Jarr1 = Convert.ToDouble(Obj2["Value"].Value<JValue>());
                        Jarr2 = Convert.ToString(Obj2["Timestamp"].Value<JValue>());
                        Value = Jarr1.ToString("0.00");
                    }
                    else if (Convert.ToString(Obj2["Value"]["Name"].Value<JValue>()) == "Bad")
                    {
                        Jarr2 = Convert.ToString(Obj2["Timestamp"].Value<JValue>());
                        Value = "Bad";
                    }
                    else if (Convert.ToString(Obj2["Value"]["Name"].Value<JValue>()) == "Scan Off")
                    {
                        Jarr2 = Convert.ToString(Obj2["Timestamp"].Value<JValue>());
                        Value = "Scan Off";
                    }
                    else if (Convert.ToString(Obj2["Value"]["Name"].Value<JValue>()) == "Configure")
                    {
                        Jarr2 = Convert.ToString(Obj2["Timestamp"].Value<JValue>());
                        Value = "Configure";
                    }
                    else if (Convert.ToString(Obj2["Value"]["Name"].Value<JValue>()) == "No Data")
                    {
                        Jarr2 = Convert.ToString(Obj2["Timestamp"].Value<JValue>());
                        Value = "No Data";
                    }
                    else if (Convert.ToString(Obj2["Value"]["Name"].Value<JValue>()) == "I/O Timeout")
                    {
                        Jarr2 = Convert.ToString(Obj2["Timestamp"].Value<JValue>());
                        Value = "I/O Timeout";
                    }
                    else if (Convert.ToString(Obj2["Value"]["Name"].Value<JValue>()) == "Failed")
                    {
                        Jarr2 = Convert.ToString(Obj2["Timestamp"].Value<JValue>());
                        Value = "Failed";
                    }
                    else if (Convert.ToString(Obj2["Value"]["Name"].Value<JValue>()) == "Error")
                    {
                        Jarr2 = Convert.ToString(Obj2["Timestamp"].Value<JValue>());
                        Value = "Error";
                    }
                    else if (Convert.ToString(Obj2["Value"]["Name"].Value<JValue>()) == "Intf Shut")
                    {
                        Jarr2 = Convert.ToString(Obj2["Timestamp"].Value<JValue>());
                        Value = "Intf Shut";
                    }
                    else if (Convert.ToString(Obj2["Value"]["Name"].Value<JValue>()) == "snapfix")
                    {
                        Jarr2 = Convert.ToString(Obj2["Timestamp"].Value<JValue>());
                        Value = "snapfix";
                    }
                    else if (Convert.ToString(Obj2["Value"]["Name"].Value<JValue>()) == "Pt Created")
                    {
                        Jarr2 = Convert.ToString(Obj2["Timestamp"].Value<JValue>());
                        // WebId comes from the first response, so this check keeps at most one "Pt
                        // Created" entry per point across repeated refreshes; new entries always
                        // get zero Count and ColumnSpan.
                        if (!valueData.Any(v => v.Value == "Pt Created" && v.WebID == Obj1["WebId"].ToString()))
                        {
                            valueData.Add(new LinkValue4 { Value = "Pt Created", Count = 0.00, ColumnSpan = 0, WebID = Obj1["WebId"].ToString() });
                        }
                        Value = "Pt Created";
                    }
                    else if (Convert.ToString(Obj2["Value"]["Name"].Value<JValue>()) == "Not Connect")
                    {
                        Jarr2 = Convert.ToString(Obj2["Timestamp"].Value<JValue>());
                        // Same rule as "Pt Created": one "Not Connect" entry per point WebId,
                        // added only on its first sighting.
                        if (!valueData.Any(v => v.Value == "Not Connect" && v.WebID == Obj1["WebId"].ToString()))
                        {
                            valueData.Add(new LinkValue4 { Value = "Not Connect", Count = 0.00, ColumnSpan = 0, WebID = Obj1["WebId"].ToString() });
                        }
                        Value = "Not Connect";
                    }
                    else if (Convert.ToString(Obj2["Value"]["Name"].Value<JValue>()) == "Arc Off-line")
                    {
                        Jarr2 = Convert.ToString(Obj2["Timestamp"].Value<JValue>());
                        Value = "Arc Off-line";
                    }
                    else if (Convert.ToString(Obj2["Value"]["Name"].Value<JValue>()) == "Comm Fail")
                    {
                        Jarr2 = Convert.ToString(Obj2["Timestamp"].Value<JValue>());
                        Value = "Comm Fail";
                    }
                    else if (Convert.ToString(Obj2["Value"]["Name"].Value<JValue>()) == "Bad Input")
                    {
                        Jarr2 = Convert.ToString(Obj2["Timestamp"].Value<JValue>());
                        Value = "Bad Input";
                    }
                    else if (Convert.ToString(Obj2["Value"]["Name"].Value<JValue>()) == "No Result")
                    {
                        Jarr2 = Convert.ToString(Obj2["Timestamp"].Value<JValue>());
                        Value = "No Result";
                    }
                    else if (Convert.ToString(Obj2["Value"]["Name"].Value<JValue>()) == "Shutdown")
                    {
                        Jarr2 = Convert.ToString(Obj2["Timestamp"].Value<JValue>());
                        Value = "Shutdown";
                    }
                    else if (Convert.ToString(Obj2["Value"]["Name"].Value<JValue>()) == "Calc Failed")
                    {
                        Jarr2 = Convert.ToString(Obj2["Timestamp"].Value<JValue>());
                        Value = "Calc Failed";
                    }
                }
                // Returns "" when Name matched none of the listed states.
                return Value;
            }
            catch (Exception e)
            {
                e.ToString();
                // A bare throw keeps the original stack, so the exception reaches the awaiting
                // load or refresh method and stops its remaining fetches.
                throw;
            }
        }
        
        /// <summary>
        /// Shares the first request with getAsyncValueData, then asks the point's Recorded link for
        /// a single item and returns that item's Value as text, with no state handling. Count
        /// starts as "0" but on a normal return it has always been overwritten, since every failure
        /// on the way throws.
        /// </summary>
        private async Task<string> getAsyncCountData(string valueTag)
        {
            string Count = "0";

            // There is no catch in this method, so an empty tag array or an HTTP failure goes
            // straight to the caller.
            List<PITag> paths = JsonConvert.DeserializeObject<List<PITag>>(valueTag);
            var path = paths[0];

            var queryString = string.Format("https://pivision.example/piwebapi/points?path=\\\\{0}\\{1}", path.server, path.tag);
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", "BASIC_AUTH_CREDENTIALS_PLACEHOLDER");

                //httpclient發出request這一個動作是非同步執行，所以要加上await讓它
                HttpResponseMessage response = await client.GetAsync(queryString);
                //如果這一行發生例外，表示對方網站有問題
                response.EnsureSuccessStatusCode();
                string responseBody = await response.Content.ReadAsStringAsync();
                JObject Obj1 = JObject.Parse(responseBody);

                // The Recorded link is turned into text and a reversed time range with
                // maxCount=1 is appended, so the newest value comes first. This assumes the link
                // has no query string of its own. For example, ".../recorded" becomes
                // ".../recorded?startTime=*&endTime=*-1d&maxCount=1".
                string COUNTqueryString = Obj1["Links"]["Recorded"] + "?startTime=*&endTime=*-1d&maxCount=1";

                // Reuses the same client and authorization header as the first request.
                HttpResponseMessage response3 = await client.GetAsync(COUNTqueryString);
                response3.EnsureSuccessStatusCode();
                string COUNTresponseBody = await response3.Content.ReadAsStringAsync();

                JObject COUNTObj = JObject.Parse(COUNTresponseBody);

                // Items[0] requires at least one recorded item in the requested range; an empty
                // Items array throws here instead of leaving "0".
                Count = Convert.ToString(COUNTObj["Items"][0]["Value"].Value<JValue>());
            }
            return Count;
        }


    }
}
