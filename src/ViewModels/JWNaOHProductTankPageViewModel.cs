/*
 * Loads live process values for a list of tags and keeps them current for a page that shows them
 * sorted by name. On navigation to the page it fetches the tag list from an app API. For each tag
 * it then asks a points endpoint for the point and follows the point's Links.Value URL to read the
 * current value and timestamp, building one row per tag. A 30-second timer reruns the same method
 * on the main thread; once rows exist, it rereads the values and copies them into the shown rows
 * by position. Navigating away stops the timer, and tapping a row opens a trend page with the
 * result of Clone on that row.
 */
using Prism.Commands;
using Prism.Navigation;
using PropertyChanged;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Forms;
using XFLib.Services;
using lanlaLor.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Acr.UserDialogs;

namespace lanlaLor.ViewModels
{
    /// <summary>
    /// Lifecycle order: OnNavigatedTo starts loading and the timer, timer ticks refresh,
    /// OnNavigatedFrom stops the timer, and the next OnNavigatedTo restarts it.
    /// </summary>
    public class JWNaOHProductTankPageViewModel : INotifyPropertyChanged, INavigationAware
    {
        /// <summary>
        /// Rows shown to the user, sorted by Name; replaced by a new collection at the end of the
        /// first load and afterwards only updated field by field.
        /// </summary>
        public ObservableCollection<LinkValue> Data { get; set; } = new ObservableCollection<LinkValue>();

        /// <summary>
        /// Rows in the order of aiJsonDataCollection, one per tag, so Data2[i] belongs to
        /// aiJsonDataCollection[i]; the refresh branch depends on this pairing.
        /// </summary>
        public ObservableCollection<LinkValue> Data2 { get; set; } = new ObservableCollection<LinkValue>();

        /// <summary>
        /// Working copy rebuilt on each refresh: Data2 sorted by Name, so its positions line up
        /// with Data.
        /// </summary>
        public ObservableCollection<LinkValue> Data3 { get; set; } = new ObservableCollection<LinkValue>();

        public DelegateCommand ItemTappedCommand { get; set; }

        public double Jarr11 { get; set; }

        public string Jarr12 { get; set; }

        public string Jarr21 { get; set; }

        public string Jarr22 { get; set; }

        public string Jarr3 { get; set; }

        public double Jarr41 { get; set; }

        public string Jarr42 { get; set; }

        public string Jarr51 { get; set; }

        public string Jarr52 { get; set; }

        public string Jarr6 { get; set; }

        public bool IsRunning1 { get; set; }

        public bool IsRunning2 { get; set; }

        public string aiTags { get; set; }

        public string diTags { get; set; }

        public double Zero { get; set; }

        public double Span { get; set; }

        /// <summary>
        /// Tag list read once during the first load and reused by every later refresh; it stays
        /// null until that load deserializes it.
        /// </summary>
        public List<PITag> aiJsonDataCollection { get; set; }

        public int CurrentTasks { get; set; }

