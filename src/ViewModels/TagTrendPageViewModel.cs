/*
 * Backs a trend chart for one stream item picked on the previous page. OnNavigatedTo stores the
 * item and starts a fetch of its recent recorded values, and each record becomes a LinkValue2
 * point in Data. A settings panel holds a start and end date and time plus optional select-range
 * text; SettingCommand opens it and CancelCommand closes it. LoadCommand checks those inputs and,
 * when they pass, fetches that window and replaces Data. After either fetch, Minimum and Maximum
 * come from the point values and the strip-line edges are set, with ±3000000 meaning no band;
 * IsRunning1 and IsRunning2 are flipped as a pair around each fetch.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using Xamarin.Forms;
using Newtonsoft.Json.Linq;
using lanlaLor.Models;
using System.Net.Http;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Net.Http.Headers;
using System.Net;
using System.ComponentModel;
using Prism;
using System.Runtime.CompilerServices;

namespace lanlaLor.ViewModels
{
    /// <summary>
    /// Implements change notification itself through OnPropertyChanged rather than a Prism base
    /// class; Prism invokes the three navigation callbacks, and only OnNavigatedTo does any work.
    /// </summary>
    public class TagTrendPageViewModel:INotifyPropertyChanged, INavigationAware
    {
        /// <summary>
        /// The stream item handed over by navigation; its WebID is spliced into every request path,
        /// so both fetches need it set before they run.
        /// </summary>
        private LinkValue3 selectedItem;
        /// <summary>
        /// Raw JSON text of the Items array from the most recent successful response, kept as text
        /// before it is deserialized into jsonDataCollection.
        /// </summary>
        private string jarr1;
        private string jarr2;
        /// <summary>
        /// The two spinner flags are flipped as a pair around each fetch: isRunning1 is true while
        /// a request is in flight and isRunning2 is true when idle.
        /// </summary>
        private bool isRunning1;
        private bool isRunning2;
        private bool isVisible;
        /// <summary>
        /// Holds only the calendar day at midnight; the time of day lives in startTime and endTime,
        /// and the two are joined into one string just before a request.
        /// </summary>
        private DateTime startDate;
        private TimeSpan startTime;
        private DateTime endDate;
        private TimeSpan endTime;
        /// <summary>
        /// Lowest and highest point value in Data after a fetch; left unchanged when Data is empty.
        /// </summary>
        private double minimum;
        private double maximum;
        /// <summary>
        /// Edges of the highlighted value band on the chart; ±3000000 is used when no band should
        /// show, and after a picked-range load they follow the entered select bounds.
        /// </summary>
        private double stripLineStart;
        private double stripLineEnd;
        /// <summary>
        /// Raw text of the optional select-range bounds; an empty string means that side is not
        /// set, which is how every check in LoadCommand reads them.
        /// </summary>
        private string selectMinimum;
        private string selectMaximum;
        private DelegateCommand settingCommand;
        private DelegateCommand loadCommand;
        private DelegateCommand cancelCommand;
        /// <summary>
        /// True while the settings panel is open; SettingCommand raises it, CancelCommand clears
        /// it, and every load that passes validation clears it before fetching.
        /// </summary>
        private bool isSetting;
        /// <summary>
        /// Items from the latest response, deserialized; each entry's Value is checked for its
        /// runtime type before it becomes a point.
        /// </summary>
        private List<Item> jsonDataCollection;
        /// <summary>
        /// Chart points; one instance is created in the constructor and then filled and cleared in
        /// place, so updates reach listeners through the collection's own change events rather than
        /// through Data's setter.
        /// </summary>
        private ObservableCollection<LinkValue2> data;
        public event PropertyChangedEventHandler PropertyChanged;
        public LinkValue3 SelectedItem
        {
            get { return selectedItem; }
            set
            {
                // Returning early on an equal value keeps PropertyChanged from firing when nothing
                // changed; each property below follows the same pattern.
                if (object.Equals(selectedItem, value))
                    return;
                selectedItem = value;
                OnPropertyChanged();
            }
        }
        public string Jarr1
        {
            get { return jarr1; }
            set
            {
                // Ordinal comparison, so text differing only in letter case counts as a change and
                // raises the event.
                if (string.Equals(jarr1, value, StringComparison.Ordinal))
                    return;
                jarr1 = value;
                OnPropertyChanged();
            }
        }
        public string Jarr2
        {
            get { return jarr2; }
            set
            {
                if (string.Equals(jarr2, value, StringComparison.Ordinal))
                    return;
                jarr2 = value;
                OnPropertyChanged();
            }
        }
        public bool IsRunning1
        {
            get { return isRunning1; }
            set
            {
                if (isRunning1 == value)
                    return;
                isRunning1 = value;
                OnPropertyChanged();
            }
        }
        public bool IsRunning2
        {
            get { return isRunning2; }
            set
            {
                if (isRunning2 == value)
                    return;
                isRunning2 = value;
                OnPropertyChanged();
            }
        }
        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                if (isVisible == value)
                    return;
                isVisible = value;
                OnPropertyChanged();
            }
        }
        public DateTime StartDate
        {
            get { return startDate; }
            set
            {
                // DateTime.Equals compares ticks only, so a value that differs just in Kind counts
                // as equal and raises nothing.
                if (DateTime.Equals(startDate, value))
                    return;
                startDate = value;
                OnPropertyChanged();
            }
        }
        public TimeSpan StartTime
        {
            get { return startTime; }
            set
            {
                if (TimeSpan.Equals(startTime, value))
                    return;
                startTime = value;
                OnPropertyChanged();
            }
        }
        public DateTime EndDate
        {
            get { return endDate; }
            set
            {
                if (DateTime.Equals(endDate, value))
                    return;
                endDate = value;
                OnPropertyChanged();
            }
        }
        public TimeSpan EndTime
        {
            get { return endTime; }
            set
            {
                if (TimeSpan.Equals(endTime, value))
                    return;
                endTime = value;
                OnPropertyChanged();
            }
        }
        public double Minimum
        {
            get { return minimum; }
            set 
            {
                // Plain double equality: NaN never equals itself, so assigning NaN raises the
                // event every time, while 0.0 and -0.0 count as equal.
                if (minimum == value)
                    return;
                minimum = value;
                OnPropertyChanged();
            }
        }
        public double Maximum
        {
            get { return maximum; }
            set
            {
                if (maximum == value)
                    return;
                maximum = value;
                OnPropertyChanged();
            }
        }
        public double StripLineStart
        {
            get { return stripLineStart; }
            set
            {
                if (stripLineStart == value)
                    return;
                stripLineStart = value;
                OnPropertyChanged();
            }
        }
        public double StripLineEnd
        {
            get { return stripLineEnd; }
            set
            {
                if (stripLineEnd == value)
                    return;
                stripLineEnd = value;
                OnPropertyChanged();
            }
        }
        public string SelectMinimum
        {
            get { return selectMinimum; }
            set
            {
                if (string.Equals(selectMinimum, value, StringComparison.Ordinal))
                    return;
                selectMinimum = value;
                OnPropertyChanged();
            }
        }
        public string SelectMaximum
        {
            get { return selectMaximum; }
            set
            {
                if (string.Equals(selectMaximum, value, StringComparison.Ordinal))
                    return;
                selectMaximum = value;
                OnPropertyChanged();
            }
        }
        public DelegateCommand SettingCommand
        {
            get { return settingCommand; }
            set
            {
                // Each command is assigned once, in the constructor, so this setter raises the
                // event only then.
                if (object.Equals(settingCommand, value))
                    return;
                settingCommand = value;
                OnPropertyChanged();
            }
        }
        public DelegateCommand LoadCommand
        {
            get { return loadCommand; }
            set
            {
                if (object.Equals(loadCommand, value))
                    return;
                loadCommand = value;
                OnPropertyChanged();
            }
        }
        public DelegateCommand CancelCommand
        {
            get { return cancelCommand; }
            set
            {
                if (object.Equals(cancelCommand, value))
                    return;
                cancelCommand = value;
                OnPropertyChanged();
            }
        }
        public bool IsSetting
        {
            get { return isSetting; }
            set
            {
                if (isSetting == value)
                    return;
                isSetting = value;
                OnPropertyChanged();
            }
        }
        public List<Item> JsonDataCollection
        {
            get { return jsonDataCollection; }
            set
            {
                // Compares through the getter, which reads the same field; List does not override
                // Equals, so each freshly deserialized list counts as new and raises the event.
                if (object.Equals(JsonDataCollection, value))
                    return;
                jsonDataCollection = value;
                OnPropertyChanged();
            }
        }
        public ObservableCollection<LinkValue2> Data
        {
            get { return data; }
            set
            {
                // Only the constructor assigns Data in this class, so this setter fires once;
                // later changes go through Add and Clear on the same instance.
                if (object.Equals(Data, value))
                    return;
                data = value;
                OnPropertyChanged();
            }
        }
        readonly INavigationService navigationService;
        /// <summary>
        /// LoadCommand's lambda captures the constructor parameter of the same name, which refers
        /// to the same instance stored here.
        /// </summary>
        readonly IPageDialogService dialogService;
        /// <summary>
        /// Sets the default window and wires the commands; no request is made here, because the
        /// first fetch waits for OnNavigatedTo.
        /// </summary>
        public TagTrendPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
        {
            IsRunning2 = true;//還沒有載入轉圈圈
            DateTime myDate = DateTime.Now;
            // Worked example: at 15:20 the value becomes yesterday at 15:20, and formatting it as
            // a short date and parsing it back in the current culture drops the time, leaving
            // yesterday at 00:00.
            myDate = myDate.AddDays(-1);
            myDate = Convert.ToDateTime(myDate.ToShortDateString().ToString());
            // The second round trip through yyyy/MM/dd text keeps the midnight value; with
            // StartTime and EndTime left at their default of zero, the initial window runs from
            // yesterday 00:00:00 to today 00:00:00.
            StartDate = Convert.ToDateTime(myDate.ToString("yyyy/MM/dd"));
            myDate = DateTime.Now;
            myDate = Convert.ToDateTime(myDate.ToShortDateString().ToString());
            EndDate = Convert.ToDateTime(myDate.ToString("yyyy/MM/dd"));
            SelectMinimum = "";
            SelectMaximum = "";
            Data = new ObservableCollection<LinkValue2>();
            this.navigationService = navigationService;
            this.dialogService = dialogService;
            // Only opens the settings panel; nothing is validated or fetched until LoadCommand
            // runs.
            SettingCommand = new DelegateCommand(() =>
            {
                IsSetting = true;
            });
            // Closes the panel without resetting anything: the dates, times and select text keep
            // whatever was entered.
            CancelCommand = new DelegateCommand(() =>
            {
                IsSetting = false;
            });
            // Validates the panel's inputs in a fixed order: date order (and time order on the
            // same day), then the end date against the clock, then the select-range text; the
            // first failed check shows an alert and returns without fetching.
            LoadCommand = new DelegateCommand(async () =>
            {
                try
                {
                    Double isNumber1;
                    Double isNumber2;
                    // Different days: the times of day are not compared, so a start of yesterday
                    // 23:00 with an end of today 01:00 passes this check.
                    if (StartDate < EndDate)//開始時間小於結束時間
                    {
                        // Only the date is checked against the clock: EndDate holds midnight, so
                        // any end on today's date passes whatever EndTime is, and only a later day
                        // reaches the alert below.
                        if (EndDate < DateTime.Now)
                        {
                            if (SelectMinimum != "" || SelectMaximum != "")//左右兩邊至少有一邊不是空白
                            {
                                // Accepted shapes are both texts parsing as doubles, or one
                                // parsing and the other empty; any non-empty text that
                                // Double.TryParse rejects in the current culture, such as '12a',
                                // leads to the alert.
                                if (!((Double.TryParse(SelectMinimum, out isNumber1) && Double.TryParse(SelectMaximum, out isNumber2)) || (Double.TryParse(SelectMinimum, out isNumber1) && SelectMaximum == "") || ((SelectMinimum == "") && Double.TryParse(SelectMaximum, out isNumber2)) || (SelectMinimum == "" && SelectMaximum == "")))
                                {
                                    await dialogService.DisplayAlertAsync("警告", "數值框選範圍的最小值和最大值必須為數值，請重新輸入", "OK");
                                    return;
                                }
                                else
                                {
                                    if (SelectMinimum != "" && SelectMaximum != "")//左右兩個都不是空白
                                    {
                                        if (Convert.ToDouble(SelectMinimum) < Convert.ToDouble(SelectMaximum))
                                        //左邊數字要小於右邊數字才是正確的
                                        {
                                            DateTime myDate1 = StartDate;//因為先轉成DateTime才能取出String
                                            myDate1 = Convert.ToDateTime(myDate1.ToString());//因為先轉成DateTime才能取出String
                                            // The en-US culture keeps the month abbreviation in
                                            // English whatever the device language; TimeSpan's
                                            // default text is hh:mm:ss, so day 5 of March with
                                            // StartTime 8:30 gives '05 Mar', the four-digit year,
                                            // then ' 08:30:00'.
                                            string StartCombinTime = myDate1.ToString("dd MMM yyyy",
                                                System.Globalization.CultureInfo.CreateSpecificCulture("en-US"))
                                                + @" " +StartTime.ToString();//dd yyyy MM這種格式並以空白間隔是PI web api的規格
                                            myDate1 = EndDate;//因為先轉成DateTime才能取出String
                                            myDate1 = Convert.ToDateTime(myDate1.ToString());//因為先轉成DateTime才能取出String
                                            string EndCombinTime = myDate1.ToString("dd MMM yyyy",
                                                System.Globalization.CultureInfo.CreateSpecificCulture("en-US"))
                                                + @" " + EndTime.ToString();//dd yyyy MM這種格式並以空白間隔是PI web api的規格
                                            // The panel is closed and the spinner flags flipped
                                            // before the await so the busy state shows during the
                                            // request; the flags are restored only when the await
                                            // returns normally.
                                            IsSetting = false;
                                            IsRunning1 = true;
                                            IsRunning2 = false;
                                            // Awaited so the flags flip back only after Data,
                                            // Minimum, Maximum and the strip lines are updated; an
                                            // HttpRequestException is absorbed inside, while any
                                            // other exception skips the reset lines and reaches
                                            // the catch below.
                                            await RefreshDataAsyncAsync3(SelectedItem, StartCombinTime, EndCombinTime);
                                            IsRunning2 = true;
                                            IsRunning1 = false;
                                            return;
                                        }
                                        else
                                        //X軸的字串轉出來是數字但是左邊數字要小於右邊數字才是正確的，所以反過來就錯誤了，就顯示錯誤訊息
                                        //並且請重新輸入
                                        {
                                            // Shown when the lower bound is not strictly below the
                                            // upper bound; nothing is fetched.
                                            await dialogService.DisplayAlertAsync("警告", "數值框選範圍的最大值必須大於最小值，請重新輸入", "OK");
                                            return;
                                        }
                                    }
                                    else if (SelectMinimum == "" || SelectMaximum == "")//左右兩個其中任一個是空白
                                    {
                                        // Exactly one side is empty here; the fetch proceeds, and
                                        // RefreshDataAsyncAsync3 later uses -3000000 or 3000000
                                        // for the missing edge.
                                        DateTime myDate1 = StartDate;//因為先轉成DateTime才能取出String
                                        myDate1 = Convert.ToDateTime(myDate1.ToString());//因為先轉成DateTime才能取出String
                                        string StartCombinTime = myDate1.ToString("dd MMM yyyy",
                                                System.Globalization.CultureInfo.CreateSpecificCulture("en-US"))
                                                + @" " + StartTime.ToString();//dd yyyy MM這種格式並以空白間隔是PI web api的規格
                                        myDate1 = EndDate;//因為先轉成DateTime才能取出String
                                        myDate1 = Convert.ToDateTime(myDate1.ToString());//因為先轉成DateTime才能取出String
                                        string EndCombinTime = myDate1.ToString("dd MMM yyyy",
                                                System.Globalization.CultureInfo.CreateSpecificCulture("en-US"))
                                                + @" " + EndTime.ToString();//dd yyyy MM這種格式並以空白間隔是PI web api的規格
                                        IsSetting = false;
                                        IsRunning1 = true;
                                        IsRunning2 = false;
                                        await RefreshDataAsyncAsync3(SelectedItem, StartCombinTime, EndCombinTime);
                                        IsRunning2 = true;
                                        IsRunning1 = false;
                                        return;
                                    }
                                }
                            }
                            else if (SelectMinimum == "" && SelectMaximum == "")//左右兩個都是空白
                            {
                                //因為X軸的字串取出來是時間不是數字因此不顯示我自己的StripLine
                                StripLineStart = -3000000;
                                StripLineEnd = 3000000;
                                // Both select fields are empty in this branch;
                                // RefreshDataAsyncAsync3 writes the same strip-line pair again
                                // after the fetch.
                                DateTime myDate1 = StartDate;//因為先轉成DateTime才能取出String
                                myDate1 = Convert.ToDateTime(myDate1.ToString());//因為先轉成DateTime才能取出String
                                string StartCombinTime = myDate1.ToString("dd MMM yyyy",
                                                System.Globalization.CultureInfo.CreateSpecificCulture("en-US"))
                                                + @" " + StartTime.ToString();//dd yyyy MM這種格式並以空白間隔是PI web api的規格
                                myDate1 = EndDate;//因為先轉成DateTime才能取出String
                                myDate1 = Convert.ToDateTime(myDate1.ToString());//因為先轉成DateTime才能取出String
                                string EndCombinTime = myDate1.ToString("dd MMM yyyy",
                                                System.Globalization.CultureInfo.CreateSpecificCulture("en-US"))
                                                + @" " + EndTime.ToString();//dd yyyy MM這種格式並以空白間隔是PI web api的規格
                                IsSetting = false;
                                IsRunning1 = true;
                                IsRunning2 = false;
                                await RefreshDataAsyncAsync3(SelectedItem, StartCombinTime, EndCombinTime);
                                IsRunning2 = true;
                                IsRunning1 = false;
                                return;
                            }
                        }
                        else
                        {
                            // Reached when EndDate falls on a later day than today.
                            await dialogService.DisplayAlertAsync("警告", "開始時間或結束時間不能大於現在時間，請重新輸入", "OK");
                            return;
                        }                        
                    }
                    else if (StartDate == EndDate)//開始時間等於結束時間
                    {
                        // Same day: each TimeSpan is turned into text and parsed as a time on
                        // today's date, so only the clock times are compared; 08:00:00 against
                        // 09:30:00 gives a negative result and continues, while equal times go to
                        // the alert.
                        if (DateTime.Compare(Convert.ToDateTime(StartTime.ToString()), Convert.ToDateTime(EndTime.ToString())) < 0)
                        {
                            if (EndDate < DateTime.Now)
                            {
                                // From here the select-range checks and fetch steps match the
                                // different-day branch above.
                                if (SelectMinimum != "" || SelectMaximum != "")//左右兩邊至少有一邊不是空白
                                {
                                    if (!((Double.TryParse(SelectMinimum, out isNumber1) && Double.TryParse(SelectMaximum, out isNumber2)) || (Double.TryParse(SelectMinimum, out isNumber1) && SelectMaximum == "") || ((SelectMinimum == "") && Double.TryParse(SelectMaximum, out isNumber2)) || (SelectMinimum == "" && SelectMaximum == "")))
                                    {
                                        await dialogService.DisplayAlertAsync("警告", "數值框選範圍的最小值和最大值必須為數值，請重新輸入", "OK");
                                        return;
                                    }
                                    else
                                    {
                                        if (SelectMinimum != "" && SelectMaximum != "")//左右兩個都不是空白
                                        {
                                            if (Convert.ToDouble(SelectMinimum) < Convert.ToDouble(SelectMaximum))
                                            //左邊數字要小於右邊數字才是正確的
                                            {
                                                DateTime myDate1 = StartDate;//因為先轉成DateTime才能取出String
                                                myDate1 = Convert.ToDateTime(myDate1.ToString());//因為先轉成DateTime才能取出String
                                                string StartCombinTime = myDate1.ToString("dd MMM yyyy",
                                                    System.Globalization.CultureInfo.CreateSpecificCulture("en-US"))
                                                    + @" " + StartTime.ToString();//dd yyyy MM這種格式並以空白間隔是PI web api的規格
                                                myDate1 = EndDate;//因為先轉成DateTime才能取出String
                                                myDate1 = Convert.ToDateTime(myDate1.ToString());//因為先轉成DateTime才能取出String
                                                string EndCombinTime = myDate1.ToString("dd MMM yyyy",
                                                    System.Globalization.CultureInfo.CreateSpecificCulture("en-US"))
                                                    + @" " + EndTime.ToString();//dd yyyy MM這種格式並以空白間隔是PI web api的規格
                                                IsSetting = false;
                                                IsRunning1 = true;
                                                IsRunning2 = false;
                                                await RefreshDataAsyncAsync3(SelectedItem, StartCombinTime, EndCombinTime);
                                                IsRunning2 = true;
                                                IsRunning1 = false;
                                                return;
                                            }
                                            else
                                            //X軸的字串轉出來是數字但是左邊數字要小於右邊數字才是正確的，所以反過來就錯誤了，就顯示錯誤訊息
                                            //並且請重新輸入
                                            {
                                                await dialogService.DisplayAlertAsync("警告", "數值框選範圍的最大值必須大於最小值，請重新輸入", "OK");
                                                return;
                                            }
                                        }
                                        else if (SelectMinimum == "" || SelectMaximum == "")//左右兩個其中任一個是空白
                                        {
                                            DateTime myDate1 = StartDate;//因為先轉成DateTime才能取出String
                                            myDate1 = Convert.ToDateTime(myDate1.ToString());//因為先轉成DateTime才能取出String
                                            string StartCombinTime = myDate1.ToString("dd MMM yyyy",
                                                    System.Globalization.CultureInfo.CreateSpecificCulture("en-US"))
                                                    + @" " + StartTime.ToString();//dd yyyy MM這種格式並以空白間隔是PI web api的規格
                                            myDate1 = EndDate;//因為先轉成DateTime才能取出String
                                            myDate1 = Convert.ToDateTime(myDate1.ToString());//因為先轉成DateTime才能取出String
                                            string EndCombinTime = myDate1.ToString("dd MMM yyyy",
                                                    System.Globalization.CultureInfo.CreateSpecificCulture("en-US"))
                                                    + @" " + EndTime.ToString();//dd yyyy MM這種格式並以空白間隔是PI web api的規格
                                            IsSetting = false;
                                            IsRunning1 = true;
                                            IsRunning2 = false;
                                            await RefreshDataAsyncAsync3(SelectedItem, StartCombinTime, EndCombinTime);
                                            IsRunning2 = true;
                                            IsRunning1 = false;
                                            return;
                                        }
                                    }
                                }
                                else if (SelectMinimum == "" && SelectMaximum == "")//左右兩個都是空白
                                {
                                    //因為X軸的字串取出來是時間不是數字因此不顯示我自己的StripLine
                                    StripLineStart = -3000000;
                                    StripLineEnd = 3000000;
                                    DateTime myDate1 = StartDate;//因為先轉成DateTime才能取出String
                                    myDate1 = Convert.ToDateTime(myDate1.ToString());//因為先轉成DateTime才能取出String
                                    string StartCombinTime = myDate1.ToString("dd MMM yyyy",
                                                    System.Globalization.CultureInfo.CreateSpecificCulture("en-US"))
                                                    + @" " + StartTime.ToString();//dd yyyy MM這種格式並以空白間隔是PI web api的規格
                                    myDate1 = EndDate;//因為先轉成DateTime才能取出String
                                    myDate1 = Convert.ToDateTime(myDate1.ToString());//因為先轉成DateTime才能取出String
                                    string EndCombinTime = myDate1.ToString("dd MMM yyyy",
                                                    System.Globalization.CultureInfo.CreateSpecificCulture("en-US"))
                                                    + @" " + EndTime.ToString();//dd yyyy MM這種格式並以空白間隔是PI web api的規格
                                    IsSetting = false;
                                    IsRunning1 = true;
                                    IsRunning2 = false;
                                    await RefreshDataAsyncAsync3(SelectedItem, StartCombinTime, EndCombinTime);
                                    IsRunning2 = true;
                                    IsRunning1 = false;
                                    return;
                                }
                            }
                            else
                            {
                                await dialogService.DisplayAlertAsync("警告", "開始時間或結束時間不能大於現在時間，請重新輸入", "OK");
                                return;
                            }
                        }
                        else
                        {
                            // Same day with StartTime not before EndTime, for example 09:30 to
                            // 09:30.
                            await dialogService.DisplayAlertAsync("警告", "開始時間不能大於或等於結束時間，請重新輸入", "OK");
                            return;
                        }
                    }
                    else 
                    {
                        // StartDate falls on a later day than EndDate.
                        await dialogService.DisplayAlertAsync("警告", "開始時間不能大於或等於結束時間，請重新輸入", "OK");
                    }                    
                }
                catch (Exception)
                {
                    // Rethrows unchanged, so the exception leaves the async command lambda with
                    // its original stack trace.
                    throw;
                }
            }
            );
        }
        /// <summary>
        /// Nothing is reset when leaving: Data, the dates and the flags keep their values.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)//换页前触发
        {

        }

        public void OnNavigatedTo(INavigationParameters parameters)//换页后触发
        {
            // The item is stored before the fetch because RefreshDataAsyncAsync2 reads its WebID;
            // the key must match the one the sending page puts in the parameters.
            SelectedItem = parameters.GetValue<LinkValue3>("SelectedItem");//站台列表傳來的值放在這邊使用
            // The returned task is not awaited, so OnNavigatedTo returns while the request runs
            // and the chart fills in when it completes.
            RefreshDataAsyncAsync2(SelectedItem);
        }
        /// <summary>
        /// Loads the recent window for the item and appends one point per record to Data, then sets
        /// Minimum, Maximum, the strip lines and the spinner flags; an HTTP failure is swallowed
        /// and the bounds come from whatever Data already holds.
        /// </summary>
        private async Task RefreshDataAsyncAsync2(LinkValue3 SelectedItem)
        {
            IsRunning1 = true;
            string URI;
            // A client is created and disposed for each fetch, so the Authorization header below
            // applies to this request only.
            using (var client = new HttpClient())
            {
                IsRunning1 = true;
                IsRunning2 = false;
                IsVisible = false;
                try
                {
                    // Asks for a relative window from *-7H to *, capped at 10000 records by
                    // maxCount.
                    URI = "https://piserver.example/piwebapi/streams/" + SelectedItem.WebID + "/recorded?startTime=*-7H&endTime=*&maxCount=10000 ";
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", "<BASIC_AUTH_CREDENTIALS>");
                    HttpResponseMessage response = await client.GetAsync(URI);
                    // A non-success status throws HttpRequestException here, which the empty catch
                    // below absorbs; Data then keeps its earlier points and the method goes on to
                    // compute the bounds.
                    response.EnsureSuccessStatusCode();
                    var result = await response.Content.ReadAsStringAsync();
                    JObject jsonData = JObject.Parse(result);
                    // Items is pulled out as text and deserialized again into the Item list; Jarr1
                    // keeps that text.
                    Jarr1 = jsonData["Items"].ToString();
                    JsonDataCollection = JsonConvert.DeserializeObject<List<Item>>(Jarr1);
                    #region
                    // An empty result still yields one point with TimeStamp '0' and Value 0, so
                    // Data is never empty after a successful response, and Minimum and Maximum
                    // become 0 when this is the only point.
                    if (JsonDataCollection.Count == 0)
                    {
                        Data.Add(new LinkValue2
                        {
                            TimeStamp = "0",
                            Value = 0
                        });
                    }
                    else
                    {
                        // Points are appended to Data without clearing it; a picked-range load
                        // clears Data before it adds its own.
                        for (int index = 0; index < JsonDataCollection.Count; index++)
                        {
                            // Only a Double at runtime counts as a plain reading; any other value
                            // is turned back into text and read as an ItemValue with a Name and a
                            // Value.
                            if (JsonDataCollection[index].Value.GetType() == typeof(Double))
                            {
                                // Rounding through the '0.000' format and back keeps three
                                // decimals, so 12.34567 becomes '12.346' and then 12.346. The
                                // timestamp is reformatted as month/day and time: month 7, day 3
                                // at 14:05:09 gives '07/03 14:05:09', with the slash as the
                                // current culture's date separator.
                                Data.Add(new LinkValue2
                                {
                                    TimeStamp = DateTime.Parse(JsonDataCollection[index].Timestamp).ToString("MM/dd HH:mm:ss"),
                                    Value = Convert.ToDouble(Convert.ToDouble(JsonDataCollection[index].Value).ToString("0.000"))
                                });
                            }
                            else
                            {
                                ItemValue itemValue = JsonConvert.DeserializeObject<ItemValue>(JsonDataCollection[index].Value.ToString()); //先處理value字串後續整理一次取出的value 
                                #region
                                // Status names are matched exactly and case-sensitively; a match
                                // still gets a point at its timestamp with Value 0, so the series
                                // keeps one point per record.
                                if (itemValue.Name == "Bad" ||
                                itemValue.Name == "Scan Off" ||
                                itemValue.Name == "Configure" ||
                                itemValue.Name == "No Data" ||
                                itemValue.Name == "I/O Timeout" ||
                                itemValue.Name == "Failed" ||
                                itemValue.Name == "Error" ||
                                itemValue.Name == "Intf Shut" ||
                                itemValue.Name == "snapfix" ||
                                itemValue.Name == "Pt Created" ||
                                itemValue.Name == "Not Connect" ||
                                itemValue.Name == "Arc Off-line" ||
                                itemValue.Name == "Comm Fail" ||
                                itemValue.Name == "Bad Input" ||
                                itemValue.Name == "No Result")
                                {
                                    Data.Add(new LinkValue2
                                    {
                                        TimeStamp = DateTime.Parse(JsonDataCollection[index].Timestamp).ToString("MM/dd HH:mm:ss"),
                                        Value = 0
                                    });
                                }
                                else
                                {
                                    // Other ItemValue readings are rounded to a whole number
                                    // through the '0' format, so 7.6 becomes '8' and then 8.
                                    Data.Add(new LinkValue2
                                    {
                                        TimeStamp = DateTime.Parse(JsonDataCollection[index].Timestamp).ToString("MM/dd HH:mm:ss"),
                                        Value = Convert.ToDouble(Convert.ToDouble(itemValue.Value).ToString("0"))
                                    });
                                }
                                #endregion
                            }
                        }
                    }
                    #endregion
                }
                catch (HttpRequestException)
                {
                }
            }
            // Bounds cover all of Data, which may still hold points from earlier loads because
            // this method never clears it; values 3.2, -1 and 7.5 give Minimum -1 and Maximum 7.5.
            var myDatas = new Double[Data.Count];
            for (int index = 0; index < Data.Count; index++)
            {
                myDatas[index] = (Data[index].Value);
            }
            // Data is empty only when no successful response has filled it; Min and Max throw on
            // an empty sequence, so this guard keeps the old bounds instead.
            if (myDatas.Length > 0)
            {
                Minimum = myDatas.Min();
                Maximum = myDatas.Max();
            }
            StripLineStart = -3000000;//一開始設定我自己的StripLine為最大的範圍，這樣才不會顯示我自己的StripLine
            StripLineEnd = 3000000;//一開始設定我自己的StripLine為最大的範圍，這樣才不會顯示我自己的StripLine
            // Restores the idle spinner state; on this path it also runs after a swallowed HTTP
            // failure.
            IsRunning2 = true;
            IsRunning1 = false;    
        }
        /// <summary>
        /// Fetches an explicit window given as two time strings, replaces Data with the result,
        /// then recomputes the bounds and sets the strip lines from the select text; the caller
        /// handles IsSetting and the spinner flags.
        /// </summary>
        private async Task RefreshDataAsyncAsync3(LinkValue3 SelectedItem, string StartCombinTime, string EndCombinTime)
        {
            string URI;
            using (var client = new HttpClient())
            {
                try
                {
                    // Each time string, spaces included, is wrapped in single quotes inside the
                    // query, and maxCount again caps the result at 10000 records.
                    URI = "https://piserver.example/piwebapi/streams/" + SelectedItem.WebID 
                        + "/recorded?startTime=" + "'" + StartCombinTime + "'" + "&endTime=" + "'" + EndCombinTime + "'"
                        + "&maxCount=10000 ";                  
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", "<BASIC_AUTH_CREDENTIALS>");
                    HttpResponseMessage response = await client.GetAsync(URI);
                    response.EnsureSuccessStatusCode();
                    var result = await response.Content.ReadAsStringAsync();
                    JObject jsonData = JObject.Parse(result);
                    Jarr1 = jsonData["Items"].ToString();
                    JsonDataCollection = JsonConvert.DeserializeObject<List<Item>>(Jarr1);
                    #region
                    // Data is cleared only after a successful response has been parsed, so a
                    // failed request leaves the previous points on screen.
                    Data.Clear();
                    if (JsonDataCollection.Count == 0)
                    {
                        Data.Add(new LinkValue2
                        {
                            TimeStamp = "0",
                            Value = 0
                        });
                    }
                    else
                    {
                        // Uses the same per-record conversion as RefreshDataAsyncAsync2: Double
                        // values keep three decimals, listed status names become 0, and other
                        // ItemValue values round to whole numbers.
                        for (int index = 0; index < JsonDataCollection.Count; index++)
                        {
                            if (JsonDataCollection[index].Value.GetType() == typeof(Double))
                            {
                                Data.Add(new LinkValue2
                                {
                                    TimeStamp = DateTime.Parse(JsonDataCollection[index].Timestamp).ToString("MM/dd HH:mm:ss"),
                                    Value = Convert.ToDouble(Convert.ToDouble(JsonDataCollection[index].Value).ToString("0.000"))
                                });
                            }
                            else
                            {
                                ItemValue itemValue = JsonConvert.DeserializeObject<ItemValue>(JsonDataCollection[index].Value.ToString()); //先處理value字串後續整理一次取出的value 
                                #region
                                if (itemValue.Name == "Bad" ||
                                itemValue.Name == "Scan Off" ||
                                itemValue.Name == "Configure" ||
                                itemValue.Name == "No Data" ||
                                itemValue.Name == "I/O Timeout" ||
                                itemValue.Name == "Failed" ||
                                itemValue.Name == "Error" ||
                                itemValue.Name == "Intf Shut" ||
                                itemValue.Name == "snapfix" ||
                                itemValue.Name == "Pt Created" ||
                                itemValue.Name == "Not Connect" ||
                                itemValue.Name == "Arc Off-line" ||
                                itemValue.Name == "Comm Fail" ||
                                itemValue.Name == "Bad Input" ||
                                itemValue.Name == "No Result")
                                {
                                    Data.Add(new LinkValue2
                                    {
                                        TimeStamp = DateTime.Parse(JsonDataCollection[index].Timestamp).ToString("MM/dd HH:mm:ss"),
                                        Value = 0
                                    });
                                }
                                else
                                {
                                    Data.Add(new LinkValue2
                                    {
                                        TimeStamp = DateTime.Parse(JsonDataCollection[index].Timestamp).ToString("MM/dd HH:mm:ss"),
                                        Value = Convert.ToDouble(Convert.ToDouble(itemValue.Value).ToString("0"))
                                    });
                                }
                                #endregion
                            }
                        }
                    }
                    #endregion
                }
                catch (HttpRequestException)
                {
                }
            }
            // After a successful response, Data holds only this window's points, so the bounds
            // describe the picked range.
            var myDatas = new Double[Data.Count];
            for (int index = 0; index < Data.Count; index++)
            {
                myDatas[index] = (Data[index].Value);
            }
            if (myDatas.Length > 0)
            {
                Minimum = myDatas.Min();
                Maximum = myDatas.Max();
            }
            // The box-select bounds that were entered draw the strip lines; an empty one keeps the
            // widest value, where no line shows.
            StripLineStart = SelectMinimum != "" ? Convert.ToDouble(SelectMinimum) : -3000000;
            // With SelectMinimum '5' and SelectMaximum empty, the pair becomes 5 and 3000000; a
            // non-empty text parses here because LoadCommand accepted it before calling.
            StripLineEnd = SelectMaximum != "" ? Convert.ToDouble(SelectMaximum) : 3000000;
        }
        /// <summary>
        /// Returns the absolute gap between two times in seconds, as text. Duration drops the sign,
        /// so 10:00:00 and 09:58:30 give '90' in either order, and a 1.5-second gap gives '1.5'
        /// written with the current culture's decimal separator.
        /// </summary>
        public static string ExecDateDiff(DateTime dateBegin, DateTime dateEnd)
         {
                TimeSpan ts1 = new TimeSpan(dateBegin.Ticks);
                TimeSpan ts2 = new TimeSpan(dateEnd.Ticks);
                TimeSpan ts3 = ts1.Subtract(ts2).Duration();
                return ts3.TotalSeconds.ToString();                
         }
        /// <summary>
        /// Nothing is prepared before the page is shown; all loading starts in OnNavigatedTo.
        /// </summary>
        public void OnNavigatingTo(INavigationParameters parameters)//换页前触发
        {

        }
        /// <summary>
        /// CallerMemberName fills in the calling property's name, so each setter raises the event
        /// for itself without passing a string; with no subscribers, the null-conditional call does
        /// nothing.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
