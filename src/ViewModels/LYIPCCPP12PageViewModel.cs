/*
 * Reads ten plant tags from a web API and stores the results in string properties for a page: five
 * tags give a current reading and five give a count. Each tag is fetched with two HTTP GETs: the
 * first resolves the point by its path, and the second reads the point's current value.
 * OnNavigatedTo loads every tag once, with the IsRunning1/IsRunning2 flags showing that a load is
 * in progress, and then starts a 30-second timer that reloads on the main thread. OnNavigatedFrom
 * stops that timer, so polling only runs while the page is shown. The value fetches may also add a
 * row to valueData for certain point states.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Forms;
using lanlaLor.Models;
using XFLib.Services;
using lanlaLor.Helpers;
using System.Linq;

namespace lanlaLor.ViewModels
{
    public class LYIPCCPP12PageViewModel : INotifyPropertyChanged, INavigationAware
    {
        private readonly INavigationService navigationService;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Holds one row per point found in the "Pt Created" or "Not Connect" state, keyed by state
        /// and WebId. Rows are added by getAsyncValueData and are never removed here, so a row
        /// stays after the point recovers.
        /// </summary>
        public ObservableCollection<LinkValue4> valueData { get; set; } = new ObservableCollection<LinkValue4>();
        public ObservableCollection<LinkValue2> countData { get; set; } = new ObservableCollection<LinkValue2>();

        public string aiTags { get; set; }
        public string diTags { get; set; }

        /// <summary>
        /// Filled from the PE2 tags: either a number formatted with two decimals or a state name
        /// such as "Bad", as returned by getAsyncValueData.
        /// </summary>
        public string LYIPCCPP13307NH3Value { get; set; }
        public string LYIPCCPP13308NH3Value { get; set; }
        public string LYIPCCPP13309CL2Value { get; set; }
        public string LYIPCCPP13310NH3Value { get; set; }
        public string LYIPCCPP13311NH3Value { get; set; }

        /// <summary>
        /// Filled from the PE tags by getAsyncCountData. Each is the point's state name when that
        /// name parses as a number, and an empty string otherwise.
        /// </summary>
        public string LYIPCCPP13307NH3Count { get; set; }
        public string LYIPCCPP13308NH3Count { get; set; }
        public string LYIPCCPP13309CL2Count { get; set; }
        public string LYIPCCPP13310NH3Count { get; set; }
        public string LYIPCCPP13311NH3Count { get; set; }

        public DelegateCommand LYIPCCPP11Command { get; set; }
        public DelegateCommand JALNOVIAHomeCommand { get; set; }
        /// <summary>
        /// Jarr1 and Jarr2 are shared by every value fetch. Each successful fetch overwrites them,
        /// so after a full load they hold the last tag that set them.
        /// </summary>
        public double Jarr1 { get; set; }
        public string Jarr2 { get; set; }
        public string Jarr3 { get; set; }
        public string Jarr4 { get; set; }
        public double Jarr5 { get; set; }
        public string Jarr6 { get; set; }
        public string Jarr7 { get; set; }
        public string Jarr8 { get; set; }
        /// <summary>
        /// The two flags are always set as opposites: (true, false) while setAsyncData runs and
        /// (false, true) once it finishes or fails.
        /// </summary>
        public bool IsRunning1 { get; set; }
        public bool IsRunning2 { get; set; }

        /// <summary>
        /// Created on the first navigation to the page and reused on later visits, so only one
        /// timer ever polls for this view model.
        /// </summary>
        private StoppableTimer timerScheduled { get; set; }

        public LYIPCCPP12PageViewModel(INavigationService navigationService)
        {
            this.navigationService = navigationService;

            // Both commands navigate by page name. The task returned by NavigateAsync is not
            // awaited.
            LYIPCCPP11Command = new DelegateCommand(() =>
            {
                navigationService.NavigateAsync("LYIPCCPP11Page");
            });
            JALNOVIAHomeCommand = new DelegateCommand(() =>
            {
                navigationService.NavigateAsync("JALNOVIAHomePage");
            });
        }
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Stopping here keeps the timer from calling the API while another page is shown.
            // OnNavigatedTo starts it again on return.
            timerScheduled.Stop();
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // The load is started without awaiting, so navigation is not held up by twenty HTTP
            // requests. The OnFailure callback puts the flags into the same finished state that
            // setAsyncData sets at its end.
            setAsyncData().OnFailure(() => { IsRunning1 = false; IsRunning2 = true; });

            if (timerScheduled == null)
            {
                var interval = TimeSpan.FromSeconds(30);
                timerScheduled = new StoppableTimer(interval, () =>
                {
                    // Ticks are marshalled to the main thread because the refresh assigns bound
                    // properties and can add to an ObservableCollection. The refresh is not
                    // awaited.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        reSetAsyncData();
                    });
                });

                timerScheduled.Start();
            }
            else
            {
                // Restarting the existing timer begins a fresh 30-second wait after the immediate
                // load above, instead of letting an earlier countdown fire soon after it.
                timerScheduled.Stop();
                timerScheduled.Start();
            }
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }

        private async Task setAsyncData()
        {
            // Raising the busy flag before any request lets the page show a loading state for the
            // whole initial load.
            IsRunning1 = true;
            IsRunning2 = false;

            // Each tag is a JSON array holding one object with server and tag fields. Tags ending
            // in PE feed the Count properties, and tags ending in PE2 feed the Value properties.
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

            // The fetches run one at a time in this order. If one throws, the fetches after it are
            // skipped, and properties already assigned keep their new values.
            LYIPCCPP13307NH3Value = await getAsyncValueData(LYIPCCPP13307NH3PE2Tag);

            LYIPCCPP13308NH3Value = await getAsyncValueData(LYIPCCPP13308NH3PE2Tag);

            LYIPCCPP13309CL2Value = await getAsyncValueData(LYIPCCPP13309CL2PE2Tag);

            LYIPCCPP13310NH3Value = await getAsyncValueData(LYIPCCPP13310NH3PE2Tag);

            LYIPCCPP13311NH3Value = await getAsyncValueData(LYIPCCPP13311NH3PE2Tag);

            LYIPCCPP13307NH3Count = await getAsyncCountData(LYIPCCPP13307NH3PETag);

            LYIPCCPP13308NH3Count = await getAsyncCountData(LYIPCCPP13308NH3PETag);

            LYIPCCPP13309CL2Count = await getAsyncCountData(LYIPCCPP13309CL2PETag);

            LYIPCCPP13310NH3Count = await getAsyncCountData(LYIPCCPP13310NH3PETag);

            LYIPCCPP13311NH3Count = await getAsyncCountData(LYIPCCPP13311NH3PETag);

            Task.WaitAll();

            // This is reached only if all ten fetches succeed; otherwise the flags are reset by
            // the OnFailure callback in OnNavigatedTo.
            IsRunning1 = false;
            IsRunning2 = true;
        }

        /// <summary>
        /// Performs the same ten fetches as setAsyncData but leaves IsRunning1 and IsRunning2
        /// untouched, so a timed refresh updates the values without showing the loading state
        /// again.
        /// </summary>
        private async Task reSetAsyncData()
        {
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

            LYIPCCPP13307NH3Value = await getAsyncValueData(LYIPCCPP13307NH3PE2Tag);

            LYIPCCPP13308NH3Value = await getAsyncValueData(LYIPCCPP13308NH3PE2Tag);

            LYIPCCPP13309CL2Value = await getAsyncValueData(LYIPCCPP13309CL2PE2Tag);

            LYIPCCPP13310NH3Value = await getAsyncValueData(LYIPCCPP13310NH3PE2Tag);

            LYIPCCPP13311NH3Value = await getAsyncValueData(LYIPCCPP13311NH3PE2Tag);

            LYIPCCPP13307NH3Count = await getAsyncCountData(LYIPCCPP13307NH3PETag);

            LYIPCCPP13308NH3Count = await getAsyncCountData(LYIPCCPP13308NH3PETag);

            LYIPCCPP13309CL2Count = await getAsyncCountData(LYIPCCPP13309CL2PETag);

            LYIPCCPP13310NH3Count = await getAsyncCountData(LYIPCCPP13310NH3PETag);

            LYIPCCPP13311NH3Count = await getAsyncCountData(LYIPCCPP13311NH3PETag);

            Task.WaitAll();
        }

        /// <summary>
        /// Returns the point's current value as text: a number with two decimals, one of the listed
        /// state names, or an empty string when the state name is not listed. Errors from parsing
        /// or HTTP are rethrown to the caller.
        /// </summary>
        private async Task<string> getAsyncValueData(string valueTag)
        {
            var strReturn = "";
            try
            {
                // Only the first element of the parsed array is used; further elements would be
                // ignored.
                var tags = JsonConvert.DeserializeObject<List<PITag>>(valueTag);

                var pitag = tags[0];
                using (var client = new HttpClient())
                {
                    // The doubled backslashes in the literal yield a path of the form
                    // \\server\tag. For server S and tag T the query becomes path=\\S\T.
                    var uriStr = string.Format("https://pivision.plant.example/piwebapi/points?path=\\\\{0}\\{1}", pitag.server, pitag.tag);

                    // A new client is built for every fetch, so the authorization header has to be
                    // set on each one.
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", "BASIC_CREDENTIALS_PLACEHOLDER");

                    HttpResponseMessage response1 = await client.GetAsync(uriStr);
                    response1.EnsureSuccessStatusCode();

                    //get the response as string.
                    string responseContent1 = await response1.Content.ReadAsStringAsync();
                    var Obj1 = JObject.Parse(responseContent1);

                    //value url 
                    var resultURL = Obj1["Links"]["Value"].ToString();

                    HttpResponseMessage response2 = await client.GetAsync(resultURL);
                    response2.EnsureSuccessStatusCode();

                    //get the response as string.
                    string responseContent2 = await response2.Content.ReadAsStringAsync();
                    var value2 = JObject.Parse(responseContent2);

                    double result0;
                    // A numeric Value takes this branch. For example, 7 becomes "7.00" and 3.14159
                    // becomes "3.14", and Jarr1 keeps the full double.
                    if (Double.TryParse(value2["Value"].ToString(), out result0))
                    {
                        Jarr1 = Convert.ToDouble(value2["Value"]);
                        Jarr2 = Convert.ToString(value2["Timestamp"]);
                        strReturn = Jarr1.ToString("0.00");
                    }
                    else
                    {
                        // When Value is not numeric, it is an object whose Name field carries a
                        // state such as "Bad" or "Shutdown". A name matched below is returned
                        // as-is together with its timestamp in Jarr2.
                        string strText = Convert.ToString(value2["Value"]["Name"]);

                        if (strText == "Bad")
                        {
                            Jarr2 = Convert.ToString(value2["Timestamp"]);

                            strReturn = "Bad";
                        }
                        else if (strText == "Scan Off")
                        {
                            Jarr2 = Convert.ToString(value2["Timestamp"]);

                            strReturn = "Scan Off";
                        }
                        else if (strText == "Configure")
                        {
                            Jarr2 = Convert.ToString(value2["Timestamp"]);

                            strReturn = "Configure";
                        }
                        else if (strText == "No Data")
                        {
                            Jarr2 = Convert.ToString(value2["Timestamp"]);

                            strReturn = "No Data";
                        }
                        else if (strText == "I/O Timeout")
                        {
                            Jarr2 = Convert.ToString(value2["Timestamp"]);

                            strReturn = "I/O Timeout";
                        }
                        else if (strText == "Failed")
                        {
                            Jarr2 = Convert.ToString(value2["Timestamp"]);

                            strReturn = "Failed";
                        }
                        else if (strText == "Error")
                        {
                            Jarr2 = Convert.ToString(value2["Timestamp"]);

                            strReturn = "Error";
                        }
                        else if (strText == "Intf Shut")
                        {
                            Jarr2 = Convert.ToString(value2["Timestamp"]);

                            strReturn = "Intf Shut";
                        }
                        else if (strText == "snapfix")
                        {
                            Jarr2 = Convert.ToString(value2["Timestamp"]);

                            strReturn = "snapfix";
                        }
                        else if (strText == "Pt Created")
                        {
                            Jarr2 = Convert.ToString(value2["Timestamp"]);

                            strReturn = "Pt Created";
                            // 加入類別到數據集合

                            if (!valueData.Any(v => v.Value == "Pt Created" && v.WebID == Obj1["WebId"].ToString()))
                            {
                                valueData.Add(new LinkValue4 { Value = "Pt Created", Count = 0, ColumnSpan = 0, WebID = Obj1["WebId"].ToString() });
                            }
                        }
                        else if (strText == "Not Connect")
                        {
                            Jarr2 = Convert.ToString(value2["Timestamp"]);

                            strReturn = "Not Connect";
                            // 加入類別到數據集合

                            if (!valueData.Any(v => v.Value == "Not Connect" && v.WebID == Obj1["WebId"].ToString()))
                            {
                                valueData.Add(new LinkValue4 { Value = "Not Connect", Count = 0, ColumnSpan = 0, WebID = Obj1["WebId"].ToString() });
                            }
                        }
                        else if (strText == "Arc Off-line")
                        {
                            Jarr2 = Convert.ToString(value2["Timestamp"]);

                            strReturn = "Arc Off-line";
                        }
                        else if (strText == "Comm Fail")
                        {
                            Jarr2 = Convert.ToString(value2["Timestamp"]);

                            strReturn = "Comm Fail";
                        }
                        else if (strText == "Bad Input")
                        {
                            Jarr2 = Convert.ToString(value2["Timestamp"]);

                            strReturn = "Bad Input";
                        }
                        else if (strText == "No Result")
                        {
                            Jarr2 = Convert.ToString(value2["Timestamp"]);

                            strReturn = "No Result";
                        }
                        else if (strText == "Shutdown")
                        {
                            Jarr2 = Convert.ToString(value2["Timestamp"]);

                            strReturn = "Shutdown";
                        }
                        else if (strText == "Calc Failed")
                        {
                            Jarr2 = Convert.ToString(value2["Timestamp"]);

                            strReturn = "Calc Failed";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
                // The bare throw keeps the original stack trace, so setAsyncData fails at this
                // fetch and skips the fetches after it.
                throw;
            }

            // Stays empty when Value is not numeric and its Name matches none of the listed
            // states. In that case Jarr2 is not updated.
            return strReturn;
        }

        /// <summary>
        /// Follows the same two-step lookup as getAsyncValueData but has no catch block, so any
        /// exception goes straight to the caller.
        /// </summary>
        private async Task<string> getAsyncCountData(string valueTag)
        {
            var strReturn = "";

            var tags = JsonConvert.DeserializeObject<List<PITag>>(valueTag);

            var pitag = tags[0];
            using (var client = new HttpClient())
            {
                var uriStr = string.Format("https://pivision.plant.example/piwebapi/points?path=\\\\{0}\\{1}", pitag.server, pitag.tag);

                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", "BASIC_CREDENTIALS_PLACEHOLDER");

                HttpResponseMessage response1 = await client.GetAsync(uriStr);
                response1.EnsureSuccessStatusCode();

                //get the response as string.
                string responseContent1 = await response1.Content.ReadAsStringAsync();
                var Obj1 = JObject.Parse(responseContent1);

                //value url 
                var resultURL = Obj1["Links"]["Value"].ToString();

                HttpResponseMessage response2 = await client.GetAsync(resultURL);
                response2.EnsureSuccessStatusCode();

                //get the response as string.
                string responseContent2 = await response2.Content.ReadAsStringAsync();
                var value2 = JObject.Parse(responseContent2);

                double result0;
                // The text is returned only when Value is an object whose Name parses as a double.
                // For example, a Name of "12" returns "12", while a plain numeric Value or a Name
                // of "Bad" returns an empty string.
                if (value2["Value"] is JObject && Double.TryParse(value2["Value"]["Name"].ToString(), out result0))
                {
                    strReturn = value2["Value"]["Name"].ToString();
                }
            }

            return strReturn;
        }
    }
}
