/*
 * Shows the recorded values of one selected stream as chart points and reloads them for a chosen
 * date and time range. On navigation, OnNavigatedTo reads the selected LinkValue, and
 * RefreshDataAsyncAsync2 fetches recent values, turns each item into a LinkValue2 in Data, and
 * derives Minimum, Maximum and the strip-line band. LoadCommand checks the dates, the times and at
 * most one of two optional pairs of numeric bounds. RefreshDataAsyncAsync3 then replaces Data with
 * the chosen range and draws the box-select bounds as strip lines. Both loads share Data, the axis
 * values and the busy flags, and both need SelectedItem's WebID.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using PropertyChanged;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using lanlaLor.Models;
using Xamarin.Essentials;

namespace lanlaLor.ViewModels
{
    /// <summary>
    /// The attribute makes each auto-property setter raise PropertyChanged, so plain assignments
    /// such as IsRunning1 = true reach the bound view without explicit notification code.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class JWNaOHTrendPageViewModel : INotifyPropertyChanged, INavigationAware
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Taken from the "SelectedItem" navigation parameter. Both loads read its WebID, so it
        /// must be non-null before the opening load or LoadCommand runs.
        /// </summary>
        public LinkValue SelectedItem { get; set; }
        /// <summary>
        /// Raw text of the Items array from the most recent response. Each load overwrites it
        /// before deserializing it into JsonDataCollection.
        /// </summary>
        public string Jarr1 { get; set; }
        public string Jarr2 { get; set; }
        /// <summary>
        /// Each load sets IsRunning1 true and IsRunning2 false before its request and the reverse
        /// when it ends. Outside a load, IsRunning2 is true.
        /// </summary>
        public bool IsRunning1 { get; set; }
        public bool IsRunning2 { get; set; } = true;
        /// <summary>
        /// Set to false when the opening load starts, and assigned nowhere else in this class.
        /// </summary>
        public bool IsVisible { get; set; }

        /// <summary>
        /// Holds the start day, which the constructor puts at yesterday's midnight. LoadCommand
        /// compares it with EndDate first, and compares StartTime with EndTime only when the two
        /// dates are equal.
        /// </summary>
        public DateTime StartDate { get; set; }

        /// <summary>
        /// Time of day appended to StartDate's text as hh:mm:ss for the request. It defaults to
        /// zero, so an untouched start is 00:00:00.
        /// </summary>
        public TimeSpan StartTime { get; set; }

        /// <summary>
        /// Holds the end day, set to today's midnight by the constructor. It must be earlier than
        /// the current moment for any range load to run.
        /// </summary>
        public DateTime EndDate { get; set; }

        public TimeSpan EndTime { get; set; }

        /// <summary>
        /// Lowest value in Data after a load. When a load leaves Data empty, it keeps its earlier
        /// value.
        /// </summary>
        public double Minimum { get; set; }

        /// <summary>
        /// Highest value in Data, found the same way as Minimum.
        /// </summary>
        public double Maximum { get; set; }

        /// <summary>
        /// Reset to the fixed band of ±3,000,000 after the opening fetch and before a load that uses
        /// EnterMinimum or EnterMaximum; a picked range's fetch sets them to the box-select bounds
        /// that were entered.
        /// </summary>
        public double StripLineStart { get; set; }

        /// <summary>
        /// Upper strip line, paired with StripLineStart and set at the same points.
        /// </summary>
        public double StripLineEnd { get; set; }

        /// <summary>
        /// Lower bound of the numeric-interval inputs. An empty string, not null, means "not
        /// entered". Either bound may be given alone, but what is given must parse as a double, and
        /// when both are given this one must be strictly below EnterMaximum. This pair and the
        /// box-select pair may not both hold input.
        /// </summary>
        public string EnterMinimum { get; set; }

        // 進入數據趨勢最大值
        public string EnterMaximum { get; set; }

        /// <summary>
        /// Lower box-select bound, with the same entry rules as EnterMinimum. After a range load
        /// that ran with it filled, its number becomes StripLineStart.
        /// </summary>
        public string SelectMinimum { get; set; }

        public string SelectMaximum { get; set; }

        /// <summary>
        /// SettingCommand and CancelCommand only switch IsSetting on and off. Every range load that
        /// passes validation also switches it off.
        /// </summary>
        public DelegateCommand SettingCommand { get; set; }
        public DelegateCommand LoadCommand { get; set; }
        public DelegateCommand CancelCommand { get; set; }

        public bool IsSetting { get; set; }

        /// <summary>
        /// Items of the latest response, each with a Timestamp string and a Value. The code below
        /// uses Value directly when it deserialized as a double and otherwise reads it as an
        /// ItemValue.
        /// </summary>
        public List<Item> JsonDataCollection { get; set; }

        /// <summary>
        /// The opening load appends to this collection, and the picked-range load replaces its
        /// contents. Minimum and Maximum are computed over everything it holds.
        /// </summary>
        private ObservableCollection<LinkValue2> data;

        /// <summary>
        /// Loads add to and clear this same instance instead of assigning a new one, so a bound
        /// chart follows the changes through the collection's own change events.
        /// </summary>
        public ObservableCollection<LinkValue2> Data { get { return data; } set { data = value; } }

        private readonly INavigationService navigationService;

        private readonly IPageDialogService dialogService;

        /// <summary>
        /// Prism supplies both services. The constructor sets the default range to the whole
        /// previous day, sets the bound inputs to empty and builds the three commands; nothing is
        /// fetched until OnNavigatedTo.
        /// </summary>
        public JWNaOHTrendPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
        {
            IsRunning2 = true;

            DateTime startDate = DateTime.Now;
            startDate = startDate.AddDays(-1);
            // Formatting as a short date and parsing it back drops the time of day, leaving
            // yesterday at 00:00.
            startDate = Convert.ToDateTime(startDate.ToShortDateString().ToString());

            // A second round trip through "yyyy/MM/dd" keeps that midnight value. With StartTime
            // and EndTime still zero, LoadCommand's default range is yesterday 00:00 to today
            // 00:00, which passes its date checks at any moment after midnight.
            StartDate = Convert.ToDateTime(startDate.ToString("yyyy/MM/dd"));

            DateTime endDate = DateTime.Now;
            endDate = Convert.ToDateTime(endDate.ToShortDateString().ToString());
            EndDate = Convert.ToDateTime(endDate.ToString("yyyy/MM/dd"));

            // 進入數據趨勢最小值
            EnterMinimum = "";

            // 進入數據趨勢最大值
            EnterMaximum = "";

            // The box-select bounds also start as empty strings, the value LoadCommand treats as
            // "not entered".
            SelectMinimum = "";

            SelectMaximum = "";
            data = new ObservableCollection<LinkValue2>();

            this.navigationService = navigationService;
            this.dialogService = dialogService;
            SettingCommand = new DelegateCommand(() =>
            {
                IsSetting = true;

            });

            CancelCommand = new DelegateCommand(() =>
            {
                IsSetting = false;

            });

            // Runs its checks in a fixed order. First, StartDate must be before EndDate, or on the
            // same day with StartTime before EndTime. Next, EndDate must be before now. Then four
            // separate blocks handle the bound inputs. For unchanged input exactly one block acts:
            // numeric-interval pair only, box-select pair only, neither, or both (an alert). Each
            // rejection shows a warning and fetches nothing.
            LoadCommand = new DelegateCommand(async () =>
            {

                try {
                    // Check for valid dates and valid time
                    if (DateTime.Compare(StartDate, EndDate) < 0)
                    {
                        // Only EndDate takes part in this comparison; EndTime is not compared with
                        // the current moment.
                        if (DateTime.Compare(EndDate, DateTime.Now) < 0)
                        {
                            // First block: the numeric-interval pair has at least one value. If
                            // the box-select pair is also filled, nothing happens here and the
                            // last block raises the alert.
                            if (EnterMinimum != "" || EnterMaximum != "")
                            {
                                if (SelectMinimum == "" && SelectMaximum == "")
                                {
                                    // The band is reset before the inputs are checked, so even an
                                    // entry rejected below clears strip lines left by an earlier
                                    // box-select load.
                                    StripLineStart = -3000000.0;
                                    StripLineEnd = 3000000.0;
                                    if (((double.TryParse(EnterMinimum, out _) && double.TryParse(EnterMaximum, out _)) || ((double.TryParse(EnterMinimum, out _) && EnterMaximum == "")) || ((EnterMinimum == "" && double.TryParse(EnterMaximum, out _))) || ((EnterMinimum == "" && EnterMaximum == ""))))
                                    {
                                        /// data/time and pi web api 
                                        if (EnterMinimum != "" && EnterMaximum != "")
                                        {
                                            // Strict comparison: "5" and "5" are rejected with the
                                            // alert below.
                                            if (Convert.ToDouble(EnterMinimum) < Convert.ToDouble(EnterMaximum))
                                            {
                                                // Builds the start of the range as day, English
                                                // short month name and four-digit year, followed by
                                                // StartTime as hh:mm:ss. The en-US culture keeps the
                                                // month name in English whatever the device
                                                // language. A StartTime of 8.5 hours adds "08:30:00"
                                                // after the date.
                                                string combinStartTime = "";
                                                var day0 = StartDate;
                                                day0 = Convert.ToDateTime(day0.ToString());
                                                combinStartTime = day0.ToString("dd MMM yyyy", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) + " " + StartTime.ToString();
                                                string combinEndTime = "";

                                                var day1 = EndDate;
                                                day1 = Convert.ToDateTime(day1.ToString());
                                                combinEndTime = day1.ToString("dd MMM yyyy", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) + " " + EndTime.ToString();
                                                // Closes the inputs and swaps the busy flags before
                                                // the awaited request, then swaps them back once the
                                                // range load returns.
                                                IsSetting = false;
                                                IsRunning1 = true;
                                                IsRunning2 = false;
                                                await RefreshDataAsyncAsync3(SelectedItem, combinStartTime, combinEndTime);
                                                IsRunning2 = true;
                                                IsRunning1 = false;
                                            }
                                            else
                                            {
                                                // Shown when both bounds are numbers but the maximum
                                                // is not above the minimum.
                                                await dialogService.DisplayAlertAsync("警告", "數值區間的最大值必須大於最小值，請重新輸入", "OK");
                                            }

                                        }
                                        else
                                        {
                                            // Only one bound was given, so there is nothing to
                                            // compare and the fetch runs directly.
                                            string combinStartTime = "";

                                            var day0 = StartDate;
                                            day0 = Convert.ToDateTime(day0.ToString());
                                            combinStartTime = day0.ToString("dd MMM yyyy", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) + " " + StartTime.ToString();
                                            string combinEndTime = "";

                                            var day1 = EndDate;
                                            day1 = Convert.ToDateTime(day1.ToString());
                                            combinEndTime = day1.ToString("dd MMM yyyy", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) + " " + EndTime.ToString();
                                            IsSetting = false;
                                            IsRunning1 = true;
                                            IsRunning2 = false;
                                            await RefreshDataAsyncAsync3(SelectedItem, combinStartTime, combinEndTime);
                                            IsRunning2 = true;
                                            IsRunning1 = false;
                                        }

                                    }
                                    else
                                    {
                                        // Shown when a given bound does not parse as a number.
                                        await dialogService.DisplayAlertAsync("警告", "數值區間的最小值和最大值必須為數值，請重新輸入", "OK");
                                    }
                                }

                            }

                            // Second block: the numeric-interval pair is empty and at least one
                            // box-select bound is given.
                            if (EnterMinimum == "" && EnterMaximum == "")
                            {
                                if (SelectMinimum != "" || SelectMaximum != "")
                                {
                                    // Same accepted shapes as the numeric-interval check: both
                                    // numeric, or one numeric with the other empty.
                                    if (((double.TryParse(SelectMinimum, out _) && double.TryParse(SelectMaximum, out _)) || ((double.TryParse(SelectMinimum, out _) && SelectMaximum == "")) || ((SelectMinimum == "" && double.TryParse(SelectMaximum, out _))) || ((SelectMinimum == "" && SelectMaximum == ""))))
                                    {
                                        /// data/time and pi web api 

                                        if (SelectMinimum != "" && SelectMaximum != "")
                                        {
                                            // Strict comparison again, so equal box-select bounds
                                            // are rejected.
                                            if (Convert.ToDouble(SelectMinimum) < Convert.ToDouble(SelectMaximum))
                                            {
                                                string combinStartTime = "";

                                                var day0 = StartDate;
                                                day0 = Convert.ToDateTime(day0.ToString());
                                                combinStartTime = day0.ToString("dd MMM yyyy", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) + " " + StartTime.ToString();
                                                string combinEndTime = "";

                                                var day1 = EndDate;
                                                day1 = Convert.ToDateTime(day1.ToString());
                                                combinEndTime = day1.ToString("dd MMM yyyy", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) + " " + EndTime.ToString();
                                                IsSetting = false;
                                                IsRunning1 = true;
                                                IsRunning2 = false;
                                                // RefreshDataAsyncAsync3 reads SelectMinimum and
                                                // SelectMaximum itself to place the strip lines, so
                                                // they still need to hold the validated text when it
                                                // finishes.
                                                await RefreshDataAsyncAsync3(SelectedItem, combinStartTime, combinEndTime);
                                                IsRunning2 = true;
                                                IsRunning1 = false;
                                            }
                                            else
                                            {
                                                await dialogService.DisplayAlertAsync("警告", "數值框選範圍的最大值必須大於最小值，請重新輸入", "OK");
                                            }

                                        }
                                        else
                                        {
                                            string combinStartTime = "";

                                            var day0 = StartDate;
                                            day0 = Convert.ToDateTime(day0.ToString());
                                            combinStartTime = day0.ToString("dd MMM yyyy", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) + " " + StartTime.ToString();
                                            string combinEndTime = "";

                                            var day1 = EndDate;
                                            day1 = Convert.ToDateTime(day1.ToString());
                                            combinEndTime = day1.ToString("dd MMM yyyy", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) + " " + EndTime.ToString();
                                            IsSetting = false;
                                            IsRunning1 = true;
                                            IsRunning2 = false;
                                            await RefreshDataAsyncAsync3(SelectedItem, combinStartTime, combinEndTime);
                                            IsRunning2 = true;
                                            IsRunning1 = false;
                                        }

                                    }
                                    else
                                    {
                                        await dialogService.DisplayAlertAsync("警告", "數值框選範圍的最小值和最大值必須為數值，請重新輸入", "OK");
                                    }

                                }
                            }
                            // Third block: nothing is entered in either pair, so the chosen range
                            // loads with the default band.
                            if (EnterMinimum == "" && EnterMaximum == "" && SelectMinimum == "" && SelectMaximum == "")
                            {
                                StripLineStart = -3000000.0;
                                StripLineEnd = 3000000.0;
                                string combinStartTime = "";

                                var day0 = StartDate;
                                day0 = Convert.ToDateTime(day0.ToString());
                                combinStartTime = day0.ToString("dd MMM yyyy", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) + " " + StartTime.ToString();
                                string combinEndTime = "";

                                var day1 = EndDate;
                                day1 = Convert.ToDateTime(day1.ToString());
                                combinEndTime = day1.ToString("dd MMM yyyy", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) + " " + EndTime.ToString();
                                IsSetting = false;
                                IsRunning1 = true;
                                IsRunning2 = false;
                                await RefreshDataAsyncAsync3(SelectedItem, combinStartTime, combinEndTime);
                                IsRunning2 = true;
                                IsRunning1 = false;
                            }

                            // Fourth block: both pairs hold input, so the command only warns and
                            // fetches nothing.
                            if ((EnterMinimum != "" || EnterMaximum != "") && (SelectMinimum != "" || SelectMaximum != ""))
                            {
                                await dialogService.DisplayAlertAsync("警告", "數值區間和數值框選範圍，必須只能挑一個項目輸入，請修改和重新輸入", "OK");
                            }

                        }
                        else
                        {
                            // Reached when EndDate is not before the current moment.
                            await dialogService.DisplayAlertAsync("警告", "開始時間或結束時間不能大於現在時間，請重新輸入", "OK");
                        }

                    }
                    else if (DateTime.Compare(StartDate, EndDate) == 0)
                    {
                        // Same day: each TimeSpan's hh:mm:ss text is parsed as today's date at
                        // that time, so only the times of day are compared. For 08:00:00 and
                        // 17:30:00 the start is earlier and the checks go on. Equal times are
                        // rejected below.
                        if (DateTime.Compare(Convert.ToDateTime(StartTime.ToString()), Convert.ToDateTime(EndTime.ToString())) < 0)
                        {
                            // Check for valid dates and valid time
                            if (DateTime.Compare(EndDate, DateTime.Now) < 0)
                            {
                                // From here the four blocks repeat the multi-day branch unchanged;
                                // only the preceding time check differs.
                                if (EnterMinimum != "" || EnterMaximum != "")
                                {
                                    if (SelectMinimum == "" && SelectMaximum == "")
                                    {
                                        StripLineStart = -3000000.0;
                                        StripLineEnd = 3000000.0;
                                        if (((double.TryParse(EnterMinimum, out _) && double.TryParse(EnterMaximum, out _)) || ((double.TryParse(EnterMinimum, out _) && EnterMaximum == "")) || ((EnterMinimum == "" && double.TryParse(EnterMaximum, out _))) || ((EnterMinimum == "" && EnterMaximum == ""))))
                                        {
                                            /// data/time and pi web api 
                                            if (EnterMinimum != "" && EnterMaximum != "")
                                            {
                                                if (Convert.ToDouble(EnterMinimum) < Convert.ToDouble(EnterMaximum))
                                                {
                                                    string combinStartTime = "";

                                                    var day0 = StartDate;
                                                    day0 = Convert.ToDateTime(day0.ToString());
                                                    combinStartTime = day0.ToString("dd MMM yyyy", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) + " " + StartTime.ToString();
                                                    string combinEndTime = "";

                                                    var day1 = EndDate;
                                                    day1 = Convert.ToDateTime(day1.ToString());
                                                    combinEndTime = day1.ToString("dd MMM yyyy", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) + " " + EndTime.ToString();
                                                    IsSetting = false;
                                                    IsRunning1 = true;
                                                    IsRunning2 = false;
                                                    await RefreshDataAsyncAsync3(SelectedItem, combinStartTime, combinEndTime);
                                                    IsRunning2 = true;
                                                    IsRunning1 = false;
                                                }
                                                else
                                                {
                                                    await dialogService.DisplayAlertAsync("警告", "數值區間的最大值必須大於最小值，請重新輸入", "OK");
                                                }

                                            }
                                            else
                                            {
                                                string combinStartTime = "";

                                                var day0 = StartDate;
                                                day0 = Convert.ToDateTime(day0.ToString());
                                                combinStartTime = day0.ToString("dd MMM yyyy", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) + " " + StartTime.ToString();
                                                string combinEndTime = "";

                                                var day1 = EndDate;
                                                day1 = Convert.ToDateTime(day1.ToString());
                                                combinEndTime = day1.ToString("dd MMM yyyy", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) + " " + EndTime.ToString();
                                                IsSetting = false;
                                                IsRunning1 = true;
                                                IsRunning2 = false;
                                                await RefreshDataAsyncAsync3(SelectedItem, combinStartTime, combinEndTime);
                                                IsRunning2 = true;
                                                IsRunning1 = false;
                                            }

                                        }
                                        else
                                        {
                                            await dialogService.DisplayAlertAsync("警告", "數值區間的最小值和最大值必須為數值，請重新輸入", "OK");
                                        }
                                    }
                                }

                                if (EnterMinimum == "" && EnterMaximum == "")
                                {
                                    if (SelectMinimum != "" || SelectMaximum != "")
                                    {
                                        if (((double.TryParse(SelectMinimum, out _) && double.TryParse(SelectMaximum, out _)) || ((double.TryParse(SelectMinimum, out _) && SelectMaximum == "")) || ((SelectMinimum == "" && double.TryParse(SelectMaximum, out _))) || ((SelectMinimum == "" && SelectMaximum == ""))))
                                        {
                                            /// data/time and pi web api 

                                            if (SelectMinimum != "" && SelectMaximum != "")
                                            {
                                                if (Convert.ToDouble(SelectMinimum) < Convert.ToDouble(SelectMaximum))
                                                {
                                                    string combinStartTime = "";

                                                    var day0 = StartDate;
                                                    day0 = Convert.ToDateTime(day0.ToString());
                                                    combinStartTime = day0.ToString("dd MMM yyyy", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) + " " + StartTime.ToString();
                                                    string combinEndTime = "";

                                                    var day1 = EndDate;
                                                    day1 = Convert.ToDateTime(day1.ToString());
                                                    combinEndTime = day1.ToString("dd MMM yyyy", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) + " " + EndTime.ToString();
                                                    IsSetting = false;
                                                    IsRunning1 = true;
                                                    IsRunning2 = false;
                                                    await RefreshDataAsyncAsync3(SelectedItem, combinStartTime, combinEndTime);
                                                    IsRunning2 = true;
                                                    IsRunning1 = false;
                                                }
                                                else
                                                {
                                                    await dialogService.DisplayAlertAsync("警告", "數值框選範圍的最大值必須大於最小值，請重新輸入", "OK");
                                                }

                                            }
                                            else
                                            {
                                                string combinStartTime = "";

                                                var day0 = StartDate;
                                                day0 = Convert.ToDateTime(day0.ToString());
                                                combinStartTime = day0.ToString("dd MMM yyyy", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) + " " + StartTime.ToString();
                                                string combinEndTime = "";

                                                var day1 = EndDate;
                                                day1 = Convert.ToDateTime(day1.ToString());
                                                combinEndTime = day1.ToString("dd MMM yyyy", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) + " " + EndTime.ToString();
                                                IsSetting = false;
                                                IsRunning1 = true;
                                                IsRunning2 = false;
                                                await RefreshDataAsyncAsync3(SelectedItem, combinStartTime, combinEndTime);
                                                IsRunning2 = true;
                                                IsRunning1 = false;
                                            }

                                        }
                                        else
                                        {
                                            await dialogService.DisplayAlertAsync("警告", "數值框選範圍的最小值和最大值必須為數值，請重新輸入", "OK");
                                        }

                                    }
                                }
                                if (EnterMinimum == "" && EnterMaximum == "" && SelectMinimum == "" && SelectMaximum == "")
                                {
                                    StripLineStart = -3000000.0;
                                    StripLineEnd = 3000000.0;
                                    string combinStartTime = "";

                                    var day0 = StartDate;
                                    day0 = Convert.ToDateTime(day0.ToString());
                                    combinStartTime = day0.ToString("dd MMM yyyy", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) + " " + StartTime.ToString();
                                    string combinEndTime = "";

                                    var day1 = EndDate;
                                    day1 = Convert.ToDateTime(day1.ToString());
                                    combinEndTime = day1.ToString("dd MMM yyyy", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) + " " + EndTime.ToString();
                                    IsSetting = false;
                                    IsRunning1 = true;
                                    IsRunning2 = false;
                                    await RefreshDataAsyncAsync3(SelectedItem, combinStartTime, combinEndTime);
                                    IsRunning2 = true;
                                    IsRunning1 = false;
                                }

                                if ((EnterMinimum != "" || EnterMaximum != "") && (SelectMinimum != "" || SelectMaximum != ""))
                                {
                                    await dialogService.DisplayAlertAsync("警告", "數值區間和數值框選範圍，必須只能挑一個項目輸入，請修改和重新輸入", "OK");
                                }
                            }
                            else
                            {
                                await dialogService.DisplayAlertAsync("警告", "開始時間或結束時間不能大於現在時間，請重新輸入", "OK");
                            }

                        }
                        else
                        {
                            // Same day, with StartTime at or after EndTime.
                            await dialogService.DisplayAlertAsync("警告", "開始時間不能大於或等於結束時間，請重新輸入", "OK");
                        }

                    }
                    else
                    {
                        // StartDate is later than EndDate.
                        await dialogService.DisplayAlertAsync("警告", "開始時間不能大於或等於結束時間，請重新輸入", "OK");
                    }
                } catch (Exception) { throw; }
            });

        }

        /// <summary>
        /// Required by INavigationAware; nothing is needed when leaving the page.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {

        }

        /// <summary>
        /// Reads the item passed under the "SelectedItem" key and starts the opening load for it.
        /// </summary>
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            /// 進入數據趨勢
            SelectedItem = parameters.GetValue<LinkValue>("SelectedItem");

            // The task is not awaited, so navigation completes while the request runs and Data
            // fills in afterwards.
            RefreshDataAsyncAsync2(SelectedItem);
        }

        /// <summary>
        /// Opening load. It fetches the item's recent recorded values and appends one LinkValue2
        /// per item to Data. It then derives Minimum and Maximum from every point Data holds and
        /// resets the strip-line band.
        /// </summary>
        private async Task RefreshDataAsyncAsync2(LinkValue SelectedItem)
        {
            IsRunning1 = true;
            // A new client for each load, disposed when the using block ends.
            using (var client = new HttpClient())
            {
                IsRunning1 = true;
                IsRunning2 = false;
                IsVisible = false;
                try
                {
                    // Asks for at most 2000 recorded values over the relative window *-7H to *,
                    // with the item's WebID in the path.
                    var request1 = "https://piserver.example/piwebapi/streams/" + SelectedItem.WebID + "/recorded?startTime=*-7H&endTime=*&maxCount=2000 ";

                    // Basic authorization goes on this client's default headers, so it applies to
                    // the single request below.
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", "BASE64_CREDENTIALS_PLACEHOLDER");
                    var response1 = await client.GetAsync(request1);
                    // A non-success status throws HttpRequestException, which the handler below
                    // catches, so all point building is skipped and Data keeps whatever it held.
                    response1.EnsureSuccessStatusCode();
                    // The body must be an object with an Items array. Its text is kept in Jarr1
                    // and then deserialized into the item list.
                    JObject job = JObject.Parse(await response1.Content.ReadAsStringAsync());
                    Jarr1 = job["Items"].ToString();

                    JsonDataCollection = JsonConvert.DeserializeObject<List<Item>>(Jarr1);
                    // An empty result still adds one point, with time "0" and value 0. On a fresh
                    // page, Minimum and Maximum then both become 0.
                    if (JsonDataCollection.Count == 0)
                    {
                        LinkValue2 linkVa = new LinkValue2();
                        linkVa.TimeStamp = "0";
                        linkVa.Value = 0.0;
                        Data.Add(linkVa);
                    }
                    else {
                        for (int i = 0; i < JsonDataCollection.Count; i++)
                        {
                            // A numeric Value is used directly; anything else is read as an
                            // ItemValue with a Name and its own Value.
                            if(JsonDataCollection[i].Value.GetType() == typeof(double))
                            {
                                LinkValue2 linkVa = new LinkValue2();
                                // Parses the item's timestamp and keeps only month, day and time.
                                // The "/" in the format takes the current culture's date
                                // separator.
                                linkVa.TimeStamp = DateTime.Parse(JsonDataCollection[i].Timestamp).ToString("MM/dd HH:mm:ss"); //時間從開始到結束
                                // Rounds to three decimals by going through text: 12.34567 becomes
                                // "12.346", then 12.346.
                                linkVa.Value = Convert.ToDouble(Convert.ToDouble(JsonDataCollection[i].Value).ToString("0.000")); // 把圖有值的全部紀錄下來
                                Data.Add(linkVa);
                            }
                            else
                            {
                                ItemValue itemValue = JsonConvert.DeserializeObject<ItemValue>(JsonDataCollection[i].Value.ToString());
                                // A Value whose Name matches one of these fifteen status words,
                                // compared case-sensitively, is plotted as 0.
                                if (itemValue.Name == "Bad" || itemValue.Name == "Scan Off" || itemValue.Name == "Configure" || itemValue.Name == "No Data" || itemValue.Name == "I/O Timeout" || itemValue.Name == "Failed" || itemValue.Name == "Error" || itemValue.Name == "Intf Shut" || itemValue.Name == "snapfix" || itemValue.Name == "Pt Created" || itemValue.Name == "Not Connect" || itemValue.Name == "Arc Off-line" || itemValue.Name == "Comm Fail" || itemValue.Name == "Bad Input" || itemValue.Name == "No Result")
                                {
                                    LinkValue2 linkVa = new LinkValue2();
                                    linkVa.TimeStamp = DateTime.Parse(JsonDataCollection[i].Timestamp).ToString("MM/dd HH:mm:ss"); 
                                    linkVa.Value = 0.0;
                                    Data.Add(linkVa);
                                }
                                else
                                {
                                    LinkValue2 linkVa = new LinkValue2();
                                    linkVa.TimeStamp = DateTime.Parse(JsonDataCollection[i].Timestamp).ToString("MM/dd HH:mm:ss");
                                    // Any other named Value is rounded to a whole number, so 7.46
                                    // becomes "7" and then 7. The range load keeps one decimal
                                    // instead.
                                    linkVa.Value = Convert.ToDouble(Convert.ToDouble(itemValue.Value).ToString("0"));
                                    Data.Add(linkVa);
                                }
                            }
                        }
                    }
                }
                catch (HttpRequestException httpRequestException)
                {


                }
            }

            // Copies every value in Data, including points that were there before this load, so
            // Min and Max scan all of them.
            double[] arr = new double[Data.Count];
            for (int i = 0; i < Data.Count; i++)
            {

                arr[i] = Data[i].Value;
            }

            // With no points, as after a failed first request, Minimum and Maximum keep their
            // previous values.
            if (arr.Length > 0)
            {
                Minimum = arr.Min();
                Maximum = arr.Max();
            }
            StripLineStart = -3000000.0;
            StripLineEnd = 3000000.0;
            // Ends the busy state whether the request succeeded or its HttpRequestException was
            // caught above.
            IsRunning2 = true;
            IsRunning1 = false;

        }


        /// <summary>
        /// Range load. It fetches recorded values between the two composed time strings and
        /// replaces Data's contents with one LinkValue2 per item, using the same conversions as the
        /// opening load. It then recomputes Minimum and Maximum and places the strip lines from the
        /// box-select inputs.
        /// </summary>
        private async Task RefreshDataAsyncAsync3(LinkValue SelectedItem, string StartCombinTime, string EndCombinTime)
        {
            using (var client = new HttpClient())
            {
                try
                {
                    // The time strings go into the query exactly as composed, and no maxCount is
                    // sent.
                    var request1 = "https://piserver.example/piwebapi/streams/" + SelectedItem.WebID + "/recorded?startTime="+ StartCombinTime + "&endTime="+ EndCombinTime;
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", "BASE64_CREDENTIALS_PLACEHOLDER");
                    var response1 = await client.GetAsync(request1);
                    response1.EnsureSuccessStatusCode();
                    JObject job = JObject.Parse(await response1.Content.ReadAsStringAsync());
                    Jarr1 = job["Items"].ToString();

                    JsonDataCollection = JsonConvert.DeserializeObject<List<Item>>(Jarr1);

                    // Clearing happens only after the response has parsed, so a failed request
                    // leaves the previous points on the chart. An empty Items array leaves Data
                    // empty, with no placeholder point.
                    Data.Clear();
                    for (int i = 0; i < JsonDataCollection.Count; i++)
                    {
                        if (JsonDataCollection[i].Value.GetType() == typeof(double))
                        {
                            LinkValue2 linkVa = new LinkValue2();
                            linkVa.TimeStamp = DateTime.Parse(JsonDataCollection[i].Timestamp).ToString("MM/dd HH:mm:ss"); //時間從開始到結束
                            linkVa.Value = Convert.ToDouble(Convert.ToDouble(JsonDataCollection[i].Value).ToString("0.000")); // 把圖有值的全部紀錄下來
                            Data.Add(linkVa);
                        }
                        else
                        {
                            ItemValue itemValue = JsonConvert.DeserializeObject<ItemValue>(JsonDataCollection[i].Value.ToString());
                            // Same fifteen status words as the opening load, again plotted as 0.
                            if (itemValue.Name == "Bad" || itemValue.Name == "Scan Off" || itemValue.Name == "Configure" || itemValue.Name == "No Data" || itemValue.Name == "I/O Timeout" || itemValue.Name == "Failed" || itemValue.Name == "Error" || itemValue.Name == "Intf Shut" || itemValue.Name == "snapfix" || itemValue.Name == "Pt Created" || itemValue.Name == "Not Connect" || itemValue.Name == "Arc Off-line" || itemValue.Name == "Comm Fail" || itemValue.Name == "Bad Input" || itemValue.Name == "No Result")
                            {
                                LinkValue2 linkVa = new LinkValue2();
                                linkVa.TimeStamp = DateTime.Parse(JsonDataCollection[i].Timestamp).ToString("MM/dd HH:mm:ss");
                                linkVa.Value = 0.0;
                                Data.Add(linkVa);
                            }
                            else
                            {
                                LinkValue2 linkVa = new LinkValue2();
                                linkVa.TimeStamp = DateTime.Parse(JsonDataCollection[i].Timestamp).ToString("MM/dd HH:mm:ss");
                                // Rounds to one decimal: 7.46 becomes "7.5", then 7.5.
                                linkVa.Value = Convert.ToDouble(Convert.ToDouble(itemValue.Value).ToString("0.0"));
                                Data.Add(linkVa);
                            }
                        }
                    }
                }
                catch (HttpRequestException httpRequestException)
                {


                }
            }

            // Same axis calculation as the opening load.
            double[] arr = new double[Data.Count];
            for (int i = 0; i < Data.Count; i++)
            {

                arr[i] = Data[i].Value;
            }
            // Minimum and Maximum span every point in Data.
            if (arr.Length > 0)
            {
                Minimum = arr.Min();
                Maximum = arr.Max();
            }
            // The box-select bounds that were entered draw the strip lines; an empty one keeps the
            // widest value, where no line shows.
            StripLineStart = SelectMinimum != "" ? Convert.ToDouble(SelectMinimum) : -3000000.0;
            StripLineEnd = SelectMaximum != "" ? Convert.ToDouble(SelectMaximum) : 3000000.0;
            // Restores the busy flags here as well; LoadCommand sets the same values again after
            // its await.
            IsRunning2 = true;
            IsRunning1 = false;
        }

        /// <summary>
        /// Empty; the page does its setup in OnNavigatedTo.
        /// </summary>
        public void OnNavigatingTo(INavigationParameters parameters)
        {

        }

        /// <summary>
        /// Returns the absolute difference between the two moments in seconds, as text. Raw ticks
        /// are used, so DateTimeKind plays no part. For example, 10:00:00 and 09:58:30 on the same
        /// day give "90", in either order.
        /// </summary>
        public static string ExecDateDiff(DateTime dateBegin, DateTime dateEnd)
        {
            TimeSpan ts1 = new TimeSpan(dateBegin.Ticks);
            TimeSpan ts2 = new TimeSpan(dateEnd.Ticks);
            TimeSpan ts3 = ts1.Subtract(ts2).Duration();
            // TotalSeconds is a double, so a gap that includes a fraction of a second prints with
            // decimals in the current culture's number format.
            return ts3.TotalSeconds.ToString();
        }
    }

}
