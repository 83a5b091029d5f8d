/*
 * Shows live readings for a set of tags: on first display it downloads the tag list, looks up each
 * tag's point record and current value over HTTP, and exposes the results sorted by name in Data.
 * Navigating to the page starts an immediate refresh and starts or restarts a 30-second timer that
 * repeats it on the main thread; leaving the page stops that timer. RefreshDataAsync picks its
 * mode from whether Data is empty: a full first load that builds one Data2 entry per tag, or an
 * update of Value and TimeStamp only, reusing the tag list kept from that load. Entries sit in
 * tag-list order in Data2 and in name order in Data, so an update runs Data2, then a sorted copy
 * in Data3, then a copy into Data by position. Tapping an item opens a trend page with a clone of
 * SelectedItem.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using lanlaLor.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;
using XFLib.Services;

namespace lanlaLor.ViewModels
{
    /// <summary>
    /// The three collections share one layout rule: Data2 is the working list in the order the tags
    /// were downloaded, while Data and Data3 are name-sorted views of it. Positions in Data and
    /// Data3 match only because both are sorted by Name from the same Data2.
    /// </summary>
    public class DorleDorDMSOPolyPageViewModel : INotifyPropertyChanged, INavigationAware, INavigatedAware
    {
        /// <summary>
        /// Built in the constructor; it reads SelectedItem, so the view must set SelectedItem
        /// before it runs the command.
        /// </summary>
        public DelegateCommand ItemTappedCommand { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Holds the name-sorted readings. Whether it is empty decides RefreshDataAsync's mode: a
        /// full load while empty, an in-place update once filled. It is replaced as a whole only at
        /// the end of a completed first load.
        /// </summary>
        public ObservableCollection<LinkValue3> Data { get; set; } = new ObservableCollection<LinkValue3>();

        /// <summary>
        /// Working list in tag-list order, one entry per downloaded tag once a first load
        /// completes. Later refreshes write into Data2[i] using the loop index, so its order must
        /// stay aligned with aiJsonDataCollection.
        /// </summary>
        public ObservableCollection<LinkValue3> Data2 { get; set; } = new ObservableCollection<LinkValue3>();

        /// <summary>
        /// Rebuilt on each update as a name-sorted copy of Data2, so its positions line up with
        /// Data and values can be copied across by index.
        /// </summary>
        public ObservableCollection<LinkValue3> Data3 { get; set; } = new ObservableCollection<LinkValue3>();


        /// <summary>
        /// Jarr11/Jarr12 and Jarr41/Jarr42 take the parsed value and raw timestamp text of the tag
        /// being handled during the first load and during updates. After a loop they hold whatever
        /// the last handled tag left there.
        /// </summary>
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


        /// <summary>
        /// Set to true while a first load is in progress, so a timer tick that arrives during it
        /// returns at once. It is cleared when the load ends and also in the outer catch, so a
        /// failed load does not block the next attempt.
        /// </summary>
        public bool IsRunning1 { get;set; }
        /// <summary>
        /// Set to false when a first load begins and to true when that load finishes without an
        /// exception. Update runs do not change it.
        /// </summary>
        public bool IsRunning2 { get;set; }

        public string aiTags { get; set; }
        public double Zero { get; set; }
        public double Span { get; set; }


        readonly INavigationService navigationService;
        /// <summary>
        /// Receives the navigation service through the constructor. It stores the service and
        /// builds ItemTappedCommand, which captures that service.
        /// </summary>
        public DorleDorDMSOPolyPageViewModel(INavigationService navigationService)
        {
            this.navigationService = navigationService;

            ItemTappedCommand = new DelegateCommand(async () =>
            {
                // Clone is called on SelectedItem directly, so a null SelectedItem throws here.
                // The trend page gets a copy, not the object the timer keeps writing into.
                var item = SelectedItem.Clone();

                var navParam = new NavigationParameters();
                navParam.Add("SelectedItem", item);
                // The item is passed under the key "SelectedItem". Under the Prism signature, the
                // two false arguments ask for non-modal navigation without animation.
                await navigationService.NavigateAsync("TagTrendPage", navParam, false, false);
            });
        }



        /// <summary>
        /// The tag list from the first load. Each PITag supplies a server and a tag used to build
        /// the point lookup path. Update runs loop over this same list without downloading it
        /// again.
        /// </summary>
        public List<PITag> aiJsonDataCollection { get;set; }
        public int CurrentTasks { get;set; }
        /// <summary>
        /// The LinkValue3 that ItemTappedCommand clones and sends to the trend page.
        /// </summary>
        public LinkValue3 SelectedItem { get;set; }


        /// <summary>
        /// Called when the user leaves the page. It stops the refresh timer so no readings are
        /// fetched while the page is not shown. timerScheduled is created only in OnNavigatedTo, so
        /// that method must have run first.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {            
            timerScheduled.Stop();
        }

        /// <summary>
        /// Created the first time the page is shown and reused afterwards. OnNavigatedFrom stops it
        /// and OnNavigatedTo starts it again.
        /// </summary>
        private StoppableTimer timerScheduled { get;set; }
        /// <summary>
        /// Each time the page is shown, it starts one refresh at once and then makes sure exactly
        /// one timer is scheduled.
        /// </summary>
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // The returned Task is not awaited, so navigation finishes while the HTTP calls
            // continue. Data fills in when they complete.
            RefreshDataAsync();

            if (timerScheduled == null)
            {
                // The interval is 30 seconds. The callback passes the refresh to
                // Device.BeginInvokeOnMainThread, so the collection changes bound to the view
                // happen on the UI thread, not on the timer's thread.
                timerScheduled = new StoppableTimer(TimeSpan.FromSeconds(30), () => {
                    Device.BeginInvokeOnMainThread(() => {
                        RefreshDataAsync();
                    });
                });
                timerScheduled.Start();
            }
            else
            {
                // When the user comes back, the existing timer was stopped on leaving. Stop
                // followed by Start restarts it without creating a second timer.
                timerScheduled.Stop();
                timerScheduled.Start();
            }
        }

        /// <summary>
        /// Two passes share this method. An empty Data means a first load, which builds one entry
        /// per tag and publishes a sorted Data. A filled Data means an update, which overwrites
        /// only Value and TimeStamp on the existing entries. Within a tag's request chain, an
        /// HttpRequestException is handled per tag. Any other exception, such as a JSON parse
        /// failure or a missing property, ends the whole pass and reaches the outer catch.
        /// </summary>
        async Task RefreshDataAsync()
        {
            try
            {
                // Data stays empty until a first load completes, so a load that failed or is still
                // running leaves the next timer tick on this branch.
                if (!Data.Any())
                {
                    // A first load that is still running is not started again.
                    if (IsRunning1)
                    {
                        return;
                    }
                    IsRunning1 = true;
                    IsRunning2 = false;
                    // Clearing Data2 before the load begins means a retry after a failed attempt
                    // does not keep partial entries from that attempt.
                    Data2.Clear();
                    // One HttpClient serves the tag-list request and every per-tag request of this
                    // pass, and it is disposed when the pass ends.
                    using (var client = new HttpClient())
                    {
                        var uri = "https://web.plantops.example/appapi/api/RTPMSTag/GetAllDorleDorDMSOPolyAITags";

                        HttpResponseMessage response = await client.GetAsync(uri);
                        // A failed tag-list request throws here. This is outside the per-tag try,
                        // so the pass stops, IsRunning1 is cleared in the outer catch, and the
                        // exception is rethrown.
                        response.EnsureSuccessStatusCode();
                        string jsonData = await response.Content.ReadAsStringAsync();
                        aiJsonDataCollection = JsonConvert.DeserializeObject<List<PITag>>(jsonData);

                        // Each iteration adds exactly one entry to Data2. Success, a status name
                        // and an unmatched value each add one in the try, and an HTTP failure adds
                        // one in the catch. Index i0 in Data2 therefore matches index i0 in
                        // aiJsonDataCollection.
                        for (int i0 = 0; i0 < aiJsonDataCollection.Count;i0++)
                        {
                            #region 


                            try
                            {
                                // Builds a lookup by path from the tag's server and name. The C#
                                // literal "\\\\" yields two backslashes, so server S1 and tag T1
                                // give path=\\S1\T1.
                                var url = "https://pivision.plantops.example/piwebapi/points?path=\\\\" + aiJsonDataCollection[i0].server + "\\" + aiJsonDataCollection[i0].tag;  

                                // The Basic credentials go on the client's default headers, so the
                                // follow-up request to the Value link also carries them. Setting
                                // them again on each iteration replaces the same header.
                                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", "BASE64_CREDENTIALS_PLACEHOLDER");

                                HttpResponseMessage response1 = await client.GetAsync(url);
                                response1.EnsureSuccessStatusCode();
                                string responseBody = await response1.Content.ReadAsStringAsync();

                                // The point record supplies the Links.Value URL fetched next, and
                                // the Descriptor, Name and WebId copied into the entry.
                                JObject Obj11 = JObject.Parse(responseBody);


                                // The current value is fetched from the link given in the point
                                // record, not from a URL built here.
                                string url2 = Obj11["Links"]["Value"].ToString();

                                HttpResponseMessage response2 = await client.GetAsync(url2);
                                response2.EnsureSuccessStatusCode();
                                string responseBody2 = await response2.Content.ReadAsStringAsync();
                                var Obj12 = JObject.Parse(responseBody2);

                                double double1 = new double();
                                // The value token's text is tried as a number. A numeric token
                                // such as 3.14159 parses. When Value is an object, its text is
                                // JSON and does not parse, which sends the tag to the status-name
                                // branch.
                                if (double.TryParse(Obj12["Value"].ToString(), out double1)) 
                                {                                
                                    // The reading is shown with two decimals: 3.14159 becomes
                                    // "3.14" and 7 becomes "7.00".
                                    Jarr11 = Convert.ToDouble(Obj12["Value"].Value<JValue>());
                                    Jarr12 = Convert.ToString(Obj12["Timestamp"].Value<JValue>());                                    
                                    // The timestamp is parsed, written as "yyyy/MM/dd HH:mm:ss",
                                    // read back, and moved forward 8 hours. The round trip drops
                                    // fractions of a second. A reading stamped 23:30:00 shows as
                                    // 07:30:00 on the following day.
                                    Data2.Add(new LinkValue3
                                    {
                                        Value = Jarr11.ToString("0.00"),
                                        TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"),
                                        Descriptor = Obj11["Descriptor"].ToString(),
                                        Name = Obj11["Name"].ToString(),
                                        WebID = Obj11["WebId"].ToString(),
                                    });                                                                      
                                }
                                else
                                {                                    
                                    // For a non-numeric value, Value.Name is compared in turn
                                    // against a fixed list of status names. On a match, that name
                                    // becomes the entry's Value and the timestamp gets the same
                                    // 8-hour shift. The first load and the update pass check the
                                    // same names in the same order.
                                    if (Convert.ToString(Obj12["Value"]["Name"].Value<JValue>()) == "Bad")
                                    {                                        
                                        Jarr12 = Convert.ToString(Obj12["Timestamp"].Value<JValue>());
                                        Data2.Add(new LinkValue3
                                        {
                                            Value = "Bad",
                                            TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"),
                                            Descriptor = Obj11["Descriptor"].ToString(),
                                            Name = Obj11["Name"].ToString(),
                                            WebID = Obj11["WebId"].ToString(),
                                        });

                                    }
                                    else if (Convert.ToString(Obj12["Value"]["Name"].Value<JValue>()) == "Scan Off")
                                    {                                        
                                        Jarr12 = Convert.ToString(Obj12["Timestamp"].Value<JValue>());
                                        Data2.Add(new LinkValue3
                                        {
                                            Value = "Scan Off",
                                            TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"),
                                            Descriptor = Obj11["Descriptor"].ToString(),
                                            Name = Obj11["Name"].ToString(),
                                            WebID = Obj11["WebId"].ToString(),
                                        });
                                    }
                                    else if (Convert.ToString(Obj12["Value"]["Name"].Value<JValue>()) == "Configure")
                                    {                                        
                                        Jarr12 = Convert.ToString(Obj12["Timestamp"].Value<JValue>());
                                        Data2.Add(new LinkValue3
                                        {
                                            Value = "Configure",
                                            TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"),
                                            Descriptor = Obj11["Descriptor"].ToString(),
                                            Name = Obj11["Name"].ToString(),
                                            WebID = Obj11["WebId"].ToString(),
                                        });
                                    }
                                    else if (Convert.ToString(Obj12["Value"]["Name"].Value<JValue>()) == "No Data")
                                    {                                        
                                        Jarr12 = Convert.ToString(Obj12["Timestamp"].Value<JValue>());
                                        Data2.Add(new LinkValue3
                                        {
                                            Value = "No Data",
                                            TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"),
                                            Descriptor = Obj11["Descriptor"].ToString(),
                                            Name = Obj11["Name"].ToString(),
                                            WebID = Obj11["WebId"].ToString(),
                                        });
                                    }
                                    else if (Convert.ToString(Obj12["Value"]["Name"].Value<JValue>()) == "I/O Timeout")
                                    {                                        
                                        Jarr12 = Convert.ToString(Obj12["Timestamp"].Value<JValue>());
                                        Data2.Add(new LinkValue3
                                        {
                                            Value = "I/O Timeout",
                                            TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"),
                                            Descriptor = Obj11["Descriptor"].ToString(),
                                            Name = Obj11["Name"].ToString(),
                                            WebID = Obj11["WebId"].ToString(),
                                        });
                                    }
                                    else if (Convert.ToString(Obj12["Value"]["Name"].Value<JValue>()) == "Failed")
                                    {                                        
                                        Jarr12 = Convert.ToString(Obj12["Timestamp"].Value<JValue>());
                                        Data2.Add(new LinkValue3
                                        {
                                            Value = "Failed",
                                            TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"),
                                            Descriptor = Obj11["Descriptor"].ToString(),
                                            Name = Obj11["Name"].ToString(),
                                            WebID = Obj11["WebId"].ToString(),
                                        });
                                    }
                                    else if (Convert.ToString(Obj12["Value"]["Name"].Value<JValue>()) == "Error")
                                    {                                        
                                        Jarr12 = Convert.ToString(Obj12["Timestamp"].Value<JValue>());
                                        Data2.Add(new LinkValue3
                                        {
                                            Value = "Error",
                                            TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"),
                                            Descriptor = Obj11["Descriptor"].ToString(),
                                            Name = Obj11["Name"].ToString(),
                                            WebID = Obj11["WebId"].ToString(),
                                        });
                                    }
                                    else if (Convert.ToString(Obj12["Value"]["Name"].Value<JValue>()) == "Intf Shut")
                                    {                                        
                                        Jarr12 = Convert.ToString(Obj12["Timestamp"].Value<JValue>());
                                        Data2.Add(new LinkValue3
                                        {
                                            Value = "Intf Shut",
                                            TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"),
                                            Descriptor = Obj11["Descriptor"].ToString(),
                                            Name = Obj11["Name"].ToString(),
                                            WebID = Obj11["WebId"].ToString(),
                                        });
                                    }
                                    else if (Convert.ToString(Obj12["Value"]["Name"].Value<JValue>()) == "snapfix")
                                    {                                        
                                        Jarr12 = Convert.ToString(Obj12["Timestamp"].Value<JValue>());
                                        Data2.Add(new LinkValue3
                                        {
                                            Value = "snapfix",
                                            TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"),
                                            Descriptor = Obj11["Descriptor"].ToString(),
                                            Name = Obj11["Name"].ToString(),
                                            WebID = Obj11["WebId"].ToString(),
                                        });
                                    }
                                    else if (Convert.ToString(Obj12["Value"]["Name"].Value<JValue>()) == "Pt Created")
                                    {                                        
                                        Jarr12 = Convert.ToString(Obj12["Timestamp"].Value<JValue>());
                                        Data2.Add(new LinkValue3
                                        {
                                            Value = "Pt Created",
                                            TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"),
                                            Descriptor = Obj11["Descriptor"].ToString(),
                                            Name = Obj11["Name"].ToString(),
                                            WebID = Obj11["WebId"].ToString(),
                                        });
                                    }
                                    else if (Convert.ToString(Obj12["Value"]["Name"].Value<JValue>()) == "Not Connect")
                                    {
                                        Jarr12 = Convert.ToString(Obj12["Timestamp"].Value<JValue>());
                                        Data2.Add(new LinkValue3
                                        {
                                            Value = "Not Connect",
                                            TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"),
                                            Descriptor = Obj11["Descriptor"].ToString(),
                                            Name = Obj11["Name"].ToString(),
                                            WebID = Obj11["WebId"].ToString(),
                                        });
                                    }
                                    else if (Convert.ToString(Obj12["Value"]["Name"].Value<JValue>()) == "Arc Off-line")
                                    {
                                        Jarr12 = Convert.ToString(Obj12["Timestamp"].Value<JValue>());
                                        Data2.Add(new LinkValue3
                                        {
                                            Value = "Arc Off-line",
                                            TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"),
                                            Descriptor = Obj11["Descriptor"].ToString(),
                                            Name = Obj11["Name"].ToString(),
                                            WebID = Obj11["WebId"].ToString(),
                                        });
                                    }
                                    else if (Convert.ToString(Obj12["Value"]["Name"].Value<JValue>()) == "Comm Fail")
                                    {
                                        Jarr12 = Convert.ToString(Obj12["Timestamp"].Value<JValue>());
                                        Data2.Add(new LinkValue3
                                        {
                                            Value = "Comm Fail",
                                            TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"),
                                            Descriptor = Obj11["Descriptor"].ToString(),
                                            Name = Obj11["Name"].ToString(),
                                            WebID = Obj11["WebId"].ToString(),
                                        });
                                    }
                                    else if (Convert.ToString(Obj12["Value"]["Name"].Value<JValue>()) == "Bad Input")
                                    {                                        
                                        Jarr12 = Convert.ToString(Obj12["Timestamp"].Value<JValue>());
                                        Data2.Add(new LinkValue3
                                        {
                                            Value = "Bad Input",
                                            TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"),
                                            Descriptor = Obj11["Descriptor"].ToString(),
                                            Name = Obj11["Name"].ToString(),
                                            WebID = Obj11["WebId"].ToString(),
                                        });
                                    }
                                    else if (Convert.ToString(Obj12["Value"]["Name"].Value<JValue>()) == "No Result")
                                    {
                                        
                                        Jarr12 = Convert.ToString(Obj12["Timestamp"].Value<JValue>());
                                        Data2.Add(new LinkValue3
                                        {
                                            Value = "No Result",
                                            TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr12).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"),
                                            Descriptor = Obj11["Descriptor"].ToString(),
                                            Name = Obj11["Name"].ToString(),
                                            WebID = Obj11["WebId"].ToString(),
                                        });
                                    }
                                    else
                                    {
                                        // A status name outside the list still adds an entry so
                                        // the one-per-tag count holds. That entry has Descriptor,
                                        // Name and WebID, but no Value or TimeStamp.
                                        Data2.Add(new LinkValue3
                                        {
                                            Descriptor = Obj11["Descriptor"].ToString(),
                                            Name = Obj11["Name"].ToString(),
                                            WebID = Obj11["WebId"].ToString(),
                                        });
                                    }
                                }
                            }
                            catch(HttpRequestException)
                            {
                                // If either HTTP request for this tag fails, the entry has only
                                // the tag name from the list. This keeps the one-per-tag count,
                                // and the entry sorts by that name.
                                Data2.Add(new LinkValue3
                                {
                                    Name = Convert.ToString(aiJsonDataCollection[i0].tag),
                                });
                            }
                            #endregion
                        }

                        // Publishes the sorted view only after every tag has been handled. Until
                        // then Data stays empty, so a pass that throws partway leaves the next
                        // tick on the first-load branch.
                        Data = new ObservableCollection<LinkValue3>(Data2.OrderBy(item => item.Name));
                    }
                    // Reached only when the whole first load succeeded. It frees the guard and
                    // sets IsRunning2.
                    IsRunning1 = false;
                    IsRunning2 = true;
                }
                else
                {
                    // Update pass. Unlike the first load, it has no IsRunning1 check.
                    Data3.Clear();
                    using (var client = new HttpClient())
                    {                        
                        // Loops over the tag list kept from the first load, so index i0 refers to
                        // the same tag it had then and to Data2[i0].
                        for (int i0 = 0; i0 < aiJsonDataCollection.Count; i0++)
                        {
                            try
                            {
                                var url = "https://pivision.plantops.example/piwebapi/points?path=\\\\" + aiJsonDataCollection[i0].server + "\\" +
                                    aiJsonDataCollection[i0].tag;

                                // Each update creates a new client, so the credentials are set
                                // again before the first per-tag request.
                                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", "BASE64_CREDENTIALS_PLACEHOLDER");

                                HttpResponseMessage response = await client.GetAsync(url);
                                response.EnsureSuccessStatusCode();
                                string responseBody = await response.Content.ReadAsStringAsync();

                                JObject Obj11 = JObject.Parse(responseBody);


                                string url2 = Obj11["Links"]["Value"].ToString();

                                HttpResponseMessage response2 = await client.GetAsync(url2);
                                response2.EnsureSuccessStatusCode();
                                string responseBody2 = await response2.Content.ReadAsStringAsync();

                                JObject Obj12 = JObject.Parse(responseBody2);
                                double double1 = new double();
                                // Same numeric test as in the first load. Only Value and TimeStamp
                                // are overwritten, so Name and the sort keys stay the same between
                                // passes.
                                if (double.TryParse(Obj12["Value"].ToString(), out double1))
                                {                                    
                                    Jarr41 = Convert.ToDouble(Obj12["Value"].Value<JValue>());
                                    Jarr42 = Convert.ToString(Obj12["Timestamp"].Value<JValue>());

                                    // Writes into the existing entry at the tag's list position
                                    // and adds nothing. Data2 keeps its size and order.
                                    Data2[i0].Value = Jarr41.ToString("0.00");
                                    Data2[i0].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");

                                }
                                else
                                {
                                    // Matched status names overwrite Value and TimeStamp as in the
                                    // first load. If no name matches, the entry keeps the values
                                    // from the previous pass. An HTTP failure is swallowed by the
                                    // empty catch, which also leaves the old values.
                                    if (Convert.ToString(Obj12["Value"]["Name"].Value<JValue>()) == "Bad")
                                    {                                        
                                        Jarr42 = Convert.ToString(Obj12["Timestamp"].Value<JValue>());
                                        Data2[i0].Value ="Bad";
                                        Data2[i0].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(Obj12["Value"]["Name"].Value<JValue>()) == "Scan Off")
                                    {                                        
                                        Jarr42 = Convert.ToString(Obj12["Timestamp"].Value<JValue>());
                                        Data2[i0].Value = "Scan Off";
                                        Data2[i0].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(Obj12["Value"]["Name"].Value<JValue>()) == "Configure")
                                    {
                                        Jarr42 = Convert.ToString(Obj12["Timestamp"].Value<JValue>());
                                        Data2[i0].Value = "Configure";
                                        Data2[i0].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(Obj12["Value"]["Name"].Value<JValue>()) == "No Data")
                                    {                                        
                                        Jarr42 = Convert.ToString(Obj12["Timestamp"].Value<JValue>());
                                        Data2[i0].Value = "No Data";
                                        Data2[i0].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(Obj12["Value"]["Name"].Value<JValue>()) == "I/O Timeout")
                                    {                                        
                                        Jarr42 = Convert.ToString(Obj12["Timestamp"].Value<JValue>());
                                        Data2[i0].Value = "I/O Timeout";
                                        Data2[i0].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(Obj12["Value"]["Name"].Value<JValue>()) == "Failed")
                                    {                                        
                                        Jarr42 = Convert.ToString(Obj12["Timestamp"].Value<JValue>());
                                        Data2[i0].Value = "Failed";
                                        Data2[i0].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(Obj12["Value"]["Name"].Value<JValue>()) == "Error")
                                    {                                       
                                        Jarr42 = Convert.ToString(Obj12["Timestamp"].Value<JValue>());
                                        Data2[i0].Value = "Error";
                                        Data2[i0].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(Obj12["Value"]["Name"].Value<JValue>()) == "Intf Shut")
                                    {                                      
                                        Jarr42 = Convert.ToString(Obj12["Timestamp"].Value<JValue>());
                                        Data2[i0].Value = "Intf Shut";
                                        Data2[i0].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(Obj12["Value"]["Name"].Value<JValue>()) == "snapfix")
                                    {                                        
                                        Jarr42 = Convert.ToString(Obj12["Timestamp"].Value<JValue>());
                                        Data2[i0].Value = "snapfix";
                                        Data2[i0].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(Obj12["Value"]["Name"].Value<JValue>()) == "Pt Created")
                                    {                                        
                                        Jarr42 = Convert.ToString(Obj12["Timestamp"].Value<JValue>());
                                        Data2[i0].Value = "Pt Created";
                                        Data2[i0].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(Obj12["Value"]["Name"].Value<JValue>()) == "Not Connect")
                                    {                                        
                                        Jarr42 = Convert.ToString(Obj12["Timestamp"].Value<JValue>());
                                        Data2[i0].Value = "Not Connect";
                                        Data2[i0].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(Obj12["Value"]["Name"].Value<JValue>()) == "Arc Off-line")
                                    {                                        
                                        Jarr42 = Convert.ToString(Obj12["Timestamp"].Value<JValue>());
                                        Data2[i0].Value = "Arc Off-line";
                                        Data2[i0].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(Obj12["Value"]["Name"].Value<JValue>()) == "Comm Fail")
                                    {
                                        Jarr42 = Convert.ToString(Obj12["Timestamp"].Value<JValue>());
                                        Data2[i0].Value = "Comm Fail";
                                        Data2[i0].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(Obj12["Value"]["Name"].Value<JValue>()) == "Bad Input")
                                    {
                                        Jarr42 = Convert.ToString(Obj12["Timestamp"].Value<JValue>());
                                        Data2[i0].Value = "Bad Input";
                                        Data2[i0].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }
                                    else if (Convert.ToString(Obj12["Value"]["Name"].Value<JValue>()) == "No Result")
                                    {                                        
                                        Jarr42 = Convert.ToString(Obj12["Timestamp"].Value<JValue>());
                                        Data2[i0].Value = "No Result";
                                        Data2[i0].TimeStamp = Convert.ToDateTime(DateTime.Parse(Jarr42).ToString("yyyy/MM/dd HH:mm:ss")).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                                    }                                    
                                }
                            }
                            catch (HttpRequestException)
                            {
                            }
                        }
                    }

                    // Re-sorting Data2 by the unchanged Name values reproduces the order Data was
                    // built in, so Data3[i] and Data[i] describe the same tag.
                    Data3 = new ObservableCollection<LinkValue3>(Data2.OrderBy(item => item.Name));
                    // Copies only Value and TimeStamp by position into the collection the view is
                    // bound to. The collection object and its other fields stay as they were.
                    for (int i0 = 0; i0 < aiJsonDataCollection.Count; i0++)
                    {
                        Data[i0].Value = Data3[i0].Value;
                        Data[i0].TimeStamp = Data3[i0].TimeStamp;
                    }
                }
            }

            catch (Exception)
            {
                // Clearing the guard lets the next timer tick retry the first load. The exception
                // is then rethrown, and the caller does not await the returned Task.
                IsRunning1 = false;
                throw;
            }
        }
        /// <summary>
        /// Does nothing before navigation; all loading starts in OnNavigatedTo.
        /// </summary>
        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }
    }
}
