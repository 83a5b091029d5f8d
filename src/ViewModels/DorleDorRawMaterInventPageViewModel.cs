/*
 * Keeps a Name-sorted, bindable list of current tag readings and refreshes it every 30 seconds
 * while the page is shown. Navigating to the page starts or restarts a StoppableTimer, each tick
 * runs RefreshDataAsync on the main thread, and navigating away stops the timer. On the first pass
 * RefreshDataAsync downloads the tag list and resolves each tag through two chained GETs: a point
 * lookup, then the value link that lookup returns. It builds Data2 in tag-list order and publishes
 * a copy sorted by Name as Data. Later passes reuse that tag list, overwrite the Data2 entries in
 * place by index and copy the values into Data by position.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using XFLib.Services;
using System.Net.Http.Headers;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using lanlaLor.Models;
using System.Collections.Generic;
using System.Linq;

namespace lanlaLor.ViewModels
{
  /// <summary>
  /// Prism view model whose INavigationAware callbacks drive the refresh timer; every property
  /// setter returns early when the value is unchanged (== for numbers and bools, ordinal comparison
  /// for strings, Equals for objects), so PropertyChanged fires only on real changes.
  /// </summary>
  public class DorleDorRawMaterInventPageViewModel : INotifyPropertyChanged, INavigationAware
  {
    readonly INavigationService navigationService;
    /// <summary>
    /// Sorted-by-Name list published to the view; it stays empty until a first load finishes, and
    /// RefreshDataAsync uses that emptiness to choose between a full load and an in-place refresh.
    /// </summary>
    ObservableCollection<LinkValue3> _data = new ObservableCollection<LinkValue3>();
    public ObservableCollection<LinkValue3> Data
    {
      get { return _data; }
      set
      {
        if (Equals(Data, value))
          return;
        _data = value;
        OnPropertyChanged();
      }
    }
    /// <summary>
    /// Working list with one entry per tag, in the order of aiJsonDataCollection, so the refresh
    /// path can use the same index i for both.
    /// </summary>
    ObservableCollection<LinkValue3> _data2 = new ObservableCollection<LinkValue3>();
    public ObservableCollection<LinkValue3> Data2
    {
      get { return _data2; }
      set
      {
        if (Equals(Data2, value))
          return;
        _data2 = value;
        OnPropertyChanged();
      }
    }
    /// <summary>
    /// Scratch list that holds Data2 re-sorted by Name after each refresh, as the source for a
    /// positional copy into Data.
    /// </summary>
    ObservableCollection<LinkValue3> _data3 = new ObservableCollection<LinkValue3>();
    public ObservableCollection<LinkValue3> Data3
    {
      get { return _data3; }
      set
      {
        if (Equals(Data3, value))
          return;
        _data3 = value;
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// Assigned once in the constructor; the view binds to it to start navigation to the trend
    /// page.
    /// </summary>
    DelegateCommand  _ItemTappedCommand;
    public DelegateCommand ItemTappedCommand
    {
      get { return _ItemTappedCommand; }
      set
      {
        if (Equals(_ItemTappedCommand, value))
          return;
        _ItemTappedCommand = value;
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// Last numeric reading parsed on the first load; the loop overwrites it for each tag and
    /// formats it into that tag's new entry.
    /// </summary>
    double _Jarr11;
    public double Jarr11
    {
      get => _Jarr11;
      set
      {
        if (_Jarr11 == value)
          return;
        _Jarr11 = value;
        OnPropertyChanged();
      }
    }
    /// <summary>
    /// Raw timestamp text of the last reading handled on the first load, parsed and shifted by
    /// eight hours before display.
    /// </summary>
    string _Jarr12;
    public string Jarr12
    {
      get => _Jarr12;
      set
      {
        if (string.Equals(_Jarr12, value, StringComparison.Ordinal))
          return;
        _Jarr12 = value;
        OnPropertyChanged();
      }
    }
    string _Jarr21;
    public string Jarr21
    {
      get => _Jarr21;
      set
      {
        if (string.Equals(_Jarr21, value, StringComparison.Ordinal))
          return;
        _Jarr21 = value;
        OnPropertyChanged();
      }
    }
    string _Jarr22;
    public string Jarr22
    {
      get => _Jarr22;
      set
      {
        if (string.Equals(_Jarr22, value, StringComparison.Ordinal))
          return;
        _Jarr22 = value;
        OnPropertyChanged();
      }
    }
    string _Jarr3;
    public string Jarr3
    {
      get => _Jarr3;
      set
      {
        if (string.Equals(_Jarr3, value, StringComparison.Ordinal))
          return;
        _Jarr3 = value;
        OnPropertyChanged();
      }
    }
    /// <summary>
    /// Refresh-path counterpart of Jarr11; Jarr42 below plays the same part for Jarr12.
    /// </summary>
    double _Jarr41;
    public double Jarr41
    {
      get => _Jarr41;
      set
      {
        if (_Jarr41 == value)
          return;
        _Jarr41 = value;
        OnPropertyChanged();
      }
    }
    string _Jarr42;
    public string Jarr42
    {
      get => _Jarr42;
      set
      {
        if (string.Equals(_Jarr42, value, StringComparison.Ordinal))
          return;
        _Jarr42 = value;
        OnPropertyChanged();
      }
    }
    string _Jarr51;
    public string Jarr51
    {
      get => _Jarr51;
      set
      {
        if (string.Equals(_Jarr51, value, StringComparison.Ordinal))
          return;
        _Jarr51 = value;
        OnPropertyChanged();
      }
    }
    string _Jarr52;
    public string Jarr52
    {
      get => _Jarr52;
      set
      {
        if (string.Equals(_Jarr52, value, StringComparison.Ordinal))
          return;
        _Jarr52 = value;
        OnPropertyChanged();
      }
    }
    string _Jarr6;
    public string Jarr6
    {
      get => _Jarr6;
      set
      {
        if (string.Equals(_Jarr6, value, StringComparison.Ordinal))
          return;
        _Jarr6 = value;
        OnPropertyChanged();
      }
    }
    /// <summary>
    /// True while a first load is in flight; another first-load call made in that window returns at
    /// once.
    /// </summary>
    bool _IsRunning1;
    public bool IsRunning1
    {
      get => _IsRunning1;
      set
      {
        if (_IsRunning1 == value)
          return;
        _IsRunning1 = value;
        OnPropertyChanged();
      }
    }
    /// <summary>
    /// Set only when a first load completes without an exception; the refresh path leaves both
    /// flags as they are.
    /// </summary>
    bool _IsRunning2;
    public bool IsRunning2
    {
      get => _IsRunning2;
      set
      {
        if (_IsRunning2 == value)
          return;
        _IsRunning2 = value;
        OnPropertyChanged();
      }
    }
    string _aiTags;
    public string aiTags
    {
      get => _aiTags;
      set
      {
        if (string.Equals(_aiTags, value, StringComparison.Ordinal))
          return;
        _aiTags = value;
        OnPropertyChanged();
      }
    }
    double _Zero;// 歸零值
    public double Zero
    {
      get => _Zero;
      set
      {
        if (_Zero == value)
          return;
        _Zero = value;
        OnPropertyChanged();
      }
    }
    double _Span;
    public double Span
    {
      get => _Span;
      set
      {
        if (_Span == value)
          return;
        _Span = value;
        OnPropertyChanged();
      }
    }
    /// <summary>
    /// Tag list from the first load; each PITag supplies the server and tag used in the lookup
    /// path, and the refresh path iterates it, which needs a completed first load to have set it.
    /// </summary>
    List<PITag> _aiJsonDataCollection;
    public List<PITag> aiJsonDataCollection
    {
      get => _aiJsonDataCollection;
      set
      {
        if (Equals(_aiJsonDataCollection, value))
          return;
        _aiJsonDataCollection = value;
        OnPropertyChanged();
      }
    }
    int _CurrentTasks = 0;
    public int CurrentTasks
    {
      get => _CurrentTasks;
      set
      {
        if (_CurrentTasks == value)
          return;
        _CurrentTasks = value;
        OnPropertyChanged();
      }
    }
    /// <summary>
    /// Set by the view's selection; ItemTappedCommand calls Clone on it, so it has to be non-null
    /// when the command runs.
    /// </summary>
    LinkValue3 _SelectedItem;
    public LinkValue3 SelectedItem
    {
      get => _SelectedItem;
      set
      {
        if (Equals(_SelectedItem, value))
          return;
        _SelectedItem = value;
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// Created on the first navigation to the page and kept for later visits; OnNavigatedFrom calls
    /// Stop on it, so OnNavigatedTo must have run first.
    /// </summary>
    StoppableTimer _timerScheduled;
    StoppableTimer timerScheduled
    {
      get { return _timerScheduled; }
      set
      {
        if (Equals(_timerScheduled, value))
          return;
        _timerScheduled = value;
        OnPropertyChanged();
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;
    public DorleDorRawMaterInventPageViewModel(INavigationService navigationService)
    {
      this.navigationService = navigationService;
      
      // Sends the clone of the current selection under the parameter key "SelectedItem" when
      // navigating to TagTrendPage.
      ItemTappedCommand = new DelegateCommand(async () =>
      {
        LinkValue3 item = SelectedItem.Clone();
        NavigationParameters parameters = new NavigationParameters();
        parameters.Add("SelectedItem", item);
        await this.navigationService.NavigateAsync("TagTrendPage", parameters);
      });
    }
    /// <summary>
    /// Stops the periodic refresh on leaving; the timer object is kept so that a return visit
    /// restarts it instead of creating another one.
    /// </summary>
    public void OnNavigatedFrom(INavigationParameters parameters)
    {
      timerScheduled.Stop();
    }
    public void OnNavigatedTo(INavigationParameters parameters)
    {
      // Not awaited: the first fetch starts and OnNavigatedTo goes on to set up the timer without
      // waiting for it to finish.
      RefreshDataAsync();      
      if (timerScheduled == null)
      {
        // Triggers timer event every 30 seconds, starting from now.
        timerScheduled = new StoppableTimer(TimeSpan.FromSeconds(30), () =>
        {
          // Ticks are marshalled to the main thread because RefreshDataAsync replaces and edits
          // the collections the view is bound to.
          Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
          {
            RefreshDataAsync();
            
          });            
        });

        timerScheduled.Start();
      }
      else
      {
        // On a return visit the existing timer is stopped and started again, so only one timer
        // ever drives the refresh.
        timerScheduled.Stop();
        timerScheduled.Start();
      }
    }
    /// <summary>
    /// Picks a full load or an in-place refresh by whether Data is empty. Each tag takes two GETs:
    /// the point lookup returns the point's Name, Descriptor, WebId and a Links.Value URL, and a
    /// GET on that URL returns Value and Timestamp. A numeric Value is shown with two decimals, and
    /// a non-numeric one is matched on Value.Name against a fixed set of status words.
    /// HttpRequestException is swallowed per tag, while any other exception leaves through the
    /// outer catch.
    /// </summary>
    private async Task RefreshDataAsync()
    {
      try
      {
        if (!Data.Any())
        {
          // Because Data stays empty until the first load ends, a timer tick arriving during that
          // load would otherwise start a second full load; this check stops it.
          if (IsRunning1)
            return;
          // The rebuild starts from an empty list so that Data2 holds exactly the entries built
          // for the freshly downloaded tag list.
          Data2.Clear();
          IsRunning1 = true;
          IsRunning2 = false;
          using (HttpClient client = new HttpClient())
          {
            // A non-success status on the tag-list request throws outside the per-tag catch, so it
            // ends the whole load through the outer catch.
            string formUrl = $"https://web.plant.example/appapi/api/RTPMSTag/GetAllDorleDorRawMaterInventAITags";
            HttpResponseMessage response = await client.GetAsync(formUrl);
            response.EnsureSuccessStatusCode();
            string json_text = await response.Content.ReadAsStringAsync();
            // This list fixes the order of Data2 and is reused unchanged by every later refresh.
            aiJsonDataCollection = JsonConvert.DeserializeObject<List<PITag>>(json_text);
            for (int i = 0; i < aiJsonDataCollection.Count; i++)
            {
              // Comparing Data2.Count against this after the try shows whether any branch added an
              // entry for this tag.
              int countBefore = Data2.Count;
              try
              {
                // The path is two backslashes, the server, one backslash, then the tag: with
                // server S and tag T the query becomes path=\\S\T.
                string url = "https://pivision.plant.example/piwebapi/points?path=\\\\" + aiJsonDataCollection[i].server + "\\" + aiJsonDataCollection[i].tag;

                // Set on the shared client on each iteration, so both requests for this tag and
                // those for every later tag send Basic authorization.
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", "BASIC_AUTH_CREDENTIALS_PLACEHOLDER");

                HttpResponseMessage response_1 = await client.GetAsync(url);
                response_1.EnsureSuccessStatusCode();

                string json_text_1 = await response_1.Content.ReadAsStringAsync();
                JObject Obj11 = JObject.Parse(json_text_1);
                // The value URL is not built here; it is read from the lookup response's
                // Links.Value and then fetched with the same client.
                string url2 = Obj11["Links"]["Value"].ToString();

                HttpResponseMessage response_2 = await client.GetAsync(url2);
                response_2.EnsureSuccessStatusCode();
                string json_text_2 = await response_2.Content.ReadAsStringAsync();
                JObject Obj = JObject.Parse(json_text_2);
                // The token's text decides the kind of reading: a plain number parses, while a
                // status reading is a JSON object whose text does not parse, which sends control
                // to the Name checks below.
                if (double.TryParse(Obj["Value"].ToString(), out double myDouble))
                {
                  // The value is read from the JValue, not from myDouble; through the 0.00 format
                  // below, 3.14159 is shown as "3.14" and 7 as "7.00".
                  Jarr11 = Convert.ToDouble(Obj["Value"].Value<JValue>());
                  Jarr12 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                  // Eight hours are added to the parsed timestamp before it is formatted as
                  // yyyy/MM/dd HH:mm:ss, so 02:15:00 is shown as 10:15:00 on the same day and
                  // 20:00:00 as 04:00:00 on the next day.
                  Data2.Add(new LinkValue3
                  {
                    Value = Jarr11.ToString("0.00"),
                    TimeStamp = DateTime.Parse(Jarr12).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"),
                    Descriptor = Obj11["Descriptor"].ToString(),
                    Name = Obj11["Name"].ToString(),
                    WebID = Obj11["WebId"].ToString()
                  });
                }
                else
                if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Bad")
                {
                  // Each status branch stores the status word itself as Value, where a number
                  // would go, with the same timestamp shift and point fields as the numeric case.
                  Jarr12 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                  Data2.Add(new LinkValue3
                  {
                    Value = "Bad",
                    TimeStamp = DateTime.Parse(Jarr12).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"),
                    Descriptor = Obj11["Descriptor"].ToString(),
                    Name = Obj11["Name"].ToString(),
                    WebID = Obj11["WebId"].ToString()
                  }); ;
                }
                else
                  if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Scan Off")
                {
                  Jarr12 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                  Data2.Add(new LinkValue3
                  {
                    Value = "Scan Off",
                    TimeStamp = DateTime.Parse(Jarr12).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"),
                    Descriptor = Obj11["Descriptor"].ToString(),
                    Name = Obj11["Name"].ToString(),
                    WebID = Obj11["WebId"].ToString()
                  }); ;
                }
                else
                    if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Configure")
                {
                  Jarr12 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                  Data2.Add(new LinkValue3
                  {
                    Value = "Configure",
                    TimeStamp = DateTime.Parse(Jarr12).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"),
                    Descriptor = Obj11["Descriptor"].ToString(),
                    Name = Obj11["Name"].ToString(),
                    WebID = Obj11["WebId"].ToString()
                  }); ;
                }
                else 
                if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "No Data") 
                {
                  Jarr12 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                  Data2.Add(new LinkValue3
                  {
                    Value = "No Data",
                    TimeStamp = DateTime.Parse(Jarr12).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"),
                    Descriptor = Obj11["Descriptor"].ToString(),
                    Name = Obj11["Name"].ToString(),
                    WebID = Obj11["WebId"].ToString()
                  }); ;
                }
                else
                  if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "I/O Timeout")
                {
                  Jarr12 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                  Data2.Add(new LinkValue3
                  {
                    Value = "I/O Timeout",
                    TimeStamp = DateTime.Parse(Jarr12).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"),
                    Descriptor = Obj11["Descriptor"].ToString(),
                    Name = Obj11["Name"].ToString(),
                    WebID = Obj11["WebId"].ToString()
                  }); ;
                }
                else
                  if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Failed")
                {
                  Jarr12 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                  Data2.Add(new LinkValue3
                  {
                    Value = "Failed",
                    TimeStamp = DateTime.Parse(Jarr12).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"),
                    Descriptor = Obj11["Descriptor"].ToString(),
                    Name = Obj11["Name"].ToString(),
                    WebID = Obj11["WebId"].ToString()
                  }); ;
                }
                else
                  if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Error")
                {
                  Jarr12 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                  Data2.Add(new LinkValue3
                  {
                    Value = "Error",
                    TimeStamp = DateTime.Parse(Jarr12).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"),
                    Descriptor = Obj11["Descriptor"].ToString(),
                    Name = Obj11["Name"].ToString(),
                    WebID = Obj11["WebId"].ToString()
                  }); ;
                }
                else
                  if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Intf Shut")
                {
                  Jarr12 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                  Data2.Add(new LinkValue3
                  {
                    Value = "Intf Shut",
                    TimeStamp = DateTime.Parse(Jarr12).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"),
                    Descriptor = Obj11["Descriptor"].ToString(),
                    Name = Obj11["Name"].ToString(),
                    WebID = Obj11["WebId"].ToString()
                  }); ;
                }
                else
                  if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "snapfix")
                {
                  // Matching is exact and case-sensitive, so this lowercase word matches only that
                  // spelling.
                  Jarr12 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                  Data2.Add(new LinkValue3
                  {
                    Value = "snapfix",
                    TimeStamp = DateTime.Parse(Jarr12).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"),
                    Descriptor = Obj11["Descriptor"].ToString(),
                    Name = Obj11["Name"].ToString(),
                    WebID = Obj11["WebId"].ToString()
                  }); ;
                }
                else
                  if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Pt Created")
                {
                  Jarr12 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                  Data2.Add(new LinkValue3
                  {
                    Value = "Pt Created",
                    TimeStamp = DateTime.Parse(Jarr12).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"),
                    Descriptor = Obj11["Descriptor"].ToString(),
                    Name = Obj11["Name"].ToString(),
                    WebID = Obj11["WebId"].ToString()
                  }); ;
                }
                else
                  if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Not Connect")
                {
                  Jarr12 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                  Data2.Add(new LinkValue3
                  {
                    Value = "Not Connect",
                    TimeStamp = DateTime.Parse(Jarr12).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"),
                    Descriptor = Obj11["Descriptor"].ToString(),
                    Name = Obj11["Name"].ToString(),
                    WebID = Obj11["WebId"].ToString()
                  }); ;
                }
                else
                  if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Arc Off-line")
                {
                  Jarr12 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                  Data2.Add(new LinkValue3
                  {
                    Value = "Arc Off-line",
                    TimeStamp = DateTime.Parse(Jarr12).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"),
                    Descriptor = Obj11["Descriptor"].ToString(),
                    Name = Obj11["Name"].ToString(),
                    WebID = Obj11["WebId"].ToString()
                  }); ;
                }
                else
                  if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Comm Fail")
                {
                  Jarr12 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                  Data2.Add(new LinkValue3
                  {
                    Value = "Comm Fail",
                    TimeStamp = DateTime.Parse(Jarr12).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"),
                    Descriptor = Obj11["Descriptor"].ToString(),
                    Name = Obj11["Name"].ToString(),
                    WebID = Obj11["WebId"].ToString()
                  }); ;
                }
                else
                  if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "Bad Input")
                {
                  Jarr12 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                  Data2.Add(new LinkValue3
                  {
                    Value = "Bad Input",
                    TimeStamp = DateTime.Parse(Jarr12).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"),
                    Descriptor = Obj11["Descriptor"].ToString(),
                    Name = Obj11["Name"].ToString(),
                    WebID = Obj11["WebId"].ToString()
                  }); ;
                }
                else
                  if (Convert.ToString(Obj["Value"]["Name"].Value<JValue>()) == "No Result")
                {
                  // If Value.Name matches none of these words, no entry is added here, and the
                  // placeholder step after the try supplies one.
                  Jarr12 = Convert.ToString(Obj["Timestamp"].Value<JValue>());
                  Data2.Add(new LinkValue3
                  {
                    Value = "No Result",
                    TimeStamp = DateTime.Parse(Jarr12).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss"),
                    Descriptor = Obj11["Descriptor"].ToString(),
                    Name = Obj11["Name"].ToString(),
                    WebID = Obj11["WebId"].ToString()
                  }); ;
                }
              }
              catch (HttpRequestException)
              {

              }
              // Covers both an HTTP failure and an unmatched status: the tag still gets an entry
              // holding only its tag text as Name, so Data2 keeps one entry per tag.
              if (Data2.Count == countBefore)
                Data2.Add(new LinkValue3 { Name = Convert.ToString(aiJsonDataCollection[i].tag) });
            }
          }
          // Publishes a Name-sorted copy as Data; with an empty tag list Data stays empty, so the
          // next call runs a full load again.
          Data = new System.Collections.ObjectModel.ObservableCollection<LinkValue3>(Data2.OrderBy(item => item.Name).ToList());
          // Reached only when nothing escaped the loop; together these mark the first load as
          // finished.
          IsRunning1 = false;
          IsRunning2 = true;
        }
        else
        {          
          Data3.Clear();

          using (HttpClient client = new HttpClient())
          {
            // Walks the same tag list as the first load, so i indexes both aiJsonDataCollection
            // and Data2.
            for (int i = 0; i < aiJsonDataCollection.Count; i++)
            {
              try
              {
                string url = "https://pivision.plant.example/piwebapi/points?path=\\\\" + aiJsonDataCollection[i].server + "\\" + aiJsonDataCollection[i].tag;

                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", "BASIC_AUTH_CREDENTIALS_PLACEHOLDER");

                HttpResponseMessage response = await client.GetAsync(url);
                response.EnsureSuccessStatusCode();

                string json_text = await response.Content.ReadAsStringAsync();
                JObject Obj = JObject.Parse(json_text);
                // Same two-step lookup as the first load; the point's Name, Descriptor and WebId
                // are not read again, and only Value and TimeStamp change.
                string url2 = Obj["Links"]["Value"].ToString();
                HttpResponseMessage response2 = await client.GetAsync(url2);
                response2.EnsureSuccessStatusCode();
                string json_text2 = await response2.Content.ReadAsStringAsync();
                JObject Obj2 = JObject.Parse(json_text2);
                // A tag that fails here or matches no status keeps its Value and TimeStamp from
                // the previous pass, and a placeholder entry keeps its tag text as Name even when
                // a later pass fills in its value.
                if (double.TryParse(Obj2["Value"].ToString(), out double myDouble))
                {
                  Jarr41 = Convert.ToDouble(Obj2["Value"].Value<JValue>());
                  Jarr42 = Convert.ToString(Obj2["Timestamp"].Value<JValue>());
                  // The refresh writes by position and relies on Data2[i] being the entry built
                  // for aiJsonDataCollection[i] on the first load. Every tag gets an entry then,
                  // so the indexes stay aligned.
                  Data2[i].Value = Jarr41.ToString("0.00");
                  Data2[i].TimeStamp = DateTime.Parse(Jarr42).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                }
                else
                  if (Convert.ToString(Obj2["Value"]["Name"].Value<JValue>()) == "Bad")
                {
                  // As on the first load, each status branch writes the status word as Value and
                  // shifts the timestamp by eight hours.
                  Jarr42 = Convert.ToString(Obj2["Timestamp"].Value<JValue>());
                  Data2[i].Value = "Bad";
                  Data2[i].TimeStamp = DateTime.Parse(Jarr42).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                }
                else
                  if (Convert.ToString(Obj2["Value"]["Name"].Value<JValue>()) == "Scan Off")
                {
                  Jarr42 = Convert.ToString(Obj2["Timestamp"].Value<JValue>());
                  Data2[i].Value = "Scan Off";
                  Data2[i].TimeStamp = DateTime.Parse(Jarr42).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                }
                else
                    if (Convert.ToString(Obj2["Value"]["Name"].Value<JValue>()) == "Configure")
                {
                  Jarr42 = Convert.ToString(Obj2["Timestamp"].Value<JValue>());
                  Data2[i].Value = "Configure";
                  Data2[i].TimeStamp = DateTime.Parse(Jarr42).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                }
                else 
                if (Convert.ToString(Obj2["Value"]["Name"].Value<JValue>()) == "No Data") 
                {
                  Jarr42 = Convert.ToString(Obj2["Timestamp"].Value<JValue>());
                  Data2[i].Value = "No Data";
                  Data2[i].TimeStamp = DateTime.Parse(Jarr42).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                }
                else
                  if (Convert.ToString(Obj2["Value"]["Name"].Value<JValue>()) == "I/O Timeout")
                {
                  Jarr42 = Convert.ToString(Obj2["Timestamp"].Value<JValue>());
                  Data2[i].Value = "I/O Timeout";
                  Data2[i].TimeStamp = DateTime.Parse(Jarr42).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                }
                else
                  if (Convert.ToString(Obj2["Value"]["Name"].Value<JValue>()) == "Failed")
                {
                  Jarr42 = Convert.ToString(Obj2["Timestamp"].Value<JValue>());
                  Data2[i].Value = "Failed";
                  Data2[i].TimeStamp = DateTime.Parse(Jarr42).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                }
                else
                  if (Convert.ToString(Obj2["Value"]["Name"].Value<JValue>()) == "Error")
                {
                  Jarr42 = Convert.ToString(Obj2["Timestamp"].Value<JValue>());
                  Data2[i].Value = "Error";
                  Data2[i].TimeStamp = DateTime.Parse(Jarr42).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                }
                else
                  if (Convert.ToString(Obj2["Value"]["Name"].Value<JValue>()) == "Intf Shut")
                {
                  Jarr42 = Convert.ToString(Obj2["Timestamp"].Value<JValue>());
                  Data2[i].Value = "Intf Shut";
                  Data2[i].TimeStamp = DateTime.Parse(Jarr42).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                }
                else
                  if (Convert.ToString(Obj2["Value"]["Name"].Value<JValue>()) == "snapfix")
                {
                  Jarr42 = Convert.ToString(Obj2["Timestamp"].Value<JValue>());
                  Data2[i].Value = "snapfix";
                  Data2[i].TimeStamp = DateTime.Parse(Jarr42).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                }
                else
                  if (Convert.ToString(Obj2["Value"]["Name"].Value<JValue>()) == "Pt Created")
                {
                  Jarr42 = Convert.ToString(Obj2["Timestamp"].Value<JValue>());
                  Data2[i].Value = "Pt Created";
                  Data2[i].TimeStamp = DateTime.Parse(Jarr42).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                }
                else
                  if (Convert.ToString(Obj2["Value"]["Name"].Value<JValue>()) == "Not Connect")
                {
                  Jarr42 = Convert.ToString(Obj2["Timestamp"].Value<JValue>());
                  Data2[i].Value = "Not Connect";
                  Data2[i].TimeStamp = DateTime.Parse(Jarr42).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                }
                else
                  if (Convert.ToString(Obj2["Value"]["Name"].Value<JValue>()) == "Arc Off-line")
                {
                  Jarr42 = Convert.ToString(Obj2["Timestamp"].Value<JValue>());
                  Data2[i].Value = "Arc Off-line";
                  Data2[i].TimeStamp = DateTime.Parse(Jarr42).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                }
                else
                  if (Convert.ToString(Obj2["Value"]["Name"].Value<JValue>()) == "Comm Fail")
                {
                  Jarr42 = Convert.ToString(Obj2["Timestamp"].Value<JValue>());
                  Data2[i].Value = "Comm Fail";
                  Data2[i].TimeStamp = DateTime.Parse(Jarr42).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                }
                else
                  if (Convert.ToString(Obj2["Value"]["Name"].Value<JValue>()) == "Bad Input")
                {
                  Jarr42 = Convert.ToString(Obj2["Timestamp"].Value<JValue>());
                  Data2[i].Value = "Bad Input";
                  Data2[i].TimeStamp = DateTime.Parse(Jarr42).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                }
                else
                  if (Convert.ToString(Obj2["Value"]["Name"].Value<JValue>()) == "No Result")
                {
                  Jarr42 = Convert.ToString(Obj2["Timestamp"].Value<JValue>());
                  Data2[i].Value = "No Result";
                  Data2[i].TimeStamp = DateTime.Parse(Jarr42).AddHours(8).ToString("yyyy/MM/dd HH:mm:ss");
                }
              }
              catch (HttpRequestException)
              {

              }
            }
          }
          // Names are never changed on refresh and OrderBy is stable, so this sort yields the same
          // order as the one that built Data, even when names are equal; position i in Data3
          // matches position i in Data.
          Data3 = new System.Collections.ObjectModel.ObservableCollection<LinkValue3>(Data2.OrderBy(item => item.Name).ToList());
          // The loop runs over the entries in Data, and Data3 holds the same number of entries.
          for (int i = 0; i < Data.Count; i++)
          {
            // The values are copied into the entries Data already holds rather than replacing
            // Data, so the collection the view is bound to stays the same object.
            Data[i].Value = Data3[i].Value;
            Data[i].TimeStamp = Data3[i].TimeStamp;
          }
        }
      }
      catch (System.Exception)
      {
        // Clears the first-load guard so a later call can retry; a failure before Data is assigned
        // leaves it empty, so the next tick tries a full load again. The rethrown exception is
        // carried by the returned Task, which the callers in this class do not await.
        IsRunning1 = false;
        throw;
      }
    }
    public void OnNavigatingTo(INavigationParameters parameters)
    {
    }
    /// <summary>
    /// CallerMemberName fills in the calling property's name, so each setter raises the event for
    /// itself without passing a string.
    /// </summary>
    protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
      OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
    }
    /// <summary>
    /// With no subscribers the null-conditional call raises nothing.
    /// </summary>
    protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
    {
      PropertyChanged?.Invoke(this, eventArgs);
    }
  }
}
