/*
 * Backs a Xamarin.Forms page that shows five readings, each as a value string with a unit and a
 * count string, fetched over HTTPS from a remote point server. On each navigation to the page,
 * setAsyncData loads all ten strings one after another and sets the IsRunning1/IsRunning2 pair
 * around the work. A StoppableTimer built with a 30-second interval then calls reSetAsyncData on
 * the main thread. Each value read goes through getAsyncValueData, which returns a formatted
 * number or a status name, overwrites the shared Jarr1/Jarr2 properties and sometimes adds to
 * valueData.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Behaviors;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms;
using Acr.UserDialogs;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using XFLib.Services;
using lanlaLor.Models;
using Newtonsoft.Json.Linq;
using lanlaLor.Helpers;
using System.Linq;

namespace lanlaLor.ViewModels
{
    public partial class LYIPCCPVC2PageViewModel : INotifyPropertyChanged, INavigationAware
    {

        /// <summary>
        /// Only getAsyncValueData adds to this collection, and only for the "Pt Created" and "Not
        /// Connect" states, once per point and state. Nothing in this class clears it.
        /// </summary>
        ObservableCollection<LinkValue4> _valueData = new ObservableCollection<LinkValue4>();
        /// <summary>
        /// Bindable wrapper around _valueData. Replacing the collection raises PropertyChanged,
        /// while items added to the existing instance are reported only through the collection's
        /// own CollectionChanged event.
        /// </summary>
        public ObservableCollection<LinkValue4> valueData
        {
            get { return _valueData; }
            set
            {
                // ObservableCollection does not override Equals, so this is a reference check.
                // Assigning the same instance again does nothing, but a new collection with
                // identical items still raises PropertyChanged.
                if (Equals(_valueData, value))
                    return;

                _valueData = value;
                OnPropertyChanged(nameof(valueData));
            }
        }

        ObservableCollection<LinkValue2> _countData = new ObservableCollection<LinkValue2>();
        /// <summary>
        /// Same reference-check-then-notify pattern as valueData, applied to a collection of
        /// LinkValue2 items.
        /// </summary>
        public ObservableCollection<LinkValue2> countData
        {
            get { return _countData; }
            set
            {
                if (Equals(_countData, value))
                    return;

                _countData = value;
                OnPropertyChanged(nameof(countData));
            }
        }

        string _aiTags;
        public string aiTags
        {
            get { return _aiTags; }
            set
            {
                // Ordinal comparison treats strings that differ only in case as a change and
                // raises PropertyChanged. Assigning null over null counts as equal and is skipped.
                if (string.Equals(_aiTags, value, StringComparison.Ordinal))
                    return;

                _aiTags = value;
                OnPropertyChanged(nameof(aiTags));
            }
        }

        string _diTags;
        public string diTags
        {
            get { return _diTags; }
            set
            {
                if (string.Equals(_diTags, value, StringComparison.Ordinal))
                    return;

                _diTags = value;
                OnPropertyChanged(nameof(diTags));
            }
        }

        string _LYIPCCPVC22558FlowValue;
        /// <summary>
        /// Display text for the Flow reading, built by setAsyncData or reSetAsyncData as the number
        /// or status name plus the unit. For example, a reading of 12.5 becomes "12.50 M3/H".
        /// </summary>
        public string LYIPCCPVC22558FlowValue
        {
            get { return _LYIPCCPVC22558FlowValue; }
            set
            {
                if (string.Equals(_LYIPCCPVC22558FlowValue, value, StringComparison.Ordinal))
                    return;

                _LYIPCCPVC22558FlowValue = value;
                OnPropertyChanged(nameof(LYIPCCPVC22558FlowValue));
            }
        }

        string _LYIPCCPVC22559PHValue;
        public string LYIPCCPVC22559PHValue
        {
            get { return _LYIPCCPVC22559PHValue; }
            set
            {
                if (string.Equals(_LYIPCCPVC22559PHValue, value, StringComparison.Ordinal))
                    return;

                _LYIPCCPVC22559PHValue = value;
                OnPropertyChanged(nameof(LYIPCCPVC22559PHValue));
            }
        }

        string _LYIPCCPVC22560CODValue;
        public string LYIPCCPVC22560CODValue
        {
            get { return _LYIPCCPVC22560CODValue; }
            set
            {
                if (string.Equals(_LYIPCCPVC22560CODValue, value, StringComparison.Ordinal))
                    return;

                _LYIPCCPVC22560CODValue = value;
                OnPropertyChanged(nameof(LYIPCCPVC22560CODValue));
            }
        }

        string _LYIPCCPVC22561SSValue;
        public string LYIPCCPVC22561SSValue
        {
            get { return _LYIPCCPVC22561SSValue; }
            set
            {
                if (string.Equals(_LYIPCCPVC22561SSValue, value, StringComparison.Ordinal))
                    return;

                _LYIPCCPVC22561SSValue = value;
                OnPropertyChanged(nameof(LYIPCCPVC22561SSValue));
            }
        }

        string _LYIPCCPVC22562TempValue;
        /// <summary>
        /// Display text for the Temp reading. For example, 25 becomes "25.00 ℃", and the status
        /// "Scan Off" becomes "Scan Off ℃", because the unit is appended whatever the result.
        /// </summary>
        public string LYIPCCPVC22562TempValue
        {
            get { return _LYIPCCPVC22562TempValue; }
            set
            {
                if (string.Equals(_LYIPCCPVC22562TempValue, value, StringComparison.Ordinal))
                    return;

                _LYIPCCPVC22562TempValue = value;
                OnPropertyChanged(nameof(LYIPCCPVC22562TempValue));
            }
        }

        string _LYIPCCPVC22558FlowCount;
        /// <summary>
        /// Display text for the Flow count: the string that getAsyncCountData returns for the PE
        /// tag, followed by a space and the count suffix.
        /// </summary>
        public string LYIPCCPVC22558FlowCount
        {
            get { return _LYIPCCPVC22558FlowCount; }
            set
            {
                if (string.Equals(_LYIPCCPVC22558FlowCount, value, StringComparison.Ordinal))
                    return;

                _LYIPCCPVC22558FlowCount = value;
                OnPropertyChanged(nameof(LYIPCCPVC22558FlowCount));
            }
        }

        string _LYIPCCPVC22559PHCount;
        public string LYIPCCPVC22559PHCount
        {
            get { return _LYIPCCPVC22559PHCount; }
            set
            {
                if (string.Equals(_LYIPCCPVC22559PHCount, value, StringComparison.Ordinal))
                    return;

                _LYIPCCPVC22559PHCount = value;
                OnPropertyChanged(nameof(LYIPCCPVC22559PHCount));
            }
        }

        string _LYIPCCPVC22560CODCount;
        public string LYIPCCPVC22560CODCount
        {
            get { return _LYIPCCPVC22560CODCount; }
            set
            {
                if (string.Equals(_LYIPCCPVC22560CODCount, value, StringComparison.Ordinal))
                    return;

                _LYIPCCPVC22560CODCount = value;
                OnPropertyChanged(nameof(LYIPCCPVC22560CODCount));
            }
        }

        string _LYIPCCPVC22561SSCount;
        public string LYIPCCPVC22561SSCount
        {
            get { return _LYIPCCPVC22561SSCount; }
            set
            {
                if (string.Equals(_LYIPCCPVC22561SSCount, value, StringComparison.Ordinal))
                    return;

                _LYIPCCPVC22561SSCount = value;
                OnPropertyChanged(nameof(LYIPCCPVC22561SSCount));
            }
        }

        string _LYIPCCPVC22562TempCount;
        public string LYIPCCPVC22562TempCount
        {
            get { return _LYIPCCPVC22562TempCount; }
            set
            {
                if (string.Equals(_LYIPCCPVC22562TempCount, value, StringComparison.Ordinal))
                    return;

                _LYIPCCPVC22562TempCount = value;
                OnPropertyChanged(nameof(LYIPCCPVC22562TempCount));
            }
        }

        double _Jarr1;
        /// <summary>
        /// Among value reads, getAsyncValueData overwrites this with the number of whichever point
        /// it read last. A read that returns a status instead of a number leaves the previous
        /// number in place.
        /// </summary>
        public double Jarr1
        {
            get { return _Jarr1; }
            set
            {
                // Exact double comparison. Because NaN never equals itself, assigning NaN raises
                // PropertyChanged every time, even when the field already holds NaN.
                if (_Jarr1 == value)
                    return;

                _Jarr1 = value;
                OnPropertyChanged(nameof(Jarr1));
            }
        }

        string _Jarr2;
        /// <summary>
        /// getAsyncValueData sets this to the response's Timestamp text for every recognised
        /// result, numeric or status. A status name that matches no branch leaves the previous
        /// timestamp.
        /// </summary>
        public string Jarr2
        {
            get { return _Jarr2; }
            set
            {
                if (string.Equals(_Jarr2, value, StringComparison.Ordinal))
                    return;

                _Jarr2 = value;
                OnPropertyChanged(nameof(Jarr2));
            }
        }

        string _Jarr3;
        public string Jarr3
        {
            get { return _Jarr3; }
            set
            {
                if (string.Equals(_Jarr3, value, StringComparison.Ordinal))
                    return;

                _Jarr3 = value;
                OnPropertyChanged(nameof(Jarr3));
            }
        }

        string _Jarr4;
        public string Jarr4
        {
            get { return _Jarr4; }
            set
            {
                if (string.Equals(_Jarr4, value, StringComparison.Ordinal))
                    return;

                _Jarr4 = value;
                OnPropertyChanged(nameof(Jarr4));
            }
        }

        double _Jarr5;
        public double Jarr5
        {
            get { return _Jarr5; }
            set
            {
                if (_Jarr5 == value)
                    return;

                _Jarr5 = value;
                OnPropertyChanged(nameof(Jarr5));
            }
        }

        string _Jarr6;
        public string Jarr6
        {
            get { return _Jarr6; }
            set
            {
                if (string.Equals(_Jarr6, value, StringComparison.Ordinal))
                    return;

                _Jarr6 = value;
                OnPropertyChanged(nameof(Jarr6));
            }
        }

        string _Jarr7;
        public string Jarr7
        {
            get { return _Jarr7; }
            set
            {
                if (string.Equals(_Jarr7, value, StringComparison.Ordinal))
                    return;

                _Jarr7 = value;
                OnPropertyChanged(nameof(Jarr7));
            }
        }

        string _Jarr8;
        public string Jarr8
        {
            get { return _Jarr8; }
            set
            {
                if (string.Equals(_Jarr8, value, StringComparison.Ordinal))
                    return;

                _Jarr8 = value;
                OnPropertyChanged(nameof(Jarr8));
            }
        }

        bool _IsRunning1;
        /// <summary>
        /// Every assignment in this class sets IsRunning1 and IsRunning2 as an opposite pair:
        /// true/false while setAsyncData loads, and false/true once it finishes or fails. Both
        /// start false, and timer refreshes never change them.
        /// </summary>
        public bool IsRunning1
        {
            get { return _IsRunning1; }
            set
            {
                if (_IsRunning1 == value)
                    return;

                _IsRunning1 = value;
                OnPropertyChanged(nameof(IsRunning1));
            }
        }

        bool _IsRunning2;
        public bool IsRunning2
        {
            get { return _IsRunning2; }
            set
            {
                if (_IsRunning2 == value)
                    return;

                _IsRunning2 = value;
                OnPropertyChanged(nameof(IsRunning2));
            }
        }

        StoppableTimer _timerScheduled;
        /// <summary>
        /// Created on the first navigation to the page and reused afterwards. OnNavigatedFrom stops
        /// it, and a later OnNavigatedTo starts it again.
        /// </summary>
        private StoppableTimer timerScheduled
        {
            get { return _timerScheduled; }
            set
            {
                if (Equals(_timerScheduled, value))
                    return;

                _timerScheduled = value;
                OnPropertyChanged(nameof(timerScheduled));
            }
        }

        #region -- Constructor --

        readonly INavigationService navigationService;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Only stores the navigation service. No data is loaded here, because loading starts in
        /// OnNavigatedTo.
        /// </summary>
        public LYIPCCPVC2PageViewModel(INavigationService navigationService) : base()
        {
            this.navigationService = navigationService;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // The null-conditional invoke skips raising the event when nothing is subscribed.
            // Handlers run on whichever thread calls the setter.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region -- INavigationAware implementation --

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Stops the refresh timer while the page is not shown. This depends on OnNavigatedTo
            // having run earlier, because that is where timerScheduled is created.
            timerScheduled.Stop();
        }

        /// <summary>
        /// Every arrival on the page starts a full load with the busy flags and makes sure the
        /// refresh timer is running.
        /// </summary>
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // setAsyncData is started without being awaited, so the timer is set up while the
            // first reads are still in flight. The lambda leaves the flags in the same state as a
            // normal finish.
            setAsyncData().OnFailure(() => { IsRunning1 = false; IsRunning2 = true; });

            if (timerScheduled == null)
            {
                // The callback moves to the main thread before starting reSetAsyncData, so the
                // refresh's property changes begin on the UI thread that the bindings observe. The
                // refresh task is started and left to run.
                timerScheduled = new StoppableTimer(System.TimeSpan.FromSeconds(30), () =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        reSetAsyncData();
                    }
                    );
                }
                );
                timerScheduled.Start();
            }
            else
            {
                // On a return visit the existing timer is stopped and started again rather than
                // replaced, so this view model keeps a single timer instance.
                timerScheduled.Stop();
                timerScheduled.Start();
            }
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }

        /// <summary>
        /// Initial load. The busy flags are set first, then ten reads run strictly in sequence:
        /// five values from the PE2 tags, then five counts from the PE tags. Each read is awaited
        /// before the next begins, so a load takes the sum of all request times.
        /// </summary>
        async Task setAsyncData()
        {
            IsRunning1 = true;
            IsRunning2 = false;

            // Each tag string is a one-element JSON array holding a server and a tag.
            // getAsyncValueData deserializes it into a List<PITag> and uses element 0. PE tags
            // feed the counts and PE2 tags feed the values.
            string LYIPCCPVC22558FlowPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PVC2_2558_Flow_PE\"} ]";
            string LYIPCCPVC22559PHPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PVC2_2559_PH_PE\"} ]";
            string LYIPCCPVC22560CODPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PVC2_2560_COD_PE\"} ]";
            string LYIPCCPVC22561SSPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PVC2_2561_SS_PE\"} ]";
            string LYIPCCPVC22562TempPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PVC2_2562_Temp_PE\"} ]";
            string LYIPCCPVC22558FlowPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PVC2_2558_Flow_PE2\"} ]";
            string LYIPCCPVC22559PHPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PVC2_2559_PH_PE2\"} ]";
            string LYIPCCPVC22560CODPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PVC2_2560_COD_PE2\"} ]";
            string LYIPCCPVC22561SSPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PVC2_2561_SS_PE2\"} ]";
            string LYIPCCPVC22562TempPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PVC2_2562_Temp_PE2\"} ]";

            // If any read throws, the remaining assignments are skipped and the caller's OnFailure
            // step resets the busy flags.
            LYIPCCPVC22558FlowValue = await getAsyncValueData(LYIPCCPVC22558FlowPE2Tag) + " M3/H";
            LYIPCCPVC22559PHValue = await getAsyncValueData(LYIPCCPVC22559PHPE2Tag) + " pH";
            LYIPCCPVC22560CODValue = await getAsyncValueData(LYIPCCPVC22560CODPE2Tag) + " ppm";
            LYIPCCPVC22561SSValue = await getAsyncValueData(LYIPCCPVC22561SSPE2Tag) + " ppm";
            LYIPCCPVC22562TempValue = await getAsyncValueData(LYIPCCPVC22562TempPE2Tag) + " ℃";

            // Count results get the same treatment as values: a space and the count suffix are
            // appended to whatever string comes back.
            LYIPCCPVC22558FlowCount = await getAsyncCountData(LYIPCCPVC22558FlowPETag) + " 次";
            LYIPCCPVC22559PHCount = await getAsyncCountData(LYIPCCPVC22559PHPETag) + " 次";
            LYIPCCPVC22560CODCount = await getAsyncCountData(LYIPCCPVC22560CODPETag) + " 次";
            LYIPCCPVC22561SSCount = await getAsyncCountData(LYIPCCPVC22561SSPETag) + " 次";
            LYIPCCPVC22562TempCount = await getAsyncCountData(LYIPCCPVC22562TempPETag) + " 次";

            Task.WaitAll();

            // Reverses the pair set at the start of the method, marking the load as finished.
            IsRunning1 = false;
            IsRunning2 = true;
        }

        /// <summary>
        /// Timer-driven refresh with the same tags, order and formatting as setAsyncData, but it
        /// never touches IsRunning1/IsRunning2, so the page keeps its loaded state during
        /// background updates. If a read throws, this refresh ends early: the properties already
        /// assigned keep their new text and the rest keep their old text.
        /// </summary>
        async Task reSetAsyncData()
        {
            string LYIPCCPVC22558FlowPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PVC2_2558_Flow_PE\"} ]";
            string LYIPCCPVC22559PHPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PVC2_2559_PH_PE\"} ]";
            string LYIPCCPVC22560CODPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PVC2_2560_COD_PE\"} ]";
            string LYIPCCPVC22561SSPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PVC2_2561_SS_PE\"} ]";
            string LYIPCCPVC22562TempPETag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PVC2_2562_Temp_PE\"} ]";
            string LYIPCCPVC22558FlowPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PVC2_2558_Flow_PE2\"} ]";
            string LYIPCCPVC22559PHPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PVC2_2559_PH_PE2\"} ]";
            string LYIPCCPVC22560CODPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PVC2_2560_COD_PE2\"} ]";
            string LYIPCCPVC22561SSPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PVC2_2561_SS_PE2\"} ]";
            string LYIPCCPVC22562TempPE2Tag = "[ { \"server\": \"LYRTPMS\",\"tag\": \"LY_PVC2_2562_Temp_PE2\"} ]";

            // The unit is appended to any result. If the Flow point reports the status "Bad", this
            // becomes "Bad M3/H", and an unrecognised status gives just " M3/H".
            LYIPCCPVC22558FlowValue = await getAsyncValueData(LYIPCCPVC22558FlowPE2Tag) + " M3/H";
            LYIPCCPVC22559PHValue = await getAsyncValueData(LYIPCCPVC22559PHPE2Tag) + " pH";
            LYIPCCPVC22560CODValue = await getAsyncValueData(LYIPCCPVC22560CODPE2Tag) + " ppm";
            LYIPCCPVC22561SSValue = await getAsyncValueData(LYIPCCPVC22561SSPE2Tag) + " ppm";
            LYIPCCPVC22562TempValue = await getAsyncValueData(LYIPCCPVC22562TempPE2Tag) + " ℃";

            LYIPCCPVC22558FlowCount = await getAsyncCountData(LYIPCCPVC22558FlowPETag) + " 次";
            LYIPCCPVC22559PHCount = await getAsyncCountData(LYIPCCPVC22559PHPETag) + " 次";
            LYIPCCPVC22560CODCount = await getAsyncCountData(LYIPCCPVC22560CODPETag) + " 次";
            LYIPCCPVC22561SSCount = await getAsyncCountData(LYIPCCPVC22561SSPETag) + " 次";
            LYIPCCPVC22562TempCount = await getAsyncCountData(LYIPCCPVC22562TempPETag) + " 次";

            Task.WaitAll();
        }

        #endregion

        #region -- Public helpers --

        /// <summary>
        /// Resolves one point with two GET requests. The first looks up the point by server and tag
        /// path and returns its WebId and Links. The second follows Links.Value to the current
        /// value. The result is a two-decimal number, a recognised status name, or an empty string.
        /// </summary>
        private async Task<string> getAsyncValueData(string valueTag)
        {
            try
            {
                string value = "";
                // Malformed JSON throws here. An empty array deserializes, but then the index on
                // the next line throws. Only the first element is ever used.
                List<PITag> tagList = JsonConvert.DeserializeObject<List<PITag>>(valueTag);
                PITag node = tagList[0];

                // A new HttpClient is created for each call and disposed at the end of this block,
                // after both requests have finished.
                using (var client = new HttpClient())
                {
                    // The query's path is two backslashes, the server, one backslash and then the
                    // tag, with both values inserted as they are, without URL encoding.
                    var url1 = $"https://pivision.example/piwebapi/points?path=\\\\{node.server}\\{node.tag}";
                    // The Basic authorization header is set on the client's default headers, so
                    // both requests below send it.
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", "<BASE64_CREDENTIALS_PLACEHOLDER>");
                    HttpResponseMessage response1 = await client.GetAsync(url1);
                    // A non-success status throws HttpRequestException here, and the catch below
                    // passes it on to the caller.
                    response1.EnsureSuccessStatusCode(); // Throw if not a success code.
                    var contents1 = await response1.Content.ReadAsStringAsync();
                    var o1 = JObject.Parse(contents1);

                    // The value URL is taken from the first response instead of being built
                    // locally. If Links or its Value entry is missing, the lookup yields null and
                    // the following call throws.
                    var url3 = o1["Links"]["Value"].ToString();
                    HttpResponseMessage response3 = await client.GetAsync(url3);
                    response3.EnsureSuccessStatusCode(); // Throw if not a success code.
                    var contents3 = await response3.Content.ReadAsStringAsync();
                    var o3 = JObject.Parse(contents3);

                    double fVal;
                    // A numeric Value parses as a double. A status arrives as an object whose text
                    // does not parse, so control moves on to the comparisons on its Name.
                    if (double.TryParse(o3["Value"].ToString(), out fVal))
                    {
                        // Stores the number and its timestamp in the shared Jarr1/Jarr2
                        // properties, and each setter raises its own change notification.
                        Jarr1 = Convert.ToDouble(o3["Value"].Value<JValue>());
                        Jarr2 = Convert.ToString(o3["Timestamp"].Value<JValue>());
                        // Fixed format with two decimal places, using the current culture's
                        // decimal separator. For example, 7.5 becomes "7.50" and 100 becomes
                        // "100.00".
                        value = Jarr1.ToString("0.00");
                    }
                    else
                    {
                        // Each branch reads Value.Name again and compares it with == (ordinal and
                        // case-sensitive). Most branches only record the timestamp and return the
                        // name unchanged. A name that matches none of them leaves value empty and
                        // Jarr2 untouched.
                        if (Convert.ToString(o3["Value"]["Name"].Value<JValue>()) == "Bad")
                        {
                            Jarr2 = Convert.ToString(o3["Timestamp"].Value<JValue>());

                            value = "Bad";
                        }
                        else if (Convert.ToString(o3["Value"]["Name"].Value<JValue>()) == "Scan Off")
                        {
                            Jarr2 = Convert.ToString(o3["Timestamp"].Value<JValue>());

                            value = "Scan Off";
                        }
                        else if (Convert.ToString(o3["Value"]["Name"].Value<JValue>()) == "Configure")
                        {
                            Jarr2 = Convert.ToString(o3["Timestamp"].Value<JValue>());

                            value = "Configure";
                        }
                        else if (Convert.ToString(o3["Value"]["Name"].Value<JValue>()) == "No Data")
                        {
                            Jarr2 = Convert.ToString(o3["Timestamp"].Value<JValue>());

                            value = "No Data";
                        }
                        else if (Convert.ToString(o3["Value"]["Name"].Value<JValue>()) == "I/O Timeout")
                        {
                            Jarr2 = Convert.ToString(o3["Timestamp"].Value<JValue>());

                            value = "I/O Timeout";
                        }
                        else if (Convert.ToString(o3["Value"]["Name"].Value<JValue>()) == "Failed")
                        {
                            Jarr2 = Convert.ToString(o3["Timestamp"].Value<JValue>());

                            value = "Failed";
                        }
                        else if (Convert.ToString(o3["Value"]["Name"].Value<JValue>()) == "Error")
                        {
                            Jarr2 = Convert.ToString(o3["Timestamp"].Value<JValue>());

                            value = "Error";
                        }
                        else if (Convert.ToString(o3["Value"]["Name"].Value<JValue>()) == "Intf Shut")
                        {
                            Jarr2 = Convert.ToString(o3["Timestamp"].Value<JValue>());

                            value = "Intf Shut";
                        }
                        else if (Convert.ToString(o3["Value"]["Name"].Value<JValue>()) == "snapfix")
                        {
                            Jarr2 = Convert.ToString(o3["Timestamp"].Value<JValue>());

                            value = "snapfix";
                        }
                        else if (Convert.ToString(o3["Value"]["Name"].Value<JValue>()) == "Pt Created")
                        {
                            Jarr2 = Convert.ToString(o3["Timestamp"].Value<JValue>());
                            // The key uses the WebId from the lookup response, not the value
                            // response, so it identifies the point itself. Any scans the whole
                            // collection, so each check costs more as the collection grows.
                            if (!valueData.Any(v => v.Value == "Pt Created" && v.WebID == o1["WebId"].ToString()))
                            {
                                // New entries start with Count and ColumnSpan at zero, and this
                                // method never updates them afterwards.
                                valueData.Add(new LinkValue4 { Value = "Pt Created", Count = 0.00, ColumnSpan = 0.00, WebID = o1["WebId"].ToString() });
                            }

                            value = "Pt Created";
                        }
                        else if (Convert.ToString(o3["Value"]["Name"].Value<JValue>()) == "Not Connect")
                        {
                            Jarr2 = Convert.ToString(o3["Timestamp"].Value<JValue>());
                            // Same WebId-keyed check as the Pt Created branch but under its own
                            // status, so one point can appear once under each of the two states.
                            if (!valueData.Any(v => v.Value == "Not Connect" && v.WebID == o1["WebId"].ToString()))
                            {
                                valueData.Add(new LinkValue4 { Value = "Not Connect", Count = 0.00, ColumnSpan = 0.00, WebID = o1["WebId"].ToString() });
                            }

                            value = "Not Connect";
                        }
                        else if (Convert.ToString(o3["Value"]["Name"].Value<JValue>()) == "Arc Off-line")
                        {
                            Jarr2 = Convert.ToString(o3["Timestamp"].Value<JValue>());

                            value = "Arc Off-line";
                        }
                        else if (Convert.ToString(o3["Value"]["Name"].Value<JValue>()) == "Comm Fail")
                        {
                            Jarr2 = Convert.ToString(o3["Timestamp"].Value<JValue>());

                            value = "Comm Fail";
                        }
                        else if (Convert.ToString(o3["Value"]["Name"].Value<JValue>()) == "Bad Input")
                        {
                            Jarr2 = Convert.ToString(o3["Timestamp"].Value<JValue>());

                            value = "Bad Input";
                        }
                        else if (Convert.ToString(o3["Value"]["Name"].Value<JValue>()) == "No Result")
                        {
                            Jarr2 = Convert.ToString(o3["Timestamp"].Value<JValue>());

                            value = "No Result";
                        }
                        else if (Convert.ToString(o3["Value"]["Name"].Value<JValue>()) == "Shutdown")
                        {
                            Jarr2 = Convert.ToString(o3["Timestamp"].Value<JValue>());

                            value = "Shutdown";
                        }
                        else if (Convert.ToString(o3["Value"]["Name"].Value<JValue>()) == "Calc Failed")
                        {
                            Jarr2 = Convert.ToString(o3["Timestamp"].Value<JValue>());

                            value = "Calc Failed";
                        }
                    }
                }
                // Empty when the status name matched no branch. Callers still append their unit to
                // it.
                return value;
            }
            catch (Exception ex)
            {
                // The bare throw rethrows the original exception with its stack trace intact, so
                // setAsyncData or reSetAsyncData receives the HTTP or parsing error unchanged.
                ex.ToString();
                throw;
            }
        }

        #endregion

    }
}
