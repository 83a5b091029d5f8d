using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Navigation;
using lanlaLor.Models;
using XFLib.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using lanlaLor.Helpers;

namespace lanlaLor.ViewModels
{
    /// <summary>
    /// View model for one discharge station screen. It holds six display strings, each a formatted
    /// reading or a status word, and refreshes them every 30 seconds while the page is shown.
    /// </summary>
    public class JWCWMSD0320PageViewModel : System.ComponentModel.INotifyPropertyChanged, Prism.Navigation.INavigationAware, Prism.Navigation.INavigatedAware
    {        
        readonly Prism.Navigation.INavigationService navigationService;
        public event PropertyChangedEventHandler PropertyChanged;
        public ObservableCollection<LinkValue4> Data
        {
            get { return data; }
            set
            {
                // Equals compares by reference here, so assigning the same collection instance
                // raises no event. Items added to the collection are reported by the collection
                // itself.
                if (Equals(Data, value))
                {
                    return;
                }
                data = value;
                OnPropertyChanged();
            }
        }
        ObservableCollection<LinkValue4> data = new ObservableCollection<LinkValue4>();
        public string aiTags
        {
            get { return aiTagsData; }
            set
            {
                if (string.Equals(aiTagsData, value, StringComparison.Ordinal))
                {
                    return;
                }
                aiTagsData = value;
                OnPropertyChanged();
            }
        }
        string aiTagsData;
        public string diTags
        {
            get { return diTagsData; }
            set
            {
                if (string.Equals(diTagsData, value, StringComparison.Ordinal))
                {
                    return;
                }
                diTagsData = value;
                OnPropertyChanged();
            }
        }
        string diTagsData;
        public string JWCWMSD0320FlowValue
        {
            get { return JWCWMSD0320FlowValueData; }
            set
            {
                // The ordinal comparison means a refresh that returns the same text raises no
                // PropertyChanged, so only readings that changed are redrawn.
                if (string.Equals(JWCWMSD0320FlowValueData, value, StringComparison.Ordinal))
                {
                    return;
                }
                JWCWMSD0320FlowValueData = value;
                OnPropertyChanged();
            }
        }
        string JWCWMSD0320FlowValueData;
        public string JWCWMSD0320SSValue
        {
            get { return JWCWMSD0320SSValueData; }
            set
            {
                if (string.Equals(JWCWMSD0320SSValueData, value, StringComparison.Ordinal))
                {
                    return;
                }
                JWCWMSD0320SSValueData = value;
                OnPropertyChanged();
            }
        }
        string JWCWMSD0320SSValueData;
        public string JWCWMSD0320CODValue
        {
            get { return JWCWMSD0320CODValueData; }
            set
            {
                if (string.Equals(JWCWMSD0320CODValueData, value, StringComparison.Ordinal))
                {
                    return;
                }
                JWCWMSD0320CODValueData = value;
                OnPropertyChanged();
            }
        }
        string JWCWMSD0320CODValueData;
        public string JWCWMSD0320PHValue
        {
            get { return JWCWMSD0320PHValueData; }
            set
            {
                if (string.Equals(JWCWMSD0320PHValueData, value, StringComparison.Ordinal))
                {
                    return;
                }
                JWCWMSD0320PHValueData = value;
                OnPropertyChanged();
            }
        }
        string JWCWMSD0320PHValueData;
        public string JWCWMSD0320TemperatureValue
        {
            get { return JWCWMSD0320TemperatureValueData; }
            set
            {
                if (string.Equals(JWCWMSD0320TemperatureValueData, value, StringComparison.Ordinal))
                {
                    return;
                }
                JWCWMSD0320TemperatureValueData = value;
                OnPropertyChanged();
            }
        }
        string JWCWMSD0320TemperatureValueData;
        public string JWCWMSD0320ConductivityValue
        {
            get { return JWCWMSD0320ConductivityValueData; }
            set
            {
                if (string.Equals(JWCWMSD0320ConductivityValueData, value, StringComparison.Ordinal))
                {
                    return;
                }
                JWCWMSD0320ConductivityValueData = value;
                OnPropertyChanged();
            }
        }
        string JWCWMSD0320ConductivityValueData;
        public string JWCWMSD0320FlowCount
        {
            get { return JWCWMSD0320FlowCountData; }
            set
            {
                if (string.Equals(JWCWMSD0320FlowCountData, value, StringComparison.Ordinal))
                {
                    return;
                }
                JWCWMSD0320FlowCountData = value;
                OnPropertyChanged();
            }
        }
        string JWCWMSD0320FlowCountData;
        public string JWCWMSD0320SSCount
        {
            get { return JWCWMSD0320SSCountData; }
            set
            {
                if (string.Equals(JWCWMSD0320SSCountData, value, StringComparison.Ordinal))
                {
                    return;
                }
                JWCWMSD0320SSCountData = value;
                OnPropertyChanged();
            }
        }
        string JWCWMSD0320SSCountData;
        public string JWCWMSD0320CODCount
        {
            get { return JWCWMSD0320CODCountData; }
            set
            {
                if (string.Equals(JWCWMSD0320CODCountData, value, StringComparison.Ordinal))
                {
                    return;
                }
                JWCWMSD0320CODCountData = value;
                OnPropertyChanged();
            }
        }
        string JWCWMSD0320CODCountData;
        public string JWCWMSD0320PHCount
        {
            get { return JWCWMSD0320PHCountData; }
            set
            {
                if (string.Equals(JWCWMSD0320PHCountData, value, StringComparison.Ordinal))
                {
                    return;
                }
                JWCWMSD0320PHCountData = value;
                OnPropertyChanged();
            }
        }
        string JWCWMSD0320PHCountData;
        public string JWCWMSD0320TemperatureCount
        {
            get { return JWCWMSD0320TemperatureCountData; }
            set
            {
                if (string.Equals(JWCWMSD0320TemperatureCountData, value, StringComparison.Ordinal))
                {
                    return;
                }
                JWCWMSD0320TemperatureCountData = value;
                OnPropertyChanged();
            }
        }
        string JWCWMSD0320TemperatureCountData;
        public string JWCWMSD0320ConductivityCount
        {
            get { return JWCWMSD0320ConductivityCountData; }
            set
            {
                if (string.Equals(JWCWMSD0320ConductivityCountData, value, StringComparison.Ordinal))
                {
                    return;
                }
                JWCWMSD0320ConductivityCountData = value;
                OnPropertyChanged();
            }
        }
        string JWCWMSD0320ConductivityCountData;
        
