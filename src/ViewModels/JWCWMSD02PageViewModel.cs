using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Navigation;
using PropertyChanged;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Forms;
using XFLib.Services;
using lanlaLor.Models;
using lanlaLor.Helpers;

namespace lanlaLor.ViewModels
{
    /// <summary>
    /// Fody adds change notification to the auto-properties. This is what makes the new readings
    /// appear on screen.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class JWCWMSD02PageViewModel : System.ComponentModel.INotifyPropertyChanged, INavigationAware, INavigatedAware
    {
        readonly INavigationService navigationService;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        ObservableCollection<LinkValue4> data = new ObservableCollection<LinkValue4>();
        public ObservableCollection<LinkValue4> Data
        {
            get
            {
                return data;
            }
            set
            {
                // Assigning the same collection again is ignored.
                if (object.Equals(Data, value))
                    return;
                data = value;
            }
        }
        public string aiTags { get; set; }
        public string diTags { get; set; }
        public string JWCWMSD02FlowValue { get; set; }
        public string JWCWMSD02SSValue { get; set; }
        public string JWCWMSD02CODValue { get; set; }
        public string JWCWMSD02PHValue { get; set; }
        public string JWCWMSD02TemperatureValue { get; set; }
        public string JWCWMSD02ConductivityValue { get; set; }
        public string JWCWMSD02FlowCount { get; set; }
        public string JWCWMSD02SSCount { get; set; }
        public string JWCWMSD02CODCount { get; set; }
        public string JWCWMSD02PHCount { get; set; }
        public string JWCWMSD02TemperatureCount { get; set; }
        public string JWCWMSD02ConductivityCount { get; set; }
        public List<PITag> aiJsonDataCollection { get; set; }
        public List<PITag> diJsonDataCollection { get; set; }
        public double Jarr1 { get; set; }
        public string Jarr2 { get; set; }
        public string Jarr3 { get; set; }
        public string Jarr4 { get; set; }
        public double Jarr5 { get; set; }
        public string Jarr6 { get; set; }
        public string Jarr7 { get; set; }
        public string Jarr8 { get; set; }
        public bool IsRunning1 { get; set; }
        public bool IsRunning2 { get; set; }
        public JWCWMSD02PageViewModel(INavigationService navigationService)
        {
            this.navigationService = navigationService;
        }
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Stopping the timer here means no refresh runs while another page is shown.
            // OnNavigatedTo restarts it.
            timerScheduled.Stop();
        }
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // This call is not awaited, so the timer below starts without waiting for the first
            // load to finish.
            setAsyncData().OnFailure(() => { IsRunning1 = false; IsRunning2 = true; });
            // The timer is created on the first visit only. Later visits restart the same timer,
            // so there is never more than one.
            if (timerScheduled == null)
            {
                timerScheduled = new StoppableTimer(TimeSpan.FromSeconds(30), () =>
                {
                    // Timer ticks are moved to the main thread because the refresh sets properties
                    // the page is bound to.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        reSetAsyncData();
                    });
                });
                timerScheduled.Start();
            }
            else
            {
                timerScheduled.Stop();
                timerScheduled.Start();
            }
        }
        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }
        private async Task setAsyncData()
        {
            // IsRunning1 is true only during the first load and IsRunning2 only after it. The
            // 30-second refreshes in reSetAsyncData leave both flags unchanged.
            IsRunning1 = true;
            IsRunning2 = false;
            var tags1 = @"[ { ""server"": ""JWRTPMS"",""tag"": ""JUT-CWMS-D02-FLOW-PV""} ]";
            var JWCWMSD02SSTag = @"[ { ""server"": ""JWRTPMS"",""tag"": ""JUT-CWMS-D02-SS-PV""} ]";
            var JWCWMSD02CODTag = @"[ { ""server"": ""JWRTPMS"",""tag"": ""JUT-CWMS-D02-COD-PV""} ]";
            var JWCWMSD02PHTag = @"[ { ""server"": ""JWRTPMS"",""tag"": ""JUT-CWMS-D02-PH-PV""} ]";
            var JWCWMSD02TemperatureTag = @"[ { ""server"": ""JWRTPMS"",""tag"": ""JUT-CWMS-D02-TEMP-PV""} ]";
            var JWCWMSD02ConductivityTag = @"[ { ""server"": ""JWRTPMS"",""tag"": ""JUT-CWMS-D02-COND-PV""} ]";
            // Each request is awaited before the next starts, so the six readings are fetched one
            // after another.
            List<string> JWCWMSD02FlowValueAndCount = await getAsyncData(tags1);
            List<string> JWCWMSD02SSValueAndCount = await getAsyncData(JWCWMSD02SSTag);
            List<string> JWCWMSD02CODValueAndCount = await getAsyncData(JWCWMSD02CODTag);
            List<string> JWCWMSD02PHValueAndCount = await getAsyncData(JWCWMSD02PHTag);
            List<string> JWCWMSD02TemperatureValueAndCount = await getAsyncData(JWCWMSD02TemperatureTag);
            List<string> JWCWMSD02ConductivityValueAndCount = await getAsyncData(JWCWMSD02ConductivityTag);
            Task.WaitAll();
            JWCWMSD02FlowValue = JWCWMSD02FlowValueAndCount[0] + " m3/hr";
            JWCWMSD02SSValue = JWCWMSD02SSValueAndCount[0] + " mg/L";
            JWCWMSD02CODValue = JWCWMSD02CODValueAndCount[0] + " mg/L";
            // pH is unitless, so no suffix is added.
            JWCWMSD02PHValue = JWCWMSD02PHValueAndCount[0];
            JWCWMSD02TemperatureValue = JWCWMSD02TemperatureValueAndCount[0] + " ℃";
            JWCWMSD02ConductivityValue = JWCWMSD02ConductivityValueAndCount[0] + " umho/cm";
            IsRunning1 = false;
            IsRunning2 = true;
        }
        /// <summary>
        /// This does the same fetch and formatting as setAsyncData, but without the busy flags, so
        /// the periodic refresh does not show the loading state.
        /// </summary>
        private async Task reSetAsyncData()
        {
            var tags1 = @"[ { ""server"": ""JWRTPMS"",""tag"": ""JUT-CWMS-D02-FLOW-PV""} ]";
            var JWCWMSD02SSTag = @"[ { ""server"": ""JWRTPMS"",""tag"": ""JUT-CWMS-D02-SS-PV""} ]";
            var JWCWMSD02CODTag = @"[ { ""server"": ""JWRTPMS"",""tag"": ""JUT-CWMS-D02-COD-PV""} ]";
            var JWCWMSD02PHTag = @"[ { ""server"": ""JWRTPMS"",""tag"": ""JUT-CWMS-D02-PH-PV""} ]";
            var JWCWMSD02TemperatureTag = @"[ { ""server"": ""JWRTPMS"",""tag"": ""JUT-CWMS-D02-TEMP-PV""} ]";
            var JWCWMSD02ConductivityTag = @"[ { ""server"": ""JWRTPMS"",""tag"": ""JUT-CWMS-D02-COND-PV""} ]";
            List<string> JWCWMSD02FlowValueAndCount = await getAsyncData(tags1);
            List<string> JWCWMSD02SSValueAndCount = await getAsyncData(JWCWMSD02SSTag);
            List<string> JWCWMSD02CODValueAndCount = await getAsyncData(JWCWMSD02CODTag);
            List<string> JWCWMSD02PHValueAndCount = await getAsyncData(JWCWMSD02PHTag);
            List<string> JWCWMSD02TemperatureValueAndCount = await getAsyncData(JWCWMSD02TemperatureTag);
            List<string> JWCWMSD02ConductivityValueAndCount = await getAsyncData(JWCWMSD02ConductivityTag);
            Task.WaitAll();
            JWCWMSD02FlowValue = JWCWMSD02FlowValueAndCount[0] + " m3/hr";
            JWCWMSD02SSValue = JWCWMSD02SSValueAndCount[0] + " mg/L";
            JWCWMSD02CODValue = JWCWMSD02CODValueAndCount[0] + " mg/L";
            JWCWMSD02PHValue = JWCWMSD02PHValueAndCount[0];
            JWCWMSD02TemperatureValue = JWCWMSD02TemperatureValueAndCount[0] + " ℃";
            JWCWMSD02ConductivityValue = JWCWMSD02ConductivityValueAndCount[0] + " umho/cm";
        }
        private async Task<List<string>> getAsyncData(string tagInformation)
        {
            try
            {
                string value = "";
                string count = "";
                List<string> valueAndCount = new List<string>();
                // This stores into the shared aiJsonDataCollection property, so the last call's
                // tag list is what remains there.
                aiJsonDataCollection = JsonConvert.DeserializeObject<List<PITag>>(tagInformation);
                using (var client = new HttpClient())
                {
                    // value and count are overwritten on each pass, so only the last tag's result
                    // is returned. Every caller passes a one-element array.
                    for (int i = 0; i < aiJsonDataCollection.Count; i++)
                    {
                    try
                    {
                        // This builds a path of the form \\server\tag. For example, server JWRTPMS
                        // and tag JUT-CWMS-D02-FLOW-PV give path=\\JWRTPMS\JUT-CWMS-D02-FLOW-PV.
                        var requestUri = string.Format("https://piserver.example/piwebapi/points?path=\\\\{0}\\{1}", aiJsonDataCollection[i].server, aiJsonDataCollection[i].tag);
                        // The header is set on the client, so the follow-up request to the
                        // Links.Value URL carries the same Authorization.
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", "YOUR_BASIC_AUTH_CREDENTIALS");
                        var response = await client.GetAsync(requestUri);
                        response.EnsureSuccessStatusCode();
                        var data = await response.Content.ReadAsStringAsync();
                        JObject o1 = JObject.Parse(data);
                        // This is a two-step lookup. The first response resolves the point by
                        // path, and its Links.Value entry is the URL that returns the current
                        // value.
                        var URIvalue = o1["Links"]["Value"].ToString();
                        var response1 = await client.GetAsync(URIvalue);
                        response1.EnsureSuccessStatusCode();
                        var data1 = JObject.Parse(await response1.Content.ReadAsStringAsync());
                        // A numeric Value is shown with two decimals in the current culture, e.g.
                        // 7.456 becomes "7.46". Otherwise Value is an object whose Name is a
                        // status text, and that text is shown in place of the number. A Name not
                        // matched below leaves value as it was.
                        if (double.TryParse(data1["Value"].ToString(), out _))
                        {
                            Jarr1 = Convert.ToDouble(data1["Value"]);
                            Jarr2 = Convert.ToString(data1["Timestamp"]);
                            value = Jarr1.ToString("0.00");
                            count = "0";
                        }
                        else if (Convert.ToString(data1["Value"]["Name"]) == "Bad")
                        {
                            Jarr2 = Convert.ToString(data1["Timestamp"]);
                            value = "Bad";
                            count = "0";
                        }
                        else if (Convert.ToString(data1["Value"]["Name"]) == "Scan Off")
                        {
                            Jarr2 = Convert.ToString(data1["Timestamp"]);
                            value = "Scan Off";
                            count = "0";
                        }
                        else if (Convert.ToString(data1["Value"]["Name"]) == "Configure")
                        {
                            Jarr2 = Convert.ToString(data1["Timestamp"]);
                            value = "Configure";
                            count = "0";
                        }
                        else if (Convert.ToString(data1["Value"]["Name"]) == "No Data")
                        {
                            Jarr2 = Convert.ToString(data1["Timestamp"]);
                            value = "No Data";
                            count = "0";
                        }
                        else if (Convert.ToString(data1["Value"]["Name"]) == "I/O Timeout")
                        {
                            Jarr2 = Convert.ToString(data1["Timestamp"]);
                            value = "I/O Timeout";
                            count = "0";
                        }
                        else if (Convert.ToString(data1["Value"]["Name"]) == "Failed")
                        {
                            Jarr2 = Convert.ToString(data1["Timestamp"]);
                            value = "Failed";
                            count = "0";
                        }
                        else if (Convert.ToString(data1["Value"]["Name"]) == "Error")
                        {
                            Jarr2 = Convert.ToString(data1["Timestamp"]);
                            value = "Error";
                            count = "0";
                        }
                        else if (Convert.ToString(data1["Value"]["Name"]) == "Intf Shut")
                        {
                            Jarr2 = Convert.ToString(data1["Timestamp"]);
                            value = "Intf Shut";
                            count = "0";
                        }
                        else if (Convert.ToString(data1["Value"]["Name"]) == "snapfix")
                        {
                            Jarr2 = Convert.ToString(data1["Timestamp"]);
                            value = "snapfix";
                            count = "0";
                        }
                        else if (Convert.ToString(data1["Value"]["Name"]) == "Pt Created")
                        {
                            Jarr2 = Convert.ToString(data1["Timestamp"]);
                            var webID = o1["WebId"].ToString();

                            // Only "Pt Created" and "Not Connect" add a row to Data, keyed by the
                            // point's WebId. Nothing here removes rows, so each refresh that sees
                            // one of these statuses appends another.
                            Data.Add(new LinkValue4
                            {
                                Value = "Pt Created",
                                Count = 0,
                                ColumnSpan = 0,
                                WebID = webID
                            });
                            value = "Pt Created";
                            count = "0";
                        }
                        else if (Convert.ToString(data1["Value"]["Name"]) == "Not Connect")
                        {
                            Jarr2 = Convert.ToString(data1["Timestamp"]);
                            var WebID = o1["WebId"].ToString();
                            Data.Add(new LinkValue4
                            {
                                Value = "Not Connect",
                                Count = 0,
                                ColumnSpan = 0,
                                WebID = WebID
                            });
                            value = "Not Connect";
                            count = "0";
                        }
                        else if (Convert.ToString(data1["Value"]["Name"]) == "Arc Off-line")
                        {
                            Jarr2 = Convert.ToString(data1["Timestamp"]);
                            value = "Arc Off-line";
                            count = "0";
                        }
                        else if (Convert.ToString(data1["Value"]["Name"]) == "Comm Fail")
                        {
                            Jarr2 = Convert.ToString(data1["Timestamp"]);
                            value = "Comm Fail";
                            count = "0";
                        }
                        else if (Convert.ToString(data1["Value"]["Name"]) == "Bad Input")
                        {
                            Jarr2 = Convert.ToString(data1["Timestamp"]);
                            value = "Bad Input";
                            count = "0";
                        }
                        else if (Convert.ToString(data1["Value"]["Name"]) == "No Result")
                        {
                            Jarr2 = Convert.ToString(data1["Timestamp"]);
                            value = "No Result";
                            count = "0";
                        }
                        }
                        catch (System.Net.Http.HttpRequestException)
                        {

                        }
                    }
                }
                // The result always has two items. [0] is the display text and [1] is the count,
                // which every branch here sets to "0". Callers read only [0].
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
        private StoppableTimer timerScheduled { get; set; }
    }
}
