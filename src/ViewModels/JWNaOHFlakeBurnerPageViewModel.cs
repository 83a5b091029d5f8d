/*
 * Keeps a page's list of live tag readings current. On first show it downloads an AI and a DI tag
 * list, asks a historian web service for each tag's point and current value, and builds one row
 * per tag. While the page is shown, a StoppableTimer set to 30 seconds runs the refresh again and
 * updates those rows in place. Data2 holds the rows in combined tag order and Data is the
 * name-sorted list the view shows; later refreshes write into Data2 by index, sort a copy into
 * Data3 and copy values into Data. The refreshing flag blocks overlapping runs, and an empty Data
 * selects a full rebuild.
 */
using PropertyChanged;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using lanlaLor.Models;
using Newtonsoft.Json;
using XFLib.Services;
using Prism.Commands;
using Prism.Navigation;
using System.Net.Http;
using System.Threading;
using System.Net.Http.Headers;
using System.Net;
using Newtonsoft.Json.Linq;
using Acr.UserDialogs;

namespace lanlaLor.ViewModels
{
    /// <summary>
    /// The PropertyChanged weaver adds change notification to the public properties. Assigning a
    /// new collection to Data or Data3, or flipping IsRunning1 and IsRunning2, therefore reaches
    /// the bindings without hand-written notify code.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class JWNaOHFlakeBurnerPageViewModel : INavigationAware
    {
        readonly INavigationService navigationService;
        /// <summary>
        /// Rows the view shows, sorted by Name. The first load builds this list once. Later
        /// refreshes only overwrite Value and TimeStamp by index. Whether it is empty is what tells
        /// RefreshDataAsync which branch to take.
        /// </summary>
        public ObservableCollection<LinkValue> Data { get; set; } = new ObservableCollection<LinkValue>();
        /// <summary>
        /// Working rows in combined tag order: AI tags at indexes 0 to ai count - 1, then DI tags.
        /// After a first load it holds exactly one row per tag, because each tag adds a reading or
        /// a name-only placeholder.
        /// </summary>
        public ObservableCollection<LinkValue> Data2 { get; set; } = new ObservableCollection<LinkValue>();
        /// <summary>
        /// Rebuilt on each later refresh as a copy of Data2 sorted by Name, so its index lines up
        /// with Data.
        /// </summary>
        public ObservableCollection<LinkValue> Data3 { get; set; } = new ObservableCollection<LinkValue>();
        /// <summary>
        /// Navigates to the trend page for the row in SelectedItem.
        /// </summary>
        public DelegateCommand ItemTappedCommand { get; set; }
        /// <summary>
        /// Jarr11 and Jarr12 are scratch values for the first load, overwritten for every AI tag.
        /// After the loop they hold only the last parsed reading.
        /// </summary>
        public Double Jarr11 { get; set; }
        public String Jarr12 { get; set; }
        public String Jarr21 { get; set; }
        public String Jarr22 { get; set; }
        public String Jarr3 { get; set; }
        /// <summary>
        /// Jarr41 and Jarr42 are the update-branch counterparts of Jarr11 and Jarr12, also
        /// overwritten per tag.
        /// </summary>
        public Double Jarr41 { get; set; }
        public String Jarr42 { get; set; }
        public String Jarr51 { get; set; }
        public String Jarr52 { get; set; }
        public String Jarr6 { get; set; }
        /// <summary>
        /// During a first load IsRunning1 is true and IsRunning2 false. They swap only after the
        /// first-load block finishes without throwing.
        /// </summary>
        public bool IsRunning1 { get; set; } = false;
        public bool IsRunning2 { get; set; } = false;
        public string aiTags { get; set; }
        public string diTags { get; set; }
        public Double Zero { get; set; } = 0.0;
        public Double Span { get; set; }
        /// <summary>
        /// Both tag lists are read only on a first load. Later refreshes reuse them as they stand,
        /// and their counts must still match Data2, Data and Data3.
        /// </summary>
        public List<PITag> aiJsonDataCollection { get; set; }
        public List<PITag> diJsonDataCollection { get; set; }
        public int CurrentTasks { get; set; }
        /// <summary>
        /// Message of the last exception caught during a refresh. A successful refresh does not
        /// reset it.
        /// </summary>
        public string Error { get; set; }
        /// <summary>
        /// Created on the first OnNavigatedTo and reused on later navigations.
        /// </summary>
        StoppableTimer timerScheduled { get; set; }
        /// <summary>
        /// True while RefreshDataAsync is running; reset in its finally block.
        /// </summary>
        bool refreshing;
        /// <summary>
        /// Row chosen in the view; ItemTappedCommand reads it.
        /// </summary>
        public LinkValue SelectedItem { get; set; }

        /// <summary>
        /// Stores the navigation service and sets up the tap command; no data is loaded until the
        /// page is navigated to.
        /// </summary>
        public JWNaOHFlakeBurnerPageViewModel(INavigationService navigationService)
        {
            this.navigationService = navigationService;
            ItemTappedCommand = new DelegateCommand(async () =>
            {
                // Expects SelectedItem to be set before the command runs. The next page receives
                // the result of Clone under the key "SelectedItem".
                LinkValue data = SelectedItem.Clone();
                NavigationParameters param = new NavigationParameters();
                param.Add("SelectedItem", data);
                // The page name and the parameter key must match what the trend page's view model
                // reads.
                await navigationService.NavigateAsync("JWNaOHTrendPage", param);
            });
        }

        /// <summary>
        /// Stops the periodic refresh when the page is left. It expects OnNavigatedTo to have run
        /// first, since that is where the timer is created.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            timerScheduled.Stop();
        }