        public List<PITag> aiJsonDataCollection
        {
            get { return aiJsonDataCollectionData; }
            set
            {
                if (Equals(aiJsonDataCollection, value))
                {
                    return;
                }
                aiJsonDataCollectionData = value;
                OnPropertyChanged();
            }
        }
        List<PITag> aiJsonDataCollectionData;
        public List<PITag> diJsonDataCollection
        {
            get { return diJsonDataCollectionData; }
            set
            {
                if (Equals(diJsonDataCollection, value))
                {
                    return;
                }
                diJsonDataCollectionData = value;
                OnPropertyChanged();
            }
        }
        List<PITag> diJsonDataCollectionData;
        /// <summary>
        /// Holds the numeric reading of whichever tag was parsed last, so it is overwritten by each
        /// of the six fetches in turn.
        /// </summary>
        public double Jarr1
        {
            get { return jarr1; }
            set
            {
                if (jarr1 == value)
                {
                    return;
                }
                jarr1 = value;
                OnPropertyChanged();
            }
        }
        double jarr1;
        /// <summary>
        /// Holds the timestamp of the last parsed reading. It is set for both numeric values and
        /// recognised states.
        /// </summary>
        public string Jarr2
        {
            get { return jarr2; }
            set
            {
                if (string.Equals(jarr2, value, StringComparison.Ordinal))
                {
                    return;
                }
                jarr2 = value;
                OnPropertyChanged();
            }
        }
        string jarr2;
        public string Jarr3
        {
            get { return jarr3; }
            set
            {
                if (string.Equals(jarr3, value, StringComparison.Ordinal))
                {
                    return;
                }
                jarr3 = value;
                OnPropertyChanged();
            }
        }
        string jarr3;
        public string Jarr4
        {
            get { return jarr4; }
            set
            {
                if (string.Equals(jarr4, value, StringComparison.Ordinal))
                {
                    return;
                }
                jarr4 = value;
                OnPropertyChanged();
            }
        }
        string jarr4;
        public double Jarr5
        {
            get { return jarr5; }
            set
            {
                if (jarr5 == value)
                {
                    return;
                }
                jarr5 = value;
                OnPropertyChanged();
            }
        }
        double jarr5;
        public string Jarr6
        {
            get { return jarr6; }
            set
            {
                if (string.Equals(jarr6, value, StringComparison.Ordinal))
                {
                    return;
                }
                jarr6 = value;
                OnPropertyChanged();
            }
        }
        string jarr6;
        public string Jarr7
        {
            get { return jarr7; }
            set
            {
                if (string.Equals(jarr7, value, StringComparison.Ordinal))
                {
                    return;
                }
                jarr7 = value;
                OnPropertyChanged();
            }
        }
        string jarr7;
        public string Jarr8
        {
            get { return jarr8; }
            set
            {
                if (string.Equals(jarr8, value, StringComparison.Ordinal))
                {
                    return;
                }
                jarr8 = value;
                OnPropertyChanged();
            }
        }
        string jarr8;
        public bool IsRunning1
        {
            get { return isRunning1; }
            set
            {
                if (isRunning1 == value)
                {
                    return;
                }
                isRunning1 = value;
                OnPropertyChanged();
            }
        }
        bool isRunning1;
        public bool IsRunning2
        {
            get { return isRunning2; }
            set
            {
                if (isRunning2 == value)
                {
                    return;
                }
                isRunning2 = value;
                OnPropertyChanged();
            }
        }
        bool isRunning2;
        StoppableTimer timerScheduled
        {
            get { return timerScheduled111; }
            set
            {
                if (Equals(timerScheduled111, value))
                {
                    return;
                }
                timerScheduled111 = value;
                OnPropertyChanged();
            }
        }
        StoppableTimer timerScheduled111;

