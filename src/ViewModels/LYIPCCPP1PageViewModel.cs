/*
 * Fetches readings for a fixed set of tags over HTTP and stores them as display strings, with the
 * tags split into a six-tag group and a five-tag group. Each tag yields a current value with "
 * ppm" appended and a recorded-data count with " 次" appended. OnNavigatedTo loads the first group
 * and starts a 30-second timer. Each tick checks IsPage1Running and IsPage2Running and reloads the
 * matching group on the main thread, and the two tap commands switch those flags. Every value
 * lookup overwrites the shared Jarr1 and Jarr2, and some lookups append to valueData.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Collections.ObjectModel;//ObservableCollection
using System.Linq;
using Newtonsoft;
using Newtonsoft.Json;
using XFLib.Services;
using Prism.Navigation;
using System.ComponentModel;
using lanlaLor.Models;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using lanlaLor.Helpers;

namespace lanlaLor.ViewModels
{
    /// <summary>
    /// Exposes change notification for data binding, and implements Prism's INavigationAware so
    /// that arriving at the page starts loading and the timer, and leaving it stops the timer.
    /// </summary>
    public class LYIPCCPP1PageViewModel : INotifyPropertyChanged, INavigationAware
    {
        public event PropertyChangedEventHandler PropertyChanged;//3.2.8.0

        /// <summary>
        /// The null-conditional call skips raising the event when nothing is subscribed, so setters
        /// can call this before any binding exists.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private readonly INavigationService navigationService;
        /// <summary>
        /// The navigation service is only stored here; the constructor's real work is building the
        /// two commands that switch between the tag groups.
        /// </summary>
        public LYIPCCPP1PageViewModel(INavigationService navigationService)
        {
            this.navigationService = navigationService;//5.+
            // The page flags are set before the load starts, so a timer tick during or after this
            // load already refreshes group one. The returned task is not awaited, so the command
            // returns at once. The callback given to OnFailure sets the same idle pair of busy
            // flags that a successful load ends with.
            Page1OpenTapCommand = new DelegateCommand((() =>
            {
                IsPage1Running = true;
                IsPage2Running = false;
                setAsyncData1().OnFailure(() => { IsRunning1 = false; IsRunning2 = true; });
            }));
            // Mirrors the first command for group two. Because IsPage1Running becomes false, the
            // timer's first branch is skipped and its second branch refreshes group two.
            Page2OpenTapCommand = new DelegateCommand((() =>
            {
                IsPage1Running = false;
                IsPage2Running = true;
                setAsyncData2().OnFailure(() => { IsRunning1 = false; IsRunning2 = true; });
            }));
        }

        //3.2.8.0
        public ObservableCollection<LinkValue4> valueData { get; set; } = new ObservableCollection<LinkValue4>();
        //3.2.8.0
        public ObservableCollection<LinkValue2> countData { get; set; } = new ObservableCollection<LinkValue2>();
        //3.2.8.0
        public string aiTags { get; set; }
        //3.2.8.0
        public string diTags { get; set; }
        //3.2.8.0
        public string LYIPCCPP13301HCLValue { get; set; }
        //3.2.8.0
        public string LYIPCCPP13302CL2Value { get; set; }
        //3.2.8.0
        public string LYIPCCPP13303CL2Value { get; set; }
        //3.2.8.0
        public string LYIPCCPP13304HCLValue { get; set; }
        //3.2.8.0
        public string LYIPCCPP13305HCLValue { get; set; }
        //3.2.8.0
        public string LYIPCCPP13306NH3Value { get; set; }
        //3.2.8.0
        public string LYIPCCPP13307NH3Value { get; set; }
        //3.2.8.0
        public string LYIPCCPP13308NH3Value { get; set; }
        //3.2.8.0
        public string LYIPCCPP13309CL2Value { get; set; }
        //3.2.8.0
        public string LYIPCCPP13310NH3Value { get; set; }
        //3.2.8.0
        public string LYIPCCPP13311NH3Value { get; set; }
        //3.2.8.0
        public string LYIPCCPP13301HCLCount { get; set; }
        //3.2.8.0
        public string LYIPCCPP13302CL2Count { get; set; }
        //3.2.8.0
        public string LYIPCCPP13303CL2Count { get; set; }
        //3.2.8.0
        public string LYIPCCPP13304HCLCount { get; set; }
        //3.2.8.0
        public string LYIPCCPP13305HCLCount { get; set; }
        //3.2.8.0
        public string LYIPCCPP13306NH3Count { get; set; }
        //3.2.8.0
        public string LYIPCCPP13307NH3Count { get; set; }
        //3.2.8.0
        public string LYIPCCPP13308NH3Count { get; set; }
        //3.2.8.0
        public string LYIPCCPP13309CL2Count { get; set; }
        //3.2.8.0
        public string LYIPCCPP13310NH3Count { get; set; }
        //3.2.8.0
        public string LYIPCCPP13311NH3Count { get; set; }

        //13.自動更新視圖檢視屬性 2.定义改变事件EventTapCommand引发事件时执行的委托DelegateCommand。
        //1.3.2.2      
        //5.0 
        public DelegateCommand Page1OpenTapCommand { get; set; }
        public DelegateCommand Page2OpenTapCommand { get; set; }
        //5.1
        private bool isPage1Running = true;
        /// <summary>
        /// Starts true, so the timer refreshes group one before any tap. Only the two commands
        /// change the page flags, and they always set them as an opposite pair.
        /// </summary>
        public bool IsPage1Running
        {
            get
            {
                return isPage1Running;
            }
            set
            {
                // The equality guard raises PropertyChanged only on a real change; setting true on
                // a property that is already true notifies nothing.
                if (isPage1Running == value)
                {
                    return;
                }
                isPage1Running = value;
                OnPropertyChanged(nameof(IsPage1Running));
            }
        }
        /// <summary>
        /// Its backing field, declared below, starts false, which matches group one being the
        /// initial page.
        /// </summary>
        public bool IsPage2Running
        {
            get
            {
                return isPage2Running;
            }
            set
            {
                if (isPage2Running == value)
                {
                    return;
                }
                isPage2Running = value;
                OnPropertyChanged(nameof(IsPage2Running));
            }
        }
        private bool isPage2Running = false;
        //5.2
        public double Jarr1
        {
            get
            {
                return jarr1;
            }
            set
            {
                // The comparison uses ==, and NaN never equals itself, so assigning NaN twice
                // raises PropertyChanged both times.
                if (jarr1 == value)
                {
                    return;
                }
                jarr1 = value;
                OnPropertyChanged(nameof(Jarr1));
            }
        }
        private double jarr1;
        /// <summary>
        /// Holds the Timestamp text of the most recent value lookup that reached a numeric or
        /// named-state branch. Lookups run one after another, so after a full load it reflects the
        /// last one that set it.
        /// </summary>
        public string Jarr2
        {
            get
            {
                return jarr2;
            }
            set
            {
                // The ordinal comparison means a change that only differs in letter case still
                // counts as a change and notifies.
                if (string.Equals(jarr2, value, StringComparison.Ordinal))
                {
                    return;
                }
                jarr2 = value;
                OnPropertyChanged(nameof(Jarr2));
            }
        }
        private string jarr2;
        public string Jarr3
        {
            get
            {
                return jarr3;
            }
            set
            {
                if (string.Equals(jarr3, value, StringComparison.Ordinal))
                {
                    return;
                }
                jarr3 = value;
                OnPropertyChanged(nameof(Jarr3));
            }
        }
        private string jarr3;
        public string Jarr4
        {
            get
            {
                return jarr4;
            }
            set
            {
                if (string.Equals(jarr4, value, StringComparison.Ordinal))
                {
                    return;
                }
                jarr4 = value;
                OnPropertyChanged(nameof(Jarr4));
            }
        }
        private string jarr4;
        public double Jarr5
        {
            get
            {
                return jarr5;
            }
            set
            {
                if (jarr5 == value)
                {
                    return;
                }
                jarr5 = value;
                OnPropertyChanged(nameof(Jarr5));
            }
        }
        private double jarr5;
        public string Jarr6
        {
            get
            {
                return jarr6;
            }
            set
            {
                if (string.Equals(jarr6, value, StringComparison.Ordinal))
                {
                    return;
                }
                jarr6 = value;
                OnPropertyChanged(nameof(Jarr6));
            }
        }
        private string jarr6;
        public string Jarr7
        {
            get
            {
                return jarr7;
            }
            set
            {
                if (string.Equals(jarr7, value, StringComparison.Ordinal))
                {
                    return;
                }
                jarr7 = value;
                OnPropertyChanged(nameof(Jarr7));
            }
        }
        private string jarr7;
        public string Jarr8
        {
            get
            {
                return jarr8;
            }
            set
            {
                if (string.Equals(jarr8, value, StringComparison.Ordinal))
                {
                    return;
                }
                jarr8 = value;
                OnPropertyChanged(nameof(Jarr8));
            }
        }
        private string jarr8;

        //1.3.2.7.2 为IsRunning加上OnPropertyChanged，在活动指示器属性中可以加入IsRunning="True"
        public bool IsRunning1
        {
            get
            {
                return isRunning1;
            }
            set
            {
                // setAsyncData1, setAsyncData2 and the failure callbacks always set IsRunning1 and
                // IsRunning2 as an opposite pair: true and false while loading, false and true
                // afterwards.
                if (isRunning1 == value)
                {
                    return;
                }
                isRunning1 = value;
                OnPropertyChanged(nameof(IsRunning1));
            }
        }
        public bool IsRunning2
        {
            get
            {
                return isRunning2;
            }
            set
            {
                if (isRunning2 == value)
                {
                    return;
                }
                isRunning2 = value;
                OnPropertyChanged(nameof(IsRunning2));
            }
        }
        /// <summary>
        /// Both default to false, so neither indicator state is set until the first load begins.
        /// </summary>
        bool isRunning1;
        bool isRunning2;
        //8.計時器，使用XFLib.Services中標準計時器類。
        //8.1設定計時器屬性 用于實現定時操作功能STImer
        private StoppableTimer timerScheduled   
        {
            get => this.scheduledTimer;
            set
            {
                // object.Equals treats the same instance, or null against null, as unchanged, so
                // those assignments raise no notification.
                if (object.Equals(this.scheduledTimer, value)) return;
                this.scheduledTimer = value;
                OnPropertyChanged(nameof(timerScheduled));
            }
        }
        /// <summary>
        /// Created on the first OnNavigatedTo and reused on every later arrival.
        /// </summary>
        private StoppableTimer scheduledTimer;

      
        /// <summary>
        /// 11.OnNavigatedFrom的作用在於當離開目前的Page時，將執行緒給停止，
        /// 因為我們不期望它在后台才執行緒運行着
        /// </summary> 
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Expects OnNavigatedTo to have run first, because the timer is only created there;
            // before that, timerScheduled is null and this call throws a NullReferenceException.
            timerScheduled.Stop();//1.5.5 計時器方法放這里才不會重複觸發事件
        }
        /// <summary>
        /// 初期觸發
        /// </summary> 
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // Every arrival reloads group one with the busy flags, whatever the page flags
            // currently say. The task is not awaited, so the timer is set up while the requests
            // are still in flight.
            setAsyncData1().OnFailure(() => { IsRunning1 = false; IsRunning2 = true; });//定時更新數據
            // Only the first navigation builds the timer; later arrivals take the else branch and
            // restart the existing one.
            if (timerScheduled == null)
            {
                // The interval is 30 seconds. The callback only picks a group; the actual requests
                // run after being queued onto the main thread.
                timerScheduled = new StoppableTimer(
                    TimeSpan.FromSeconds(30),
                    () =>
                    {                        
                        // IsPage1Running is checked first, so if both flags were ever true, only
                        // group one would refresh. If both are false, the tick does nothing.
                        if (IsPage1Running)
                        {
                            // BeginInvokeOnMainThread runs the refresh on the UI thread, so the
                            // property assignments and any valueData.Add happen there. The
                            // returned task is discarded. If the refresh throws, properties
                            // assigned before the failure keep their new strings and the rest keep
                            // their old ones.
                            Xamarin.Forms.Device.BeginInvokeOnMainThread
                            (() => {
                                reSetAsyncData1();
                            });  
                        }
                        else if(IsPage2Running)
                        {
                            Xamarin.Forms.Device.BeginInvokeOnMainThread
                            (() => {
                                reSetAsyncData2();
                            });                            
                        }  
                  }
                );
                // The timer is started only after it has been assigned, so the callback can rely
                // on timerScheduled being set.
                timerScheduled.Start();
            }
            else
            {
                //如果計時器已存在，則直接Stop后Start，重设每30秒钟执行一次。必须使用
                timerScheduled.Stop();
                timerScheduled.Start();
            }
        }
        /// <summary>
        /// Left empty: nothing is prepared before arrival, and all loading starts in OnNavigatedTo.
        /// </summary>
        public void OnNavigatingTo(INavigationParameters parameters)
        {

        }  
        
        /// <summary>
        /// A full load of group one with the busy indicator. The flags are flipped before the first
        /// request, so a bound indicator shows for the whole sequence of awaits.
        /// </summary>
        async Task setAsyncData1()
        {
            IsRunning1 = true;
            IsRunning2 = false;

    //Tpua Tag
            string LYIPCCPP13301HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3301_HCL_PE\"} ]";
            // Each tag string is a one-element JSON array holding an object with server and tag.
            // The getAsync methods read only element 0. The PE tags feed the counts and the PE2
            // tags feed the values.
            string LYIPCCPP13302CL2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3302_CL2_PE\"} ]";
            string LYIPCCPP13303CL2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3303_CL2_PE\"} ]";
            string LYIPCCPP13304HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3304_HCL_PE\"} ]";
            string LYIPCCPP13305HCLPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3305_HCL_PE\"} ]";
            string LYIPCCPP13306NH3PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3306_NH3_PE\"} ]";

            // The PE2 variants are used for the current values and are assigned first, below.
            string LYIPCCPP13301HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3301_HCL_PE2\"} ]";
            string LYIPCCPP13302CL2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3302_CL2_PE2\"} ]";
            string LYIPCCPP13303CL2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3303_CL2_PE2\"} ]";
            string LYIPCCPP13304HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3304_HCL_PE2\"} ]";
            string LYIPCCPP13305HCLPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3305_HCL_PE2\"} ]";
            string LYIPCCPP13306NH3PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3306_NH3_PE2\"} ]";

            // Each request is awaited in turn, values first and then counts. Page 1 makes 12
            // lookups of two requests each, 24 in all. If any request throws, the remaining
            // assignments are skipped and the caller's OnFailure step resets the busy flags.
            LYIPCCPP13301HCLValue = await getAsyncValueData(LYIPCCPP13301HCLPE2Tag) + " ppm";
            // The suffix is appended to whatever the lookup returns. For example, 3.14159 becomes
            // "3.14 ppm", a "Bad" state becomes "Bad ppm", and an unmatched state returns an empty
            // string, giving " ppm".
            LYIPCCPP13302CL2Value = await getAsyncValueData(LYIPCCPP13302CL2PE2Tag) + " ppm";
            LYIPCCPP13303CL2Value = await getAsyncValueData(LYIPCCPP13303CL2PE2Tag) + " ppm";
            LYIPCCPP13304HCLValue = await getAsyncValueData(LYIPCCPP13304HCLPE2Tag) + " ppm";
            LYIPCCPP13305HCLValue = await getAsyncValueData(LYIPCCPP13305HCLPE2Tag) + " ppm";
            LYIPCCPP13306NH3Value = await getAsyncValueData(LYIPCCPP13306NH3PE2Tag) + " ppm";

            // The count suffix works the same way: a Count of 17 gives "17 次".
            LYIPCCPP13301HCLCount = await getAsyncCountData(LYIPCCPP13301HCLPETag) + " 次";
            LYIPCCPP13302CL2Count = await getAsyncCountData(LYIPCCPP13302CL2PETag) + " 次";
            LYIPCCPP13303CL2Count = await getAsyncCountData(LYIPCCPP13303CL2PETag) + " 次";
            LYIPCCPP13304HCLCount = await getAsyncCountData(LYIPCCPP13304HCLPETag) + " 次";
            LYIPCCPP13305HCLCount = await getAsyncCountData(LYIPCCPP13305HCLPETag) + " 次";
            LYIPCCPP13306NH3Count =await getAsyncCountData(LYIPCCPP13306NH3PETag) + " 次";

            Task.WaitAll();
            // This line is reached only when all twelve lookups complete; any throw skips it, and
            // the caller's callback sets the same pair instead.
            IsRunning1 = false;
            IsRunning2 = true;
        }
                
        /// <summary>
        /// Same pattern as setAsyncData1 for the five tags of group two: ten lookups, each making
        /// two requests, so twenty requests awaited one after another.
        /// </summary>
        async Task setAsyncData2()
        {
            IsRunning1 = true;
            IsRunning2 = false;

    //Tpua Tag
            string LYIPCCPP13307NH3PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3307_NH3_PE\"} ]";
            // Group two's PE tags feed its counts, as in group one.
            string LYIPCCPP13308NH3PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3308_NH3_PE\"} ]";
            string LYIPCCPP13309CL2PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3309_CL2_PE\"} ]";
            string LYIPCCPP13310NH3PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3310_NH3_PE\"} ]";
            string LYIPCCPP13311NH3PETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3311_NH3_PE\"} ]";

            string LYIPCCPP13307NH3PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3307_NH3_PE2\"} ]";
            string LYIPCCPP13308NH3PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3308_NH3_PE2\"} ]";
            string LYIPCCPP13309CL2PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3309_CL2_PE2\"} ]";
            string LYIPCCPP13310NH3PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3310_NH3_PE2\"} ]";
            string LYIPCCPP13311NH3PE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PP1_3311_NH3_PE2\"} ]";

            // Values are assigned first, then counts, so on a failure the value strings may
            // already be new while the counts are still the old ones.
            LYIPCCPP13307NH3Value = await getAsyncValueData(LYIPCCPP13307NH3PE2Tag) + " ppm";
            LYIPCCPP13308NH3Value = await getAsyncValueData(LYIPCCPP13308NH3PE2Tag) + " ppm";
            LYIPCCPP13309CL2Value = await getAsyncValueData(LYIPCCPP13309CL2PE2Tag) + " ppm";
            LYIPCCPP13310NH3Value = await getAsyncValueData(LYIPCCPP13310NH3PE2Tag) + " ppm";
            LYIPCCPP13311NH3Value = await getAsyncValueData(LYIPCCPP13311NH3PE2Tag) + " ppm";

            LYIPCCPP13307NH3Count = await getAsyncCountData(LYIPCCPP13307NH3PETag) + " 次";
            LYIPCCPP13308NH3Count = await getAsyncCountData(LYIPCCPP13308NH3PETag) + " 次";
            LYIPCCPP13309CL2Count = await getAsyncCountData(LYIPCCPP13309CL2PETag) + " 次";
            LYIPCCPP13310NH3Count = await getAsyncCountData(LYIPCCPP13310NH3PETag) + " 次";
            LYIPCCPP13311NH3Count = await getAsyncCountData(LYIPCCPP13311NH3PETag) + " 次";
            Task.WaitAll();
            // The idle pair is set only after every group-two lookup has succeeded.
            IsRunning1 = false;
            IsRunning2 = true;
        }

        /// <summary>
        /// Runs the same requests and assignments as setAsyncData1 but leaves IsRunning1 and
        /// IsRunning2 alone, so a timer refresh does not show the loading indicator. A throw
        /// propagates into the task that the timer callback discards.
        /// </summary>
        async Task reSetAsyncData1()
        {
            //Tpua Tag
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

            LYIPCCPP13301HCLValue = await getAsyncValueData(LYIPCCPP13301HCLPE2Tag) + " ppm";
            LYIPCCPP13302CL2Value = await getAsyncValueData(LYIPCCPP13302CL2PE2Tag) + " ppm";
            LYIPCCPP13303CL2Value = await getAsyncValueData(LYIPCCPP13303CL2PE2Tag) + " ppm";
            LYIPCCPP13304HCLValue = await getAsyncValueData(LYIPCCPP13304HCLPE2Tag) + " ppm";
            LYIPCCPP13305HCLValue = await getAsyncValueData(LYIPCCPP13305HCLPE2Tag) + " ppm";
            LYIPCCPP13306NH3Value = await getAsyncValueData(LYIPCCPP13306NH3PE2Tag) + " ppm";

            LYIPCCPP13301HCLCount = await getAsyncCountData(LYIPCCPP13301HCLPETag) + " 次";
            LYIPCCPP13302CL2Count = await getAsyncCountData(LYIPCCPP13302CL2PETag) + " 次";
            LYIPCCPP13303CL2Count = await getAsyncCountData(LYIPCCPP13303CL2PETag) + " 次";
            LYIPCCPP13304HCLCount = await getAsyncCountData(LYIPCCPP13304HCLPETag) + " 次";
            LYIPCCPP13305HCLCount = await getAsyncCountData(LYIPCCPP13305HCLPETag) + " 次";
            LYIPCCPP13306NH3Count =await getAsyncCountData(LYIPCCPP13306NH3PETag) + " 次";

            Task.WaitAll();
        }

        /// <summary>
        /// Timer-driven counterpart of setAsyncData2, with the same tags and order and no busy-flag
        /// changes.
        /// </summary>
        async Task reSetAsyncData2()
        {
            //Tpua Tag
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

            LYIPCCPP13307NH3Value = await getAsyncValueData(LYIPCCPP13307NH3PE2Tag) + " ppm";
            LYIPCCPP13308NH3Value = await getAsyncValueData(LYIPCCPP13308NH3PE2Tag) + " ppm";
            LYIPCCPP13309CL2Value = await getAsyncValueData(LYIPCCPP13309CL2PE2Tag) + " ppm";
            LYIPCCPP13310NH3Value = await getAsyncValueData(LYIPCCPP13310NH3PE2Tag) + " ppm";
            LYIPCCPP13311NH3Value = await getAsyncValueData(LYIPCCPP13311NH3PE2Tag) + " ppm";

            LYIPCCPP13307NH3Count = await getAsyncCountData(LYIPCCPP13307NH3PETag) + " 次";
            LYIPCCPP13308NH3Count = await getAsyncCountData(LYIPCCPP13308NH3PETag) + " 次";
            LYIPCCPP13309CL2Count = await getAsyncCountData(LYIPCCPP13309CL2PETag) + " 次";
            LYIPCCPP13310NH3Count = await getAsyncCountData(LYIPCCPP13310NH3PETag) + " 次";
            LYIPCCPP13311NH3Count = await getAsyncCountData(LYIPCCPP13311NH3PETag) + " 次";
            Task.WaitAll();
        }

        /// <summary>
        /// Makes two chained GET requests: the first resolves the point from its server and tag,
        /// and the second follows that point's Value link. The method returns the number formatted
        /// to two decimals, or the name of a matched state, or an empty string if no state matched.
        /// </summary>
        async Task<string> getAsyncValueData(string valueTag)
        {
            try
            {
                string value = "";
                // Only element 0 is used, so any extra elements are ignored. An empty array makes
                // the indexer throw ArgumentOutOfRangeException, which is rethrown below.
                PITag tag_list = JsonConvert.DeserializeObject<List<PITag>>(valueTag)[0];
                string valueServer = tag_list.server;
                string valueName = tag_list.tag;

                // A new client is created for each lookup and disposed when the using block ends,
                // so each of the 24 lookups in group one opens its own client.
                using (HttpClient client = new HttpClient())
                {
                    // In a regular C# string, "\\\\{0}\\{1}" produces \\{0}\{1}. With server A and
                    // tag B, the query becomes path=\\A\B.
                    string url = string.Format("https://pivision.example/piwebapi/points?path=\\\\{0}\\{1}", valueServer, valueName);
                    // The header is set on DefaultRequestHeaders, so it is sent with both the
                    // point request and the follow-up value request.
                    client.DefaultRequestHeaders.Authorization =new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", "<BASIC_AUTH_CREDENTIALS>");

                    HttpResponseMessage response1 = await client.GetAsync(url);
                    // A non-success status throws HttpRequestException, which ends the lookup
                    // before any property changes.
                    response1.EnsureSuccessStatusCode();

                    string str1 = await response1.Content.ReadAsStringAsync();

                    JObject oJsonObject1 = JObject.Parse(str1);
                    // The second URL comes from the first response's Links.Value. A response
                    // without Links makes the chained indexer hit null and throw.
                    string urlStream1 = oJsonObject1["Links"]["Value"].ToString();

                    HttpResponseMessage response2 = await client.GetAsync(urlStream1);
                    response2.EnsureSuccessStatusCode();

                    string str2 = await response2.Content.ReadAsStringAsync();
                    JObject oJsonObject2 = JObject.Parse(str2);

                    //if value is numeric
                    double IsDouble;
                    // A numeric Value takes the first branch. Otherwise Value is read as an object
                    // with a Name. If Value were plain non-numeric text, the ["Name"] indexer on a
                    // JValue would throw InvalidOperationException.
                    if (double.TryParse(oJsonObject2["Value"].ToString(), out IsDouble))
                    {
                        // Jarr1 is shared across all lookups, so after a load it holds the last
                        // numeric reading fetched. The "0.00" format turns 3.14159 into "3.14" and
                        // 12 into "12.00".
                        Jarr1 = Convert.ToDouble(oJsonObject2["Value"]);
                        Jarr2 = Convert.ToString(oJsonObject2["Timestamp"]);
                        value = Jarr1.ToString("0.00");
                    }
                    else if (Convert.ToString(oJsonObject2["Value"]["Name"]) == "Bad")
                    {
                        // Each named-state branch records the timestamp in Jarr2 and returns the
                        // state name unchanged, while Jarr1 keeps the previous numeric reading.
                        // The comparisons are exact and case-sensitive, so "snapfix" below must
                        // arrive in lower case to match.
                        Jarr2 = Convert.ToString(oJsonObject2["Timestamp"]);
                        value = "Bad";
                    }
                    else if (Convert.ToString(oJsonObject2["Value"]["Name"]) == "Scan Off")
                    {
                        Jarr2 = Convert.ToString(oJsonObject2["Timestamp"]);
                        value = "Scan Off";
                    }
                    else if (Convert.ToString(oJsonObject2["Value"]["Name"]) == "Configure")
                    {
                        Jarr2 = Convert.ToString(oJsonObject2["Timestamp"]);
                        value = "Configure";
                    }
                    else if (Convert.ToString(oJsonObject2["Value"]["Name"]) == "No Data")
                    {
                        Jarr2 = Convert.ToString(oJsonObject2["Timestamp"]);
                        value = "No Data";
                    }
                    else if (Convert.ToString(oJsonObject2["Value"]["Name"]) == "I/O Timeout")
                    {
                        Jarr2 = Convert.ToString(oJsonObject2["Timestamp"]);
                        value = "I/O Timeout";
                    }
                    else if (Convert.ToString(oJsonObject2["Value"]["Name"]) == "Failed")
                    {
                        Jarr2 = Convert.ToString(oJsonObject2["Timestamp"]);
                        value = "Failed";
                    }
                    else if (Convert.ToString(oJsonObject2["Value"]["Name"]) == "Error")
                    {
                        Jarr2 = Convert.ToString(oJsonObject2["Timestamp"]);
                        value = "Error";
                    }
                    else if (Convert.ToString(oJsonObject2["Value"]["Name"]) == "Intf Shut")
                    {
                        Jarr2 = Convert.ToString(oJsonObject2["Timestamp"]);
                        value = "Intf Shut";
                    }
                    else if (Convert.ToString(oJsonObject2["Value"]["Name"]) == "snapfix")
                    {
                        Jarr2 = Convert.ToString(oJsonObject2["Timestamp"]);
                        value = "snapfix";
                    }
                    else if (Convert.ToString(oJsonObject2["Value"]["Name"]) == "Pt Created")
                    {
                        // Only the "Pt Created" and "Not Connect" states also append a LinkValue4
                        // carrying the point's WebId. An entry is added only once per point and
                        // state, and nothing in this class removes them.
                        Jarr2 = Convert.ToString(oJsonObject2["Timestamp"]);
                        if (!valueData.Any(v => v.Value == "Pt Created" && v.WebID == oJsonObject1["WebId"].ToString()))
                        {
                            // The WebID comes from the first response, which describes the point,
                            // not from the value response. Count and ColumnSpan are always 0 for
                            // these entries.
                            valueData.Add(new LinkValue4 { Value = "Pt Created", Count = 0, ColumnSpan = 0, WebID = oJsonObject1["WebId"].ToString() });
                        }
                        value = "Pt Created";
                    }
                    else if (Convert.ToString(oJsonObject2["Value"]["Name"]) == "Not Connect")
                    {
                        Jarr2 = Convert.ToString(oJsonObject2["Timestamp"]);
                        if (!valueData.Any(v => v.Value == "Not Connect" && v.WebID == oJsonObject1["WebId"].ToString()))
                        {
                            // Same de-duplication as the Pt Created branch, keyed on the state
                            // name and WebId, so one point can hold both kinds of entry.
                            valueData.Add(new LinkValue4 { Value = "Not Connect", Count = 0, ColumnSpan = 0, WebID = oJsonObject1["WebId"].ToString() });
                        }
                        value = "Not Connect";
                    }
                    else if (Convert.ToString(oJsonObject2["Value"]["Name"]) == "Arc Off-line")
                    {
                        Jarr2 = Convert.ToString(oJsonObject2["Timestamp"]);
                        value = "Arc Off-line";
                    }
                    else if (Convert.ToString(oJsonObject2["Value"]["Name"]) == "Comm Fail")
                    {
                        Jarr2 = Convert.ToString(oJsonObject2["Timestamp"]);
                        value = "Comm Fail";
                    }
                    else if (Convert.ToString(oJsonObject2["Value"]["Name"]) == "Bad Input")
                    {
                        Jarr2 = Convert.ToString(oJsonObject2["Timestamp"]);
                        value = "Bad Input";
                    }
                    else if (Convert.ToString(oJsonObject2["Value"]["Name"]) == "No Result")
                    {
                        Jarr2 = Convert.ToString(oJsonObject2["Timestamp"]);
                        value = "No Result";
                    }
                    else if (Convert.ToString(oJsonObject2["Value"]["Name"]) == "Shutdown")
                    {
                        Jarr2 = Convert.ToString(oJsonObject2["Timestamp"]);
                        value = "Shutdown";
                    }
                    else if (Convert.ToString(oJsonObject2["Value"]["Name"]) == "Calc Failed")
                    {
                        // This is the last state checked. Any other Name leaves value empty and
                        // leaves Jarr2 unchanged.
                        Jarr2 = Convert.ToString(oJsonObject2["Timestamp"]);
                        value = "Calc Failed";
                    }
                }

                // An empty string here means the response matched neither the numeric branch nor
                // any listed state.
                return value;
            }
            catch (Exception ex)//19.13
            {
                ex.ToString();
                // The bare throw rethrows the original exception with its stack, so the awaiting
                // set or reSet method stops at that assignment.
                throw;
            }
        }
        /// <summary>
        /// Resolves the point the same way as getAsyncValueData, then follows the RecordedData link
        /// instead of Value, and returns that response's Count as a whole-number string.
        /// </summary>
        async Task<string> getAsyncCountData(string valueTag)
        {
            try
            {
                string value = "";
                // Same element-0 rule as the value lookup: an empty tag array throws here.
                PITag tag_list = JsonConvert.DeserializeObject<List<PITag>>(valueTag)[0];
                string valueServer = tag_list.server;
                string valueName = tag_list.tag;

                using HttpClient client = new HttpClient();
                string url = string.Format("https://pivision.example/piwebapi/points?path=\\\\{0}\\{1}", valueServer, valueName);
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", "<BASIC_AUTH_CREDENTIALS>");

                HttpResponseMessage response1 = await client.GetAsync(url);
                // As in the value lookup, a non-success status throws before any parsing.
                response1.EnsureSuccessStatusCode();

                string str1 = await response1.Content.ReadAsStringAsync();

                JObject oJsonObject1 = JObject.Parse(str1);
                // A point response without Links or RecordedData makes this line throw, ending the
                // count lookup.
                string urlStream1 = oJsonObject1["Links"]["RecordedData"].ToString();

                HttpResponseMessage response2 = await client.GetAsync(urlStream1);
                response2.EnsureSuccessStatusCode();

                string str2 = await response2.Content.ReadAsStringAsync();
                JObject oJsonObject2 = JObject.Parse(str2);

                value = Convert.ToDouble(oJsonObject2["Count"]).ToString("0");

                return value;
            }
            catch (Exception ex)//19.13
            {
                ex.ToString();
                // The rethrow preserves the original exception, so a failed count leaves that
                // count property, and every count after it in the sequence, unassigned for this
                // pass.
                throw;
            }
        }
    }
}
