/*
 * Backs a page that lists live readings for two groups of PI tags (the AI and DI lists returned by
 * the tag API) and refreshes them every 30 seconds while the page is shown. On the first refresh,
 * RefreshDataAsync downloads both tag lists, then for each tag asks the points endpoint for the
 * point, follows its Links.Value URL and builds one LinkValue3 row in Data2, with PadMissingRows
 * keeping Data2[i] tied to tag i (AI tags first, then DI tags); those rows, sorted by Name, become
 * Data. Later refreshes reuse the stored tag lists, overwrite Value and TimeStamp in Data2 by
 * index, sort a copy into Data3 and copy those two fields into Data position by position.
 * OnNavigatedTo starts or restarts the timer, OnNavigatedFrom stops it, and the isRefreshing flag
 * makes any refresh that starts while another is still running return at once. Tapping a row sends
 * a clone of SelectedItem to TagTrendPage.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Navigation;
using PropertyChanged;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Linq;
using lanlaLor.Models;
using XFLib.Services;
using Xamarin.Forms;

namespace lanlaLor.ViewModels
{
    /// <summary>
    /// DorleDorDMFDistillBPageのビューモデルクラス
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class DorleDorDMFDistillBPageViewModel : INotifyPropertyChanged, INavigationAware
    {        
        /// <summary>
        /// 明細をタップした際のコマンド
        /// </summary>
        public DelegateCommand ItemTappedCommand { get; set; }
        /// <summary>
        /// 明細のデータを持つプロパティ
        /// </summary>
        public ObservableCollection<LinkValue3> Data { get; set; } = new ObservableCollection<LinkValue3>();
        /// <summary>
        /// Rows in tag order: index i holds AI tag i while i is below the AI list's Count, and DI
        /// tag (i - AI Count) after that. Later refreshes write into it by index, so this order
        /// must stay fixed once the first load has built it.
        /// </summary>
        public ObservableCollection<LinkValue3> Data2 { get; set; } = new ObservableCollection<LinkValue3>();
        /// <summary>
        /// Sorted copy of Data2, rebuilt on every refresh after the first. Its positions match Data
        /// because both come from the same Data2 order sorted by Name, which lets values be copied
        /// across by index.
        /// </summary>
        public ObservableCollection<LinkValue3> Data3 { get; set; } = new ObservableCollection<LinkValue3>();

        /// <summary>
        /// Last numeric AI value read during the first load. The row shows it with two decimals, so
        /// 3.14159 becomes "3.14" and 7 becomes "7.00".
        /// </summary>
        public  double Jarr11 { get; set; }
        /// <summary>
        /// Timestamp text of the last AI reading in the first load, used by the numeric branch and
        /// by every status branch.
        /// </summary>
        public  string Jarr12 { get; set; }
        /// <summary>
        /// State name of the last DI reading in the first load, taken from the Name property of the
        /// reading's Value object.
        /// </summary>
        public string Jarr21 { get; set; }
        /// <summary>
        /// Timestamp text of the last DI reading in the first load.
        /// </summary>
        public string Jarr22 { get; set; }
        public string Jarr3 { get; set; }

        /// <summary>
        /// Refresh-time counterpart of Jarr11, written only when the AI reading parses as a number.
        /// </summary>
        public double Jarr41 { get; set; }
        /// <summary>
        /// Refresh-time counterpart of Jarr12, used by the numeric branch and every status branch.
        /// </summary>
        public string Jarr42 { get; set; }
        /// <summary>
        /// Refresh-time counterpart of Jarr21: the DI reading's state name.
        /// </summary>
        public string Jarr51 { get; set; }
        /// <summary>
        /// Refresh-time counterpart of Jarr22: the DI reading's timestamp text.
        /// </summary>
        public string Jarr52 { get; set; }
        public string Jarr6 { get; set; }
        /// <summary>
        /// During the first load IsRunning1 is true and IsRunning2 false; once it finishes they
        /// swap. Later refreshes never change them, and if the first load throws, they stay in the
        /// loading state.
        /// </summary>
        public bool IsRunning1 { get; set; } = false;
        public bool IsRunning2 { get; set; } = false;
        public string aiTags { get; set; }
        public string diTags { get; set; }
        public double Zero { get; set; }
        public double Span { get; set; }

        /// <summary>
        /// Filled only by the refresh that finds Data empty, and kept afterwards. Every later
        /// refresh loops over it, and Data2 indices below its Count belong to these tags.
        /// </summary>
        public List<PITag> aiJsonDataCollection { get; set; }
        /// <summary>
        /// DI tags, filled together with the AI list. Their rows sit in Data2 after all AI rows, at
        /// offset AI Count.
        /// </summary>
        public List<PITag> diJsonDataCollection { get; set; }
        public int CurrentTasks { get; set; }

        /// <summary>
        /// 現在のPIのData tags
        /// </summary>
        public LinkValue3 SelectedItem { get; set; }

        /// <summary>
        /// Null until the first OnNavigatedTo; after that the same instance is reused for every
        /// later visit.
        /// </summary>
        private StoppableTimer timerScheduled { get; set; }

        /// <summary>
        /// Re-entrancy guard for RefreshDataAsync: true from the start of a refresh until its
        /// finally block.
        /// </summary>
        private bool isRefreshing;

        /// <summary>
        /// DorleDorDMFDistillBPage ViewModel constructor
        /// </summary>
        /// <param name="navigationService"></param>
        public DorleDorDMFDistillBPageViewModel(INavigationService navigationService)
        {
            // Stored before the command is built because the command's lambda reads it through
            // this when a row is tapped.
            this.navigationService = navigationService;           
            ItemTappedCommand = new DelegateCommand(async () =>
            {
                // The navigation parameter is the result of SelectedItem.Clone(), not the bound
                // row itself. This line reads SelectedItem directly, so the command expects a row
                // to be selected when it runs.
                var ss = SelectedItem.Clone();
                var param = new NavigationParameters
                {
                    { "SelectedItem", ss }
                };
                // The receiving page reads the clone under the key "SelectedItem".
                await this.navigationService.NavigateAsync($"TagTrendPage", param);
            });
        }
        private readonly INavigationService navigationService;
        /// <summary>
        /// The Fody PropertyChanged weaver raises this event from the setters of the public
        /// properties, including when Data is replaced with a new collection.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// ページを離れる際の処理
        /// </summary>
        /// <param name="parameters"></param>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Stopping the timer ends periodic refreshes while another page is on top.
            // OnNavigatedTo starts it again when the user comes back.
            timerScheduled.Stop();
        }
        /// <summary>
        /// ページが表示される都度実行する処理
        /// </summary>
        /// <param name="parameters"></param>
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // The returned task is not awaited, so this method returns at the refresh's first
            // await, and an exception rethrown by RefreshDataAsync ends up only in that task.
            RefreshDataAsync();
            //schedule periodical refreshing
            if (timerScheduled == null)
            {
                // Each tick runs every 30 seconds. If a tick arrives while a refresh is still
                // awaiting the network, the isRefreshing check makes it return without doing
                // anything.
                timerScheduled = new StoppableTimer(TimeSpan.FromSeconds(30), () =>
                {
                    // The refresh is marshalled to the main thread because it changes collections
                    // and properties the page is bound to.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        RefreshDataAsync();
                    });
                });
                // Only the first visit creates and starts the timer, so one timer instance serves
                // the whole life of the view model.
                timerScheduled.Start();
            }
            else
            {
                // On later visits the existing timer is stopped and started again rather than
                // replaced, so no second timer is created.
                timerScheduled.Stop();
                timerScheduled.Start();
            }
        }
        /// <summary>
        /// PIServerからのデータ更新
        /// </summary>
        /// <returns></returns>
        private async Task RefreshDataAsync()
        {
            // A bool is enough as a guard here because every call site runs on the main thread,
            // and await continuations there resume on that thread.
            if (isRefreshing) return;
            isRefreshing = true;
            // The finally block clears isRefreshing even when an exception escapes, so a failed
            // refresh does not block all later ticks.
            try
            {
                // An empty Data means no successful first load yet. That path downloads the tag
                // lists and builds the rows; otherwise the stored lists are reused and only values
                // and timestamps are updated. If both tag lists come back empty, Data stays empty
                // and every tick downloads them again.
                if (!Data.Any())
                {
                    // These flags mark the first load as in progress. They are reset only after
                    // the whole loop finishes.
                    IsRunning1 = true;
                    IsRunning2 = false;
                    // Clearing Data2 first matters because a previous first load may have thrown
                    // partway and left rows behind. Index alignment depends on Data2 starting
                    // empty.
                    Data2.Clear();
                    // The same client serves the tag-list calls and every per-tag call, so the
                    // Authorization header set later in the loop applies to all requests that
                    // follow it.
                    using (var client = new HttpClient())
                    {
                        // The two tag-list requests run before any Authorization header is set on
                        // the client.
                        var urlAI = "https://web.plant.example/appapi/api/RTPMSTag/GetAllDorleDorDMFDistillBAITags";
                        var responseAI = await client.GetAsync(urlAI);
                        // A failing status here throws HttpRequestException, which the outer catch
                        // rethrows. Data stays empty, so the next tick tries the whole first load
                        // again.
                        responseAI.EnsureSuccessStatusCode();
                        var aiResponseBody = await responseAI.Content.ReadAsStringAsync();
                      
                        var urlDI = "https://web.plant.example/appapi/api/RTPMSTag/GetAllDorleDorDMFDistillBDITags";
                        var responseDI = await client.GetAsync(urlDI);
                        responseDI.EnsureSuccessStatusCode();
                        var diResponseBody = await responseDI.Content.ReadAsStringAsync();

                        // Both lists are stored in properties because later refreshes loop over
                        // them without downloading them again.
                        aiJsonDataCollection = JsonConvert.DeserializeObject<List<PITag>>(aiResponseBody);
                        diJsonDataCollection = JsonConvert.DeserializeObject<List<PITag>>(diResponseBody);

                        // One combined index covers both lists: i below the AI Count is AI tag i,
                        // and anything above is DI tag (i - AI Count). With 3 AI and 2 DI tags, i
                        // runs 0..4, and i = 3 is DI tag 0.
                        for (int i = 0; i < aiJsonDataCollection.Count + diJsonDataCollection.Count; i++)
                        {
                            // Earlier tags that failed or matched no branch added no row. Padding
                            // to i puts placeholders in their slots, so the row added next lands
                            // at index i.
                            PadMissingRows(i);
                            if (i < aiJsonDataCollection.Count)
                            {
                                try
                                {
                                    // The query builds a path of two backslashes, the server, one
                                    // backslash, then the tag. For server S1 and tag T1 it becomes
                                    // path=\\S1\T1.
                                    var urlUrl1 = "https://pivision.plant.example/piwebapi/points?path=\\\\" + aiJsonDataCollection[i].server + "\\" + aiJsonDataCollection[i].tag;
                                    // The header is set again on every iteration on the client's
                                    // default headers, so it also covers the Links.Value request
                                    // that follows.
                                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", "BASIC_AUTH_CREDENTIALS_PLACEHOLDER");
                                    var responseBody = await client.GetAsync(urlUrl1);
                                    responseBody.EnsureSuccessStatusCode();

                                    var responseJsonBody = await responseBody.Content.ReadAsStringAsync();
                                    JObject dataObj = JObject.Parse(responseJsonBody);
                                    // The point response holds no reading; it carries the URL of
                                    // the current value under Links.Value, which is requested next
                                    // with the same client.
                                    string urlValue = dataObj["Links"]["Value"].ToString();

                                    var ValueResponse = await client.GetAsync(urlValue);
                                    ValueResponse.EnsureSuccessStatusCode();
                                    var jsonResponse = await ValueResponse.Content.ReadAsStringAsync();
                                    JObject json = JObject.Parse(jsonResponse);

                                    // A numeric reading turns into text that parses as a double. A
                                    // status reading is a JSON object whose text fails to parse,
                                    // which sends it to the status branches below.
                                    var isScan = double.TryParse(json["Value"].ToString(), out var dddd);

                                    if (isScan)
                                    {
                                        
                                        // The timestamp for every row is the parsed time cut to
                                        // whole seconds and moved forward a fixed 8 hours. For
                                        // example, 23:30:15 becomes 07:30:15 on the next day.
                                        Jarr11 = Convert.ToDouble(json["Value"].Value<JValue>());
                                        Jarr12 = Convert.ToString(json["Timestamp"].Value<JValue>());
                                        // Descriptor, Name and WebID come from the point response.
                                        // Only Value and TimeStamp come from the value response,
                                        // and only those two change on later refreshes.
                                        Data2.Add(new LinkValue3
                                        {
                                            Value = Jarr11.ToString("0.00"),
                                            TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"),
                                            Descriptor = dataObj["Descriptor"].ToString(),
                                            Name = dataObj["Name"].ToString(),
                                            WebID = dataObj["WebId"].ToString(),

                                        });
                                    }
                                    else
                                    {
                                        // Fifteen state names are matched, and each copies its
                                        // name into Value. Any other name adds no row, so the next
                                        // PadMissingRows call fills this slot with a placeholder
                                        // that carries only the tag as Name.
                                        if (Convert.ToString(json["Value"]["Name"].Value<JValue>()) == "Bad")
                                        {
                                            Jarr12 = Convert.ToString(json["Timestamp"].Value<JValue>());
                                            Data2.Add(new LinkValue3
                                            {
                                                Value = "Bad",
                                                TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"),
                                                Descriptor = dataObj["Descriptor"].ToString(),
                                                Name = dataObj["Name"].ToString(),
                                                WebID = dataObj["WebId"].ToString(),

                                            });
                                        }
                                        else if (Convert.ToString(json["Value"]["Name"].Value<JValue>()) == "Scan Off")
                                        {
                                            Jarr12 = Convert.ToString(json["Timestamp"].Value<JValue>());
                                            Data2.Add(new LinkValue3
                                            {
                                                Value = "Scan Off",
                                                TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"),
                                                Descriptor = dataObj["Descriptor"].ToString(),
                                                Name = dataObj["Name"].ToString(),
                                                WebID = dataObj["WebId"].ToString(),
                                            });
                                        }
                                        else if (Convert.ToString(json["Value"]["Name"].Value<JValue>()) == "Configure")
                                        {
                                            Jarr12 = Convert.ToString(json["Timestamp"].Value<JValue>());
                                            Data2.Add(new LinkValue3
                                            {
                                                Value = "Configure",
                                                TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"),
                                                Descriptor = dataObj["Descriptor"].ToString(),
                                                Name = dataObj["Name"].ToString(),
                                                WebID = dataObj["WebId"].ToString(),
                                            });
                                        }
                                        else if (Convert.ToString(json["Value"]["Name"].Value<JValue>()) == "No Data")
                                        {
                                            Jarr12 = Convert.ToString(json["Timestamp"].Value<JValue>());
                                            Data2.Add(new LinkValue3
                                            {
                                                Value = "No Data",
                                                TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"),
                                                Descriptor = dataObj["Descriptor"].ToString(),
                                                Name = dataObj["Name"].ToString(),
                                                WebID = dataObj["WebId"].ToString(),
                                            });
                                        }
                                        else if (Convert.ToString(json["Value"]["Name"].Value<JValue>()) == "I/O Timeout")
                                        {
                                            Jarr12 = Convert.ToString(json["Timestamp"].Value<JValue>());
                                            Data2.Add(new LinkValue3
                                            {
                                                Value = "I/O Timeout",
                                                TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"),
                                                Descriptor = dataObj["Descriptor"].ToString(),
                                                Name = dataObj["Name"].ToString(),
                                                WebID = dataObj["WebId"].ToString(),
                                            });
                                        }
                                        else if (Convert.ToString(json["Value"]["Name"].Value<JValue>()) == "Failed")
                                        {
                                            Jarr12 = Convert.ToString(json["Timestamp"].Value<JValue>());
                                            Data2.Add(new LinkValue3
                                            {
                                                Value = "Failed",
                                                TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"),
                                                Descriptor = dataObj["Descriptor"].ToString(),
                                                Name = dataObj["Name"].ToString(),
                                                WebID = dataObj["WebId"].ToString(),
                                            });
                                        }
                                        else if (Convert.ToString(json["Value"]["Name"].Value<JValue>()) == "Error")
                                        {
                                            Jarr12 = Convert.ToString(json["Timestamp"].Value<JValue>());
                                            Data2.Add(new LinkValue3
                                            {
                                                Value = "Error",
                                                TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"),
                                                Descriptor = dataObj["Descriptor"].ToString(),
                                                Name = dataObj["Name"].ToString(),
                                                WebID = dataObj["WebId"].ToString(),
                                            });
                                        }
                                        else if (Convert.ToString(json["Value"]["Name"].Value<JValue>()) == "Intf Shut")
                                        {
                                            Jarr12 = Convert.ToString(json["Timestamp"].Value<JValue>());
                                            Data2.Add(new LinkValue3
                                            {
                                                Value = "Intf Shut",
                                                TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"),
                                                Descriptor = dataObj["Descriptor"].ToString(),
                                                Name = dataObj["Name"].ToString(),
                                                WebID = dataObj["WebId"].ToString(),
                                            });
                                        }
                                        else if (Convert.ToString(json["Value"]["Name"].Value<JValue>()) == "snapfix")
                                        {
                                            Jarr12 = Convert.ToString(json["Timestamp"].Value<JValue>());
                                            Data2.Add(new LinkValue3
                                            {
                                                Value = "snapfix",
                                                TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"),
                                                Descriptor = dataObj["Descriptor"].ToString(),
                                                Name = dataObj["Name"].ToString(),
                                                WebID = dataObj["WebId"].ToString(),
                                            });
                                        }
                                        else if (Convert.ToString(json["Value"]["Name"].Value<JValue>()) == "Pt Created")
                                        {
                                            Jarr12 = Convert.ToString(json["Timestamp"].Value<JValue>());
                                            Data2.Add(new LinkValue3
                                            {
                                                Value = "Pt Created",
                                                TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"),
                                                Descriptor = dataObj["Descriptor"].ToString(),
                                                Name = dataObj["Name"].ToString(),
                                                WebID = dataObj["WebId"].ToString(),
                                            });
                                        }
                                        else if (Convert.ToString(json["Value"]["Name"].Value<JValue>()) == "Not Connect")
                                        {
                                            Jarr12 = Convert.ToString(json["Timestamp"].Value<JValue>());
                                            Data2.Add(new LinkValue3
                                            {
                                                Value = "Not Connect",
                                                TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"),
                                                Descriptor = dataObj["Descriptor"].ToString(),
                                                Name = dataObj["Name"].ToString(),
                                                WebID = dataObj["WebId"].ToString(),
                                            });
                                        }
                                        else if (Convert.ToString(json["Value"]["Name"].Value<JValue>()) == "Arc Off-line")
                                        {
                                            Jarr12 = Convert.ToString(json["Timestamp"].Value<JValue>());
                                            Data2.Add(new LinkValue3
                                            {
                                                Value = "Arc Off-line",
                                                TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"),
                                                Descriptor = dataObj["Descriptor"].ToString(),
                                                Name = dataObj["Name"].ToString(),
                                                WebID = dataObj["WebId"].ToString(),
                                            });
                                        }
                                        else if (Convert.ToString(json["Value"]["Name"].Value<JValue>()) == "Comm Fail")
                                        {
                                            Jarr12 = Convert.ToString(json["Timestamp"].Value<JValue>());
                                            Data2.Add(new LinkValue3
                                            {
                                                Value = "Comm Fail",
                                                TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"),
                                                Descriptor = dataObj["Descriptor"].ToString(),
                                                Name = dataObj["Name"].ToString(),
                                                WebID = dataObj["WebId"].ToString(),
                                            });
                                        }
                                        else if (Convert.ToString(json["Value"]["Name"].Value<JValue>()) == "Bad Input")
                                        {
                                            Jarr12 = Convert.ToString(json["Timestamp"].Value<JValue>());
                                            Data2.Add(new LinkValue3
                                            {
                                                Value = "Bad Input",
                                                TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"),
                                                Descriptor = dataObj["Descriptor"].ToString(),
                                                Name = dataObj["Name"].ToString(),
                                                WebID = dataObj["WebId"].ToString(),
                                            });
                                        }
                                        else if (Convert.ToString(json["Value"]["Name"].Value<JValue>()) == "No Result")
                                        {
                                            Jarr12 = Convert.ToString(json["Timestamp"].Value<JValue>());
                                            Data2.Add(new LinkValue3
                                            {
                                                Value = "No Result",
                                                TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"),
                                                Descriptor = dataObj["Descriptor"].ToString(),
                                                Name = dataObj["Name"].ToString(),
                                                WebID = dataObj["WebId"].ToString(),
                                            });
                                        }
                                    }
                                }
                                catch (HttpRequestException httpEx) { }
                                catch (Exception ex) { }
                                // The AI path ends here, whether it succeeded or not. Any
                                // exception for this tag was swallowed by the two empty catches,
                                // so one bad tag costs only its own row.
                                continue;
                            }
                            // DI tags have no numeric branch: the state name is shown whatever it
                            // is, so a successful response always adds exactly one row.
                            try {
                                if (i >= aiJsonDataCollection.Count) {
                                    var urlUrl1 = "https://pivision.plant.example/piwebapi/points?path=\\\\" + diJsonDataCollection[i - aiJsonDataCollection.Count].server + "\\" + diJsonDataCollection[i - aiJsonDataCollection.Count].tag;
                                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", "BASIC_AUTH_CREDENTIALS_PLACEHOLDER");
                                    var responseBody = await client.GetAsync(urlUrl1);
                                    responseBody.EnsureSuccessStatusCode();

                                    var responseJsonBody = await responseBody.Content.ReadAsStringAsync();
                                    JObject dataObj = JObject.Parse(responseJsonBody);
                                    string urlValue = dataObj["Links"]["Value"].ToString();

                                    var ValueResponse = await client.GetAsync(urlValue);
                                    ValueResponse.EnsureSuccessStatusCode();
                                    var jsonResponse = await ValueResponse.Content.ReadAsStringAsync();
                                    JObject json = JObject.Parse(jsonResponse);
                                    // Value<JValue>("Name") reads the Name property of the
                                    // reading's Value object.
                                    Jarr21 = Convert.ToString(json["Value"].Value<JValue>("Name"));
                                    Jarr22 = Convert.ToString(json["Timestamp"].Value<JValue>());
                                    // The row is built the same way as the AI rows, with the same
                                    // 8-hour timestamp shift. Failures are swallowed by the
                                    // catches below, leaving the slot for padding.
                                    Data2.Add(new LinkValue3
                                    {
                                        Value = Jarr21.ToString(),
                                        TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr22).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"),
                                        Descriptor = dataObj["Descriptor"].ToString(),
                                        Name = dataObj["Name"].ToString(),
                                        WebID = dataObj["WebId"].ToString(),
                                    });
                                   
                                }
                            }
                            catch (HttpRequestException httpEx) { }
                            catch (Exception ex) { }
                        }
                        // This fills slots for trailing tags that added no row. With 4 tags and
                        // only tags 0..2 giving rows, one placeholder is appended at index 3, so
                        // Data2.Count equals the total tag count.
                        PadMissingRows(aiJsonDataCollection.Count + diJsonDataCollection.Count);
                        // Data is replaced by a new collection sorted by Name. The woven setter
                        // notifies the page, and from now on Data is non-empty, so later calls
                        // take the update path.
                        Data = new ObservableCollection<LinkValue3>(Data2.OrderBy(item => item.Name));

                    }

                    // The flags flip only on this path; an exception above skips these lines.
                    IsRunning1 = false;
                    IsRunning2 = true;
                }
                else {
                    // Data3 is cleared here and replaced below, so its old contents never feed the
                    // copy step.
                    Data3.Clear();
                    using (var client = new HttpClient())
                    {
                        // The loop relies on Data2 holding exactly one row per tag in tag order,
                        // which the first load's padding guarantees.
                        for (int i = 0; i < aiJsonDataCollection.Count + diJsonDataCollection.Count; i++)
                        {
                            if (i < aiJsonDataCollection.Count) {
                                // Only HttpRequestException is caught here. A parse error or
                                // missing JSON property goes to the outer catch, which rethrows,
                                // so the rest of the refresh is skipped and Data keeps its
                                // previous values.
                                try
                                {
                                    var urlUrl1 = "https://pivision.plant.example/piwebapi/points?path=\\\\" + aiJsonDataCollection[i].server + "\\" + aiJsonDataCollection[i].tag;
                                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", "BASIC_AUTH_CREDENTIALS_PLACEHOLDER");
                                    var responseBody = await client.GetAsync(urlUrl1);
                                    responseBody.EnsureSuccessStatusCode();

                                    var responseJsonBody = await responseBody.Content.ReadAsStringAsync();
                                    JObject dataObj = JObject.Parse(responseJsonBody);
                                    string urlValue = dataObj["Links"]["Value"].ToString();

                                    var ValueResponse = await client.GetAsync(urlValue);
                                    ValueResponse.EnsureSuccessStatusCode();
                                    var jsonResponse = await ValueResponse.Content.ReadAsStringAsync();
                                    JObject json = JObject.Parse(jsonResponse);

                                    // Same numeric-versus-status test as the first load.
                                    var isScan = double.TryParse(json["Value"].ToString(), out var dddd);

                                    if (isScan)
                                    {
                                        Jarr41 = Convert.ToDouble(json["Value"].Value<JValue>());
                                        Jarr42 = Convert.ToString(json["Timestamp"].Value<JValue>());
                                        // The row is updated in place by tag index, so Name,
                                        // Descriptor and WebID keep their first-load values.
                                        Data2[i].Value = Jarr41.ToString("0.00");
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else
                                    {
                                        // Same fifteen state names as the first load. An unmatched
                                        // name leaves the row's previous Value and TimeStamp as
                                        // they were.
                                        if (Convert.ToString(json["Value"]["Name"].Value<JValue>()) == "Bad")
                                        {
                                            Jarr42 = Convert.ToString(json["Timestamp"].Value<JValue>());
                                            Data2[i].Value = "Bad";
                                            Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                        }
                                        else if (Convert.ToString(json["Value"]["Name"].Value<JValue>()) == "Scan Off")
                                        {
                                            Jarr42 = Convert.ToString(json["Timestamp"].Value<JValue>());
                                            Data2[i].Value = "Scan Off";
                                            Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                        }
                                        else if (Convert.ToString(json["Value"]["Name"].Value<JValue>()) == "Configure")
                                        {
                                            Jarr42 = Convert.ToString(json["Timestamp"].Value<JValue>());
                                            Data2[i].Value = "Configure";
                                            Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                        }
                                        else if (Convert.ToString(json["Value"]["Name"].Value<JValue>()) == "No Data")
                                        {
                                            Jarr42 = Convert.ToString(json["Timestamp"].Value<JValue>());
                                            Data2[i].Value = "No Data";
                                            Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                        }
                                        else if (Convert.ToString(json["Value"]["Name"].Value<JValue>()) == "I/O Timeout")
                                        {
                                            Jarr42 = Convert.ToString(json["Timestamp"].Value<JValue>());
                                            Data2[i].Value = "I/O Timeout";
                                            Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                        }
                                        else if (Convert.ToString(json["Value"]["Name"].Value<JValue>()) == "Failed")
                                        {
                                            Jarr42 = Convert.ToString(json["Timestamp"].Value<JValue>());
                                            Data2[i].Value = "Failed";
                                            Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                        }
                                        else if (Convert.ToString(json["Value"]["Name"].Value<JValue>()) == "Error")
                                        {
                                            Jarr42 = Convert.ToString(json["Timestamp"].Value<JValue>());
                                            Data2[i].Value = "Error";
                                            Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                        }
                                        else if (Convert.ToString(json["Value"]["Name"].Value<JValue>()) == "Intf Shut")
                                        {
                                            Jarr42 = Convert.ToString(json["Timestamp"].Value<JValue>());
                                            Data2[i].Value = "Intf Shut";
                                            Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                        }
                                        else if (Convert.ToString(json["Value"]["Name"].Value<JValue>()) == "snapfix")
                                        {
                                            Jarr42 = Convert.ToString(json["Timestamp"].Value<JValue>());
                                            Data2[i].Value = "snapfix";
                                            Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                        }
                                        else if (Convert.ToString(json["Value"]["Name"].Value<JValue>()) == "Pt Created")
                                        {
                                            Jarr42 = Convert.ToString(json["Timestamp"].Value<JValue>());
                                            Data2[i].Value = "Pt Created";
                                            Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                        }
                                        else if (Convert.ToString(json["Value"]["Name"].Value<JValue>()) == "Not Connect")
                                        {
                                            Jarr42 = Convert.ToString(json["Timestamp"].Value<JValue>());
                                            Data2[i].Value = "Not Connect";
                                            Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                        }
                                        else if (Convert.ToString(json["Value"]["Name"].Value<JValue>()) == "Arc Off-line")
                                        {
                                            Jarr42 = Convert.ToString(json["Timestamp"].Value<JValue>());
                                            Data2[i].Value = "Arc Off-line";
                                            Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                        }
                                        else if (Convert.ToString(json["Value"]["Name"].Value<JValue>()) == "Comm Fail")
                                        {
                                            Jarr42 = Convert.ToString(json["Timestamp"].Value<JValue>());
                                            Data2[i].Value = "Comm Fail";
                                            Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                        }
                                        else if (Convert.ToString(json["Value"]["Name"].Value<JValue>()) == "Bad Input")
                                        {
                                            Jarr42 = Convert.ToString(json["Timestamp"].Value<JValue>());
                                            Data2[i].Value = "Bad Input";
                                            Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                        }
                                        else if (Convert.ToString(json["Value"]["Name"].Value<JValue>()) == "No Result")
                                        {
                                            Jarr42 = Convert.ToString(json["Timestamp"].Value<JValue>());
                                            Data2[i].Value = "No Result";
                                            Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                        }

                                    }
                                }
                                catch (HttpRequestException httpEx) { }
                                // Skips the DI code below for AI indices, matching the first load.
                                continue;
                            }
                        
                          
                            // As with AI, only HttpRequestException is swallowed; any other
                            // exception escapes to the outer catch and ends the refresh.
                            try {
                                var urlUrl1 = "https://pivision.plant.example/piwebapi/points?path=\\\\" + diJsonDataCollection[i - aiJsonDataCollection.Count].server + "\\" + diJsonDataCollection[i - aiJsonDataCollection.Count].tag;
                                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", "BASIC_AUTH_CREDENTIALS_PLACEHOLDER");
                                var responseBody = await client.GetAsync(urlUrl1);
                                responseBody.EnsureSuccessStatusCode();

                                var responseJsonBody = await responseBody.Content.ReadAsStringAsync();
                                JObject dataObj = JObject.Parse(responseJsonBody);
                                string urlValue = dataObj["Links"]["Value"].ToString();

                                var ValueResponse = await client.GetAsync(urlValue);
                                ValueResponse.EnsureSuccessStatusCode();
                                var jsonResponse = await ValueResponse.Content.ReadAsStringAsync();
                                JObject json = JObject.Parse(jsonResponse);
                                // The DI state name is taken as it is and overwrites the row's
                                // Value by index.
                                Jarr51 = Convert.ToString(json["Value"].Value<JValue>("Name"));
                                Jarr52 = Convert.ToString(json["Timestamp"].Value<JValue>());
                                Data2[i].Value = Jarr51.ToString();
                                Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr52).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                            }
                            catch(HttpRequestException httpEx) { }
                        }
                        // Sorting with the same key as Data gives the same order, because Names
                        // never change after the first load and OrderBy keeps equal Names in their
                        // Data2 order.
                        Data3 = new ObservableCollection<LinkValue3>(Data2.OrderBy(item => item.Name));
                        // Copying only Value and TimeStamp into Data's existing rows updates the
                        // displayed items without replacing the collection Data points to.
                        for (int i = 0; i < aiJsonDataCollection.Count + diJsonDataCollection.Count; i++)
                        {
                            // Both collections are sorted from the same Data2 order, so index i in
                            // Data and Data3 refers to the same tag.
                            Data[i].Value = Data3[i].Value;
                            Data[i].TimeStamp = Data3[i].TimeStamp;
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                // Rethrowing keeps the failure in the returned task, after the finally block has
                // cleared isRefreshing.
                throw;
            }
            finally
            {
                // Runs on success, on rethrow and on early exit inside the try.
                isRefreshing = false;
            }

        }

        /// <summary>
        /// Left empty; loading starts in OnNavigatedTo.
        /// </summary>
        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }

        /// <summary>
        /// Appends placeholder rows to Data2 until it has at least count rows. Each placeholder
        /// takes the tag at its own index, so a placeholder at position k always stands for tag k.
        /// It does nothing when Data2 already has count rows or more.
        /// </summary>
        private void PadMissingRows(int count)
        {
            // Callers pass at most the total tag count, so k never runs past the end of the DI
            // list.
            while (Data2.Count < count)
            {
                int k = Data2.Count;
                // With 2 AI tags and 1 DI tag, padding from 1 to 3 rows adds k = 1 from AI tag 1
                // and k = 2 from DI tag 0.
                var tag = k < aiJsonDataCollection.Count ? aiJsonDataCollection[k] : diJsonDataCollection[k - aiJsonDataCollection.Count];
                // Only Name is set, from the tag string. Value and TimeStamp stay at their
                // defaults until a later refresh for that index succeeds.
                Data2.Add(new LinkValue3 { Name = Convert.ToString(tag.tag) });
            }
        }
    }
}