        public JWCWMSD0320PageViewModel(INavigationService navigationService)
        {
            this.navigationService = navigationService;


            
        }
        public void OnNavigatedFrom(INavigationParameters parameters)
        {

            // Stops periodic refreshes while the page is not shown. OnNavigatedTo starts them
            // again.
            timerScheduled.Stop();
        }
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // Loads at once so the screen is not blank until the first 30-second tick.
            setAsyncData().OnFailure(() => { IsRunning1 = false; IsRunning2 = true; });
            if (timerScheduled == null)
            {

                timerScheduled = new StoppableTimer(TimeSpan.FromSeconds(30), () => {

                    // The timer callback may run off the UI thread, and the setters raise
                    // PropertyChanged for bound controls, so the refresh is posted to the main
                    // thread.
                    Device.BeginInvokeOnMainThread(() => {

                        reSetAsyncData();
                    });

                });
                timerScheduled.Start();
            }
            else
            {
                // Coming back to the page reuses the same timer rather than creating another, so
                // only one refresh loop exists per view model.
                timerScheduled.Stop();
                timerScheduled.Start();
            }
        }
        public void OnNavigatingTo(INavigationParameters parameters)
        {

        }
        async Task setAsyncData()
        {
            // IsRunning1 and IsRunning2 are always set as opposites: the first is true only during
            // the initial load, the second after it.
            IsRunning1 = true;
             IsRunning2 = false;
            // Each tag is a JSON array of one {server, tag} object, deserialized into a PITag list
            // by getAsyncData.
            string JWCWMSD0320FlowTag = "[ { \"server\": \"JWRTPMS\",\"tag\": \"JHCFC-CWMS-D03-20-FLOW-PV\"} ]";
            string JWCWMSD0320SSTag = "[ { \"server\": \"JWRTPMS\",\"tag\": \"JHCFC-CWMS-D03-20-SS-PV\"} ]";
            string JWCWMSD0320CODTag = "[ { \"server\": \"JWRTPMS\",\"tag\": \"JHCFC-CWMS-D03-20-COD-PV\"} ]";
            string JWCWMSD0320PHTag = "[ { \"server\": \"JWRTPMS\",\"tag\": \"JHCFC-CWMS-D03-20-PH-PV\"} ]";
            string JWCWMSD0320TemperatureTag = "[ { \"server\": \"JWRTPMS\",\"tag\": \"JHCFC-CWMS-D03-20-TEMP-PV\"} ]";
            string JWCWMSD0320ConductivityTag = "[ { \"server\": \"JWRTPMS\",\"tag\": \"JHCFC-CWMS-D03-20-COND-PV\"} ]";


            // Each fetch is awaited before the next starts, so the six readings arrive one after
            // another and the screen updates only after all six are done.
            List<string> JWCWMSD0320FlowValueAndCount = await getAsyncData(JWCWMSD0320FlowTag);
            List<string> JWCWMSD0320SSValueAndCount = await getAsyncData(JWCWMSD0320SSTag);
            List<string> JWCWMSD0320CODValueAndCount = await getAsyncData(JWCWMSD0320CODTag);
            List<string> JWCWMSD0320PHValueAndCount = await getAsyncData(JWCWMSD0320PHTag);
            List<string> JWCWMSD0320TemperatureValueAndCount = await getAsyncData(JWCWMSD0320TemperatureTag);
            List<string> JWCWMSD0320ConductivityValueAndCount = await getAsyncData(JWCWMSD0320ConductivityTag);

            Task.WaitAll();
            // Index 0 is the reading and index 1 the count, which is not used here. A failed fetch
            // leaves an empty reading, so only the unit is shown, for example " m3/hr". A status
            // word gets the unit too, as in "Bad mg/L". pH is dimensionless and gets no suffix.
            JWCWMSD0320FlowValue = JWCWMSD0320FlowValueAndCount[0]+ " m3/hr" ;
            JWCWMSD0320SSValue = JWCWMSD0320SSValueAndCount[0]+ " mg/L" ;
            JWCWMSD0320CODValue = JWCWMSD0320CODValueAndCount[0]+ " mg/L" ;
            JWCWMSD0320PHValue = JWCWMSD0320PHValueAndCount[0];
            JWCWMSD0320TemperatureValue = JWCWMSD0320TemperatureValueAndCount[0] + " ℃";
            JWCWMSD0320ConductivityValue = JWCWMSD0320ConductivityValueAndCount[0]+ " umho/cm";
            
            IsRunning1 = false;
                IsRunning2 = true;
           
        }
        /// <summary>
        /// Same fetch as setAsyncData, but it leaves IsRunning1 and IsRunning2 alone, so the
        /// periodic refresh does not bring back the loading state.
        /// </summary>
        async Task reSetAsyncData()
        {
            string JWCWMSD0320FlowTag = "[ { \"server\": \"JWRTPMS\",\"tag\": \"JHCFC-CWMS-D03-20-FLOW-PV\"} ]";
            string JWCWMSD0320SSTag = "[ { \"server\": \"JWRTPMS\",\"tag\": \"JHCFC-CWMS-D03-20-SS-PV\"} ]";
            string JWCWMSD0320CODTag = "[ { \"server\": \"JWRTPMS\",\"tag\": \"JHCFC-CWMS-D03-20-COD-PV\"} ]";
            string JWCWMSD0320PHTag = "[ { \"server\": \"JWRTPMS\",\"tag\": \"JHCFC-CWMS-D03-20-PH-PV\"} ]";
            string JWCWMSD0320TemperatureTag = "[ { \"server\": \"JWRTPMS\",\"tag\": \"JHCFC-CWMS-D03-20-TEMP-PV\"} ]";
            string JWCWMSD0320ConductivityTag = "[ { \"server\": \"JWRTPMS\",\"tag\": \"JHCFC-CWMS-D03-20-COND-PV\"} ]";


            List<string> JWCWMSD0320FlowValueAndCount = await getAsyncData(JWCWMSD0320FlowTag);
            List<string> JWCWMSD0320SSValueAndCount = await getAsyncData(JWCWMSD0320SSTag);
            List<string> JWCWMSD0320CODValueAndCount = await getAsyncData(JWCWMSD0320CODTag);
            List<string> JWCWMSD0320PHValueAndCount = await getAsyncData(JWCWMSD0320PHTag);
            List<string> JWCWMSD0320TemperatureValueAndCount = await getAsyncData(JWCWMSD0320TemperatureTag);
            List<string> JWCWMSD0320ConductivityValueAndCount = await getAsyncData(JWCWMSD0320ConductivityTag);

            Task.WaitAll();
            JWCWMSD0320FlowValue = JWCWMSD0320FlowValueAndCount[0]+ " m3/hr" ;
            JWCWMSD0320SSValue = JWCWMSD0320SSValueAndCount[0]+ " mg/L" ;
            JWCWMSD0320CODValue = JWCWMSD0320CODValueAndCount[0]+ " mg/L" ;
            JWCWMSD0320PHValue = JWCWMSD0320PHValueAndCount[0];
            JWCWMSD0320TemperatureValue = JWCWMSD0320TemperatureValueAndCount[0] + " ℃";
            JWCWMSD0320ConductivityValue = JWCWMSD0320ConductivityValueAndCount[0]+ " umho/cm";
           
        }

