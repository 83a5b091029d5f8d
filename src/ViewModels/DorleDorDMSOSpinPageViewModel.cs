/*
 * Shows a list of tag readings and keeps it current while the page is open. On navigation to the
 * page, RefreshDataAsync runs once and a timer with a 30-second interval repeats it on the main
 * thread; leaving the page stops that timer. The first refresh runs while Data is empty. It
 * downloads the tag list, reads each tag's point and current value into Data2 in tag-list order,
 * then publishes a copy sorted by name as Data. Later refreshes reread every tag, update the Data2
 * row found by WebID, and copy the new values into the existing Data items through a sorted Data3.
 * ItemTappedCommand opens TagTrendPage with a clone of SelectedItem.
 */
using PropertyChanged;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;
using lanlaLor.Models;
using Xamarin.Forms;
using XFLib.Services;
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Essentials;
using Newtonsoft.Json.Linq;
using System.Timers;

namespace lanlaLor.ViewModels
{
    /// <summary>
    /// Prism calls OnNavigatedTo and OnNavigatedFrom as the page is shown and left; these two
    /// methods start and stop the refresh cycle.
    /// </summary>
    public class DorleDorDMSOSpinPageViewModel : INotifyPropertyChanged, INavigationAware, INavigatedAware
    {
        /// <summary>
        /// Declared to satisfy INotifyPropertyChanged; nothing in this class raises it directly.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The rows the page shows, sorted by Name. It stays empty until the first load finishes,
        /// and RefreshDataAsync uses that emptiness to choose the first-load path. After the first
        /// load its items are updated in place, and the collection is not replaced again.
        /// </summary>
        public ObservableCollection<LinkValue3> Data { get; set; } = new ObservableCollection<LinkValue3>();
        /// <summary>
        /// Readings in the same order as aiJsonDataCollection, skipping tags that produced no row.
        /// The update pass finds each tag's row by WebID, in this order.
        /// </summary>
        public ObservableCollection<LinkValue3> Data2 { get; set; } = new ObservableCollection<LinkValue3>();
        /// <summary>
        /// Scratch copy of Data2 sorted by Name, rebuilt on each update pass so its positions line
        /// up with Data.
        /// </summary>
        public ObservableCollection<LinkValue3> Data3 { get; set; } = new ObservableCollection<LinkValue3>();
        public DelegateCommand ItemTappedCommand { set; get; }
        /// <summary>
        /// Last numeric value read during the first load, before it is formatted into a row.
        /// </summary>
        public double Jarr11 { get; set; } = 0;
        /// <summary>
        /// Raw timestamp text of the last reading taken during the first load.
        /// </summary>
        public string Jarr12 { get; set; }
        public string Jarr21 { get; set; }
        public string Jarr22 { get; set; }
        public string Jarr3 { get; set; }
        /// <summary>
        /// Last numeric value read during an update pass.
        /// </summary>
        public double Jarr41 { get; set; } = 0;
        /// <summary>
        /// Raw timestamp text of the last reading taken during an update pass.
        /// </summary>
        public string Jarr42 { get; set; }
        public string Jarr51 { get; set; }
        public string Jarr52 { get; set; }
        public string Jarr6 { get; set; }
        /// <summary>
        /// True while the first load is running. A second call that arrives in that time returns at
        /// once, because Data is still empty and would otherwise start another first load.
        /// </summary>
        public bool IsRunning1 { get; set; } = false;
        /// <summary>
        /// Set false when the first load starts and true when it completes without an exception.
        /// </summary>
        public bool IsRunning2 { get; set; } = false;
        public string aiTags { get; set; }
        public double Zero { set; get; }
        public double Span { set; get; }
        /// <summary>
        /// The tag list from the first load. Its order defines the order of rows in Data2.
        /// </summary>
        public List<PITag> aiJsonDataCollection { get; set; }
        /// <summary>
        /// ItemTappedCommand passes a clone of this item, not the item itself, as the
        /// "SelectedItem" navigation parameter.
        /// </summary>
        public int CurrentTasks { get; set; }
        public LinkValue3 SelectedItem { get; set; }
        private readonly INavigationService navigationService;
        /// <summary>
        /// Created on the first OnNavigatedTo and reused after that, so the view model holds at
        /// most one timer.
        /// </summary>
        private StoppableTimer timerScheduled { set; get; }
        /// <summary>
        /// Only stores the navigation service and builds the command; no data is loaded until
        /// OnNavigatedTo.
        /// </summary>
        public DorleDorDMSOSpinPageViewModel(INavigationService navigationService)
        {
            this.navigationService = navigationService;

            // Navigates non-modally and without animation, passing the clone under the key
            // "SelectedItem".
            ItemTappedCommand = new DelegateCommand(async () =>
            {
                var item = SelectedItem.Clone();
                var result = await navigationService.NavigateAsync("TagTrendPage", new NavigationParameters
                {
                    { "SelectedItem", item },
                }, false, false);
            });
        }
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Stops the timer created in OnNavigatedTo so refreshes stop while the page is not
            // shown.
            timerScheduled.Stop();
        }
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // Not awaited. OnNavigatedTo returns at the refresh's first await, so the timer is set
            // up while the first load is still running. Any exception the refresh rethrows stays
            // in the discarded Task.
            RefreshDataAsync();
            if (timerScheduled == null)
            {
                // The callback runs every 30 seconds.
                timerScheduled = new StoppableTimer(TimeSpan.FromSeconds(30),
                () =>
                {
                    // Queues each timed refresh onto the main thread, so the collections bound to
                    // the page are changed there and not on a timer thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        RefreshDataAsync();
                    });
                });
                timerScheduled.Start();
            }
            else
            {
                // Navigating back to the page restarts the existing timer instead of creating a
                // second one that would refresh in parallel.
                timerScheduled.Stop();
                timerScheduled.Start();
            }
        }
        /// <summary>
        /// Has two paths. When Data is empty it builds every row from scratch. Otherwise it updates
        /// values and timestamps in place. Every value comes from two requests: first the point,
        /// found by the path \\server\tag, then the URL in the point's Links.Value. A reading whose
        /// Value parses as a double is shown with two decimals, for example 3.14159 as "3.14" and
        /// 12 as "12.00". Otherwise Value is an object whose Name, a status text, is shown.
        /// Timestamps are shifted by 8 hours, so a reading at 20:00:00 shows as 04:00:00 on the
        /// next day.
        /// </summary>
        private async Task RefreshDataAsync()
        {
            try
            {
                // Data is assigned only at the end of a successful first load. If every tag
                // failed, or the tag list was empty, Data is still empty and the next timer tick
                // runs the first load again.
                if (!Data.Any() == true)
                {
                    #region ITC_JW_Dro(G-1000 D)_分液槽壓力AI_Spin1、按順序讀取Data2
                    if (IsRunning1)
                    {
                        return;
                    }
                    IsRunning1 = true;
                    IsRunning2 = false;
                    // Cleared so that a repeated first load, after an earlier one ended with Data
                    // empty, does not add duplicate rows.
                    Data2.Clear();
                    //讀取aiTags資料
                    using (HttpClient client = new HttpClient())
                    {
                        string tagurl = "https://web.plantapi.example/appapi/api/RTPMSTag/GetAllDorleDorDMSOSpinAITags";
                        // This request is made before any Authorization header is set on this new
                        // client.
                        HttpResponseMessage tagResponse = await client.GetAsync(tagurl);
                        tagResponse.EnsureSuccessStatusCode();
                        string taginfoResult = await tagResponse.Content.ReadAsStringAsync();
                        // A JSON body of null yields a null list, and the Count check below then
                        // throws into the outer catch.
                        aiJsonDataCollection = JsonConvert.DeserializeObject<List<PITag>>(taginfoResult);
                        for (int i = 0; i < aiJsonDataCollection.Count; i++)
                        {
                            // For each tag, only HttpRequestException is caught. That covers a
                            // failed request and the non-success statuses that
                            // EnsureSuccessStatusCode turns into that exception. The tag then gets
                            // no row, and the loop moves on. A JSON parse error, a missing
                            // property or a bad timestamp is a different exception and leaves the
                            // whole loop.
                            try
                            {
                                // The C# literal "\\\\" gives two backslashes, so the path reads
                                // \\server\tag.
                                string url = "https://pivision.plantapi.example/piwebapi/points?path=\\\\" + aiJsonDataCollection[i].server + "\\" + aiJsonDataCollection[i].tag;
                                // Set on DefaultRequestHeaders, so the header also goes with the
                                // Links.Value request that follows.
                                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", "<BASIC_AUTH_CREDENTIALS>");
                                HttpResponseMessage response = await client.GetAsync(url);
                                response.EnsureSuccessStatusCode();
                                string responseBody = await response.Content.ReadAsStringAsync();
                                Newtonsoft.Json.Linq.JObject Obj11 = Newtonsoft.Json.Linq.JObject.Parse(responseBody);
                                // The point response gives the URL of the tag's current value, and
                                // the next request reads the reading from there.
                                var aiValue = Obj11["Links"]["Value"].ToString();
                                HttpResponseMessage aiRresponse = await client.GetAsync(aiValue);
                                aiRresponse.EnsureSuccessStatusCode();
                                Newtonsoft.Json.Linq.JObject aiObj = Newtonsoft.Json.Linq.JObject.Parse(await aiRresponse.Content.ReadAsStringAsync());
                                double num = 0;
                                // A numeric JSON value parses here. A status value is an object
                                // whose ToString is JSON text, which fails to parse and selects
                                // the status branch.
                                bool isNumeric = double.TryParse(aiObj["Value"].ToString(), out num);
                                if (isNumeric == true)
                                {
                                    Jarr11 = Convert.ToDouble(aiObj["Value"].Value<Newtonsoft.Json.Linq.JValue>());
                                    Jarr12 = Convert.ToString(aiObj["Timestamp"].Value<Newtonsoft.Json.Linq.JValue>());
                                    // Descriptor, Name and WebId come from the point response,
                                    // while Value and TimeStamp come from the value response. The
                                    // timestamp round-trips through "yyyy/MM/dd HH:mm:ss" text
                                    // before the 8-hour shift, so fractional seconds are dropped.
                                    Data2.Add(new LinkValue3() { Value = Jarr11.ToString("0.00"), TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Descriptor = Obj11["Descriptor"].ToString(), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });
                                }
                                else
                                {
                                    // The status names listed below produce a row with that name.
                                    // Any other name produces a row showing that name on the first
                                    // load and leaves the previous value in place on later updates.
                                    Newtonsoft.Json.Linq.JObject Name = aiObj;
                                    // A Value that is neither a number nor an object with a Name
                                    // throws here. That is not an HttpRequestException, so it ends
                                    // the loop and goes to the outer catch.
                                    if (Convert.ToString(Name["Value"]["Name"].Value<Newtonsoft.Json.Linq.JValue>()) == "Bad")
                                    {
                                        Jarr12 = Convert.ToString(aiObj["Timestamp"].Value<Newtonsoft.Json.Linq.JValue>());
                                        Data2.Add(new LinkValue3() { Value = "Bad", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Descriptor = Obj11["Descriptor"].ToString(), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });
                                    }
                                    else if (Convert.ToString(Name["Value"]["Name"].Value<Newtonsoft.Json.Linq.JValue>()) == "Scan Off")
                                    {
                                        Jarr12 = Convert.ToString(aiObj["Timestamp"].Value<Newtonsoft.Json.Linq.JValue>());
                                        Data2.Add(new LinkValue3() { Value = "Scan Off", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Descriptor = Obj11["Descriptor"].ToString(), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });
                                    }
                                    else if (Convert.ToString(Name["Value"]["Name"].Value<Newtonsoft.Json.Linq.JValue>()) == "Configure")
                                    {
                                        Jarr12 = Convert.ToString(aiObj["Timestamp"].Value<Newtonsoft.Json.Linq.JValue>());
                                        Data2.Add(new LinkValue3() { Value = "Configure", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Descriptor = Obj11["Descriptor"].ToString(), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });
                                    }
                                    else if (Convert.ToString(Name["Value"]["Name"].Value<Newtonsoft.Json.Linq.JValue>()) == "No Data")
                                    {
                                        Jarr12 = Convert.ToString(aiObj["Timestamp"].Value<Newtonsoft.Json.Linq.JValue>());
                                        Data2.Add(new LinkValue3() { Value = "No Data", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Descriptor = Obj11["Descriptor"].ToString(), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });
                                    }
                                    else if (Convert.ToString(Name["Value"]["Name"].Value<Newtonsoft.Json.Linq.JValue>()) == "I/O Timeout")
                                    {
                                        Jarr12 = Convert.ToString(aiObj["Timestamp"].Value<Newtonsoft.Json.Linq.JValue>());
                                        Data2.Add(new LinkValue3() { Value = "I/O Timeout", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Descriptor = Obj11["Descriptor"].ToString(), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });
                                    }
                                    else if (Convert.ToString(Name["Value"]["Name"].Value<Newtonsoft.Json.Linq.JValue>()) == "Failed")
                                    {
                                        Jarr12 = Convert.ToString(aiObj["Timestamp"].Value<Newtonsoft.Json.Linq.JValue>());
                                        Data2.Add(new LinkValue3() { Value = "Failed", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Descriptor = Obj11["Descriptor"].ToString(), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });
                                    }
                                    else if (Convert.ToString(Name["Value"]["Name"].Value<Newtonsoft.Json.Linq.JValue>()) == "Error")
                                    {
                                        Jarr12 = Convert.ToString(aiObj["Timestamp"].Value<Newtonsoft.Json.Linq.JValue>());
                                        Data2.Add(new LinkValue3() { Value = "Error", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Descriptor = Obj11["Descriptor"].ToString(), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });
                                    }
                                    else if (Convert.ToString(Name["Value"]["Name"].Value<Newtonsoft.Json.Linq.JValue>()) == "Intf Shut")
                                    {
                                        Jarr12 = Convert.ToString(aiObj["Timestamp"].Value<Newtonsoft.Json.Linq.JValue>());
                                        Data2.Add(new LinkValue3() { Value = "Intf Shut", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Descriptor = Obj11["Descriptor"].ToString(), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });
                                    }
                                    else if (Convert.ToString(Name["Value"]["Name"].Value<Newtonsoft.Json.Linq.JValue>()) == "snapfix")
                                    {
                                        Jarr12 = Convert.ToString(aiObj["Timestamp"].Value<Newtonsoft.Json.Linq.JValue>());
                                        Data2.Add(new LinkValue3() { Value = "snapfix", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Descriptor = Obj11["Descriptor"].ToString(), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });
                                    }
                                    else if (Convert.ToString(Name["Value"]["Name"].Value<Newtonsoft.Json.Linq.JValue>()) == "Pt Created")
                                    {
                                        Jarr12 = Convert.ToString(aiObj["Timestamp"].Value<Newtonsoft.Json.Linq.JValue>());
                                        Data2.Add(new LinkValue3() { Value = "Pt Created", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Descriptor = Obj11["Descriptor"].ToString(), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });
                                    }
                                    else if (Convert.ToString(Name["Value"]["Name"].Value<Newtonsoft.Json.Linq.JValue>()) == "Not Connect")
                                    {
                                        Jarr12 = Convert.ToString(aiObj["Timestamp"].Value<Newtonsoft.Json.Linq.JValue>());
                                        Data2.Add(new LinkValue3() { Value = "Not Connect", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Descriptor = Obj11["Descriptor"].ToString(), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });
                                    }
                                    else if (Convert.ToString(Name["Value"]["Name"].Value<Newtonsoft.Json.Linq.JValue>()) == "Arc Off-line")
                                    {
                                        Jarr12 = Convert.ToString(aiObj["Timestamp"].Value<Newtonsoft.Json.Linq.JValue>());
                                        Data2.Add(new LinkValue3() { Value = "Arc Off-line", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Descriptor = Obj11["Descriptor"].ToString(), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });
                                    }
                                    else if (Convert.ToString(Name["Value"]["Name"].Value<Newtonsoft.Json.Linq.JValue>()) == "Comm Fail")
                                    {
                                        Jarr12 = Convert.ToString(aiObj["Timestamp"].Value<Newtonsoft.Json.Linq.JValue>());
                                        Data2.Add(new LinkValue3() { Value = "Comm Fail", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Descriptor = Obj11["Descriptor"].ToString(), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });
                                    }
                                    else if (Convert.ToString(Name["Value"]["Name"].Value<Newtonsoft.Json.Linq.JValue>()) == "Bad Input")
                                    {
                                        Jarr12 = Convert.ToString(aiObj["Timestamp"].Value<Newtonsoft.Json.Linq.JValue>());
                                        Data2.Add(new LinkValue3() { Value = "Bad Input", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Descriptor = Obj11["Descriptor"].ToString(), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });
                                    }
                                    else if (Convert.ToString(Name["Value"]["Name"].Value<Newtonsoft.Json.Linq.JValue>()) == "No Result")
                                    {
                                        Jarr12 = Convert.ToString(aiObj["Timestamp"].Value<Newtonsoft.Json.Linq.JValue>());
                                        Data2.Add(new LinkValue3() { Value = "No Result", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Descriptor = Obj11["Descriptor"].ToString(), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });
                                    }
                                    else
                                    {
                                        Jarr12 = Convert.ToString(aiObj["Timestamp"].Value<Newtonsoft.Json.Linq.JValue>());
                                        // Every branch of this chain stores the same text as the
                                        // status name it matched, so in the first load the row's
                                        // Value always equals Value.Name.
                                        Data2.Add(new LinkValue3() { Value = Convert.ToString(Name["Value"]["Name"].Value<Newtonsoft.Json.Linq.JValue>()), TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Descriptor = Obj11["Descriptor"].ToString(), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });
                                    }
                                }
                            }
                            catch (HttpRequestException)
                            {
                            }
                        }
                        // Built only after every tag is read, so Data stays empty, and the
                        // first-load path stays selected, for the whole load. OrderBy sorts by
                        // Name, so rows named "B" and "A" are shown as "A", "B".
                        Data = new ObservableCollection<LinkValue3>(Data2.OrderBy(item => item.Name));
                    }
                    // If an exception leaves the try block, the catch below clears IsRunning1 and
                    // IsRunning2 stays false.
                    IsRunning1 = false;
                    // Reached only when no exception left the loop, so a first load that fails
                    // part-way leaves IsRunning2 false.
                    IsRunning2 = true;
                    #endregion
                }
                else
                {
                    // Emptied here and replaced by a freshly sorted copy further down.
                    Data3.Clear();
                    #region ITC_JW_Dro(G-1000 D)_分液槽壓力AI_Spin1、數值給Data2
                    using (HttpClient client = new HttpClient())
                    {
                        //讀取各標籤數值
                        int next = 0;
                        // next is the Data2 position just after the last matched row. Each search
                        // starts there, so rows are matched in tag-list order and a tag that
                        // appears twice in the list matches its second row the second time.
                        for (int t = 0; t < aiJsonDataCollection.Count; t++)
                        {
                            try
                            {
                                string url = "https://pivision.plantapi.example/piwebapi/points?path=\\\\" + aiJsonDataCollection[t].server + "\\" + aiJsonDataCollection[t].tag;
                                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", "<BASIC_AUTH_CREDENTIALS>");
                                HttpResponseMessage response = await client.GetAsync(url);
                                response.EnsureSuccessStatusCode();
                                Newtonsoft.Json.Linq.JObject point = Newtonsoft.Json.Linq.JObject.Parse(await response.Content.ReadAsStringAsync());
                                var aiValue = point["Links"]["Value"].ToString();
                                string webId = point["WebId"].ToString();
                                // Example: the tags are A, B, C, and B failed on the first load,
                                // so Data2 holds [A, C]. A matches index 0 and next becomes 1. B
                                // finds nothing from index 1 and is skipped. C matches index 1.
                                // Because next is at most Data2.Count, FindIndex never gets a
                                // start past the end and just returns -1 there.
                                int i = Data2.ToList().FindIndex(next, item => item.WebID == webId);
                                // A tag without a row from the first load is skipped before its
                                // value is requested, so Data2 never grows during an update pass.
                                if (i < 0)
                                {
                                    continue;
                                }
                                // Advancing next past the match keeps two tags with the same WebId
                                // from both writing to the first matching row.
                                next = i + 1;
                                HttpResponseMessage aiRresponse = await client.GetAsync(aiValue);
                                aiRresponse.EnsureSuccessStatusCode();
                                Newtonsoft.Json.Linq.JObject Obj = Newtonsoft.Json.Linq.JObject.Parse(await aiRresponse.Content.ReadAsStringAsync());
                                double num = 0;
                                // The same numeric test as the first load, so a tag can switch
                                // between a number and a status from one pass to the next.
                                bool isNumeric = double.TryParse(Obj["Value"].ToString(), out num);
                                if (isNumeric == true)
                                {
                                    Jarr41 = Convert.ToDouble(Obj["Value"].Value<Newtonsoft.Json.Linq.JValue>());
                                    Jarr42 = Convert.ToString(Obj["Timestamp"].Value<Newtonsoft.Json.Linq.JValue>());
                                    // Writes by index i, the next Data2 row whose WebID matches
                                    // this tag's point.
                                    Data2[i].Value = Jarr41.ToString("0.00");
                                    // Only Value and TimeStamp change; Name, Descriptor and WebID
                                    // keep their first-load values, so the sort order and the
                                    // WebID matching stay valid.
                                    Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                }
                                else
                                {
                                    // When no listed name matches, neither Value nor TimeStamp of
                                    // the row is touched in this pass.
                                    Newtonsoft.Json.Linq.JObject Name = Obj;
                                    if (Convert.ToString(Name["Value"]["Name"].Value<Newtonsoft.Json.Linq.JValue>()) == "Bad")
                                    {
                                        Jarr42 = Convert.ToString(Obj["Timestamp"].Value<Newtonsoft.Json.Linq.JValue>());
                                        Data2[i].Value = "Bad";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(Name["Value"]["Name"].Value<Newtonsoft.Json.Linq.JValue>()) == "Scan Off")
                                    {
                                        Jarr42 = Convert.ToString(Obj["Timestamp"].Value<Newtonsoft.Json.Linq.JValue>());
                                        Data2[i].Value = "Scan Off";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(Name["Value"]["Name"].Value<Newtonsoft.Json.Linq.JValue>()) == "Configure")
                                    {
                                        Jarr42 = Convert.ToString(Obj["Timestamp"].Value<Newtonsoft.Json.Linq.JValue>());
                                        Data2[i].Value = "Configure";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(Name["Value"]["Name"].Value<Newtonsoft.Json.Linq.JValue>()) == "No Data")
                                    {
                                        Jarr42 = Convert.ToString(Obj["Timestamp"].Value<Newtonsoft.Json.Linq.JValue>());
                                        Data2[i].Value = "No Data";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(Name["Value"]["Name"].Value<Newtonsoft.Json.Linq.JValue>()) == "I/O Timeout")
                                    {
                                        Jarr42 = Convert.ToString(Obj["Timestamp"].Value<Newtonsoft.Json.Linq.JValue>());
                                        Data2[i].Value = "I/O Timeout";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(Name["Value"]["Name"].Value<Newtonsoft.Json.Linq.JValue>()) == "Failed")
                                    {
                                        Jarr42 = Convert.ToString(Obj["Timestamp"].Value<Newtonsoft.Json.Linq.JValue>());
                                        Data2[i].Value = "Failed";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(Name["Value"]["Name"].Value<Newtonsoft.Json.Linq.JValue>()) == "Error")
                                    {
                                        Jarr42 = Convert.ToString(Obj["Timestamp"].Value<Newtonsoft.Json.Linq.JValue>());
                                        Data2[i].Value = "Error";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(Name["Value"]["Name"].Value<Newtonsoft.Json.Linq.JValue>()) == "Intf Shut")
                                    {
                                        Jarr42 = Convert.ToString(Obj["Timestamp"].Value<Newtonsoft.Json.Linq.JValue>());
                                        Data2[i].Value = "Intf Shut";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(Name["Value"]["Name"].Value<Newtonsoft.Json.Linq.JValue>()) == "snapfix")
                                    {
                                        Jarr42 = Convert.ToString(Obj["Timestamp"].Value<Newtonsoft.Json.Linq.JValue>());
                                        Data2[i].Value = "snapfix";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(Name["Value"]["Name"].Value<Newtonsoft.Json.Linq.JValue>()) == "Pt Created")
                                    {
                                        Jarr42 = Convert.ToString(Obj["Timestamp"].Value<Newtonsoft.Json.Linq.JValue>());
                                        Data2[i].Value = "Pt Created";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(Name["Value"]["Name"].Value<Newtonsoft.Json.Linq.JValue>()) == "Not Connect")
                                    {
                                        Jarr42 = Convert.ToString(Obj["Timestamp"].Value<Newtonsoft.Json.Linq.JValue>());
                                        Data2[i].Value = "Not Connect";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(Name["Value"]["Name"].Value<Newtonsoft.Json.Linq.JValue>()) == "Arc Off-line")
                                    {
                                        Jarr42 = Convert.ToString(Obj["Timestamp"].Value<Newtonsoft.Json.Linq.JValue>());
                                        Data2[i].Value = "Arc Off-line";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(Name["Value"]["Name"].Value<Newtonsoft.Json.Linq.JValue>()) == "Comm Fail")
                                    {
                                        Jarr42 = Convert.ToString(Obj["Timestamp"].Value<Newtonsoft.Json.Linq.JValue>());
                                        Data2[i].Value = "Comm Fail";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(Name["Value"]["Name"].Value<Newtonsoft.Json.Linq.JValue>()) == "Bad Input")
                                    {
                                        Jarr42 = Convert.ToString(Obj["Timestamp"].Value<Newtonsoft.Json.Linq.JValue>());
                                        Data2[i].Value = "Bad Input";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(Name["Value"]["Name"].Value<Newtonsoft.Json.Linq.JValue>()) == "No Result")
                                    {
                                        Jarr42 = Convert.ToString(Obj["Timestamp"].Value<Newtonsoft.Json.Linq.JValue>());
                                        Data2[i].Value = "No Result";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                }
                            }
                            catch (HttpRequestException)
                            {
                            }
                        }
                        // OrderBy is a stable sort over the same rows that built Data. Rows with
                        // equal names keep their Data2 order, so Data3[i] is the reading for the
                        // row shown at Data[i].
                        Data3 = new ObservableCollection<LinkValue3>(Data2.OrderBy(item => item.Name));
                        // Copies the values into the existing Data items rather than replacing
                        // Data, so the rows and selection on the page stay in place. This loop
                        // relies on Data and Data3 each holding one entry per row of
                        // Data2.
                        for (int i = 0; i < Data.Count; i++)
                        {
                            // Only Value and TimeStamp are copied. An exception earlier in this
                            // pass skips this loop, so Data keeps the previous values for that
                            // tick.
                            Data[i].Value = Data3[i].Value;
                            Data[i].TimeStamp = Data3[i].TimeStamp;
                        }
                    }
                    #endregion
                }
            }
            catch (Exception)
            {
                // Clears the guard so a later call can retry the first load. Rethrowing puts the
                // exception in the returned Task, which the callers in this class do not await.
                IsRunning1 = false;
                throw;
            }

        }
        /// <summary>
        /// Empty; nothing needs to happen before navigation to this page completes.
        /// </summary>
        public void OnNavigatingTo(INavigationParameters parameters) { }
    }
}