        /// <summary>
        /// Created on the first navigation to the page and kept for later navigations, which only
        /// stop and start it.
        /// </summary>
        private StoppableTimer timerScheduled { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Read by ItemTappedCommand, so it must be set before the command runs.
        /// </summary>
        public LinkValue SelectedItem { get; set; }

        private readonly INavigationService navigationService;

        public JWNaOHProductTankPageViewModel(INavigationService navigationService)
        {
            this.navigationService = navigationService;

            this.ItemTappedCommand = new DelegateCommand(async () =>
            {
                // The trend page receives whatever Clone returns, not the row object held in Data.
                LinkValue selectedItem = this.SelectedItem.Clone();

                NavigationParameters param = new NavigationParameters
                {
                    { "SelectedItem", selectedItem }
                };

                
                // The receiving page reads the row under the key "SelectedItem", so the key here
                // and there must match.
                await this.navigationService.NavigateAsync("JWNaOHTrendPage",param);
                
            });

        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Only the timer is halted; a refresh already in progress keeps running to its end.
            timerScheduled.Stop();
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // Started without await, so OnNavigatedTo returns before any data arrives and the
            // timer is set up right away.
            RefreshDataAsync();

            if (this.timerScheduled == null)
            {
                // Every 30 seconds the callback runs RefreshDataAsync again, the same method as
                // above, which decides by itself between a first load and a value refresh.
                this.timerScheduled = new StoppableTimer(TimeSpan.FromSeconds(30), () =>
                {
                    // The collections are bound to the page, so their changes are made on the main
                    // thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        this.RefreshDataAsync();
                    });
                });
                this.timerScheduled.Start();
            }
            else
            {
                // Stop followed by Start restarts the timer that OnNavigatedFrom halted when the
                // user left the page.
                this.timerScheduled.Stop();
                this.timerScheduled.Start();
            }

        }
        /// <summary>
        /// Works in two modes keyed on whether Data holds rows: a first load that builds one row
        /// per tag, and a refresh that rewrites Value and TimeStamp of existing rows. Any exception
        /// other than a per-tag HttpRequestException ends the call through the outer catch.
        /// </summary>
        private async Task RefreshDataAsync()
        {
            /* Get Tags*/
            try
            {
                // Data stays empty until the first load finishes its last tag, so timer ticks
                // during a slow first load land here and meet the IsRunning1 check below.
                if (!Data.Any())
                {
                    // IsRunning1 is on during the first load, and IsRunning2 comes on once the
                    // list is built. Refreshes leave both unchanged. A first load that is still
                    // running is not started again.
                    if (IsRunning1)
                    {
                        return;
                    }
                    IsRunning1 = true;
                    IsRunning2 = false;
                    // Clears rows left by an earlier first load that failed partway, so the retry
                    // does not add duplicates.
                    Data2.Clear();
                    using (var httpClient = new HttpClient())
                    {
                        var tagUri = "https://web.plant-data.example/appapi/api/RTPMSTag/GetAllJWNaOHProductTankAITags";
                        // This request sits outside the per-tag try, so a failure here reaches the
                        // outer catch, which clears IsRunning1 so the next tick can retry.
                        var tagResponse = await httpClient.GetAsync(tagUri);
                        tagResponse.EnsureSuccessStatusCode();

                        var tagJson = await tagResponse.Content.ReadAsStringAsync();
                        // Each PITag supplies the server and tag used to build the point path
                        // below. An empty list "[]" skips the loop and leaves Data empty, so the
                        // next tick starts a first load again.
                        aiJsonDataCollection = JsonConvert.DeserializeObject<List<PITag>>(tagJson);

                        for (int i = 0; i < aiJsonDataCollection.Count; i++)
                        {
                            // Compared after the try block to tell whether this tag produced a
                            // row.
                            int countBefore = Data2.Count;
                            // Only HttpRequestException is caught per tag, and
                            // EnsureSuccessStatusCode raises it on a non-success status. That tag
                            // then gets a row with its name only, and the loop goes on. A parse error or a missing JSON key
                            // ends the whole refresh instead.
                            try
                            {
                                // The path is two backslashes, the server, one backslash and the
                                // tag; for server S1 and tag T1 it is \\S1\T1.
                                var uri = "https://pivision.plant-data.example/piwebapi/points?path=\\\\" + aiJsonDataCollection[i].server + @"\" + aiJsonDataCollection[i].tag;
                                // DefaultRequestHeaders applies to every later request on this
                                // client, including the Links.Value request below. The tag-list
                                // request above ran before this line and went without it.
                                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", "<BASIC_AUTH_CREDENTIALS>");
                                var response = await httpClient.GetAsync(uri);
                                response.EnsureSuccessStatusCode();

                                var jsonString = await response.Content.ReadAsStringAsync();

                                JObject Obj11 = JObject.Parse(jsonString);
                                // Links.Value holds the URL of the point's current value, which
                                // the next request fetches with the same client.
                                var Obj12 = Obj11["Links"]["Value"].ToString();

                                //--取得json數值
                                response = await httpClient.GetAsync(Obj12);
                                response.EnsureSuccessStatusCode();

                                jsonString = await response.Content.ReadAsStringAsync();

                                JObject JO11 = JObject.Parse(jsonString);

                                //--如正常取得值
                                double result_Double;
                                // A numeric Value serializes to plain number text and parses here.
                                // A status Value is a JSON object whose text fails TryParse, so
                                // control moves to the status-name checks.
                                if (Double.TryParse(JO11["Value"].ToString(), out result_Double))
                                {
                                    // Jarr11 and Jarr12 are overwritten on every tag, so after the
                                    // loop they hold the last numeric tag's values only.
                                    this.Jarr11 = Convert.ToDouble(JO11["Value"].Value<JValue>());
                                    this.Jarr12 = Convert.ToString(JO11["Timestamp"].Value<JValue>());

                                    // The value is fixed to two decimals (3.14159 becomes "3.14").
                                    // The timestamp is parsed, reformatted, parsed again and moved
                                    // forward a fixed 8 hours, so a parsed 20:00:00 becomes
                                    // 04:00:00 of the next day. Name and WebId come from the point
                                    // response, not from the tag list.
                                    Data2.Add(new LinkValue {Value= Jarr11.ToString("0.00"), TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss") , Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });

                                    //-- 如果取得的值是文字
                                }
                                else if (Convert.ToString(JO11["Value"]["Name"].Value<JValue>()) == "Bad")
                                {
                                    // For a status object, its Name text becomes the row's Value,
                                    // and the point's timestamp is shifted by the same 8 hours as
                                    // a numeric row. A status name missing from this chain adds no
                                    // row here and falls through to the name-only row below.
                                    this.Jarr12 = Convert.ToString(JO11["Timestamp"].Value<JValue>());
                                    Data2.Add(new LinkValue { Value = "Bad", 
                                        TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });
                                }
                                else if (Convert.ToString(JO11["Value"]["Name"].Value<JValue>()) == "Scan Off")
                                {
                                    this.Jarr12 = Convert.ToString(JO11["Timestamp"].Value<JValue>());
                                    Data2.Add(new LinkValue { Value = "Scan Off",
                                        TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });
                                }
                                else if (Convert.ToString(JO11["Value"]["Name"].Value<JValue>()) == "Configure")
                                {
                                    this.Jarr12 = Convert.ToString(JO11["Timestamp"].Value<JValue>());
                                    Data2.Add(new LinkValue { Value = "Configure", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });

                                }
                                else if (Convert.ToString(JO11["Value"]["Name"].Value<JValue>()) == "No Data")
                                {
                                    this.Jarr12 = Convert.ToString(JO11["Timestamp"].Value<JValue>());
                                    Data2.Add(new LinkValue { Value = "No Data", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });
                                }
                                else if (Convert.ToString(JO11["Value"]["Name"].Value<JValue>()) == "I/O Timeout")
                                {
                                    this.Jarr12 = Convert.ToString(JO11["Timestamp"].Value<JValue>());
                                    Data2.Add(new LinkValue { Value = "I/O Timeout", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });
                                }
                                else if (Convert.ToString(JO11["Value"]["Name"].Value<JValue>()) == "Failed")
                                {
                                    this.Jarr12 = Convert.ToString(JO11["Timestamp"].Value<JValue>());
                                    Data2.Add(new LinkValue { Value = "Failed", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });
                                }
                                else if (Convert.ToString(JO11["Value"]["Name"].Value<JValue>()) == "Error")
                                {
                                    this.Jarr12 = Convert.ToString(JO11["Timestamp"].Value<JValue>());
                                    Data2.Add(new LinkValue { Value = "Error", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });
                                }
                                else if (Convert.ToString(JO11["Value"]["Name"].Value<JValue>()) == "Intf Shut")
                                {
                                    this.Jarr12 = Convert.ToString(JO11["Timestamp"].Value<JValue>());
                                    Data2.Add(new LinkValue { Value = "Intf Shut", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });
                                }
                                else if (Convert.ToString(JO11["Value"]["Name"].Value<JValue>()) == "snapfix")
                                {
                                    this.Jarr12 = Convert.ToString(JO11["Timestamp"].Value<JValue>());
                                    Data2.Add(new LinkValue { Value = "snapfix", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });
                                }
                                else if (Convert.ToString(JO11["Value"]["Name"].Value<JValue>()) == "Pt Created")
                                {
                                    this.Jarr12 = Convert.ToString(JO11["Timestamp"].Value<JValue>());
                                    Data2.Add(new LinkValue { Value = "Pt Created", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });
                                }
                                else if (Convert.ToString(JO11["Value"]["Name"].Value<JValue>()) == "Not Connect")
                                {
                                    this.Jarr12 = Convert.ToString(JO11["Timestamp"].Value<JValue>());
                                    Data2.Add(new LinkValue { Value = "Not Connect", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });
                                }
                                else if (Convert.ToString(JO11["Value"]["Name"].Value<JValue>()) == "Arc Off-line")
                                {
                                    this.Jarr12 = Convert.ToString(JO11["Timestamp"].Value<JValue>());
                                    Data2.Add(new LinkValue { Value = "Arc Off-line", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });
                                }
                                else if (Convert.ToString(JO11["Value"]["Name"].Value<JValue>()) == "Comm Fail")
                                {
                                    this.Jarr12 = Convert.ToString(JO11["Timestamp"].Value<JValue>());
                                    Data2.Add(new LinkValue { Value = "Comm Fail", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });
                                }
                                else if (Convert.ToString(JO11["Value"]["Name"].Value<JValue>()) == "Bad Input")
                                {
                                    this.Jarr12 = Convert.ToString(JO11["Timestamp"].Value<JValue>());
                                    Data2.Add(new LinkValue { Value = "Bad Input", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });
                                }
                                else if (Convert.ToString(JO11["Value"]["Name"].Value<JValue>()) == "No Result")
                                {
                                    this.Jarr12 = Convert.ToString(JO11["Timestamp"].Value<JValue>());
                                    Data2.Add(new LinkValue { Value = "No Result", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });
                                }
                            }
                            catch (HttpRequestException ex)
                            {
                            }

                            // The count is unchanged when the per-tag request failed or the status
                            // name matched none of the checks above. Either way the tag still gets
                            // a row, which keeps Data2 at one row per tag.
                            if (Data2.Count == countBefore)
                            {
                                // This row's Name is the tag string from the list, while other
                                // rows carry the server's Name, so the two can sort differently if
                                // they differ.
                                Data2.Add(new LinkValue { Name = Convert.ToString(aiJsonDataCollection[i].tag) });
                            }
                        }

                        // OrderBy is stable and uses the default culture-sensitive string
                        // comparer. The refresh branch sorts with the same key so that its
                        // positions match these.
                        Data = new ObservableCollection<LinkValue>(this.Data2.OrderBy(item => item.Name));
                    }
                    // Set only after the whole tag loop succeeds; a failure on the way leaves
                    // IsRunning2 false.
                    IsRunning1 = false;
                    IsRunning2 = true;

                }
                else
                {
                    // From here on the tag list is not requested again; the refresh works with the
                    // one read by the first load.
                    Data3.Clear();
                    using (var httpClient = new HttpClient())
                    {
                        // Index i walks aiJsonDataCollection and Data2 together, relying on the
                        // one-row-per-tag rule of the first load.
                        for (int i = 0; i < aiJsonDataCollection.Count; i++)
                        {
                            // As in the first load, only HttpRequestException is absorbed per tag;
                            // the row then keeps its previous Value and TimeStamp.
                            try
                            {
                                var uri = "https://pivision.plant-data.example/piwebapi/points?path=\\\\" + aiJsonDataCollection[i].server + @"\" + aiJsonDataCollection[i].tag;
                                // Set again each pass, with the same value as in the first load.
                                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", "<BASIC_AUTH_CREDENTIALS>");
                                var response = await httpClient.GetAsync(uri);
                                response.EnsureSuccessStatusCode();

                                var jsonString = await response.Content.ReadAsStringAsync();

                                JObject Obj11 = JObject.Parse(jsonString);
                                var Obj12 = Obj11["Links"]["Value"].ToString();

                                //--取得json數值
                                response = await httpClient.GetAsync(Obj12);
                                response.EnsureSuccessStatusCode();

                                jsonString = await response.Content.ReadAsStringAsync();

                                JObject JO11 = JObject.Parse(jsonString);

                                //--如正常取得值
                                double result_Double;
                                // Same numeric test as the first load: a number parses, and a
                                // status object falls to the name checks.
                                if (Double.TryParse(JO11["Value"].ToString(), out result_Double))
                                {
                                    this.Jarr41 = Convert.ToDouble(JO11["Value"].Value<JValue>());
                                    this.Jarr42 = Convert.ToString(JO11["Timestamp"].Value<JValue>());


                                    // Only Value and TimeStamp are rewritten; Name and WebID keep
                                    // what the first load stored, so the sort order below stays
                                    // the same across refreshes.
                                    Data2[i].Value = Jarr41.ToString("0.00");
                                    // The same +8 hour shift as in the first load keeps timestamps
                                    // comparable between the two modes.
                                    Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");

                                    //-- 如果取得的值是文字
                                }
                                else if (Convert.ToString(JO11["Value"]["Name"].Value<JValue>()) == "Bad")
                                {
                                    // A status name is stored in place of the number; an unlisted
                                    // status name changes nothing, so the row keeps its earlier
                                    // data.
                                    this.Jarr42 = Convert.ToString(JO11["Timestamp"].Value<JValue>());
                                    Data2[i].Value = "Bad";
                                    Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"); ;
                                }
                                else if (Convert.ToString(JO11["Value"]["Name"].Value<JValue>()) == "Scan Off")
                                {
                                    this.Jarr42 = Convert.ToString(JO11["Timestamp"].Value<JValue>());
                                    Data2[i].Value = "Scan Off";
                                    Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"); ;
                                }
                                else if (Convert.ToString(JO11["Value"]["Name"].Value<JValue>()) == "Configure")
                                {
                                    this.Jarr42 = Convert.ToString(JO11["Timestamp"].Value<JValue>());
                                    Data2[i].Value = "Configure";
                                    Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");

                                }
                                else if (Convert.ToString(JO11["Value"]["Name"].Value<JValue>()) == "No Data")
                                {
                                    this.Jarr42 = Convert.ToString(JO11["Timestamp"].Value<JValue>());
                                    Data2[i].Value = "No Data";
                                    Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"); ;
                                }
                                else if (Convert.ToString(JO11["Value"]["Name"].Value<JValue>()) == "I/O Timeout")
                                {
                                    this.Jarr42 = Convert.ToString(JO11["Timestamp"].Value<JValue>());
                                    Data2[i].Value = "I/O Timeout";
                                    Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"); ;
                                }
                                else if (Convert.ToString(JO11["Value"]["Name"].Value<JValue>()) == "Failed")
                                {
                                    this.Jarr42 = Convert.ToString(JO11["Timestamp"].Value<JValue>());
                                    Data2[i].Value = "Failed";
                                    Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"); ;
                                }
                                else if (Convert.ToString(JO11["Value"]["Name"].Value<JValue>()) == "Error")
                                {
                                    this.Jarr42 = Convert.ToString(JO11["Timestamp"].Value<JValue>());
                                    Data2[i].Value = "Error";
                                    Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"); ;
                                }
                                else if (Convert.ToString(JO11["Value"]["Name"].Value<JValue>()) == "Intf Shut")
                                {
                                    this.Jarr42 = Convert.ToString(JO11["Timestamp"].Value<JValue>());
                                    Data2[i].Value = "Intf Shut";
                                    Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                }
                                else if (Convert.ToString(JO11["Value"]["Name"].Value<JValue>()) == "snapfix")
                                {
                                    this.Jarr42 = Convert.ToString(JO11["Timestamp"].Value<JValue>());
                                    Data2[i].Value = "snapfix";
                                    Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"); ;
                                }
                                else if (Convert.ToString(JO11["Value"]["Name"].Value<JValue>()) == "Pt Created")
                                {
                                    this.Jarr42 = Convert.ToString(JO11["Timestamp"].Value<JValue>());
                                    Data2[i].Value = "Pt Created";
                                    Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"); ;
                                }
                                else if (Convert.ToString(JO11["Value"]["Name"].Value<JValue>()) == "Not Connect")
                                {
                                    this.Jarr42 = Convert.ToString(JO11["Timestamp"].Value<JValue>());
                                    Data2[i].Value = "Not Connect";
                                    Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"); ;
                                }
                                else if (Convert.ToString(JO11["Value"]["Name"].Value<JValue>()) == "Arc Off-line")
                                {
                                    this.Jarr42 = Convert.ToString(JO11["Timestamp"].Value<JValue>());
                                    Data2[i].Value = "Arc Off-line";
                                    Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"); ;
                                }
                                else if (Convert.ToString(JO11["Value"]["Name"].Value<JValue>()) == "Comm Fail")
                                {
                                    this.Jarr42 = Convert.ToString(JO11["Timestamp"].Value<JValue>());
                                    Data2[i].Value = "Comm Fail";
                                    Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"); ;
                                }
                                else if (Convert.ToString(JO11["Value"]["Name"].Value<JValue>()) == "Bad Input")
                                {
                                    this.Jarr42 = Convert.ToString(JO11["Timestamp"].Value<JValue>());
                                    Data2[i].Value = "Bad Input";
                                    Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"); ;
                                }
                                else if (Convert.ToString(JO11["Value"]["Name"].Value<JValue>()) == "No Result")
                                {
                                    this.Jarr42 = Convert.ToString(JO11["Timestamp"].Value<JValue>());
                                    Data2[i].Value = "No Result";
                                    Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"); ;
                                }
                            }
                            catch (HttpRequestException ex)
                            {
                            }
                        }
                    }

                    // Sorting Data2 with the same key and the same stable OrderBy as the first
                    // load puts every row at the position its twin holds in Data.
                    Data3 = new ObservableCollection<LinkValue>(this.Data2.OrderBy(item => item.Name));
                    // Copies by position rather than by name. With tags B and A, Data2 is [B, A]
                    // while Data and Data3 are both [A, B], so Data[0] receives A's values. The
                    // loop assumes Data, Data3 and aiJsonDataCollection all have the same count.
                    for (int i = 0; i < aiJsonDataCollection.Count; i++)
                    {
                        Data[i].Value = Data3[i].Value;
                        Data[i].TimeStamp = Data3[i].TimeStamp;

                    }
                }
                
            }
            catch (Exception)
            {
                // Clears the first-load guard so a later tick can start over while Data is still
                // empty; IsRunning2 is left as it was.
                IsRunning1 = false;
                // The exception goes on to the Task returned by this method.
                throw;
            }

        }

        /// <summary>
        /// Does nothing; loading starts in OnNavigatedTo instead.
        /// </summary>
        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }
    }
}