        /// <summary>
        /// Starts a refresh at once, then creates or restarts the timer, so returning to the page
        /// gets fresh values and a new 30-second period.
        /// </summary>
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // Not awaited, so navigation goes on while the requests run. If a refresh is still in
            // flight, the refreshing guard makes this call return with nothing done.
            RefreshDataAsync();
            if (timerScheduled == null)
            {
                // The callback does not call RefreshDataAsync directly; it posts the call to the
                // main thread.
                timerScheduled = new StoppableTimer(TimeSpan.FromSeconds(30), () =>
                {
                    // Running the refresh on the main thread keeps changes to the bound
                    // collections and to the refreshing flag on the UI thread.
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    {
                        RefreshDataAsync();
                    });

                });
                timerScheduled.Start();
            }
            else
            {
                // Stop then Start restarts the schedule for the existing timer instead of creating
                // a second one.
                timerScheduled.Stop();
                timerScheduled.Start();
            }

        }
        /// <summary>
        /// Either builds the rows from scratch, when Data is empty, or updates the existing rows'
        /// Value and TimeStamp. Each tag takes two GETs: one for the point, returning Name, WebId
        /// and a Links.Value URL, and one on that URL for the current value and timestamp.
        /// </summary>
        private async Task RefreshDataAsync()
        {
            // A call that arrives while another run is in progress returns at once. The check and
            // the set both come before the first await, so two calls on the main thread cannot
            // both get past it.
            if (refreshing) return;
            refreshing = true;
            try
            {
                // Data is assigned only at the end of a successful first load. A first load that
                // throws, or one where both tag lists are empty, leaves Data empty, and the next
                // call rebuilds from scratch again.
                if (!Data.Any())   //第一次進來
                {
                    // Shows the first-load busy state.
                    IsRunning1 = true;
                    IsRunning2 = false;
                    // Clears rows left by an earlier first load that failed, so the index-based
                    // rules below start from zero.
                    Data2.Clear();
                    // A default handler; the client created with it lives only for this first
                    // load.
                    HttpClientHandler customHandler = new HttpClientHandler();
                    using (var client = new HttpClient(customHandler))
                    {
                        #region 讀取ai Tags
                        // Tag list for the AI tags. No Authorization header has been set on this
                        // client yet, so this request and the DI one go without it.
                        string url = @"https://tags.plant-monitor.example/appapi/api/RTPMSTag/GetAllJWNaOHFlakeBurnerAITags";
                        using HttpResponseMessage response = await client.GetAsync(url);
                        // A failed status throws HttpRequestException. That is caught only by the
                        // outer catch, which ends the refresh with no rows added.
                        response.EnsureSuccessStatusCode();
                        string aiResponseBody = await response.Content.ReadAsStringAsync();

                        string urltag = @"https://tags.plant-monitor.example/appapi/api/RTPMSTag/GetAllJWNaOHFlakeBurnerDITags";
                        using HttpResponseMessage responsetag = await client.GetAsync(urltag);
                        responsetag.EnsureSuccessStatusCode();

                        string diResponseBody = await responsetag.Content.ReadAsStringAsync();

                        // Each PITag gives the server and tag used to build the point lookup URL.
                        aiJsonDataCollection = JsonConvert.DeserializeObject<List<PITag>>(aiResponseBody);
                        diJsonDataCollection = JsonConvert.DeserializeObject<List<PITag>>(diResponseBody);
                        // One loop over both lists. With 3 AI and 2 DI tags, i = 0..2 reads
                        // aiJsonDataCollection[i], and i = 3 and 4 read diJsonDataCollection[0]
                        // and [1].
                        for (int i = 0; i < aiJsonDataCollection.Count + diJsonDataCollection.Count; i++)
                        {
                            // Row count before this tag, used after the branch to see whether the
                            // tag added a row.
                            int countBefore = Data2.Count;
                            if (i < aiJsonDataCollection.Count)
                            {

                                // Only HttpRequestException is caught for AI tags. A failed
                                // request adds no row here and the loop goes on. A JSON or
                                // conversion error ends the whole refresh through the outer catch.
                                try
                                {
                                    // The path is two backslashes, the server, one backslash, then
                                    // the tag; server S1 with tag T1 gives path=\\S1\T1.
                                    string valueweb = "https://historian.plant-monitor.example/piwebapi/points?path=\\\\" + aiJsonDataCollection[i].server + "\\" + aiJsonDataCollection[i].tag;
                                    // Set on the client's default headers before each point
                                    // request, so it also applies to the following request on the
                                    // Links.Value URL.
                                    client.DefaultRequestHeaders.Authorization =
    new AuthenticationHeaderValue("Basic", "<BASIC_AUTH_CREDENTIALS>");
                                    using HttpResponseMessage Webresponse = await client.GetAsync(valueweb);
                                    Webresponse.EnsureSuccessStatusCode();
                                    string Webresult = await Webresponse.Content.ReadAsStringAsync();
                                    // The point object supplies the row's Name and WebID and,
                                    // under Links.Value, the URL of its current value.
                                    JObject Obj11 = JObject.Parse(Webresult);
                                    // ToString on the Links.Value token gives the URL text used by
                                    // the next GET.
                                    string Value11 = Obj11["Links"]["Value"].ToString();
                                    using HttpResponseMessage Valueresponse = await client.GetAsync(Value11);
                                    Valueresponse.EnsureSuccessStatusCode();
                                    var obj = await Valueresponse.Content.ReadAsStringAsync();
                                    JObject result = JObject.Parse(obj);
                                    Double dResult = 0.0;
                                    // A numeric Value token turns into plain number text that
                                    // parses. A status comes back as an object, whose JSON text
                                    // does not parse, so the code falls through to compare
                                    // Value.Name.
                                    if (Double.TryParse(result["Value"].ToString(), out dResult))
                                    {
                                        // The token is converted again rather than using dResult;
                                        // both come from the same Value.
                                        Jarr11 = Convert.ToDouble(result["Value"].Value<JValue>());
                                        Jarr12 = Convert.ToString(result["Timestamp"].Value<JValue>());

                                        // Value is formatted to two decimals, so 3.14159 becomes
                                        // "3.14" and 7 becomes "7.00". The timestamp is parsed,
                                        // formatted to whole seconds, parsed again and moved 8
                                        // hours ahead, so a parsed 23:15:00 shows as 07:15:00 on
                                        // the next day.
                                        Data2.Add(new LinkValue() { Value = Jarr11.ToString("0.00"), TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });
                                    }
                                    else if (Convert.ToString(result["Value"]["Name"].Value<JValue>()) == "Bad")
                                    {
                                        // Each status branch writes the same text it matched. Only
                                        // these 15 names get a row here; any other Value.Name adds
                                        // nothing, and the placeholder step below gives the tag a
                                        // name-only row.
                                        Jarr12 = Convert.ToString(result["Timestamp"].Value<JValue>());

                                        Data2.Add(new LinkValue() { Value = "Bad", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });
                                    }
                                    else if (Convert.ToString(result["Value"]["Name"].Value<JValue>()) == "Scan Off")
                                    {
                                        Jarr12 = Convert.ToString(result["Timestamp"].Value<JValue>());

                                        Data2.Add(new LinkValue() { Value = "Scan Off", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });
                                    }
                                    else if (Convert.ToString(result["Value"]["Name"].Value<JValue>()) == "Configure")
                                    {
                                        Jarr12 = Convert.ToString(result["Timestamp"].Value<JValue>());

                                        Data2.Add(new LinkValue() { Value = "Configure", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });
                                    }
                                    else if (Convert.ToString(result["Value"]["Name"].Value<JValue>()) == "No Data")
                                    {
                                        Jarr12 = Convert.ToString(result["Timestamp"].Value<JValue>());

                                        Data2.Add(new LinkValue() { Value = "No Data", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });
                                    }
                                    else if (Convert.ToString(result["Value"]["Name"].Value<JValue>()) == "I/O Timeout")
                                    {
                                        Jarr12 = Convert.ToString(result["Timestamp"].Value<JValue>());

                                        Data2.Add(new LinkValue() { Value = "I/O Timeout", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });
                                    }
                                    else if (Convert.ToString(result["Value"]["Name"].Value<JValue>()) == "Failed")
                                    {
                                        Jarr12 = Convert.ToString(result["Timestamp"].Value<JValue>());

                                        Data2.Add(new LinkValue() { Value = "Failed", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });
                                    }
                                    else if (Convert.ToString(result["Value"]["Name"].Value<JValue>()) == "Error")
                                    {
                                        Jarr12 = Convert.ToString(result["Timestamp"].Value<JValue>());

                                        Data2.Add(new LinkValue() { Value = "Error", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });
                                    }
                                    else if (Convert.ToString(result["Value"]["Name"].Value<JValue>()) == "Intf Shut")
                                    {
                                        Jarr12 = Convert.ToString(result["Timestamp"].Value<JValue>());

                                        Data2.Add(new LinkValue() { Value = "Intf Shut", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });
                                    }
                                    else if (Convert.ToString(result["Value"]["Name"].Value<JValue>()) == "snapfix")
                                    {
                                        Jarr12 = Convert.ToString(result["Timestamp"].Value<JValue>());

                                        Data2.Add(new LinkValue() { Value = "snapfix", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });
                                    }
                                    else if (Convert.ToString(result["Value"]["Name"].Value<JValue>()) == "Pt Created")
                                    {
                                        Jarr12 = Convert.ToString(result["Timestamp"].Value<JValue>());

                                        Data2.Add(new LinkValue() { Value = "Pt Created", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });
                                    }
                                    else if (Convert.ToString(result["Value"]["Name"].Value<JValue>()) == "Not Connect")
                                    {
                                        Jarr12 = Convert.ToString(result["Timestamp"].Value<JValue>());

                                        Data2.Add(new LinkValue() { Value = "Not Connect", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });
                                    }
                                    else if (Convert.ToString(result["Value"]["Name"].Value<JValue>()) == "Arc Off-line")
                                    {
                                        Jarr12 = Convert.ToString(result["Timestamp"].Value<JValue>());

                                        Data2.Add(new LinkValue() { Value = "Arc Off-line", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });
                                    }
                                    else if (Convert.ToString(result["Value"]["Name"].Value<JValue>()) == "Comm Fail")
                                    {
                                        Jarr12 = Convert.ToString(result["Timestamp"].Value<JValue>());

                                        Data2.Add(new LinkValue() { Value = "Comm Fail", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });
                                    }
                                    else if (Convert.ToString(result["Value"]["Name"].Value<JValue>()) == "Bad Input")
                                    {
                                        Jarr12 = Convert.ToString(result["Timestamp"].Value<JValue>());

                                        Data2.Add(new LinkValue() { Value = "Bad Input", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });
                                    }
                                    else if (Convert.ToString(result["Value"]["Name"].Value<JValue>()) == "No Result")
                                    {
                                        Jarr12 = Convert.ToString(result["Timestamp"].Value<JValue>());

                                        Data2.Add(new LinkValue() { Value = "No Result", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });
                                    }
                                }
                                catch (HttpRequestException e)
                                {
                                    // The failed tag adds no row here, so it later gets the
                                    // placeholder.
                                    Error = e.Message.ToString();
                                }
                            }
                            else
                            {

                                // For DI tags every Value.Name is shown as is, with no status list
                                // and no numeric check.
                                try
                                {
                                    // i - aiJsonDataCollection.Count maps the combined index back
                                    // into the DI list, so with 3 AI tags, i = 3 is DI tag 0.
                                    string webValue = "https://historian.plant-monitor.example/piwebapi/points?path=\\\\" + diJsonDataCollection[i - aiJsonDataCollection.Count].server + "\\" + diJsonDataCollection[i - aiJsonDataCollection.Count].tag;
                                    client.DefaultRequestHeaders.Authorization =
    new AuthenticationHeaderValue("Basic", "<BASIC_AUTH_CREDENTIALS>");
                                    using HttpResponseMessage WebValueResponse = await client.GetAsync(webValue);
                                    WebValueResponse.EnsureSuccessStatusCode();
                                    string WebValueResult = await WebValueResponse.Content.ReadAsStringAsync();
                                    JObject Obj11 = JObject.Parse(WebValueResult);
                                    string Value21 = Obj11["Links"]["Value"].ToString();
                                    using HttpResponseMessage Valueresponse = await client.GetAsync(Value21);
                                    Valueresponse.EnsureSuccessStatusCode();
                                    var obj = await Valueresponse.Content.ReadAsStringAsync();
                                    JObject result = JObject.Parse(obj);
                                    // A numeric Value here has no Name child and throws. On this
                                    // first load, the catch below handles that.
                                    Jarr21 = Convert.ToString(result["Value"]["Name"].Value<JValue>());
                                    Jarr22 = Convert.ToString(result["Timestamp"].Value<JValue>());

                                    // Same timestamp conversion as the AI rows: whole seconds, 8
                                    // hours added.
                                    Data2.Add(new LinkValue() { Value = Jarr21.ToString(), TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr22).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });

                                }
                                catch (HttpRequestException)
                                {
                                }
                                catch (Exception e)
                                {
                                    // Unlike the AI branch, a DI tag's non-HTTP error is caught
                                    // here, and the loop goes on to the placeholder. HTTP errors
                                    // in the empty catch above leave Error unchanged.
                                    Error = e.Message.ToString();
                                }
                            }
                            // A tag that added no row gets one with its name only, so that the
                            // rows keep the tag order.
                            if (Data2.Count == countBefore)
                            {
                                // Picks the tag from the list the index falls in, using the same
                                // split as the loop.
                                PITag tag = i < aiJsonDataCollection.Count ? aiJsonDataCollection[i] : diJsonDataCollection[i - aiJsonDataCollection.Count];
                                // Name comes from the tag list, while real rows take their Name
                                // from the point object, so the two can sort to different places.
                                Data2.Add(new LinkValue { Name = Convert.ToString(tag.tag) });
                            }
                        }
                        // OrderBy is stable, so rows with equal names keep their tag order. Later
                        // refreshes sort Data2 the same way to rebuild the matching index order.
                        Data = new ObservableCollection<LinkValue>(Data2.OrderBy(item => item.Name));
                        #endregion
                    }
                    // Ends the first-load busy state. Later refreshes do not touch these flags.
                    IsRunning1 = false;
                    IsRunning2 = true;
                }
                else
                {
                    // Data3 is replaced by a fresh sorted copy below.
                    Data3.Clear();
                    //判斷是否有資料
                    #region 平常進來判斷

                    using (var client = new HttpClient())
                    {
                        // Uses the tag lists from the first load. Data2[i] must be the row built
                        // for combined index i, which holds while no Data2 rows are added or
                        // removed after the first load.
                        for (int i = 0; i < aiJsonDataCollection.Count + diJsonDataCollection.Count; i++)
                        {
                            if (i < aiJsonDataCollection.Count)
                            {

                                // As on the first load, only HttpRequestException is caught per
                                // tag; any other error goes to the outer catch and ends this
                                // refresh partway.
                                try
                                {
                                    // Same point path as on the first load: two backslashes,
                                    // server, backslash, tag.
                                    string valueweb = "https://historian.plant-monitor.example/piwebapi/points?path=\\\\" + aiJsonDataCollection[i].server + "\\" + aiJsonDataCollection[i].tag;
                                    // This refresh creates a new client, so the header is set
                                    // again before each point request.
                                    client.DefaultRequestHeaders.Authorization =
    new AuthenticationHeaderValue("Basic", "<BASIC_AUTH_CREDENTIALS>");
                                    using HttpResponseMessage Webresponse = await client.GetAsync(valueweb);
                                    Webresponse.EnsureSuccessStatusCode();
                                    string Webresult = await Webresponse.Content.ReadAsStringAsync();
                                    JObject Obj11 = JObject.Parse(Webresult);

                                    string Value11 = Obj11["Links"]["Value"].ToString();
                                    using HttpResponseMessage Valueresponse = await client.GetAsync(Value11);
                                    Valueresponse.EnsureSuccessStatusCode();
                                    var obj = await Valueresponse.Content.ReadAsStringAsync();
                                    JObject result = JObject.Parse(obj);

                                    Double dResult = 0.0;
                                    // Same test as on the first load: number text parses, and a
                                    // status object falls through to Value.Name.
                                    if (Double.TryParse(result["Value"].ToString(), out dResult))
                                    {
                                        Jarr41 = Convert.ToDouble(result["Value"].Value<JValue>());
                                        Jarr42 = Convert.ToString(result["Timestamp"].Value<JValue>());

                                        // Data2 is addressed with the same index as the combined
                                        // tag list, AI tags first and then DI tags. This relies on
                                        // the first load having added exactly one entry per tag in
                                        // that order.
                                        Data2[i].Value = Jarr41.ToString("0.00");
                                        // Same conversion as the first load: whole seconds, 8
                                        // hours added.
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(result["Value"]["Name"].Value<JValue>()) == "Bad")
                                    {
                                        Jarr42 = Convert.ToString(result["Timestamp"].Value<JValue>());

                                        // A Value.Name outside the listed statuses matches no
                                        // branch, and Data2[i] keeps the reading from the previous
                                        // refresh.
                                        Data2[i].Value = "Bad";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(result["Value"]["Name"].Value<JValue>()) == "Scan Off")
                                    {

                                        Jarr42 = Convert.ToString(result["Timestamp"].Value<JValue>());

                                        Data2[i].Value = "Scan Off";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(result["Value"]["Name"].Value<JValue>()) == "Configure")
                                    {
                                        Jarr42 = Convert.ToString(result["Timestamp"].Value<JValue>());

                                        Data2[i].Value = "Configure";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(result["Value"]["Name"].Value<JValue>()) == "No Data")
                                    {
                                        Jarr42 = Convert.ToString(result["Timestamp"].Value<JValue>());

                                        Data2[i].Value = "No Data";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(result["Value"]["Name"].Value<JValue>()) == "I/O Timeout")
                                    {
                                        Jarr42 = Convert.ToString(result["Timestamp"].Value<JValue>());
                                        Data2[i].Value = "I/O Timeout";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(result["Value"]["Name"].Value<JValue>()) == "Failed")
                                    {
                                        Jarr42 = Convert.ToString(result["Timestamp"].Value<JValue>());
                                        Data2[i].Value = "Failed";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(result["Value"]["Name"].Value<JValue>()) == "Error")
                                    {
                                        Jarr42 = Convert.ToString(result["Timestamp"].Value<JValue>());
                                        Data2[i].Value = "Error";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(result["Value"]["Name"].Value<JValue>()) == "Intf Shut")
                                    {
                                        Jarr42 = Convert.ToString(result["Timestamp"].Value<JValue>());
                                        Data2[i].Value = "Intf Shut";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(result["Value"]["Name"].Value<JValue>()) == "snapfix")
                                    {
                                        Jarr42 = Convert.ToString(result["Timestamp"].Value<JValue>());
                                        Data2[i].Value = "snapfix";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(result["Value"]["Name"].Value<JValue>()) == "Pt Created")
                                    {
                                        Jarr42 = Convert.ToString(result["Timestamp"].Value<JValue>());

                                        Data2[i].Value = "Pt Created";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(result["Value"]["Name"].Value<JValue>()) == "Not Connect")
                                    {
                                        Jarr42 = Convert.ToString(result["Timestamp"].Value<JValue>());

                                        Data2[i].Value = "Not Connect";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(result["Value"]["Name"].Value<JValue>()) == "Arc Off-line")
                                    {
                                        Jarr42 = Convert.ToString(result["Timestamp"].Value<JValue>());

                                        Data2[i].Value = "Arc Off-line";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(result["Value"]["Name"].Value<JValue>()) == "Comm Fail")
                                    {
                                        Jarr42 = Convert.ToString(result["Timestamp"].Value<JValue>());

                                        Data2[i].Value = "Comm Fail";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(result["Value"]["Name"].Value<JValue>()) == "Bad Input")
                                    {
                                        Jarr42 = Convert.ToString(result["Timestamp"].Value<JValue>());

                                        Data2[i].Value = "Bad Input";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(result["Value"]["Name"].Value<JValue>()) == "No Result")
                                    {
                                        Jarr42 = Convert.ToString(result["Timestamp"].Value<JValue>());

                                        Data2[i].Value = "No Result";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                }
                                catch (HttpRequestException e)
                                {
                                    // The row keeps its previous Value and TimeStamp.
                                    Error = e.Message.ToString();
                                }
                            }
                            else
                            {

                                // Here only HttpRequestException is caught. A DI point with a
                                // numeric Value, which the first load absorbed, now throws to the
                                // outer catch and ends the refresh.
                                try
                                {
                                    string webValue = "https://historian.plant-monitor.example/piwebapi/points?path=\\\\" + diJsonDataCollection[i - aiJsonDataCollection.Count].server + "\\" + diJsonDataCollection[i - aiJsonDataCollection.Count].tag;
                                    client.DefaultRequestHeaders.Authorization =
    new AuthenticationHeaderValue("Basic", "<BASIC_AUTH_CREDENTIALS>");
                                    using HttpResponseMessage WebValueResponse = await client.GetAsync(webValue);
                                    WebValueResponse.EnsureSuccessStatusCode();
                                    string WebValueResult = await WebValueResponse.Content.ReadAsStringAsync();
                                    JObject Obj11 = JObject.Parse(WebValueResult);
                                    string Value21 = Obj11["Links"]["Value"].ToString();
                                    using HttpResponseMessage Valueresponse = await client.GetAsync(Value21);
                                    Valueresponse.EnsureSuccessStatusCode();
                                    var obj = await Valueresponse.Content.ReadAsStringAsync();
                                    JObject result = JObject.Parse(obj);
                                    // Any status name is copied as is, the same as on the first
                                    // load.
                                    Jarr51 = Convert.ToString(result["Value"]["Name"].Value<JValue>());
                                    Jarr52 = Convert.ToString(result["Timestamp"].Value<JValue>());

                                    // Written by combined index, as for the AI rows.
                                    Data2[i].Value = Jarr51.ToString();
                                    Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr52).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");


                                }
                                catch (HttpRequestException e)
                                {
                                    // The row keeps its previous Value and TimeStamp.
                                    Error = e.Message.ToString();
                                }
                            }
                        }
                        // Names do not change after the first load and OrderBy is stable, so
                        // Data3[i] and Data[i] are the row for the same tag.
                        Data3 = new ObservableCollection<LinkValue>(Data2.OrderBy(item => item.Name));

                        // Data, Data2 and Data3 have the same count, ai + di, so every index in
                        // this loop is valid in both.
                        for (int i = 0; i < aiJsonDataCollection.Count + diJsonDataCollection.Count; i++)
                        {
                            // Only Value and TimeStamp are copied; Name and WebID stay as set on
                            // the first load.
                            Data[i].Value = Data3[i].Value;
                            Data[i].TimeStamp = Data3[i].TimeStamp;
                        }
                        #endregion
                    }
                }
            }
            catch (Exception e)
            {
                // Error is set for the view, then the exception is rethrown, so the returned Task
                // ends faulted. The calls in this class do not await it.
                Error = e.Message.ToString();
                throw;
            }
            finally
            {
                // Runs on success and on failure, so a failed refresh does not block later timer
                // ticks.
                refreshing = false;
            }
        }
        /// <summary>
        /// Left empty; the refresh and the timer start in OnNavigatedTo.
        /// </summary>
        public void OnNavigatingTo(INavigationParameters parameters)
        {

        }
    }
}
