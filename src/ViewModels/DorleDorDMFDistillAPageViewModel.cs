/*
 * Shows a list of tag readings and keeps it current while the page is visible. Navigating to the
 * page starts a load at once and a 30-second timer that repeats it on the main thread, and leaving
 * the page stops the timer. The first load fetches the tag list. For each tag it asks the point
 * service for the tag's metadata and value link, reads the current value, and builds one row per
 * tag in Data2; Data is a copy of Data2 sorted by name. Later loads reuse the stored tag list,
 * update the Data2 rows in place by index, and copy Value and TimeStamp into Data through a second
 * sorted copy, Data3. Tapping a row opens a trend page with a clone of the selected row.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Navigation;
using PropertyChanged;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using lanlaLor.Models;
using XFLib.Services;
using Xamarin.Forms;

namespace lanlaLor.ViewModels
{
    /// <summary>
    /// The attribute has PropertyChanged.Fody add INotifyPropertyChanged and raise change
    /// notifications from the property setters. Replacing Data or Data3, or switching IsRunning1
    /// and IsRunning2, therefore reaches the bindings without handwritten notification code.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class DorleDorDMFDistillAPageViewModel : INavigationAware
    {
        #region 宣告Model
        /// <summary>
        /// Backing list for Data, the name-sorted rows the page shows. Once a first load has
        /// produced rows, the refresh path only overwrites their Value and TimeStamp and never
        /// replaces the list.
        /// </summary>
        ObservableCollection<LinkValue3> data1 = new ObservableCollection<LinkValue3>();
        /// <summary>
        /// Backing list for Data2, the working rows in tag-list order with one row per entry of
        /// aiJsonDataCollection. Data2[i] therefore belongs to tag i, and both load paths write
        /// here first.
        /// </summary>
        ObservableCollection<LinkValue3> data2 = new ObservableCollection<LinkValue3>();
        /// <summary>
        /// Backing list for Data3, which each refresh rebuilds as a name-sorted copy of Data2 so
        /// its rows line up with Data by index.
        /// </summary>
        ObservableCollection<LinkValue3> data3 = new ObservableCollection<LinkValue3>();
 
        #region PixBarCharOptions
        /// <summary>
        /// Bound list of rows. RefreshDataAsync treats an empty Data as "nothing loaded yet" and
        /// then takes the first-load branch.
        /// </summary>
        public ObservableCollection<LinkValue3> Data
        {
            get
            {
                return data1;
            }
            set
            { 
                data1 = value;
            }
        }
        #endregion
        #region PixBarCharOptions
        public ObservableCollection<LinkValue3> Data2
        {
            get
            {
                return data2;
            }
            set
            { 
                data2 = value;
            }
        }
        #endregion

        #region PixBarCharOptions
        public ObservableCollection<LinkValue3> Data3
        {
            get
            {
                return data3;
            }
            set
            { 
                data3 = value;
            }
        }
        #endregion

        #region Command
        /// <summary>
        /// 選擇某個Tag顯示趨勢圖
        /// </summary>
        public DelegateCommand ItemTappedCommand { get; set; }
        #endregion

        #region Characterize
        /// <summary>
        /// 首次讀取時Tag的數值與時間
        /// </summary>
        public double Jarr11 { get; set; }
        /// <summary>
        /// Raw timestamp text of the tag last read on the first load. It is overwritten for each
        /// tag, so after the loop it holds only the last one.
        /// </summary>
        public string Jarr12 { get; set; }

        public string Jarr21 { get; set; }
        public string Jarr22 { get; set; }

        public string Jarr3 { get; set; }

        /// <summary>
        /// 刷新時Tag的數值與時間
        /// </summary>
        public double Jarr41 { get; set; }
        /// <summary>
        /// Refresh-path counterpart of Jarr12. Each tag's timestamp passes through it before being
        /// shifted and stored in Data2[i].
        /// </summary>
        public string Jarr42 { get; set; }

        public string Jarr51 { get; set; }
        public string Jarr52 { get; set; }

        public string Jarr6 { get; set; }
        #endregion

        #region Progress
        /// <summary>
        /// ProgressRing1是否顯示
        /// </summary>
        public bool IsRunning1 { get; set; }
        /// <summary>
        /// ProgressRing2是否顯示
        /// </summary>
        public bool IsRunning2 { get; set; }
        #endregion
        public string aiTags { get; set; }

        #region AI1
        public double Zero { get; set; }
        #endregion

        #region AI2
        public double Span { get; set; }
        #endregion


        #region PIServer
        /// <summary>
        /// API回傳的Json格式化之後的反序列集合
        /// </summary>
        public List<PITag> aiJsonDataCollection { get; set; }
        #endregion

        public int CurrentTasks { get; set; }

        /// <summary>
        /// 選取的Tag
        /// </summary>
        public LinkValue3 SelectedItem { get; set; }

        /// <summary>
        /// 定時刷新的計時器
        /// </summary>
        StoppableTimer timerScheduled { get; set; }
        #endregion
        /// <summary>
        /// Set from the constructor parameter, which Prism supplies when it creates the view model
        /// for the page.
        /// </summary>
        private readonly INavigationService navigationService;
        public DorleDorDMFDistillAPageViewModel(INavigationService navigationService)
        {
            this.navigationService = navigationService;
            // The command needs SelectedItem to be set before it runs, because the lambda reads it
            // without a check.
            ItemTappedCommand = new DelegateCommand
            (
                async () =>
                {

                    // The clone is taken at the moment of the tap, so the trend page receives the
                    // result of Clone rather than the row this list keeps updating on each
                    // refresh.
                    LinkValue3 Item = this.SelectedItem.Clone();
                    NavigationParameters navigationParameters = new NavigationParameters()
                    {
                        {"SelectedItem",Item }
                    };
                    // The page name must match a name registered for navigation. In Prism's
                    // overload the two false arguments turn off modal navigation and animation.
                    await navigationService.NavigateAsync("TagTrendPage", navigationParameters, false, false);

                }

            );
        }

        /// <summary>
        /// Prism calls this when the page is left. It requires that OnNavigatedTo ran earlier,
        /// since only that method creates timerScheduled. The lists keep their content, so a return
        /// to the page shows the old rows until the next load replaces their values.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            // 頁面消失的時候將timerScheduled timer事件中止
            timerScheduled.Stop();
        }
        /// <summary>
        /// RefreshDataAsync is started without being awaited, so navigation does not wait for the
        /// network. The timer is created once per view model, and later visits stop and restart
        /// that same instance.
        /// </summary>
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            RefreshDataAsync();
            // 建立timerScheduled呼叫自建事件
            if (timerScheduled == null)
            {
                // On each 30-second tick the callback queues RefreshDataAsync onto the main thread
                // with Device.BeginInvokeOnMainThread, so the bound collections are changed on the
                // UI thread.
                timerScheduled = new StoppableTimer
                (
                TimeSpan.FromSeconds(30), () =>
                                    {
                                        Device.BeginInvokeOnMainThread
                                        (
                                            //執行自訂方法
                                            () =>
                                                    {
                                                        RefreshDataAsync();
                                                    }
                                        );
                                    }
                );
                // 開啟timerScheduled事件
                timerScheduled.Start();
            }
            else
            {
                //中斷timerScheduled事件
                timerScheduled.Stop();
                //繼續執行timerScheduled事件
                timerScheduled.Start();
            }


        }
        /// <summary>
        /// 非同步刷新資料
        /// </summary>
        async Task RefreshDataAsync()
        {
            // The outer handler receives whatever escapes the per-tag handlers. That includes a
            // failed tag-list request, a JSON or key error, or a timestamp that cannot be parsed.
            try
            {
                // Data stays empty until a first load finishes and assigns it. This branch
                // therefore runs on the first call and runs again on later calls while no rows
                // exist, for example when the service returns an empty tag list. Once Data has
                // rows, every call takes the refresh branch.
                if (!Data.Any())
                {
                    // IsRunning1 is on only while the first load runs, and IsRunning2 is switched
                    // on when it ends. The refresh path leaves both unchanged. A first load that is
                    // still running is not started again.
                    if (IsRunning1)
                    {
                        return;
                    }
                    IsRunning1 = true;
                    // IsRunning2 is cleared while loading, so the second indicator is hidden until
                    // a first load completes.
                    IsRunning2 = false;
                    // Clearing drops rows left by a first load that stopped part way. The loop can
                    // then build exactly one row per tag, in tag-list order, starting at index 0.
                    Data2.Clear();

                    // One HttpClient serves every request of this load and is disposed when the
                    // load ends. The next load creates a new one.
                    using (HttpClient httpClient = new HttpClient())
                    {
                        // 取得要讀取的tag清單
                        string url = $"https://api.example/appapi/api/RTPMSTag/GetAllDorleDorDMFDistillAAITags";
                        // This request goes out before any Authorization header is set on the
                        // client. A non-success status throws HttpRequestException here, outside
                        // the per-tag handlers, so the whole first load ends in the outer catch.
                        HttpResponseMessage response = await httpClient.GetAsync(url);
                        response.EnsureSuccessStatusCode();
                        string result = await response.Content.ReadAsStringAsync();
                        // The deserialized list is kept in aiJsonDataCollection and reused by the
                        // refresh path. The tag list is therefore read from the service only
                        // during a first load.
                        aiJsonDataCollection = JsonConvert.DeserializeObject<List<PITag>>(result);
                        //藉由aiJsonDataCollection逐一取得各tag的結果
                        for (int i = 0; i < aiJsonDataCollection.Count; i++)
                        {
                            // Row count before this tag is read. It is compared after the try to
                            // see whether the tag produced a row.
                            int rowsBefore = Data2.Count;
                            try
                            {
                                // In this interpolated string "\\\\" yields two backslashes and
                                // "\\" yields one. The path parameter therefore reads as two
                                // backslashes, the tag's server, one backslash, then the tag name.
                                var tagServerPath = $"https://pivision.example/piwebapi/points?path=\\\\{aiJsonDataCollection[i].server}\\{aiJsonDataCollection[i].tag}";

                                //使用指定的身分驗證配置
                                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", "<BASIC_AUTH_CREDENTIALS>");
                                // The Authorization header set just above stays in the client's
                                // default headers. It also goes with the value request that
                                // follows and with every later tag in this load.
                                HttpResponseMessage responsetag = await httpClient.GetAsync(tagServerPath);
                                responsetag.EnsureSuccessStatusCode();
                                string resulttag = await responsetag.Content.ReadAsStringAsync();
                                // The point response supplies Name, Descriptor and WebId for the
                                // row. Under Links.Value it holds the address that is used
                                // directly for the value request.
                                JObject Obj11 = JObject.Parse(resulttag);
                                //取得tag的address
                                string webId = Obj11["Links"]["Value"].ToString();
                                //使用tag的address繼續取得數值
                                HttpResponseMessage response3 = await httpClient.GetAsync(webId);
                                response3.EnsureSuccessStatusCode();
                                string result3 = await response3.Content.ReadAsStringAsync();
                                // The value response carries Value and Timestamp. Value is either
                                // a number or, for a status, an object whose Name field holds the
                                // status text.
                                JObject Obj123 = JObject.Parse(result3);
                                //數值若是double則直接取得數值
                                double resulTag;
                                // TryParse runs on the token's string form. A numeric Value such
                                // as 3.14159 parses, while a status object turns into JSON text
                                // that does not, which sends it to the status-name branch.
                                bool result1 = double.TryParse(Obj123["Value"].ToString(), out resulTag);
                                if (result1 == true)
                                {
                                    // The number is read again from the token for the row. With
                                    // the "0.00" format, 3.14159 becomes "3.14" and 7 becomes
                                    // "7.00".
                                    Jarr11 = Convert.ToDouble(Obj123["Value"].Value<JValue>());
                                    Jarr12 = Convert.ToString(Obj123["Timestamp"].Value<JValue>());
                                    // The parsed time is formatted to whole seconds, parsed back
                                    // and moved eight hours ahead before being formatted again.
                                    // Whatever DateTime.Parse makes of the text, a parsed
                                    // 02:15:30.750 shows as 10:15:30, and 20:00:00 rolls over to
                                    // 04:00:00 of the next day.
                                    Data2.Add(new LinkValue3 { Value = Jarr11.ToString("0.00"), TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss"))
                                   .AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Descriptor = Obj11["Descriptor"].ToString(), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });
                                }
                                else
                                {
                                    // Reached only for a non-numeric Value. If Value is not an
                                    // object, or has no Name field, this lookup throws. That
                                    // exception is not an HttpRequestException, so it ends the
                                    // whole load in the outer catch.
                                    string resultTagName = Convert.ToString(Obj123["Value"]["Name"].Value<JValue>());
                                    // Each state name listed below writes that name as Value, with
                                    // the same timestamp handling. A name not in the list adds no
                                    // row of its own; the tag then gets a row with its name only.
                                    if (resultTagName == "Bad")
                                    {
                                        //數值若是Bad則取出Bad
                                        Jarr12 = Convert.ToString(Obj123["Timestamp"].Value<JValue>());
                                        // The comparisons in this chain are exact and
                                        // case-sensitive. A status named "bad" or "Scan off"
                                        // matches no branch, and the tag is left to the name-only
                                        // row added after the try.
                                        Data2.Add(new LinkValue3 { Value = "Bad", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss"))
                                   .AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Descriptor = Obj11["Descriptor"].ToString(), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });

                                    }
                                    else if (resultTagName == "Scan Off")
                                    {
                                        //數值若是scan off則取出scan off
                                        Jarr12 = Convert.ToString(Obj123["Timestamp"].Value<JValue>());
                                        Data2.Add(new LinkValue3 { Value = "Scan Off", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss"))
                                   .AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Descriptor = Obj11["Descriptor"].ToString(), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });

                                    }
                                    else if (resultTagName == "Configure")
                                    {
                                        //數值若是configure則取出configure
                                        Jarr12 = Convert.ToString(Obj123["Timestamp"].Value<JValue>());
                                        Data2.Add(new LinkValue3 { Value = "Configure", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss"))
                                   .AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Descriptor = Obj11["Descriptor"].ToString(), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });

                                    }
                                    else if (resultTagName == "No Data")
                                    {
                                        //數值若是no data則取出no data
                                        Jarr12 = Convert.ToString(Obj123["Timestamp"].Value<JValue>());
                                        Data2.Add(new LinkValue3 { Value = "No Data", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss"))
                                   .AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Descriptor = Obj11["Descriptor"].ToString(), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });
                                    }
                                    else if (resultTagName == "I/O Timeout")
                                    {
                                        //數值若是I/O Timeout則取出I/O Timeout
                                        Jarr12 = Convert.ToString(Obj123["Timestamp"].Value<JValue>());
                                        Data2.Add(new LinkValue3 { Value = "I/O Timeout", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss"))
                                   .AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Descriptor = Obj11["Descriptor"].ToString(),
                                            Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString()
                                        });
                                    }
                                    else if (resultTagName == "Failed")
                                    {
                                        //數值若是Failed則取出Failed
                                        Jarr12 = Convert.ToString(Obj123["Timestamp"].Value<JValue>());
                                        Data2.Add(new LinkValue3 { Value = "Failed", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss"))
                                   .AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Descriptor = Obj11["Descriptor"].ToString(), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });

                                    }
                                    else if (resultTagName == "Error")
                                    {
                                        //數值若是Error則取出Error
                                        Jarr12 = Convert.ToString(Obj123["Timestamp"].Value<JValue>());
                                        Data2.Add(new LinkValue3 { Value = "Error", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss"))
                                   .AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Descriptor = Obj11["Descriptor"].ToString(), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });

                                    }
                                    else if (resultTagName == "Intf Shut")
                                    {
                                        //數值若是Intf Shut則取出Intf Shut
                                        Jarr12 = Convert.ToString(Obj123["Timestamp"].Value<JValue>());
                                        Data2.Add(new LinkValue3 { Value = "Intf Shut", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss"))
                                   .AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Descriptor = Obj11["Descriptor"].ToString(), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });
                                    }
                                    else if (resultTagName == "snapfix")
                                    {
                                        //數值若是snapfix則取出snapfix
                                        Jarr12 = Convert.ToString(Obj123["Timestamp"].Value<JValue>());
                                        Data2.Add(new LinkValue3 { Value = "snapfix", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss"))
                                   .AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Descriptor = Obj11["Descriptor"].ToString(), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });
                                    }
                                    else if (resultTagName == "Pt Created")
                                    {
                                        //數值若是Pt Created則取出Pt Created
                                        Jarr12 = Convert.ToString(Obj123["Timestamp"].Value<JValue>());
                                        Data2.Add(new LinkValue3 { Value = "Pt Created", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss"))
                                   .AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Descriptor = Obj11["Descriptor"].ToString(), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });

                                    }
                                    else if (resultTagName == "Not Connect")
                                    {
                                        //數值若是Not Connect則取出Not Connect
                                        Jarr12 = Convert.ToString(Obj123["Timestamp"].Value<JValue>());
                                        Data2.Add(new LinkValue3 { Value = "Not Connect", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss"))
                                   .AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Descriptor = Obj11["Descriptor"].ToString(), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });

                                    }
                                    else if (resultTagName == "Arc Off-line")
                                    {
                                        //數值若是Arc Off-line則取出Arc Off-line
                                        Jarr12 = Convert.ToString(Obj123["Timestamp"].Value<JValue>());
                                        Data2.Add(new LinkValue3 { Value = "Arc Off-line", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss"))
                                   .AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Descriptor = Obj11["Descriptor"].ToString(), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });

                                    }
                                    else if (resultTagName == "Comm Fail")
                                    {
                                        //數值若是通訊故障，則取出Comm Fail
                                        Jarr12 = Convert.ToString(Obj123["Timestamp"].Value<JValue>());
                                        Data2.Add(new LinkValue3 { Value = "Comm Fail", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss"))
                                   .AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Descriptor = Obj11["Descriptor"].ToString(), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });

                                    }
                                    else if (resultTagName == "Bad Input")
                                    {
                                        //數值若是Bad Input則取出Bad Input
                                        Jarr12 = Convert.ToString(Obj123["Timestamp"].Value<JValue>());
                                        Data2.Add(new LinkValue3 { Value = "Bad Input", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss"))
                                   .AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Descriptor = Obj11["Descriptor"].ToString(), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });

                                    }
                                    else if (resultTagName == "No Result")
                                    {
                                        //數值若是No Result則取出No Result
                                        Jarr12 = Convert.ToString(Obj123["Timestamp"].Value<JValue>());
                                        Data2.Add(new LinkValue3 { Value = "No Result", TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss"))
                                   .AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"), Descriptor = Obj11["Descriptor"].ToString(), Name = Obj11["Name"].ToString(), WebID = Obj11["WebId"].ToString() });
                                    }
                                }
                            }
                            catch (HttpRequestException)
                            {

                            }
                            // A tag adds nothing here in two cases: its requests failed with
                            // HttpRequestException, or its status name matched no branch. The
                            // name-only row keeps Data2 at one row per tag. Without it, a failure
                            // at tag 2 of 5 would shift tags 3 to 5 down to indices 2 to 4, and
                            // the refresh path would then write each value into the wrong row.
                            if (Data2.Count == rowsBefore)
                            {
                                // The row gets only Name, taken from the tag list rather than the
                                // point service. Value and TimeStamp are not set here and get
                                // filled only when a refresh reads the tag successfully.
                                Data2.Add(new LinkValue3 { Name = Convert.ToString(aiJsonDataCollection[i].tag) });
                            }
                        }

                        // Data becomes a new collection sorted by Name, so the page shows rows
                        // alphabetically while Data2 keeps tag-list order. If tags are read as
                        // "B2" then "A1", Data2 holds B2, A1 and Data holds A1, B2. Assigning
                        // through the setter replaces the whole bound list.
                        Data = new ObservableCollection<LinkValue3>(Data2.OrderBy(item => item.Name));
                    }

                    // Reached only when the loop has finished. An exception before this point
                    // leaves IsRunning2 false, and the outer catch clears IsRunning1.
                    IsRunning1 = false;
                    IsRunning2 = true;

                }
                else
                {
                    // The refresh path relies on the first load having filled aiJsonDataCollection
                    // and Data2. It adds and removes no rows in Data2 and only rewrites Value and
                    // TimeStamp. Data3 is emptied here and rebuilt after the reads.
                    Data3.Clear();
                    // A new client is created for each refresh, as on the first load. The tag list
                    // is not fetched again, so this path does not pick up changes to the service's
                    // tag list.
                    using (HttpClient httpClient = new HttpClient())
                    {
                        //藉由aiJsonDataCollection逐一取得各tag的結果
                        for (int i = 0; i < aiJsonDataCollection.Count; i++)
                        {
                            try
                            {
                                // Uses the same per-tag request chain as the first load: a point
                                // lookup by path, then a read from the value address found under
                                // Links.Value.
                                var tagServerPath = $"https://pivision.example/piwebapi/points?path=\\\\{aiJsonDataCollection[i].server}\\{aiJsonDataCollection[i].tag}";

                                //使用指定的身分驗證配置
                                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", "<BASIC_AUTH_CREDENTIALS>");
                                HttpResponseMessage responsetag = await httpClient.GetAsync(tagServerPath);
                                responsetag.EnsureSuccessStatusCode();
                                string resulttag = await responsetag.Content.ReadAsStringAsync();
                                JObject Obj11 = JObject.Parse(resulttag);
                                //取得tag的address
                                string webId = Obj11["Links"]["Value"].ToString();
                                //使用tag的address繼續取得數值
                                HttpResponseMessage response2 = await httpClient.GetAsync(webId);
                                response2.EnsureSuccessStatusCode();
                                string result2 = await response2.Content.ReadAsStringAsync();
                                JObject Obj12 = JObject.Parse(result2);
                                //數值若是Double則直接取得數值
                                double resulTag;
                                bool result1 = double.TryParse(Obj12["Value"].ToString(), out resulTag);
                                if (result1 == true)
                                {
                                    Jarr41 = Convert.ToDouble(Obj12["Value"].Value<JValue>());
                                    Jarr42 = Convert.ToString(Obj12["Timestamp"].Value<JValue>());

                                    // Data2[i] is the row for aiJsonDataCollection[i], as the first
                                    // load adds one row per tag, in tag-list order. Only Value and
                                    // TimeStamp are refreshed; Name, Descriptor and WebID keep their
                                    // first-load values.
                                    Data2[i].Value = Jarr41.ToString("0.00");
                                    // Uses the same timestamp conversion as the first load: cut to
                                    // whole seconds, then moved eight hours ahead.
                                    Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss"))
                                   .AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                }
                                else
                                {
                                    // As on the first load, a Value that is not an object, or has
                                    // no Name, throws here. That ends the refresh through the
                                    // outer catch, and later tags keep their previous values for
                                    // this round.
                                    string resultTagName = Convert.ToString(Obj12["Value"]["Name"].Value<JValue>());

                                    // A status name outside this chain, like a request that fails
                                    // with HttpRequestException, leaves Data2[i] with the Value
                                    // and TimeStamp from its last successful read.
                                    if (resultTagName == "Bad")
                                    {
                                        //數值若是Bad則取出Bad
                                        Jarr42 = Convert.ToString(Obj12["Timestamp"].Value<JValue>());
                                        Data2[i].Value = "Bad";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss"))
                                   .AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");

                                    }
                                    else if (resultTagName == "Scan Off")
                                    {
                                        //數值若是scan off則取出scan off
                                        Jarr42 = Convert.ToString(Obj12["Timestamp"].Value<JValue>());
                                        Data2[i].Value = "Scan Off";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss"))
                                   .AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (resultTagName == "Configure")
                                    {
                                        //數值若是configure則取出configure
                                        Jarr42 = Convert.ToString(Obj12["Timestamp"].Value<JValue>());
                                        Data2[i].Value = "Configure";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss"))
                                   .AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (resultTagName == "No Data")
                                    {
                                        //數值若是no data則取出no data
                                        Jarr42 = Convert.ToString(Obj12["Timestamp"].Value<JValue>());
                                        Data2[i].Value = "No Data";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss"))
                                   .AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (resultTagName == "I/O Timeout")
                                    {
                                        //數值若是I/O Timeout則取出I/O Timeout
                                        Jarr42 = Convert.ToString(Obj12["Timestamp"].Value<JValue>());
                                        Data2[i].Value = "I/O Timeout";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss"))
                                   .AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");

                                    }
                                    else if (resultTagName == "Failed")
                                    {
                                        //數值若是Failed則取出Failed
                                        Jarr42 = Convert.ToString(Obj12["Timestamp"].Value<JValue>());
                                        Data2[i].Value = "Failed";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss"))
                                   .AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (resultTagName == "Error")
                                    {
                                        //數值若是Error則取出Error
                                        Jarr42 = Convert.ToString(Obj12["Timestamp"].Value<JValue>());
                                        Data2[i].Value = "Error";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss"))
                                   .AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");

                                    }
                                    else if (resultTagName == "Intf Shut")
                                    {
                                        //數值若是Intf Shut則取出Intf Shut
                                        Jarr42 = Convert.ToString(Obj12["Timestamp"].Value<JValue>());
                                        Data2[i].Value = "Intf Shut";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss"))
                                   .AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");

                                    }
                                    else if (resultTagName == "snapfix")
                                    {
                                        //數值若是snapfix則取出snapfix
                                        Jarr42 = Convert.ToString(Obj12["Timestamp"].Value<JValue>());
                                        Data2[i].Value = "snapfix";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss"))
                                   .AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");

                                    }
                                    else if (resultTagName == "Pt Created")
                                    {
                                        //數值若是Pt Created則取出Pt Created
                                        Jarr42 = Convert.ToString(Obj12["Timestamp"].Value<JValue>());
                                        Data2[i].Value = "Pt Created";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss"))
                                   .AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");

                                    }
                                    else if (resultTagName == "Not Connect")
                                    {
                                        //數值若是Not Connect則取出Not Connect
                                        Jarr42 = Convert.ToString(Obj12["Timestamp"].Value<JValue>());
                                        Data2[i].Value = "Not Connect";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss"))
                                   .AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");

                                    }
                                    else if (resultTagName == "Arc Off-line")
                                    {
                                        //數值若是Arc Off-line則取出Arc Off-line
                                        Jarr42 = Convert.ToString(Obj12["Timestamp"].Value<JValue>());
                                        Data2[i].Value = "Arc Off-line";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss"))
                                   .AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");

                                    }
                                    else if (resultTagName == "Comm Fail")
                                    {
                                        //數值若是通訊故障，則取出Comm Fail
                                        Jarr42 = Convert.ToString(Obj12["Timestamp"].Value<JValue>());
                                        Data2[i].Value = "Comm Fail";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss"))
                                   .AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");

                                    }
                                    else if (resultTagName == "Bad Input")
                                    {
                                        //數值若是Bad Input則取出Bad Input
                                        Jarr42 = Convert.ToString(Obj12["Timestamp"].Value<JValue>());
                                        Data2[i].Value = "Bad Input";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss"))
                                   .AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");

                                    }
                                    else if (resultTagName == "No Result")
                                    {
                                        //數值若是No Result則取出No Result
                                        Jarr42 = Convert.ToString(Obj12["Timestamp"].Value<JValue>());
                                        Data2[i].Value = "No Result";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss"))
                                   .AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }

                                }
                            }
                            catch (HttpRequestException)
                            {

                            }
                        }
                    }

                    // Data3 is sorted the same way Data was, by Name, and OrderBy keeps tag-list
                    // order for equal names. Since a refresh changes no Name, Data3[k] and Data[k]
                    // describe the same tag for every k.
                    Data3 = new ObservableCollection<LinkValue3>(Data2.OrderBy(item => item.Name));

                    // Data and Data3 each hold aiJsonDataCollection.Count rows, one per tag.
                    for (int i = 0; i < aiJsonDataCollection.Count; i++)
                    {
                        // Values are copied into Data's existing rows instead of replacing Data,
                        // so the bound list keeps its row objects. For example, if Data2 holds B2
                        // = 5.00 and A1 = 1.20, Data3 reads A1, B2; Data[0] (A1) then gets 1.20
                        // and Data[1] (B2) gets 5.00.
                        Data[i].Value = Data3[i].Value;
                        Data[i].TimeStamp = Data3[i].TimeStamp;
                    }

                }
            }
            catch (Exception)
            {
                // Clearing the flag lets the next call start a first load again, instead of
                // returning early on the IsRunning1 check.
                IsRunning1 = false;
                // Rethrows the original exception into the task returned by RefreshDataAsync. The
                // callers in this class do not await that task.
                throw;
            }

        }

        /// <summary>
        /// Left empty; loading and the timer start in OnNavigatedTo.
        /// </summary>
        public void OnNavigatingTo(INavigationParameters parameters)
        {

        }
    }
}