        async Task<List<string>> getAsyncData(string tagInformation)
        {
            try
            {
                string value = "";
                string count = "";
                List<string> valueAndCount = new List<string> { };
                // Replaced on every call, so after a refresh it holds only the last tag's list.
                aiJsonDataCollection = JsonConvert.DeserializeObject<List<PITag>>(tagInformation);

                using (var client = new HttpClient())
                {
                    // value and count are overwritten on every pass, so with more than one tag in
                    // the list only the last tag's reading is returned.
                    for (var i = 0; i < aiJsonDataCollection.Count; i++)
                    {
                        // A failed request, including a non-success status from
                        // EnsureSuccessStatusCode, is caught here and skips this tag. Any other
                        // exception, such as a JSON shape the branches do not expect, leaves the
                        // loop and is rethrown below.
                        try {
                            // The PI Web API path is \\server\tag, so the first tag below yields
                            // path=\\JWRTPMS\JHCFC-CWMS-D03-20-FLOW-PV. The four backslashes in
                            // the literal become two in the string, and "\\" becomes the one
                            // separator.
                            string url = String.Format("https://pi-historian.example/piwebapi/points?path=\\\\{0}\\{1}", aiJsonDataCollection[i].server, aiJsonDataCollection[i].tag);
                            // The header is set on this client's defaults, so it applies to both
                            // the point lookup and the value request.
                            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", "BASIC_AUTH_CREDENTIALS_PLACEHOLDER");

                            var response = await client.GetAsync(url);
                            response.EnsureSuccessStatusCode();
                            string contentString = await response.Content.ReadAsStringAsync();
                            JObject Obj1 = JObject.Parse(contentString);

                            // The point lookup does not return the reading itself. It returns the
                            // URL of the point's current value, which is fetched in a second
                            // request. A full refresh therefore makes two requests per tag, twelve
                            // in all.
                            string link = Obj1["Links"]["Value"].ToString();


                            var valueResponse = await client.GetAsync(link);
                            valueResponse.EnsureSuccessStatusCode();
                            string valueString = await valueResponse.Content.ReadAsStringAsync();
                            JObject Obj = JObject.Parse(valueString);

                            double resultValue;
                            // A healthy sensor reports a number here. When the historian has no
                            // good value, "Value" is an object whose "Name" holds a system state
                            // instead, which the else branch shows word for word.
                            bool r = double.TryParse(Obj["Value"].ToString(), out resultValue);
                            if (r == true)
                            {
                                Jarr1 = Convert.ToDouble(Obj["Value"].Value<JValue>());
                                Jarr2 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                                // Always two decimals in the current culture, for example 7.5
                                // becomes "7.50" and 1234 becomes "1234.00".
                                value = Jarr1.ToString("0.00");
                                count = "0";
                            }
                            else
                            {
                                // Only the state names listed below are recognised. Any other name
                                // leaves value and count as they were, which for a one-entry tag
                                // list means the empty strings from the start of the call.
                                if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Bad")
                                {

                                    Jarr2 = Convert.ToString(Obj["Timestamp"].Value<JValue>());

                                    value = "Bad";
                                    count = "0";

                                }
                                else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Scan Off")
                                {


                                    Jarr2 = Convert.ToString(Obj["Timestamp"].Value<JValue>());

                                    value = "Scan Off";
                                    count = "0";
                                }
                                else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Configure")
                                {

                                    Jarr2 = Convert.ToString(Obj["Timestamp"].Value<JValue>());

                                    value = "Configure";
                                    count = "0";
                                }
                                else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "No Data")
                                {

                                    Jarr2 = Convert.ToString(Obj["Timestamp"].Value<JValue>());

                                    value = "No Data";
                                    count = "0";
                                }
                                else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "I/O Timeout")
                                {

                                    Jarr2 = Convert.ToString(Obj["Timestamp"].Value<JValue>());

                                    value = "I/O Timeout";
                                    count = "0";
                                }
                                else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Failed")
                                {

                                    Jarr2 = Convert.ToString(Obj["Timestamp"].Value<JValue>());

                                    value = "Failed";
                                    count = "0";
                                }
                                else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Error")
                                {

                                    Jarr2 = Convert.ToString(Obj["Timestamp"].Value<JValue>());

                                    value = "Error";
                                    count = "0";
                                }
                                else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Intf Shut")
                                {

                                    Jarr2 = Convert.ToString(Obj["Timestamp"].Value<JValue>());

                                    value = "Intf Shut";
                                    count = "0";
                                }
                                else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "snapfix")
                                {

                                    Jarr2 = Convert.ToString(Obj["Timestamp"].Value<JValue>());

                                    value = "snapfix";
                                    count = "0";
                                }
                                else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Pt Created")
                                {

                                    Jarr2 = Convert.ToString(Obj["Timestamp"].Value<JValue>());

                                     // Only these two states also append a row to Data, keyed by
                                     // the point's WebId from the first response. Nothing shown
                                     // clears Data, so each refresh adds another row while the
                                     // state lasts.
                                     Data.Add(new LinkValue4 { Value = "Pt Created" , Count = 0 ,ColumnSpan = 0 ,
                                                                       WebID = Obj1["WebId"].ToString() });

                                    value = "Pt Created";
                                    count = "0";
                                }
                                else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Not Connect")
                                {

                                    Jarr2 = Convert.ToString(Obj["Timestamp"].Value<JValue>());

                                     Data.Add(new LinkValue4 { Value = "Not Connect" , Count = 0 ,ColumnSpan = 0 ,
                                                                       WebID = Obj1["WebId"].ToString() });

                                    value = "Not Connect";
                                    count = "0";
                                }
                                else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Arc Off-line")
                                {

                                    Jarr2 = Convert.ToString(Obj["Timestamp"].Value<JValue>());

                                    value = "Arc Off-line";
                                    count = "0";
                                }
                                else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Comm Fail")
                                {

                                    Jarr2 = Convert.ToString(Obj["Timestamp"].Value<JValue>());

                                    value = "Comm Fail";
                                    count = "0";
                                }
                                else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Bad Input")
                                {

                                    Jarr2 = Convert.ToString(Obj["Timestamp"].Value<JValue>());

                                    value = "Bad Input";
                                    count = "0";
                                }
                                else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "No Result")
                                {

                                    Jarr2 = Convert.ToString(Obj["Timestamp"].Value<JValue>());

                                    value = "No Result";
                                    count = "0";
                                }
                            }
                        }
                        catch(HttpRequestException)
                        {

                        }

                    }
                }
                // Always two entries, value then count. count is "0" for every recognised reading
                // and "" when none was recognised.
                valueAndCount.Add(value);
                valueAndCount.Add(count);


                return valueAndCount;
            }
            catch (Exception)
            {
                // A bare throw keeps the original stack trace for the caller.
                throw;

            }
        }

        /// <summary>
        /// CallerMemberName supplies the calling property's name, so setters call this with no
        /// argument.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        
    }
}
