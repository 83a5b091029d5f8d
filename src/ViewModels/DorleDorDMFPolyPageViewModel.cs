/*
 * Shows a live table of analog and digital tag values. A first load asks a tag service for the two
 * tag lists. For each tag it then looks up the point on a historian service, follows the point's
 * value link and builds one row in Data2, analog tags first, and Data gets those rows sorted by
 * Name. A 30-second timer, started or restarted in OnNavigatedTo and stopped in OnNavigatedFrom,
 * reruns RefreshDataAsync, which after the first load only rewrites Value and TimeStamp of the
 * existing rows by index. Tapping a row passes a clone of SelectedItem to TagTrendPage.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Navigation;
using lanlaLor.Models;
using XFLib;
using XFLib.Services;

namespace lanlaLor.ViewModels
{
    /// <summary>
    /// Prism view model whose rows are built once and then updated in place; the tag lists and row
    /// order must stay fixed between refreshes for the index-based updates to line up.
    /// </summary>
    public class DorleDorDMFPolyPageViewModel : INotifyPropertyChanged, INavigationAware
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Kept from the constructor; the tap command's lambda uses the constructor parameter of
        /// the same name, which is the same service.
        /// </summary>
        private readonly INavigationService navigationService;

        /// <summary>
        /// Rows sorted by Name. It stays empty until a first load completes, and that emptiness is
        /// what makes RefreshDataAsync do a full load rather than an update.
        /// </summary>
        private ObservableCollection<LinkValue3> _data = new ObservableCollection<LinkValue3>();
        /// <summary>
        /// Rows in tag order, analog tags then digital, one per tag; updates write into it by the
        /// same index i that built it.
        /// </summary>
        private ObservableCollection<LinkValue3> _data2 = new ObservableCollection<LinkValue3>();
        /// <summary>
        /// Scratch copy of the Data2 rows sorted by Name, rebuilt on each update to map sorted
        /// positions back onto Data.
        /// </summary>
        private ObservableCollection<LinkValue3> _data3 = new ObservableCollection<LinkValue3>();

        /// <summary>
        /// Stores the navigation service and builds the tap command; the command reads SelectedItem
        /// only when it runs, so the view must have set it before a tap.
        /// </summary>
        public DorleDorDMFPolyPageViewModel(INavigationService navigationService)
        {
            this.navigationService = navigationService;
            ItemTappedCommand = new DelegateCommand(async () =>
            {
                // The row is cloned and handed on under the key "SelectedItem"; that key string
                // has to match what the target page looks up.
                LinkValue3 newItem = SelectedItem.Clone();
                NavigationParameters param = new NavigationParameters
                {
                    { "SelectedItem", newItem },
                };
                // The two false arguments ask Prism for non-modal navigation without animation.
                await navigationService.NavigateAsync("TagTrendPage", param, false, false);
            });
        }

        /// <summary>
        /// Replaced as a whole by the first load; later refreshes only change fields of its rows
        /// and index it from 0 up to the combined tag count.
        /// </summary>
        public ObservableCollection<LinkValue3> Data
        {
            get => _data;
            set => _data = value;
        }

        public ObservableCollection<LinkValue3> Data2
        {
            get => _data2;
            set => _data2 = value;
        }

        public ObservableCollection<LinkValue3> Data3
        {
            get => _data3;
            set => _data3 = value;
        }

        public DelegateCommand ItemTappedCommand { get; set; }

        /// <summary>
        /// Jarr11 and Jarr12 hold the analog value and timestamp text of the tag being read on a
        /// first load; each tag overwrites them.
        /// </summary>
        public double Jarr11 { get; set; }

        public string Jarr12 { get; set; }

        /// <summary>
        /// Jarr21 and Jarr22 hold the state name and timestamp text of the digital tag being read
        /// on a first load.
        /// </summary>
        public string Jarr21 { get; set; }

        public string Jarr22 { get; set; }

        public string Jarr3 { get; set; }

        /// <summary>
        /// Jarr41 holds an analog value read during an update; Jarr42 is the timestamp text for
        /// both tag kinds in update mode.
        /// </summary>
        public double Jarr41 { get; set; }

        public string Jarr42 { get; set; }

        public string Jarr51 { get; set; }

        public string Jarr52 { get; set; }

        public string Jarr6 { get; set; }

        /// <summary>
        /// True while a first load is running, which stops a second first load from starting;
        /// cleared when the load finishes and by the outer catch.
        /// </summary>
        public bool IsRunning1 { get; set; }

        /// <summary>
        /// Set false when a first load starts and true once it has finished.
        /// </summary>
        public bool IsRunning2 { get; set; }

        public string aiTags { get; set; }

        public string diTags { get; set; }

        public double Zero { get; set; }

        public double Span { get; set; }

        /// <summary>
        /// Analog tag list from the first load. Updates reuse it and never fetch it again, so index
        /// i in Data2 keeps pointing at the same tag; it is non-null whenever Data has rows.
        /// </summary>
        public List<PITag> aiJsonDataCollection { get; set; }

        /// <summary>
        /// Digital tag list from the first load; its entries follow the analog ones in the combined
        /// index.
        /// </summary>
        public List<PITag> diJsonDataCollection { get; set; }

        public int CurrentTasks { get; set; }

        /// <summary>
        /// The row the view marks as selected; read by ItemTappedCommand.
        /// </summary>
        public LinkValue3 SelectedItem { get; set; }

        /// <summary>
        /// Created on the first OnNavigatedTo and reused afterwards, so at most one timer ticks for
        /// this view model.
        /// </summary>
        private StoppableTimer timerScheduled { get; set; }

        /// <summary>
        /// Stops periodic refresh while the page is not shown; the timer exists only after
        /// OnNavigatedTo has run, so this expects that call to have come first.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            timerScheduled.Stop();
        }

        /// <summary>
        /// Refreshes at once and then every 30 seconds. The refresh task is not awaited, so the
        /// timer is set up while the first requests are still pending. A tick during a
        /// still-running first load returns early on IsRunning1.
        /// </summary>
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            RefreshDataAsync();
            if (timerScheduled == null)
            {
                // Each tick posts the refresh to the main thread, so timed refreshes, like the
                // immediate one above, start on the thread where the collections are changed.
                timerScheduled = new StoppableTimer(TimeSpan.FromSeconds(30), () =>
                {
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    {
                        this.RefreshDataAsync();
                    });
                });
                timerScheduled.Start();
            }
            else
            {
                // Coming back to the page restarts the existing timer instead of creating another.
                timerScheduled.Stop();
                timerScheduled.Start();
            }
        }

        /// <summary>
        /// Left empty; all setup happens in OnNavigatedTo.
        /// </summary>
        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }

        /// <summary>
        /// Picks one of two modes by whether Data has rows: an empty Data means a full load that
        /// builds the rows, otherwise an update that writes into rows already there. Any exception
        /// that escapes both inner catches resets IsRunning1 and is rethrown to the caller.
        /// </summary>
        private async Task RefreshDataAsync()
        {
            try
            {
                // If both tag lists come back empty, Data stays empty and every later tick repeats
                // the full load.
                if (Data.Any() == false)
                {
                    // A first load that is still running is not started again.
                    if (IsRunning1)
                    {
                        // Returning leaves IsRunning1 set, so the load in progress still owns it.
                        return;
                    }
                    IsRunning1 = true;
                    // Data2 is cleared so a load that follows a failed one, which may have left
                    // partial rows, starts from nothing.
                    IsRunning2 = false;
                    Data2.Clear();
                    // One HttpClient serves every request of this load; the two tag-list calls run
                    // before the Basic authorization header is first set.
                    using (var client = new HttpClient())
                    {
                        string URL = "https://tagservice.example/appapi/api/RTPMSTag/GetAllDorleDorDMFPolyAITags";
                        var response = await client.GetAsync(URL);
                        // A failed tag-list request throws here and ends the whole load through
                        // the outer catch; the analog list is fetched first and both must succeed.
                        response.EnsureSuccessStatusCode();
                        var aiResponseBody = await response.Content.ReadAsStringAsync();
                        string URL2 = "https://tagservice.example/appapi/api/RTPMSTag/GetAllDorleDorDMFPolyDITags";
                        var response2 = await client.GetAsync(URL2);
                        response2.EnsureSuccessStatusCode();
                        var diResponseBody = await response2.Content.ReadAsStringAsync();
                        // Each PITag supplies the server and tag fields used to build the
                        // historian path below.
                        aiJsonDataCollection = JsonConvert.DeserializeObject<List<PITag>>(aiResponseBody);
                        diJsonDataCollection = JsonConvert.DeserializeObject<List<PITag>>(diResponseBody);
                        // One pass covers analog, then digital tags. With 3 analog and 2 digital
                        // tags, i runs from 0 to 4: i = 0..2 read aiJsonDataCollection[i], and i =
                        // 3..4 read diJsonDataCollection[i - 3].
                        for (int i = 0; i < aiJsonDataCollection.Count + diJsonDataCollection.Count; i++)
                        {
                            // Lets the step after the branches see whether this tag added a row.
                            int countBefore = Data2.Count;
                            if (i < aiJsonDataCollection.Count)
                            {
                                try
                                {
                                    // The path is two backslashes, the server, one backslash, then
                                    // the tag. The point response supplies Descriptor, Name, WebId
                                    // and a Links.Value URL.
                                    var Url3 = "https://historian.example/piwebapi/points?path=\\\\" + aiJsonDataCollection[i].server + "\\" + aiJsonDataCollection[i].tag;
                                    // Assigning the property replaces the header each pass, so the
                                    // client carries a single Authorization value.
                                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", "<PI_WEB_API_BASIC_CREDENTIALS>");
                                    var response3 = await client.GetAsync(Url3);
                                    response3.EnsureSuccessStatusCode();
                                    var responseBody3 = await response3.Content.ReadAsStringAsync();
                                    // Obj11 is the point; its Descriptor, Name and WebId fill the
                                    // row whatever the value turns out to be.
                                    var Obj11 = JObject.Parse(responseBody3);
                                    var rv11 = Obj11["Links"]["Value"];
                                    var pivalue11 = rv11.ToString();

                                    // Follows the point's value link; this body carries Value and
                                    // Timestamp.
                                    var response11 = await client.GetAsync(pivalue11);
                                    response11.EnsureSuccessStatusCode();
                                    var responseBody11 = await response11.Content.ReadAsStringAsync();
                                    var Obj = JObject.Parse(responseBody11);
                                    double test;
                                    // A plain number in Value prints as numeric text and parses,
                                    // so the row shows it with two decimals: 3.14159 gives "3.14"
                                    // and 7 gives "7.00". A state arrives as an object whose text
                                    // does not parse, so its Name is compared with the list below.
                                    // A name outside the list adds no row here. Only
                                    // HttpRequestException is caught in this branch, so a parse or
                                    // missing-key error ends the whole load through the outer
                                    // catch.
                                    if (double.TryParse(Obj["Value"].ToString(), out test))
                                    {
                                        Jarr11 = Convert.ToDouble(Obj["Value"].Value<JValue>());
                                        Jarr12 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                                        // The timestamp text is parsed, written as yyyy/MM/dd
                                        // HH:mm:ss (dropping fractions of a second), read back,
                                        // moved 8 hours forward and written again; 16:30:05.7
                                        // becomes 00:30:05 of the next day.
                                        Data2.Add(new LinkValue3
                                        {
                                            Value = Jarr11.ToString("0.00"),
                                            TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(+8).ToString("yyyy/MM/dd HH:mm:ss"),
                                            Descriptor = Obj11["Descriptor"].ToString(),
                                            Name = Obj11["Name"].ToString(),
                                            WebID = Obj11["WebId"].ToString()
                                        });
                                    }
                                    else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Bad")
                                    {
                                        // Each state branch keeps the state name as the row's
                                        // Value and converts the timestamp as in the numeric case.
                                        Jarr12 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                                        Data2.Add(new LinkValue3
                                        {
                                            Value = "Bad",
                                            TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(+8).ToString("yyyy/MM/dd HH:mm:ss"),
                                            Descriptor = Obj11["Descriptor"].ToString(),
                                            Name = Obj11["Name"].ToString(),
                                            WebID = Obj11["WebId"].ToString()
                                        });
                                    }
                                    else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Scan Off")
                                    {
                                        Jarr12 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                                        Data2.Add(new LinkValue3
                                        {
                                            Value = "Scan Off",
                                            TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(+8).ToString("yyyy/MM/dd HH:mm:ss"),
                                            Descriptor = Obj11["Descriptor"].ToString(),
                                            Name = Obj11["Name"].ToString(),
                                            WebID = Obj11["WebId"].ToString()
                                        });
                                    }
                                    else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Configure")
                                    {
                                        Jarr12 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                                        Data2.Add(new LinkValue3
                                        {
                                            Value = "Configure",
                                            TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(+8).ToString("yyyy/MM/dd HH:mm:ss"),
                                            Descriptor = Obj11["Descriptor"].ToString(),
                                            Name = Obj11["Name"].ToString(),
                                            WebID = Obj11["WebId"].ToString()
                                        });
                                    }
                                    else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "No Data")
                                    {
                                        Jarr12 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                                        Data2.Add(new LinkValue3
                                        {
                                            Value = "No Data",
                                            TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(+8).ToString("yyyy/MM/dd HH:mm:ss"),
                                            Descriptor = Obj11["Descriptor"].ToString(),
                                            Name = Obj11["Name"].ToString(),
                                            WebID = Obj11["WebId"].ToString()
                                        });
                                    }
                                    else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "I/O Timeout")
                                    {
                                        Jarr12 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                                        Data2.Add(new LinkValue3
                                        {
                                            Value = "I/O Timeout",
                                            TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(+8).ToString("yyyy/MM/dd HH:mm:ss"),
                                            Descriptor = Obj11["Descriptor"].ToString(),
                                            Name = Obj11["Name"].ToString(),
                                            WebID = Obj11["WebId"].ToString()
                                        });
                                    }
                                    else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Failed")
                                    {
                                        Jarr12 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                                        Data2.Add(new LinkValue3
                                        {
                                            Value = "Failed",
                                            TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(+8).ToString("yyyy/MM/dd HH:mm:ss"),
                                            Descriptor = Obj11["Descriptor"].ToString(),
                                            Name = Obj11["Name"].ToString(),
                                            WebID = Obj11["WebId"].ToString()
                                        });
                                    }
                                    else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Error")
                                    {
                                        Jarr12 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                                        Data2.Add(new LinkValue3
                                        {
                                            Value = "Error",
                                            TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(+8).ToString("yyyy/MM/dd HH:mm:ss"),
                                            Descriptor = Obj11["Descriptor"].ToString(),
                                            Name = Obj11["Name"].ToString(),
                                            WebID = Obj11["WebId"].ToString()
                                        });
                                    }
                                    else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Intf Shut")
                                    {
                                        Jarr12 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                                        Data2.Add(new LinkValue3
                                        {
                                            Value = "Intf Shut",
                                            TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(+8).ToString("yyyy/MM/dd HH:mm:ss"),
                                            Descriptor = Obj11["Descriptor"].ToString(),
                                            Name = Obj11["Name"].ToString(),
                                            WebID = Obj11["WebId"].ToString()
                                        });
                                    }
                                    else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "snapfix")
                                    {
                                        Jarr12 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                                        Data2.Add(new LinkValue3
                                        {
                                            Value = "snapfix",
                                            TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(+8).ToString("yyyy/MM/dd HH:mm:ss"),
                                            Descriptor = Obj11["Descriptor"].ToString(),
                                            Name = Obj11["Name"].ToString(),
                                            WebID = Obj11["WebId"].ToString()
                                        });
                                    }
                                    else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Pt Created")
                                    {
                                        Jarr12 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                                        Data2.Add(new LinkValue3
                                        {
                                            Value = "Pt Created",
                                            TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(+8).ToString("yyyy/MM/dd HH:mm:ss"),
                                            Descriptor = Obj11["Descriptor"].ToString(),
                                            Name = Obj11["Name"].ToString(),
                                            WebID = Obj11["WebId"].ToString()
                                        });
                                    }
                                    else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Not Connect")
                                    {
                                        Jarr12 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                                        Data2.Add(new LinkValue3
                                        {
                                            Value = "Not Connect",
                                            TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(+8).ToString("yyyy/MM/dd HH:mm:ss"),
                                            Descriptor = Obj11["Descriptor"].ToString(),
                                            Name = Obj11["Name"].ToString(),
                                            WebID = Obj11["WebId"].ToString()
                                        });
                                    }
                                    else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Arc Off-line")
                                    {
                                        Jarr12 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                                        Data2.Add(new LinkValue3
                                        {
                                            Value = "Arc Off-line",
                                            TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(+8).ToString("yyyy/MM/dd HH:mm:ss"),
                                            Descriptor = Obj11["Descriptor"].ToString(),
                                            Name = Obj11["Name"].ToString(),
                                            WebID = Obj11["WebId"].ToString()
                                        });
                                    }
                                    else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Comm Fail")
                                    {
                                        Jarr12 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                                        Data2.Add(new LinkValue3
                                        {
                                            Value = "Comm Fail",
                                            TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(+8).ToString("yyyy/MM/dd HH:mm:ss"),
                                            Descriptor = Obj11["Descriptor"].ToString(),
                                            Name = Obj11["Name"].ToString(),
                                            WebID = Obj11["WebId"].ToString()
                                        });
                                    }
                                    else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Bad Input")
                                    {
                                        Jarr12 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                                        Data2.Add(new LinkValue3
                                        {
                                            Value = "Bad Input",
                                            TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(+8).ToString("yyyy/MM/dd HH:mm:ss"),
                                            Descriptor = Obj11["Descriptor"].ToString(),
                                            Name = Obj11["Name"].ToString(),
                                            WebID = Obj11["WebId"].ToString()
                                        });
                                    }
                                    else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "No Result")
                                    {
                                        Jarr12 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                                        Data2.Add(new LinkValue3
                                        {
                                            Value = "No Result",
                                            TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(+8).ToString("yyyy/MM/dd HH:mm:ss"),
                                            Descriptor = Obj11["Descriptor"].ToString(),
                                            Name = Obj11["Name"].ToString(),
                                            WebID = Obj11["WebId"].ToString()
                                        });
                                    }
                                }
                                catch (HttpRequestException ex)
                                {
                                }
                            }
                            else
                            {
                                // Digital tags take Value.Name as their text with no state list.
                                // Here any exception is caught, so a failed request or an odd
                                // response only leaves the tag without a data row.
                                try
                                {
                                    // Subtracting the analog count turns the combined index into a
                                    // digital one; with 3 analog tags, i = 3 reads
                                    // diJsonDataCollection[0].
                                    var Url3 = "https://historian.example/piwebapi/points?path=\\\\" + diJsonDataCollection[i - aiJsonDataCollection.Count].server + "\\" + diJsonDataCollection[i - aiJsonDataCollection.Count].tag;
                                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", "<PI_WEB_API_BASIC_CREDENTIALS>");
                                    var response3 = await client.GetAsync(Url3);
                                    response3.EnsureSuccessStatusCode();
                                    var responseBody3 = await response3.Content.ReadAsStringAsync();
                                    var Obj11 = JObject.Parse(responseBody3);
                                    var rv11 = Obj11["Links"]["Value"];
                                    var pivalue11 = rv11.ToString();

                                    var response11 = await client.GetAsync(pivalue11);
                                    response11.EnsureSuccessStatusCode();
                                    var responseBody11 = await response11.Content.ReadAsStringAsync();
                                    var Obj = JObject.Parse(responseBody11);
                                    // Any Value.Name is accepted; a Value without a Name fails
                                    // here and is absorbed by the catch below.
                                    Jarr21 = Convert.ToString(Obj["Value"]["Name"].Value<JValue>());
                                    Jarr22 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                                    Data2.Add(new LinkValue3
                                    {
                                        Value = Jarr21.ToString(),
                                        TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr22).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(+8).ToString("yyyy/MM/dd HH:mm:ss"),
                                        Descriptor = Obj11["Descriptor"].ToString(),
                                        Name = Obj11["Name"].ToString(),
                                        WebID = Obj11["WebId"].ToString()
                                    });
                                }
                                catch (HttpRequestException ex)
                                {
                                }
                                catch (Exception ex)
                                {
                                }
                            }
                            // A tag that added no row gets one with its name only, so that the
                            // rows keep the tag order.
                            if (Data2.Count == countBefore)
                            {
                                // The filler row takes its name from the list entry's tag field,
                                // since the point's Name may never have been read.
                                PITag tag = i < aiJsonDataCollection.Count ? aiJsonDataCollection[i] : diJsonDataCollection[i - aiJsonDataCollection.Count];
                                Data2.Add(new LinkValue3 { Name = Convert.ToString(tag.tag) });
                            }
                        }
                        // Data gets the rows sorted by Name while Data2 keeps tag order; the
                        // update branch relies on both. OrderBy is stable, so equal names keep
                        // their tag order.
                        Data = new ObservableCollection<LinkValue3>(Data2.OrderBy(item => item.Name));
                    }
                    // The flags are reset here only after a complete load; a load that throws is
                    // handled by the outer catch.
                    IsRunning1 = false;
                    IsRunning2 = true;
                }
                else
                {
                    // Update mode assumes the tag lists from the first load and one Data2 row per
                    // tag in tag order; it adds and removes no rows.
                    Data3.Clear();
                    using (var client = new HttpClient())
                    {
                        // The loop body tests the digital range first, the reverse of the first
                        // load, but the index split is the same.
                        for (int i = 0; i < aiJsonDataCollection.Count + diJsonDataCollection.Count; i++)
                        {
                            if (i >= aiJsonDataCollection.Count)
                            {
                                try
                                {
                                    // Same index conversion from the combined index as on the
                                    // first load.
                                    var Url3 = "https://historian.example/piwebapi/points?path=\\\\" + diJsonDataCollection[i - aiJsonDataCollection.Count].server + "\\" + diJsonDataCollection[i - aiJsonDataCollection.Count].tag;
                                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", "<PI_WEB_API_BASIC_CREDENTIALS>");
                                    var response3 = await client.GetAsync(Url3);
                                    response3.EnsureSuccessStatusCode();
                                    var responseBody3 = await response3.Content.ReadAsStringAsync();
                                    var Obj11 = JObject.Parse(responseBody3);
                                    var rv11 = Obj11["Links"]["Value"];
                                    var pivalue11 = rv11.ToString();

                                    var response11 = await client.GetAsync(pivalue11);
                                    response11.EnsureSuccessStatusCode();
                                    var responseBody11 = await response11.Content.ReadAsStringAsync();
                                    var Obj = JObject.Parse(responseBody11);
                                    // A digital tag takes Value.Name as its text, as on the
                                    // first pass.
                                    Jarr21 = Convert.ToString(Obj["Value"]["Name"].Value<JValue>());
                                    Jarr42 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                                    // Writes into the row this tag got on the first load, found by
                                    // the same index.
                                    Data2[i].Value = Jarr21;
                                    Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(+8).ToString("yyyy/MM/dd HH:mm:ss");
                                }
                                catch (HttpRequestException ex)
                                {
                                }
                            }
                            else
                            {
                                try
                                {
                                    // The point lookup and value link are repeated on every tick
                                    // because the value link is not stored between refreshes.
                                    var Url3 = "https://historian.example/piwebapi/points?path=\\\\" + aiJsonDataCollection[i].server + "\\" + aiJsonDataCollection[i].tag;
                                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", "<PI_WEB_API_BASIC_CREDENTIALS>");
                                    var response3 = await client.GetAsync(Url3);
                                    response3.EnsureSuccessStatusCode();
                                    var responseBody3 = await response3.Content.ReadAsStringAsync();
                                    var Obj11 = JObject.Parse(responseBody3);
                                    var rv11 = Obj11["Links"]["Value"];
                                    var pivalue11 = rv11.ToString();

                                    var response11 = await client.GetAsync(pivalue11);
                                    response11.EnsureSuccessStatusCode();
                                    var responseBody11 = await response11.Content.ReadAsStringAsync();
                                    var Obj = JObject.Parse(responseBody11);
                                    double test;
                                    // Analog values get the same numeric check and state list as
                                    // on the first pass. A state outside the list leaves the row's
                                    // earlier Value and TimeStamp as they were.
                                    if (double.TryParse(Obj["Value"].ToString(), out test))
                                    {
                                        Jarr41 = Convert.ToDouble(Obj["Value"].Value<JValue>());
                                        Jarr42 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                                        // Same two-decimal format as the first load.
                                        Data2[i].Value = Jarr41.ToString("0.00");
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(+8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Bad")
                                    {
                                        Jarr42 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                                        Data2[i].Value = "Bad";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(+8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Scan Off")
                                    {
                                        Jarr42 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                                        Data2[i].Value = "Scan Off";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(+8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Configure")
                                    {
                                        Jarr42 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                                        Data2[i].Value = "Configure";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(+8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "No Data")
                                    {
                                        Jarr42 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                                        Data2[i].Value = "No Data";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(+8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "I/O Timeout")
                                    {
                                        Jarr42 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                                        Data2[i].Value = "I/O Timeout";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(+8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Failed")
                                    {
                                        Jarr42 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                                        Data2[i].Value = "Failed";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(+8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Error")
                                    {
                                        Jarr42 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                                        Data2[i].Value = "Error";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(+8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Intf Shut")
                                    {
                                        Jarr42 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                                        Data2[i].Value = "Intf Shut";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(+8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "snapfix")
                                    {
                                        Jarr42 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                                        Data2[i].Value = "snapfix";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(+8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Pt Created")
                                    {
                                        Jarr42 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                                        Data2[i].Value = "Pt Created";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(+8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Not Connect")
                                    {
                                        Jarr42 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                                        Data2[i].Value = "Not Connect";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(+8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Arc Off-line")
                                    {
                                        Jarr42 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                                        Data2[i].Value = "Arc Off-line";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(+8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Comm Fail")
                                    {
                                        Jarr42 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                                        Data2[i].Value = "Comm Fail";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(+8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Bad Input")
                                    {
                                        Jarr42 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                                        Data2[i].Value = "Bad Input";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(+8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "No Result")
                                    {
                                        Jarr42 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                                        Data2[i].Value = "No Result";
                                        Data2[i].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(+8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                }
                                catch (HttpRequestException ex)
                                {
                                }
                            }
                        }
                        // Updates never change Name and OrderBy is stable, so sorting Data2 again
                        // gives the order Data was built in, and Data3[i] is the row matching
                        // Data[i].
                        Data3 = new ObservableCollection<LinkValue3>(Data2.OrderBy(item => item.Name));
                        // The loop bound is the combined tag count, not Data.Count; the first load
                        // builds one row per tag.
                        for (int i = 0; i < aiJsonDataCollection.Count + diJsonDataCollection.Count; i++)
                        {
                            // Copies only Value and TimeStamp; Name, Descriptor and WebID in Data
                            // keep their first-load values.
                            Data[i].Value = Data3[i].Value;
                            Data[i].TimeStamp = Data3[i].TimeStamp;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Clearing IsRunning1 lets the next tick try a full load again after a failure;
                // the bare throw rethrows the exception with its original stack trace.
                IsRunning1 = false;
                throw;
            }
        }
    }
}
