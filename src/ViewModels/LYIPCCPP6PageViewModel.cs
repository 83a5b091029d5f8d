/*
 * Backs a two-section monitoring page. Each section shows six entries, and each entry has a
 * reading and a 0/1 status fetched over HTTP by tag path. When the page is shown, setAsyncData1
 * fills the first section. A 30-second StoppableTimer then quietly refreshes whichever section the
 * IsPage1Running/IsPage2Running flags select, on the main thread. The two tap commands switch
 * those flags and run a full load of the chosen section, and a full load also drives the
 * IsRunning1/IsRunning2 busy flags. Every fetch goes through getAsyncValueData or
 * getAsyncCountData, which resolve a tag to its value link before reading it.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Xamarin.Forms;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

using lanlaLor.Models;

using Syncfusion.SfChart.XForms;

using Acr.UserDialogs;
using XFLib.Services;
using lanlaLor.Helpers;
using System.Linq;

namespace lanlaLor.ViewModels
{
    /// <summary>
    /// Prism calls OnNavigatedTo when the page is shown and OnNavigatedFrom when it is left. Those
    /// two hooks create, start and stop the refresh timer, so the timer's life follows the page's
    /// navigation events rather than the view model's lifetime.
    /// </summary>
    public class LYIPCCPP6PageViewModel : INotifyPropertyChanged, INavigationAware, INavigatedAware
    {
        /// <summary>
        /// Injected through the constructor and held for the life of the view model.
        /// </summary>
        readonly INavigationService navigationService;

        /// <summary>
        /// Raised only from SetProperty, once for each property whose value actually changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Shared setter for every bindable property. It writes the backing field and raises
        /// PropertyChanged with the caller's name, which CallerMemberName supplies, so each
        /// property setter passes only the field and the new value. The bool result reports whether
        /// anything changed.
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            // Equal values return early without an event. For the string readings this is value
            // equality, so a refresh that brings back the same "12.35 ppm" raises nothing. For the
            // collections, commands and timer it is reference equality, so only a new instance
            // counts as a change.
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;
            storage = value;
            // The null-conditional call lets the setter run before any view has subscribed, for
            // example while the constructor assigns the two commands.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }

        #region -----Property 綁定屬性 -----
        /// <summary>
        /// Holds one LinkValue4 per point WebId and state, for readings found in the "Pt Created"
        /// or "Not Connect" state; getAsyncValueData adds them. Nothing in this class removes
        /// entries. A point that recovers keeps its entry, and repeated refreshes only add pairs
        /// not seen before.
        /// </summary>
        private ObservableCollection<LinkValue4> _valueData = new ObservableCollection<LinkValue4>();
        public ObservableCollection<LinkValue4> valueData
        {
            get { return _valueData; }
            set { SetProperty(ref _valueData, value); }
        }

        /// <summary>
        /// Starts empty and is exposed for binding. Assigning a new collection raises
        /// PropertyChanged, while adds and removes are announced by the ObservableCollection
        /// itself.
        /// </summary>
        private ObservableCollection<LinkValue2> _countData = new ObservableCollection<LinkValue2>();
        public ObservableCollection<LinkValue2> countData
        {
            get { return _countData; }
            set { SetProperty(ref _countData, value); }
        }

        private string _aiTags;
        public string aiTags
        {
            get { return _aiTags; }
            set { SetProperty(ref _aiTags, value); }
        }

        private string _diTags;
        public string diTags
        {
            get { return _diTags; }
            set { SetProperty(ref _diTags, value); }
        }


        //PP6 1011線C3H6
        private string _LYIPCCPP61011C3H6Value;
        /// <summary>
        /// Each Value property holds the text from getAsyncValueData, with " ppm" appended by the
        /// loader. A reading of 12.3456 shows as "12.35 ppm" and a recognised state shows as, for
        /// example, "Bad ppm". A state name outside the known list leaves just " ppm". The entries
        /// from 1011 through 3401 are filled by the first-section loaders, and 3410 through 4401 by
        /// the second-section ones.
        /// </summary>
        public string LYIPCCPP61011C3H6Value
        {
            get { return _LYIPCCPP61011C3H6Value; }
            set { SetProperty(ref _LYIPCCPP61011C3H6Value, value); }
        }
        //PP6 1251線C2H4
        private string _LYIPCCPP61251C2H4Value;
        public string LYIPCCPP61251C2H4Value
        {
            get { return _LYIPCCPP61251C2H4Value; }
            set { SetProperty(ref _LYIPCCPP61251C2H4Value, value); }
        }
        //PP6 2872線C3H6
        private string _LYIPCCPP62872C3H6Value;
        public string LYIPCCPP62872C3H6Value
        {
            get { return _LYIPCCPP62872C3H6Value; }
            set { SetProperty(ref _LYIPCCPP62872C3H6Value, value); }
        }
        //PP6 3101線C2H4
        private string _LYIPCCPP63101C2H4Value;
        public string LYIPCCPP63101C2H4Value
        {
            get { return _LYIPCCPP63101C2H4Value; }
            set { SetProperty(ref _LYIPCCPP63101C2H4Value, value); }
        }
        //PP6 3102線C3H6
        private string _LYIPCCPP63102C3H6Value;
        public string LYIPCCPP63102C3H6Value
        {
            get { return _LYIPCCPP63102C3H6Value; }
            set { SetProperty(ref _LYIPCCPP63102C3H6Value, value); }
        }
        //PP6 3401線HC
        private string _LYIPCCPP63401HCValue;
        public string LYIPCCPP63401HCValue
        {
            get { return _LYIPCCPP63401HCValue; }
            set { SetProperty(ref _LYIPCCPP63401HCValue, value); }
        }
        //PP6 3410線HC
        private string _LYIPCCPP63410HCValue;
        public string LYIPCCPP63410HCValue
        {
            get { return _LYIPCCPP63410HCValue; }
            set { SetProperty(ref _LYIPCCPP63410HCValue, value); }
        }
        //PP6 3801線C3H6
        private string _LYIPCCPP63801C3H6Value;
        public string LYIPCCPP63801C3H6Value
        {
            get { return _LYIPCCPP63801C3H6Value; }
            set { SetProperty(ref _LYIPCCPP63801C3H6Value, value); }
        }
        //PP6 4001線C3H6
        private string _LYIPCCPP64001C3H6Value;
        public string LYIPCCPP64001C3H6Value
        {
            get { return _LYIPCCPP64001C3H6Value; }
            set { SetProperty(ref _LYIPCCPP64001C3H6Value, value); }
        }
        //PP6 4002線C3H6
        private string _LYIPCCPP64002C3H6Value;
        public string LYIPCCPP64002C3H6Value
        {
            get { return _LYIPCCPP64002C3H6Value; }
            set { SetProperty(ref _LYIPCCPP64002C3H6Value, value); }
        }
        //PP6 4101線C3H6
        private string _LYIPCCPP64101C3H6Value;
        public string LYIPCCPP64101C3H6Value
        {
            get { return _LYIPCCPP64101C3H6Value; }
            set { SetProperty(ref _LYIPCCPP64101C3H6Value, value); }
        }
        //PP6 4401線HC
        private string _LYIPCCPP64401HCValue;
        public string LYIPCCPP64401HCValue
        {
            get { return _LYIPCCPP64401HCValue; }
            set { SetProperty(ref _LYIPCCPP64401HCValue, value); }
        }

        //PP6 1011線C3H6
        private string _LYIPCCPP61011C3H6Count;
        /// <summary>
        /// Each Count property holds "0 次" or "1 次", because getAsyncCountData only returns "0" or
        /// "1" and the loader appends the suffix. As with the Value properties, 1011 to 3401 belong
        /// to the first section and 3410 to 4401 to the second.
        /// </summary>
        public string LYIPCCPP61011C3H6Count
        {
            get { return _LYIPCCPP61011C3H6Count; }
            set { SetProperty(ref _LYIPCCPP61011C3H6Count, value); }
        }
        //PP6 1251線C2H4
        private string _LYIPCCPP61251C2H4Count;
        public string LYIPCCPP61251C2H4Count
        {
            get { return _LYIPCCPP61251C2H4Count; }
            set { SetProperty(ref _LYIPCCPP61251C2H4Count, value); }
        }
        //PP6 2872線C3H6
        private string _LYIPCCPP62872C3H6Count;
        public string LYIPCCPP62872C3H6Count
        {
            get { return _LYIPCCPP62872C3H6Count; }
            set { SetProperty(ref _LYIPCCPP62872C3H6Count, value); }
        }
        //PP6 3101線C2H4
        private string _LYIPCCPP63101C2H4Count;
        public string LYIPCCPP63101C2H4Count
        {
            get { return _LYIPCCPP63101C2H4Count; }
            set { SetProperty(ref _LYIPCCPP63101C2H4Count, value); }
        }
        //PP6 3102線C3H6
        private string _LYIPCCPP63102C3H6Count;
        public string LYIPCCPP63102C3H6Count
        {
            get { return _LYIPCCPP63102C3H6Count; }
            set { SetProperty(ref _LYIPCCPP63102C3H6Count, value); }
        }
        //PP6 3401線HC
        private string _LYIPCCPP63401HCCount;
        public string LYIPCCPP63401HCCount
        {
            get { return _LYIPCCPP63401HCCount; }
            set { SetProperty(ref _LYIPCCPP63401HCCount, value); }
        }
        //PP6 3410線HC
        private string _LYIPCCPP63410HCCount;
        public string LYIPCCPP63410HCCount
        {
            get { return _LYIPCCPP63410HCCount; }
            set { SetProperty(ref _LYIPCCPP63410HCCount, value); }
        }
        //PP6 3801線C3H6
        private string _LYIPCCPP63801C3H6Count;
        public string LYIPCCPP63801C3H6Count
        {
            get { return _LYIPCCPP63801C3H6Count; }
            set { SetProperty(ref _LYIPCCPP63801C3H6Count, value); }
        }
        //PP6 4001線C3H6
        private string _LYIPCCPP64001C3H6Count;
        public string LYIPCCPP64001C3H6Count
        {
            get { return _LYIPCCPP64001C3H6Count; }
            set { SetProperty(ref _LYIPCCPP64001C3H6Count, value); }
        }
        //PP6 4002線C3H6
        private string _LYIPCCPP64002C3H6Count;
        public string LYIPCCPP64002C3H6Count
        {
            get { return _LYIPCCPP64002C3H6Count; }
            set { SetProperty(ref _LYIPCCPP64002C3H6Count, value); }
        }
        //PP6 4101線C3H6
        private string _LYIPCCPP64101C3H6Count;
        public string LYIPCCPP64101C3H6Count
        {
            get { return _LYIPCCPP64101C3H6Count; }
            set { SetProperty(ref _LYIPCCPP64101C3H6Count, value); }
        }
        //PP6 4401線HC
        private string _LYIPCCPP64401HCCount;
        public string LYIPCCPP64401HCCount
        {
            get { return _LYIPCCPP64401HCCount; }
            set { SetProperty(ref _LYIPCCPP64401HCCount, value); }
        }


        /// <summary>
        /// Assigned once in the constructor. It selects the first section and reloads it with the
        /// busy indicator shown.
        /// </summary>
        private DelegateCommand _Page1OpenTapCommand;
        public DelegateCommand Page1OpenTapCommand
        {
            get { return _Page1OpenTapCommand; }
            set { SetProperty(ref _Page1OpenTapCommand, value); }
        }

        /// <summary>
        /// Assigned once in the constructor; it is the same as the first command, for the second
        /// section.
        /// </summary>
        private DelegateCommand _Page2OpenTapCommand;
        public DelegateCommand Page2OpenTapCommand
        {
            get { return _Page2OpenTapCommand; }
            set { SetProperty(ref _Page2OpenTapCommand, value); }
        }



        /// <summary>
        /// Section selectors read by the refresh timer on every tick. Page 1 starts selected, so
        /// the first tick after navigation refreshes the section that OnNavigatedTo loaded. The tap
        /// commands always set the two flags to opposite values. If both were false, ticks would
        /// refresh nothing.
        /// </summary>
        private bool _IsPage1Running = true;
        public bool IsPage1Running
        {
            get { return _IsPage1Running; }
            set { SetProperty(ref _IsPage1Running, value); }
        }

        private bool _IsPage2Running = false;
        public bool IsPage2Running
        {
            get { return _IsPage2Running; }
            set { SetProperty(ref _IsPage2Running, value); }
        }

        /// <summary>
        /// Last numeric reading parsed by getAsyncValueData. Every value fetch shares and
        /// overwrites it, so after a full load it holds whichever tag was read last with a numeric
        /// result, not a per-entry value.
        /// </summary>
        private double _Jarr1;
        public double Jarr1
        {
            get { return _Jarr1; }
            set { SetProperty(ref _Jarr1, value); }
        }

        /// <summary>
        /// Timestamp text from the most recent value fetch, whether numeric or a state. Like Jarr1,
        /// each getAsyncValueData call overwrites it.
        /// </summary>
        private string _Jarr2;
        public string Jarr2
        {
            get { return _Jarr2; }
            set { SetProperty(ref _Jarr2, value); }
        }

        private string _Jarr3;
        public string Jarr3
        {
            get { return _Jarr3; }
            set { SetProperty(ref _Jarr3, value); }
        }

        private string _Jarr4;
        public string Jarr4
        {
            get { return _Jarr4; }
            set { SetProperty(ref _Jarr4, value); }
        }

        private double _Jarr5;
        public double Jarr5
        {
            get { return _Jarr5; }
            set { SetProperty(ref _Jarr5, value); }
        }

        private string _Jarr6;
        public string Jarr6
        {
            get { return _Jarr6; }
            set { SetProperty(ref _Jarr6, value); }
        }

        private string _Jarr7;
        public string Jarr7
        {
            get { return _Jarr7; }
            set { SetProperty(ref _Jarr7, value); }
        }

        private string _Jarr8;
        public string Jarr8
        {
            get { return _Jarr8; }
            set { SetProperty(ref _Jarr8, value); }
        }

        /// <summary>
        /// IsRunning1 drives both sections' busy indicators during a load; IsRunning2 is true after
        /// it. Only setAsyncData1 and setAsyncData2 change them; timer refreshes never do.
        /// </summary>
        private bool _IsRunning1;
        /// <summary>
        /// Both busy flags start false, so nothing reports busy until the first load begins in
        /// OnNavigatedTo.
        /// </summary>
        public bool IsRunning1
        {
            get { return _IsRunning1; }
            set { SetProperty(ref _IsRunning1, value); }
        }

        private bool _IsRunning2;
        public bool IsRunning2
        {
            get { return _IsRunning2; }
            set { SetProperty(ref _IsRunning2, value); }
        }

        /// <summary>
        /// Null until the first OnNavigatedTo creates it. Later visits reuse the same instance by
        /// stopping and restarting it. Its setter goes through SetProperty like the public
        /// properties, so assigning it also raises PropertyChanged.
        /// </summary>
        private StoppableTimer _timerScheduled;
        private StoppableTimer timerScheduled
        {
            get { return _timerScheduled; }
            set { SetProperty(ref _timerScheduled, value); }
        }
        #endregion




        #region -----Constructor 建構式 -----
        /// <summary>
        /// Only wires the two tap commands. No data is fetched until Prism calls OnNavigatedTo.
        /// </summary>
        public LYIPCCPP6PageViewModel(INavigationService navigationService)
        {
            this.navigationService = navigationService;


            // The section flags are switched before the load starts, so a timer tick that fires
            // during the load already targets the newly chosen section.
            Page1OpenTapCommand = new DelegateCommand(() =>
            {
                IsPage1Running = true;
                IsPage2Running = false;

                // The load is started and not awaited, so the command returns at once. The
                // callback given to OnFailure sets the same finished busy state that setAsyncData1
                // sets at its end. This keeps the indicator from staying on when a fetch throws
                // partway through.
                setAsyncData1().OnFailure(() => { IsRunning1 = false; IsRunning2 = true; });
            });

            // Mirrors the first command for the second group of six entries, flipping the section
            // flags the other way.
            Page2OpenTapCommand = new DelegateCommand(() =>
            {
                IsPage1Running = false;
                IsPage2Running = true;

                // Same start-without-awaiting pattern as the first command, with the same
                // busy-flag reset handed to OnFailure.
                setAsyncData2().OnFailure(() => { IsRunning1 = false; IsRunning2 = true; });
            });
        }
        #endregion

        /// <summary>
        /// Pauses the 30-second refresh while the page is not shown. It depends on OnNavigatedTo
        /// having run first, since that is where timerScheduled is created.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            timerScheduled.Stop();
        }


        /// <summary>
        /// Runs on each visit to the page. It always starts a full load of the first section,
        /// whichever section flag is currently set, and then starts or restarts the refresh timer.
        /// </summary>
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            //初始化時加載
            setAsyncData1().OnFailure(() => { IsRunning1 = false; IsRunning2 = true; });

            //設定30s定時查詢資料
            if (timerScheduled == null)
            {
                // On each 30-second tick the callback checks the section flags and queues one
                // quiet refresh of the selected section. The flags are read inside the callback,
                // not when the timer is created, so a section switched by a tap command is picked
                // up on the next tick.
                timerScheduled = new StoppableTimer(TimeSpan.FromSeconds(30), () =>
                {
                    // Page 1 is checked first. Because the tap commands never set both flags true,
                    // the else branch runs only when the second section is selected.
                    if (IsPage1Running)
                    {
                        // The refresh is queued on the main thread because it sets bound
                        // properties and may add to valueData, and bound views observe those
                        // changes.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // Nothing waits for this refresh to end. If one tick's requests are
                            // still running when the next tick fires, both refreshes write the
                            // same properties in whatever order their responses arrive.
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
                // Started here only when the timer is first created; the else branch handles later
                // visits.
                timerScheduled.Start();
            }
            else
            {
                // The existing instance is stopped and started again rather than replaced. Because
                // it is created only while null, each view model creates just one timer.
                timerScheduled.Stop();
                timerScheduled.Start();
            }

        }
        /// <summary>
        /// Left empty, so all loading happens after navigation, in OnNavigatedTo.
        /// </summary>
        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }


        /// <summary>
        /// Full load of the first section: the 1011, 1251, 2872, 3101, 3102 and 3401 entries. Each
        /// entry uses two tags on the same server. The one ending in PE2 feeds the Value property
        /// through getAsyncValueData, and the one ending in PE feeds the Count property through
        /// getAsyncCountData. The twelve fetches, two HTTP requests each, are awaited one after
        /// another. A slow request therefore delays every property after it, and an exception stops
        /// the load, leaving later properties at their previous text.
        /// </summary>
        private async Task setAsyncData1()
        {
            // Turns the busy state on (IsRunning1 true, IsRunning2 false). The end of this method,
            // or the callers' OnFailure callback, restores the opposite pair.
            IsRunning1 = true;
            IsRunning2 = false;

            //AI
            //PP6 1011線C3H6
            string LYIPCCPP61011C3H6PETag = "[ " +
                          "{ \"server\": \"LYRTPMS\"," +
                          "\"tag\": \"LY_PP6_1011_C3H6_PE\"}" +
                          " ]";
            //PP6 1251線C2H4
            string LYIPCCPP61251C2H4PETag = "[ " +
                          "{ \"server\": \"LYRTPMS\"," +
                          "\"tag\": \"LY_PP6_1251_C2H4_PE\"}" +
                          " ]";
            //PP6 2872線C3H6
            string LYIPCCPP62872C3H6PETag = "[ " +
                          "{ \"server\": \"LYRTPMS\"," +
                          "\"tag\": \"LY_PP6_2872_C3H6_PE\"}" +
                          " ]";
            //PP6 3101線C2H4
            string LYIPCCPP63101C2H4PETag = "[ " +
                          "{ \"server\": \"LYRTPMS\"," +
                          "\"tag\": \"LY_PP6_3101_C2H4_PE\"}" +
                          " ]";
            //PP6 3102線C3H6
            string LYIPCCPP63102C3H6PETag = "[ " +
                          "{ \"server\": \"LYRTPMS\"," +
                          "\"tag\": \"LY_PP6_3102_C3H6_PE\"}" +
                          " ]";
            //PP6 3401線HC
            string LYIPCCPP63401HCPETag = "[ " +
                          "{ \"server\": \"LYRTPMS\"," +
                          "\"tag\": \"LY_PP6_3401_HC_PE\"}" +
                          " ]";


            //AI
            //PP6 1011線C3H6
            string LYIPCCPP61011C3H6PE2Tag = "[ " +
                          "{ \"server\": \"LYRTPMS\"," +
                          "\"tag\": \"LY_PP6_1011_C3H6_PE2\"}" +
                          " ]";
            //PP6 1251線C2H4
            string LYIPCCPP61251C2H4PE2Tag = "[ " +
                          "{ \"server\": \"LYRTPMS\"," +
                          "\"tag\": \"LY_PP6_1251_C2H4_PE2\"}" +
                          " ]";
            //PP6 2872線C3H6
            string LYIPCCPP62872C3H6PE2Tag = "[ " +
                          "{ \"server\": \"LYRTPMS\"," +
                          "\"tag\": \"LY_PP6_2872_C3H6_PE2\"}" +
                          " ]";
            //PP6 3101線C2H4
            string LYIPCCPP63101C2H4PE2Tag = "[ " +
                          "{ \"server\": \"LYRTPMS\"," +
                          "\"tag\": \"LY_PP6_3101_C2H4_PE2\"}" +
                          " ]";
            //PP6 3102線C3H6
            string LYIPCCPP63102C3H6PE2Tag = "[ " +
                          "{ \"server\": \"LYRTPMS\"," +
                          "\"tag\": \"LY_PP6_3102_C3H6_PE2\"}" +
                          " ]";
            //PP6 3401線HC
            string LYIPCCPP63401HCPE2Tag = "[ " +
                          "{ \"server\": \"LYRTPMS\"," +
                          "\"tag\": \"LY_PP6_3401_HC_PE2\"}" +
                          " ]";

            //PP6 1011線C3H6
            LYIPCCPP61011C3H6Value = await getAsyncValueData(LYIPCCPP61011C3H6PE2Tag) + " ppm";
            //PP6 1251線C2H4
            LYIPCCPP61251C2H4Value = await getAsyncValueData(LYIPCCPP61251C2H4PE2Tag) + " ppm";
            //PP6 2872線C3H6
            LYIPCCPP62872C3H6Value = await getAsyncValueData(LYIPCCPP62872C3H6PE2Tag) + " ppm";
            //PP6 3101線C2H4
            LYIPCCPP63101C2H4Value = await getAsyncValueData(LYIPCCPP63101C2H4PE2Tag) + " ppm";
            //PP6 3102線C3H6
            LYIPCCPP63102C3H6Value = await getAsyncValueData(LYIPCCPP63102C3H6PE2Tag) + " ppm";
            //PP6 3401線HC
            LYIPCCPP63401HCValue = await getAsyncValueData(LYIPCCPP63401HCPE2Tag) + " ppm";


            //DI
            //PP6 1011線C3H6
            LYIPCCPP61011C3H6Count = await getAsyncCountData(LYIPCCPP61011C3H6PETag) + " 次";
            //PP6 1251線C2H4
            LYIPCCPP61251C2H4Count = await getAsyncCountData(LYIPCCPP61251C2H4PETag) + " 次";
            //PP6 2872線C3H6
            LYIPCCPP62872C3H6Count = await getAsyncCountData(LYIPCCPP62872C3H6PETag) + " 次";
            //PP6 3101線C2H4
            LYIPCCPP63101C2H4Count = await getAsyncCountData(LYIPCCPP63101C2H4PETag) + " 次";
            //PP6 3102線C3H6
            LYIPCCPP63102C3H6Count = await getAsyncCountData(LYIPCCPP63102C3H6PETag) + " 次";
            //PP6 3401線HC
            LYIPCCPP63401HCCount = await getAsyncCountData(LYIPCCPP63401HCPETag) + " 次";

            Task.WaitAll();
            // Reached only when every fetch above succeeded. A failure skips this reset, which is
            // why each caller supplies its own through OnFailure.
            IsRunning1 = false;
            IsRunning2 = true;
        }


        /// <summary>
        /// Full load of the second section: the 3410, 3801, 4001, 4002, 4101 and 4401 entries. PE2
        /// tags feed the Value properties and PE tags feed the Count properties, fetched in
        /// sequence exactly as in setAsyncData1.
        /// </summary>
        private async Task setAsyncData2()
        {
            // Both sections share IsRunning1 and IsRunning2, so a load of either section drives
            // the same busy indicator.
            IsRunning1 = true;
            IsRunning2 = false;

            //AI
            //PP6 3410線HC
            string LYIPCCPP63410HCPETag = "[ " +
                          "{ \"server\": \"LYRTPMS\"," +
                          "\"tag\": \"LY_PP6_3410_HC_PE\"}" +
                          " ]";
            //PP6 3801線C3H6
            string LYIPCCPP63801C3H6PETag = "[ " +
                          "{ \"server\": \"LYRTPMS\"," +
                          "\"tag\": \"LY_PP6_3801_C3H6_PE\"}" +
                          " ]";
            //PP6 4001線C3H6
            string LYIPCCPP64001C3H6PETag = "[ " +
                          "{ \"server\": \"LYRTPMS\"," +
                          "\"tag\": \"LY_PP6_4001_C3H6_PE\"}" +
                          " ]";
            //PP6 4002線C3H6
            string LYIPCCPP64002C3H6PETag = "[ " +
                          "{ \"server\": \"LYRTPMS\"," +
                          "\"tag\": \"LY_PP6_4002_C3H6_PE\"}" +
                          " ]";
            //PP6 4101線C3H6
            string LYIPCCPP64101C3H6PETag = "[ " +
                          "{ \"server\": \"LYRTPMS\"," +
                          "\"tag\": \"LY_PP6_4101_C3H6_PE\"}" +
                          " ]";
            //PP6 4401線HC
            string LYIPCCPP64401HCPETag = "[ " +
                          "{ \"server\": \"LYRTPMS\"," +
                          "\"tag\": \"LY_PP6_4401_HC_PE\"}" +
                          " ]";





            //AI
            //PP6 3410線HC
            string LYIPCCPP63410HCPE2Tag = "[ " +
                          "{ \"server\": \"LYRTPMS\"," +
                          "\"tag\": \"LY_PP6_3410_HC_PE2\"}" +
                          " ]";
            //PP6 3801線C3H6
            string LYIPCCPP63801C3H6PE2Tag = "[ " +
                          "{ \"server\": \"LYRTPMS\"," +
                          "\"tag\": \"LY_PP6_3801_C3H6_PE2\"}" +
                          " ]";
            //PP6 4001線C3H6
            string LYIPCCPP64001C3H6PE2Tag = "[ " +
                          "{ \"server\": \"LYRTPMS\"," +
                          "\"tag\": \"LY_PP6_4001_C3H6_PE2\"}" +
                          " ]";
            //PP6 4002線C3H6
            string LYIPCCPP64002C3H6PE2Tag = "[ " +
                          "{ \"server\": \"LYRTPMS\"," +
                          "\"tag\": \"LY_PP6_4002_C3H6_PE2\"}" +
                          " ]";
            //PP6 4101線C3H6
            string LYIPCCPP64101C3H6PE2Tag = "[ " +
                          "{ \"server\": \"LYRTPMS\"," +
                          "\"tag\": \"LY_PP6_4101_C3H6_PE2\"}" +
                          " ]";
            //PP6 4401線HC
            string LYIPCCPP64401HCPE2Tag = "[ " +
                          "{ \"server\": \"LYRTPMS\"," +
                          "\"tag\": \"LY_PP6_4401_HC_PE2\"}" +
                          " ]";



            //PP6 3410線HC
            LYIPCCPP63410HCValue = await getAsyncValueData(LYIPCCPP63410HCPE2Tag) + " ppm";
            //PP6 3801線C3H6
            LYIPCCPP63801C3H6Value = await getAsyncValueData(LYIPCCPP63801C3H6PE2Tag) + " ppm";
            //PP6 4001線C3H6
            LYIPCCPP64001C3H6Value = await getAsyncValueData(LYIPCCPP64001C3H6PE2Tag) + " ppm";
            //PP6 4002線C3H6
            LYIPCCPP64002C3H6Value = await getAsyncValueData(LYIPCCPP64002C3H6PE2Tag) + " ppm";
            //PP6 4101線C3H6
            LYIPCCPP64101C3H6Value = await getAsyncValueData(LYIPCCPP64101C3H6PE2Tag) + " ppm";
            //PP6 4401線HC
            LYIPCCPP64401HCValue = await getAsyncValueData(LYIPCCPP64401HCPE2Tag) + " ppm";


            //DI
            //PP6 3410線HC
            LYIPCCPP63410HCCount = await getAsyncCountData(LYIPCCPP63410HCPETag) + " 次";
            //PP6 3801線C3H6
            LYIPCCPP63801C3H6Count = await getAsyncCountData(LYIPCCPP63801C3H6PETag) + " 次";
            //PP6 4001線C3H6
            LYIPCCPP64001C3H6Count = await getAsyncCountData(LYIPCCPP64001C3H6PETag) + " 次";
            //PP6 4002線C3H6
            LYIPCCPP64002C3H6Count = await getAsyncCountData(LYIPCCPP64002C3H6PETag) + " 次";
            //PP6 4101線C3H6
            LYIPCCPP64101C3H6Count = await getAsyncCountData(LYIPCCPP64101C3H6PETag) + " 次";
            //PP6 4401線HC
            LYIPCCPP64401HCCount = await getAsyncCountData(LYIPCCPP64401HCPETag) + " 次";

            Task.WaitAll();
            // Reached only when all twelve fetches succeed. On failure, the callback passed to
            // OnFailure performs this reset instead.
            IsRunning1 = false;
            IsRunning2 = true;
        }


        /// <summary>
        /// Timer refresh of the first section. It uses the same tags and property updates as
        /// setAsyncData1 but leaves IsRunning1 and IsRunning2 untouched, so a periodic refresh
        /// shows no busy indicator. The timer starts it without awaiting, so if a fetch throws, the
        /// properties not yet reached keep their last text until the next tick.
        /// </summary>
        private async Task reSetAsyncData1()
        {
            //AI
            //PP6 1011線C3H6
            string LYIPCCPP61011C3H6PETag = "[ " +
                          "{ \"server\": \"LYRTPMS\"," +
                          "\"tag\": \"LY_PP6_1011_C3H6_PE\"}" +
                          " ]";
            //PP6 1251線C2H4
            string LYIPCCPP61251C2H4PETag = "[ " +
                          "{ \"server\": \"LYRTPMS\"," +
                          "\"tag\": \"LY_PP6_1251_C2H4_PE\"}" +
                          " ]";
            //PP6 2872線C3H6
            string LYIPCCPP62872C3H6PETag = "[ " +
                          "{ \"server\": \"LYRTPMS\"," +
                          "\"tag\": \"LY_PP6_2872_C3H6_PE\"}" +
                          " ]";
            //PP6 3101線C2H4
            string LYIPCCPP63101C2H4PETag = "[ " +
                          "{ \"server\": \"LYRTPMS\"," +
                          "\"tag\": \"LY_PP6_3101_C2H4_PE\"}" +
                          " ]";
            //PP6 3102線C3H6
            string LYIPCCPP63102C3H6PETag = "[ " +
                          "{ \"server\": \"LYRTPMS\"," +
                          "\"tag\": \"LY_PP6_3102_C3H6_PE\"}" +
                          " ]";
            //PP6 3401線HC
            string LYIPCCPP63401HCPETag = "[ " +
                          "{ \"server\": \"LYRTPMS\"," +
                          "\"tag\": \"LY_PP6_3401_HC_PE\"}" +
                          " ]";


            //AI
            //PP6 1011線C3H6
            string LYIPCCPP61011C3H6PE2Tag = "[ " +
                          "{ \"server\": \"LYRTPMS\"," +
                          "\"tag\": \"LY_PP6_1011_C3H6_PE2\"}" +
                          " ]";
            //PP6 1251線C2H4
            string LYIPCCPP61251C2H4PE2Tag = "[ " +
                          "{ \"server\": \"LYRTPMS\"," +
                          "\"tag\": \"LY_PP6_1251_C2H4_PE2\"}" +
                          " ]";
            //PP6 2872線C3H6
            string LYIPCCPP62872C3H6PE2Tag = "[ " +
                          "{ \"server\": \"LYRTPMS\"," +
                          "\"tag\": \"LY_PP6_2872_C3H6_PE2\"}" +
                          " ]";
            //PP6 3101線C2H4
            string LYIPCCPP63101C2H4PE2Tag = "[ " +
                          "{ \"server\": \"LYRTPMS\"," +
                          "\"tag\": \"LY_PP6_3101_C2H4_PE2\"}" +
                          " ]";
            //PP6 3102線C3H6
            string LYIPCCPP63102C3H6PE2Tag = "[ " +
                          "{ \"server\": \"LYRTPMS\"," +
                          "\"tag\": \"LY_PP6_3102_C3H6_PE2\"}" +
                          " ]";
            //PP6 3401線HC
            string LYIPCCPP63401HCPE2Tag = "[ " +
                          "{ \"server\": \"LYRTPMS\"," +
                          "\"tag\": \"LY_PP6_3401_HC_PE2\"}" +
                          " ]";

            //PP6 1011線C3H6
            LYIPCCPP61011C3H6Value = await getAsyncValueData(LYIPCCPP61011C3H6PE2Tag) + " ppm";
            //PP6 1251線C2H4
            LYIPCCPP61251C2H4Value = await getAsyncValueData(LYIPCCPP61251C2H4PE2Tag) + " ppm";
            //PP6 2872線C3H6
            LYIPCCPP62872C3H6Value = await getAsyncValueData(LYIPCCPP62872C3H6PE2Tag) + " ppm";
            //PP6 3101線C2H4
            LYIPCCPP63101C2H4Value = await getAsyncValueData(LYIPCCPP63101C2H4PE2Tag) + " ppm";
            //PP6 3102線C3H6
            LYIPCCPP63102C3H6Value = await getAsyncValueData(LYIPCCPP63102C3H6PE2Tag) + " ppm";
            //PP6 3401線HC
            LYIPCCPP63401HCValue = await getAsyncValueData(LYIPCCPP63401HCPE2Tag) + " ppm";


            //DI
            //PP6 1011線C3H6
            LYIPCCPP61011C3H6Count = await getAsyncCountData(LYIPCCPP61011C3H6PETag) + " 次";
            //PP6 1251線C2H4
            LYIPCCPP61251C2H4Count = await getAsyncCountData(LYIPCCPP61251C2H4PETag) + " 次";
            //PP6 2872線C3H6
            LYIPCCPP62872C3H6Count = await getAsyncCountData(LYIPCCPP62872C3H6PETag) + " 次";
            //PP6 3101線C2H4
            LYIPCCPP63101C2H4Count = await getAsyncCountData(LYIPCCPP63101C2H4PETag) + " 次";
            //PP6 3102線C3H6
            LYIPCCPP63102C3H6Count = await getAsyncCountData(LYIPCCPP63102C3H6PETag) + " 次";
            //PP6 3401線HC
            LYIPCCPP63401HCCount = await getAsyncCountData(LYIPCCPP63401HCPETag) + " 次";

            Task.WaitAll();
        }


        /// <summary>
        /// Timer refresh of the second section. It is the quiet counterpart of setAsyncData2, with
        /// the same tags and properties and no change to the busy flags.
        /// </summary>
        private async Task reSetAsyncData2()
        {
            //AI
            //PP6 3410線HC
            string LYIPCCPP63410HCPETag = "[ " +
                          "{ \"server\": \"LYRTPMS\"," +
                          "\"tag\": \"LY_PP6_3410_HC_PE\"}" +
                          " ]";
            //PP6 3801線C3H6
            string LYIPCCPP63801C3H6PETag = "[ " +
                          "{ \"server\": \"LYRTPMS\"," +
                          "\"tag\": \"LY_PP6_3801_C3H6_PE\"}" +
                          " ]";
            //PP6 4001線C3H6
            string LYIPCCPP64001C3H6PETag = "[ " +
                          "{ \"server\": \"LYRTPMS\"," +
                          "\"tag\": \"LY_PP6_4001_C3H6_PE\"}" +
                          " ]";
            //PP6 4002線C3H6
            string LYIPCCPP64002C3H6PETag = "[ " +
                          "{ \"server\": \"LYRTPMS\"," +
                          "\"tag\": \"LY_PP6_4002_C3H6_PE\"}" +
                          " ]";
            //PP6 4101線C3H6
            string LYIPCCPP64101C3H6PETag = "[ " +
                          "{ \"server\": \"LYRTPMS\"," +
                          "\"tag\": \"LY_PP6_4101_C3H6_PE\"}" +
                          " ]";
            //PP6 4401線HC
            string LYIPCCPP64401HCPETag = "[ " +
                          "{ \"server\": \"LYRTPMS\"," +
                          "\"tag\": \"LY_PP6_4401_HC_PE\"}" +
                          " ]";




            //AI
            //PP6 3410線HC
            string LYIPCCPP63410HCPE2Tag = "[ " +
                          "{ \"server\": \"LYRTPMS\"," +
                          "\"tag\": \"LY_PP6_3410_HC_PE2\"}" +
                          " ]";
            //PP6 3801線C3H6
            string LYIPCCPP63801C3H6PE2Tag = "[ " +
                          "{ \"server\": \"LYRTPMS\"," +
                          "\"tag\": \"LY_PP6_3801_C3H6_PE2\"}" +
                          " ]";
            //PP6 4001線C3H6
            string LYIPCCPP64001C3H6PE2Tag = "[ " +
                          "{ \"server\": \"LYRTPMS\"," +
                          "\"tag\": \"LY_PP6_4001_C3H6_PE2\"}" +
                          " ]";
            //PP6 4002線C3H6
            string LYIPCCPP64002C3H6PE2Tag = "[ " +
                          "{ \"server\": \"LYRTPMS\"," +
                          "\"tag\": \"LY_PP6_4002_C3H6_PE2\"}" +
                          " ]";
            //PP6 4101線C3H6
            string LYIPCCPP64101C3H6PE2Tag = "[ " +
                          "{ \"server\": \"LYRTPMS\"," +
                          "\"tag\": \"LY_PP6_4101_C3H6_PE2\"}" +
                          " ]";
            //PP6 4401線HC
            string LYIPCCPP64401HCPE2Tag = "[ " +
                          "{ \"server\": \"LYRTPMS\"," +
                          "\"tag\": \"LY_PP6_4401_HC_PE2\"}" +
                          " ]";



            //PP6 3410線HC
            LYIPCCPP63410HCValue = await getAsyncValueData(LYIPCCPP63410HCPE2Tag) + " ppm";
            //PP6 3801線C3H6
            LYIPCCPP63801C3H6Value = await getAsyncValueData(LYIPCCPP63801C3H6PE2Tag) + " ppm";
            //PP6 4001線C3H6
            LYIPCCPP64001C3H6Value = await getAsyncValueData(LYIPCCPP64001C3H6PE2Tag) + " ppm";
            //PP6 4002線C3H6
            LYIPCCPP64002C3H6Value = await getAsyncValueData(LYIPCCPP64002C3H6PE2Tag) + " ppm";
            //PP6 4101線C3H6
            LYIPCCPP64101C3H6Value = await getAsyncValueData(LYIPCCPP64101C3H6PE2Tag) + " ppm";
            //PP6 4401線HC
            LYIPCCPP64401HCValue = await getAsyncValueData(LYIPCCPP64401HCPE2Tag) + " ppm";


            //DI
            //PP6 3410線HC
            LYIPCCPP63410HCCount = await getAsyncCountData(LYIPCCPP63410HCPETag) + " 次";
            //PP6 3801線C3H6
            LYIPCCPP63801C3H6Count = await getAsyncCountData(LYIPCCPP63801C3H6PETag) + " 次";
            //PP6 4001線C3H6
            LYIPCCPP64001C3H6Count = await getAsyncCountData(LYIPCCPP64001C3H6PETag) + " 次";
            //PP6 4002線C3H6
            LYIPCCPP64002C3H6Count = await getAsyncCountData(LYIPCCPP64002C3H6PETag) + " 次";
            //PP6 4101線C3H6
            LYIPCCPP64101C3H6Count = await getAsyncCountData(LYIPCCPP64101C3H6PETag) + " 次";
            //PP6 4401線HC
            LYIPCCPP64401HCCount = await getAsyncCountData(LYIPCCPP64401HCPETag) + " 次";

            Task.WaitAll();
        }


        //取得AI類標籤
        private async Task<string> getAsyncValueData(string valueTag)
        {
            // Reads one tag's current value and returns display text without a unit. The text is a
            // number formatted to two decimals, a state name, or an empty string when the state
            // name is not among the branches below.
            try
            {
                // Stays empty unless the numeric test or one of the state-name branches below
                // matches.
                string value = "";
                // valueTag is a JSON array of objects with server and tag fields, and only the
                // first element is used. An empty array fails on the index that follows, and the
                // catch below rethrows that exception to the loader.
                var bads = JsonConvert.DeserializeObject<List<PITag>>(valueTag);
                PITag badfirst = bads[0];

                // A new client is created for each call. The authorization header set below
                // applies to both requests sent through it.
                using (HttpClient client = new HttpClient())
                {
                    // The non-verbatim format string yields two backslashes, the server, one
                    // backslash, then the tag. For server LYRTPMS and tag LY_PP6_1011_C3H6_PE2 the
                    // query becomes path=\\LYRTPMS\LY_PP6_1011_C3H6_PE2.
                    string getTagWebIdUrl = String.Format("https://piserver.example/piwebapi/points?path=\\\\{0}\\{1}", badfirst.server, badfirst.tag);

                    // Basic authorization is placed on the client's default headers, so the
                    // follow-up request to the value link carries it too.
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", "<BASIC_AUTH_CREDENTIALS>");

                    HttpResponseMessage response = await client.GetAsync(getTagWebIdUrl);
                    // A non-success status, such as an unknown path, becomes an
                    // HttpRequestException here. The catch below rethrows it, and the loader stops
                    // at this tag.
                    response.EnsureSuccessStatusCode();
                    string responseBody = await response.Content.ReadAsStringAsync();

                    JObject Obj1 = JObject.Parse(responseBody);
                    // The first response describes the point. Its Links.Value entry is the
                    // absolute URL of the current value, which the second request fetches. A
                    // response without Links or Value makes this indexer chain throw.
                    string url2 = Obj1["Links"]["Value"].ToString();

                    // The second request reuses the same client and header, and its status is
                    // checked the same way.
                    HttpResponseMessage response2 = await client.GetAsync(url2);
                    response2.EnsureSuccessStatusCode();
                    string responseBody2 = await response2.Content.ReadAsStringAsync();

                    // The second response carries the reading under Value and its time under
                    // Timestamp.
                    JObject Obj = JObject.Parse(responseBody2);

                    double dvalue;
                    // A Value whose text parses as a double is a plain reading. Otherwise Value is
                    // treated as an object whose Name holds a state, and that name is compared in
                    // order against the names in the branches below.
                    if (Double.TryParse(Obj["Value"].ToString(), out dvalue))
                    {
                        // Stores the reading in Jarr1 and its timestamp in Jarr2 for binding.
                        Jarr1 = Convert.ToDouble(Obj["Value"].Value<JValue>());
                        Jarr2 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                        // Formats with two decimals and rounding, so 12.3456 becomes "12.35" and 7
                        // becomes "7.00".
                        value = Jarr1.ToString("0.00");
                    }
                    else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Bad")
                    {
                        Jarr2 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                        // Each state branch records the timestamp and returns the state name
                        // itself as the display text. A name that matches no branch falls through
                        // with value still empty.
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
                        // Only the Pt Created and Not Connect states add to valueData. The Any
                        // check on state and on the WebId from the first response keeps one entry
                        // per point and state across repeated refreshes.
                        if (!valueData.Any(v => v.Value == "Pt Created" && v.WebID == Obj1["WebId"].ToString()))
                        {
                            // Count and ColumnSpan are fixed at 0. The entry records only which
                            // state was seen and for which point WebId.
                            valueData.Add(new LinkValue4 { Value = "Pt Created", Count = 0, ColumnSpan = 0, WebID = Obj1["WebId"].ToString() });
                        }
                        value = "Pt Created";
                    }
                    else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Not Connect")
                    {
                        Jarr2 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                        if (!valueData.Any(v => v.Value == "Not Connect" && v.WebID == Obj1["WebId"].ToString()))
                        {
                            valueData.Add(new LinkValue4 { Value = "Not Connect", Count = 0, ColumnSpan = 0, WebID = Obj1["WebId"].ToString() });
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
                    };
                }
                // Returned without a unit; the loaders append " ppm".
                return value;
            }
            catch (Exception ex)
            {
                ex.ToString();
                // A bare throw rethrows with the original stack trace, so the calling loader stops
                // at this tag and the exception reaches whoever awaits that loader.
                throw;
            }

        }


        //取得DI類標籤
        private async Task<string> getAsyncCountData(string valueTag)
        {
            // Reads one status tag and returns "1" or "0". Any other state value leaves this
            // default of "0". There is no catch block, so HTTP and parsing exceptions propagate
            // straight to the loader.
            string value = "0";
            // Uses the same JSON array format and first-element rule as getAsyncValueData. An
            // empty array fails on the index that follows.
            List<PITag> dis = JsonConvert.DeserializeObject<List<PITag>>(valueTag);
            PITag difirst = dis[0];

            using (HttpClient client = new HttpClient())
            {
                //先讀取List2，尋找標籤的webid
                string getTagWebIdUrl = String.Format("https://piserver.example/piwebapi/points?path=\\\\{0}\\{1}", difirst.server, difirst.tag);

                // As in getAsyncValueData, the header on the client covers both requests.
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", "<BASIC_AUTH_CREDENTIALS>");

                HttpResponseMessage response = await client.GetAsync(getTagWebIdUrl);
                response.EnsureSuccessStatusCode();
                string responseBody = await response.Content.ReadAsStringAsync();

                JObject Obj1 = JObject.Parse(responseBody);
                // Same two-step lookup as getAsyncValueData: the point's Links.Value URL is
                // fetched to get the current value.
                string url2 = Obj1["Links"]["Value"].ToString();

                HttpResponseMessage response2 = await client.GetAsync(url2);
                response2.EnsureSuccessStatusCode();
                string responseBody2 = await response2.Content.ReadAsStringAsync();

                JObject Obj = JObject.Parse(responseBody2);

                // Here Value is expected to be an object whose own Value field holds the state,
                // and its string form is compared with "1" and "0". A nested Value of 1 yields
                // "1", which the loader shows as "1 次". A nested Value of 2 matches neither test
                // and leaves the default "0".
                if (Convert.ToString(Obj["Value"]["Value"].Value<JValue>()) == "1")
                {
                    value = "1";
                }
                else if (Convert.ToString(Obj["Value"]["Value"].Value<JValue>()) == "0")
                {
                    value = "0";
                }
            }
            // The result is always "0" or "1"; the loader appends " 次".
            return value;
        }
    }
}
