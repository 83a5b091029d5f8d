/*
 * Shows a paged list of alert messages. LoadDataAsync fetches a window of records through the
 * message manager, and RefreshData appends each one to AlertPickerItems as an AlertPickerItem.
 * Commands mark messages read, open the search-condition page or open a historical trend page. The
 * BeginIndex/EndIndex window spans PageSize entries, and because loading only appends, callers
 * reset the window and clear the list before a fresh query. NeedLoadingMore stays false during
 * navigation and loads, which gates LoadMoreItemsCommand, and FirstTimeQuery picks a query without
 * dates until conditions come back from the condition page.
 */
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using PropertyChanged;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using XFLib.Models;
using XFLib.Services;
using Newtonsoft.Json;
using lanlaLor.Models;
using lanlaLor.Helpers;

namespace lanlaLor.ViewModels
{
    /// <summary>
    /// The attribute marks the class for the PropertyChanged weaver's change notification, and each
    /// hand-written setter below skips the store when the new value equals the stored one.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class AlertMessagePageViewModel : INotifyPropertyChanged, INavigationAware, INavigatedAware
    {
        /// <summary>
        /// Bound list of shown alerts. Every load appends to it, while PullToRefresh and a return
        /// with new conditions clear it first, and SetMessageRead finds items here by ID.
        /// </summary>
        private ObservableCollection<AlertPickerItem> alertPickerItems =
            new ObservableCollection<AlertPickerItem>();

        public ObservableCollection<AlertPickerItem> AlertPickerItems
        {
            get { return alertPickerItems; }
            set
            {
                if (Equals(AlertPickerItems, value))
                {
                    return;
                }

                alertPickerItems = value;
            }
        }

        /// <summary>
        /// Scratch slot for the item RefreshData is building; after a load it holds the last item
        /// added.
        /// </summary>
        private AlertPickerItem alertPickerItem;
        private readonly INavigationService _navigationService;
        private readonly MsgRecordGetManager msgRecordGetManager;
        private readonly LoginManager loginManager;
        private readonly IPageDialogService dialogService;
        private readonly MsgRecordReadBatchManager msgRecordReadBatchManager;
        private readonly SystemStateManager systemStateManager;
        private readonly IEventAggregator eventAggregator;
        private readonly LoginStatusManager loginStatusManager;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Stays true until the condition page returns settings, and while it is true LoadDataAsync
        /// sends the query type that carries no BeginDate or EndDate.
        /// </summary>
        private bool firstTimeQuery = true;
        public bool FirstTimeQuery
        {
            get { return firstTimeQuery; }
            set
            {
                if (firstTimeQuery == value)
                {
                    return;
                }

                firstTimeQuery = value;
            }
        }

        private DateTime beginDate;
        public DateTime BeginDate
        {
            get { return beginDate; }
            set
            {
                if (DateTime.Equals(beginDate, value))
                {
                    return;
                }

                beginDate = value;
            }
        }

        private DateTime endDate;
        public DateTime EndDate
        {
            get { return endDate; }
            set
            {
                if (DateTime.Equals(endDate, value))
                {
                    return;
                }

                endDate = value;
            }
        }

        /// <summary>
        /// BeginIndex and EndIndex are sent as StartIdx and EndIdx and move together by PageSize,
        /// so with PageSize 20 the window goes from 0/20 to 20/40.
        /// </summary>
        private int beginIndex;
        public int BeginIndex
        {
            get { return beginIndex; }
            set
            {
                if (beginIndex == value)
                {
                    return;
                }

                beginIndex = value;
            }
        }

        private int endIndex;
        public int EndIndex
        {
            get { return endIndex; }
            set
            {
                if (endIndex == value)
                {
                    return;
                }

                endIndex = value;
            }
        }

        private int pageSize;
        public int PageSize
        {
            get { return pageSize; }
            set
            {
                if (pageSize == value)
                {
                    return;
                }

                pageSize = value;
            }
        }

        /// <summary>
        /// Starts empty and changes only to the Keyword returned from the condition page; both
        /// query types send it.
        /// </summary>
        private string keyword = "";
        public string Keyword
        {
            get { return keyword; }
            set
            {
                if (string.Equals(keyword, value, StringComparison.Ordinal))
                {
                    return;
                }

                keyword = value;
            }
        }

        private DelegateCommand loadMoreItemsCommand;
        public DelegateCommand LoadMoreItemsCommand
        {
            get { return loadMoreItemsCommand; }
            set
            {
                if (Equals(loadMoreItemsCommand, value))
                {
                    return;
                }

                loadMoreItemsCommand = value;
            }
        }

        private DelegateCommand setAllReadCommand;
        public DelegateCommand SetAllReadCommand
        {
            get { return setAllReadCommand; }
            set
            {
                if (Equals(setAllReadCommand, value))
                {
                    return;
                }

                setAllReadCommand = value;
            }
        }

        private DelegateCommand settingCommand;
        public DelegateCommand SettingCommand
        {
            get { return settingCommand; }
            set
            {
                if (Equals(settingCommand, value))
                {
                    return;
                }

                settingCommand = value;
            }
        }

        private DelegateCommand itemTapCommand;
        public DelegateCommand ItemTapCommand
        {
            get { return itemTapCommand; }
            set
            {
                if (Equals(itemTapCommand, value))
                {
                    return;
                }

                itemTapCommand = value;
            }
        }

        private DelegateCommand<AlertPickerItem> showAlertTrendCommand;
        public DelegateCommand<AlertPickerItem> ShowAlertTrendCommand
        {
            get { return showAlertTrendCommand; }
            set
            {
                if (Equals(ShowAlertTrendCommand, value))
                {
                    return;
                }

                showAlertTrendCommand = value;
            }
        }

        private ManagerResult managerResult;

        public AlertMessagePageViewModel(INavigationService navigationService, MsgRecordGetManager msgRecordGetManager, LoginManager loginManager,
            IPageDialogService dialogService, MsgRecordReadBatchManager msgRecordReadBatchManager, SystemStateManager systemStateManager,
            IEventAggregator eventAggregator, LoginStatusManager loginStatusManager)
        {
            _navigationService = navigationService;
            this.msgRecordGetManager = msgRecordGetManager;
            this.loginManager = loginManager;
            this.dialogService = dialogService;
            this.msgRecordReadBatchManager = msgRecordReadBatchManager;
            this.systemStateManager = systemStateManager;
            this.eventAggregator = eventAggregator;
            this.loginStatusManager = loginStatusManager;
            // Sets the default window and the last-seven-days range before any command can read
            // them.
            SearchConditionReset();
            // Collects the IDs of every listed item not yet read into one batch request and counts
            // them. When none are unread, no request is sent and the shared unread total is left
            // alone.
            SetAllReadCommand = new DelegateCommand(async () =>
            {
                int totalUnread = 0;
                MsgRecordReadBatchQueryString msgRecordReadBatchQueryString = new MsgRecordReadBatchQueryString();
                foreach (var item in AlertPickerItems)
                {
                    if (item.IsReaded == false)
                    {
                        msgRecordReadBatchQueryString.MsgIds.Add(item.ID);
                        totalUnread += 1;
                    }
                }
                if (totalUnread > 0)
                {
                    await SetMessageRead(msgRecordReadBatchQueryString);
                    // The shared unread count drops by the batch size; three unread items pass -3.
                    await SystemStateManagerHelper.UpdateUnreadMsgCountAsync(systemStateManager, totalUnread * -1, eventAggregator);
                }
            });

            // Hands the current paging, date and keyword values to the condition page, which
            // returns them under the same key; OnNavigatedTo then reapplies them.
            SettingCommand = new DelegateCommand(async () =>
            {
                var navigationParameters = new NavigationParameters();
                AlertMessageSettingPara alertMessageSettingPara = new AlertMessageSettingPara()
                {
                    PageSize = this.PageSize,
                    BeginDate = this.BeginDate,
                    BeginIndex = this.BeginIndex,
                    EndDate = this.EndDate,
                    EndIndex = this.EndIndex,
                    Keyword = this.Keyword
                };
                navigationParameters.Add("AlertMessageSettingPara", alertMessageSettingPara);
                await _navigationService.NavigateAsync("AlertConditionPage", navigationParameters);
            });

            // Marks the tapped item read if needed and checks the login state. It then builds a
            // HistoricaltrendQuery from the item's tag and plant, or from its message text, and
            // opens the trend page with it.
            ShowAlertTrendCommand = new DelegateCommand<AlertPickerItem>(async (x) =>
            {
                if (x.IsReaded == false)
                {
                    MsgRecordReadBatchQueryString msgRecordReadBatchQueryString = new MsgRecordReadBatchQueryString();
                    msgRecordReadBatchQueryString.MsgIds.Add(x.ID);
                    await SetMessageRead(msgRecordReadBatchQueryString);
                    await SystemStateManagerHelper.UpdateUnreadMsgCountAsync(systemStateManager, -1, eventAggregator);
                }
                // When the helper returns true, the user is told to log in again and the app
                // navigates to the absolute LoginPage route, so no trend query is built.
                if (await LoginStatusHelper.CheckLoginStatusAsync(loginManager, loginStatusManager, dialogService, eventAggregator, systemStateManager))
                {
                    await dialogService.DisplayAlertAsync("通知", "請重新進行登入作業", "確定");
                    await navigationService.NavigateAsync("/LoginPage");
                    return;
                }
                try
                {
                    HistoricaltrendQuery historicaltrendQuery = new HistoricaltrendQuery();
                    // Datetime is expected in the yyyy-MM-dd HH:mm:ss form that RefreshData
                    // writes, so fixed offsets 0, 5, 8, 11, 14 and 17 pick out the six fields. A
                    // shorter string makes Substring throw, and the catch below ends the command.
                    string tempDatetime = x.Datetime;
                    int tempYear = Convert.ToInt32(tempDatetime.Substring(0, 4));
                    int tempMonth = Convert.ToInt32(tempDatetime.Substring(5, 2));
                    int tempDay = Convert.ToInt32(tempDatetime.Substring(8, 2));
                    int tempHour = Convert.ToInt32(tempDatetime.Substring(11, 2));
                    int tempMinute = Convert.ToInt32(tempDatetime.Substring(14, 2));
                    int tempSecond = Convert.ToInt32(tempDatetime.Substring(17, 2));
                    DateTime tempDateTime = new DateTime(tempYear, tempMonth, tempDay, tempHour, tempMinute, tempSecond);
                    // With both PITag and Plant set, Plant must contain RTPMS (case-sensitive) or
                    // the command stops without navigating. Each comma-separated tag becomes one
                    // node on that plant, sampled every 10 minutes over timeLength.
                    if (!string.IsNullOrEmpty(x.PITag) && !string.IsNullOrEmpty(x.Plant) )
                    {
                        if (!x.Plant.Contains("RTPMS") )
                        {
                            return;
                        }
                        historicaltrendQuery = new HistoricaltrendQuery()
                        {
                            QueryDate = tempDateTime.Date,
                            QueryTime = new TimeSpan(tempDateTime.Hour, tempDateTime.Minute, tempDateTime.Second),
                            TimeLength = timeLength,
                            Interval = 10,
                            Unit = "m",
                            QueryNodes = new List<QueryNodeRecord>()
                        };
                        string[] strArr = x.PITag.Split(',');
                        foreach (var key in strArr)
                        {
                            historicaltrendQuery.QueryNodes.Add(new QueryNodeRecord()
                            {
                                Tag = key,
                                Factory = x.Plant
                            });
                        }
                    }
                    // This branch and the one above exclude each other: it runs only when PITag or
                    // Plant is empty, and it reads the tag from the message text instead.
                    if (string.IsNullOrEmpty(x.PITag) || string.IsNullOrEmpty(x.Plant))
                    {
                        HistoricaltrendQuery returnValue = new HistoricaltrendQuery();
                        int tempIndex = x.Message.IndexOf(':');
                        int tempSplitIndex = x.Message.IndexOf('=', tempIndex);
                        // The tag is the text between the first ':' and the next '=', so
                        // "Alarm:n12=5" gives "n12". With no ':' the search for '=' starts at -1
                        // and throws, which the catch absorbs.
                        string tagName = x.Message.Substring(tempIndex + 1, tempSplitIndex - tempIndex - 1);
                        // The tag's first letter, lower-cased, selects the plant code, so "n12"
                        // maps to "nbrtpms". Any letter outside the five cases ends the command
                        // without navigating.
                        string plantCode = tagName.Substring(0, 1).ToLower();
                        string tempPlantCode = "";
                        switch (plantCode)
                        {
                            case "j":
                                tempPlantCode = "jwrtpms";
                                break;
                            case "n":
                                tempPlantCode = "nbrtpms";
                                break;
                            case "m":
                                tempPlantCode = "mlrtpms";
                                break;
                            case "s":
                                tempPlantCode = "skrtpms";
                                break;
                            case "l":
                                tempPlantCode = "lyrtpms";
                                break;
                            default:
                                return;
                        }
                        // A single-node query built like the one above, but sampled every 4
                        // minutes.
                        historicaltrendQuery = new HistoricaltrendQuery()
                        {
                            QueryDate = tempDateTime.Date,
                            QueryTime = new TimeSpan(tempDateTime.Hour, tempDateTime.Minute, tempDateTime.Second),
                            TimeLength = timeLength,
                            Interval = 4,
                            Unit = "m",
                            QueryNodes = new List<QueryNodeRecord>()
                            {
                                new QueryNodeRecord()
                                {
                                    Tag = tagName,
                                    Factory = tempPlantCode
                                }
                            }
                        };
                    }
                    // Reaching this point means exactly one branch replaced historicaltrendQuery,
                    // so the page always gets a query built from the tapped item.
                    var navigationParameters = new NavigationParameters();
                    navigationParameters.Add("HistoricaltrendQuery", historicaltrendQuery);
                    await navigationService.NavigateAsync("HistoricaltrendPage", navigationParameters);

                }
                catch (Exception)
                {

                }
            });

            // Runs only while NeedLoadingMore is true and clears it for the duration, so triggers
            // that arrive during a load are ignored. The window then shifts forward by PageSize,
            // and the next page is appended to the list.
            LoadMoreItemsCommand = new DelegateCommand(async () =>
            {
                if (NeedLoadingMore == true)
                {
                    var alerts = AlertPickerItems;
                    NeedLoadingMore = false;
                    BeginIndex += PageSize;
                    EndIndex += PageSize;
                    await LoadDataAsync();
                    NeedLoadingMore = true;
                }
            });
        }
        /// <summary>
        /// Default conditions: the window runs from 0 to PageSize (20), and the range runs from
        /// local midnight seven days ago through 23:59:59 today.
        /// </summary>
        private void SearchConditionReset()
        {
            PageSize = 20;
            BeginIndex = 0;
            EndIndex = PageSize;
            DateTime tempDateTime = DateTime.Now;
            tempDateTime = tempDateTime.AddDays(-7);
            BeginDate = tempDateTime.Date + new TimeSpan(0, 0, 0);
            tempDateTime = DateTime.Now;
            EndDate = tempDateTime.Date + new TimeSpan(23, 59, 59);
        }

        /// <summary>
        /// Leaving the page stops load-more requests until OnNavigatedTo turns them back on.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            NeedLoadingMore = false;
        }

        /// <summary>
        /// On a new navigation it loads the first page with the current conditions. On a back
        /// navigation it applies settings from the condition page if they are present and otherwise
        /// keeps the list as it is. NeedLoadingMore comes back on only after any load has finished.
        /// </summary>
        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            NeedLoadingMore = false; 
            var mode = parameters.GetNavigationMode();
            if (mode == NavigationMode.New)
            {
                await LoadDataAsync();
            }
            else if (mode == NavigationMode.Back)
            {
                AlertMessageSettingPara alertMessageSettingPara = parameters.GetValue<AlertMessageSettingPara>("AlertMessageSettingPara");
                if (alertMessageSettingPara != null)
                {
                    FirstTimeQuery = false;
                    // Dates are widened to whole days, from midnight to 23:59:59. PageSize is kept
                    // and the window restarts at 0.
                    BeginDate = alertMessageSettingPara.BeginDate.Date + new TimeSpan(0, 0, 0); 
                    EndDate = alertMessageSettingPara.EndDate.Date + new TimeSpan(23, 59, 59);
                    Keyword = alertMessageSettingPara.Keyword;
                    BeginIndex = 0;
                    EndIndex = PageSize;
                    AlertPickerItems.Clear();
                    await LoadDataAsync();
                }
            }
            NeedLoadingMore = true;
        }

        /// <summary>
        /// Sends the batch with the token from the reloaded login and then marks matching list
        /// items read. On either error check it shows an alert and leaves the items unchanged.
        /// </summary>
        private async Task SetMessageRead(MsgRecordReadBatchQueryString msgRecordReadBatchQueryString)
        {

            using (UserDialogs.Instance.Loading("請稍後，查詢資料中...", null, null, true, MaskType.Black))
            {
                await loginManager.ReadFromFileAsync(false);
                msgRecordReadBatchQueryString.Token = loginManager.Items.Data.Token;
                string tempJSON = JsonConvert.SerializeObject(msgRecordReadBatchQueryString);
                ManagerResult managerResult = await msgRecordReadBatchManager.GetAsync(msgRecordReadBatchQueryString);
                if (!managerResult.Success)
                {
                    await dialogService.DisplayAlertAsync("發生錯誤1", managerResult.Message, "確定");
                    return;
                }
                // A null Items passes this check, because null does not equal false.
                if (msgRecordReadBatchManager.Items?.IsSuccessful == false)
                {
                    await dialogService.DisplayAlertAsync("發生錯誤2", msgRecordReadBatchManager.Items.ErrMsg.ToString(), "確定");
                    return;
                }
                foreach (var item in msgRecordReadBatchQueryString.MsgIds)
                {
                    // FirstOrDefault marks only the first item with a given ID, and IDs that are
                    // not in the list are skipped.
                    AlertPickerItem tempAlertPickerItem = AlertPickerItems.FirstOrDefault(x => x.ID == item);
                    if (tempAlertPickerItem != null)
                    {
                        tempAlertPickerItem.IsReaded = true;
                    }
                }
            }

        }

        /// <summary>
        /// Restarts from the first window and replaces the list contents with that page.
        /// </summary>
        public async Task PullToRefresh()
        {
            NeedLoadingMore = false;
            BeginIndex = 0;
            EndIndex = PageSize;
            AlertPickerItems.Clear();
            await LoadDataAsync();
            NeedLoadingMore = true;
        }

        /// <summary>
        /// Waits 100 ms, then keeps a loading mask up for the whole request. It reloads the stored
        /// login for its token and sends one of two query types. On success RefreshData appends the
        /// returned records; on failure an alert is shown and the list stays as it was.
        /// </summary>
        public async Task LoadDataAsync()
        {
            await Task.Delay(100);
            using (UserDialogs.Instance.Loading("請稍後，查詢資料中...", null, null, true, MaskType.Black))
            {
                await loginManager.ReadFromFileAsync(false);
                object jsonObject;
                // Once conditions are set, the request carries the date range; the first-time
                // query sends only the index window, keyword and token.
                if (!FirstTimeQuery)
                {
                    MsgRecordGetQueryString msgRecordGetQueryString = new MsgRecordGetQueryString()
                    {
                        SearchInfo = new Searchinfo()
                        {
                            BeginDate = BeginDate,
                            EndDate = EndDate,
                            StartIdx = BeginIndex,
                            EndIdx = EndIndex,
                            Keyword = Keyword
                        },
                        Token = loginManager.Items.Data.Token
                    };
                    jsonObject = msgRecordGetQueryString;
                    string jsonMsgRecordGetQueryString = JsonConvert.SerializeObject(msgRecordGetQueryString);
                }
                else
                {
                    MsgRecordFirstTimeGetQueryString msgRecordFirstTimeGetQueryString = new MsgRecordFirstTimeGetQueryString()
                    {
                        SearchInfo = new SearchinfoFirstTime()
                        {
                            StartIdx = BeginIndex,
                            EndIdx = EndIndex,
                            Keyword = Keyword
                        },
                        Token = loginManager.Items.Data.Token
                    };
                    jsonObject = msgRecordFirstTimeGetQueryString;
                    string jsonMsgRecordGetQueryString = JsonConvert.SerializeObject(msgRecordFirstTimeGetQueryString);
                }

                // jsonObject holds whichever query object was built above and is passed to the
                // manager as it is.
                ManagerResult managerResult = await msgRecordGetManager.GetAsync(jsonObject);
                if (!managerResult.Success)
                {
                    await dialogService.DisplayAlertAsync("發生錯誤1", managerResult.Message, "確定");
                    return;
                }
                // As in SetMessageRead, only an explicit false counts as failure here.
                if (msgRecordGetManager.Items?.IsSuccessful == false)
                {
                    await dialogService.DisplayAlertAsync("發生錯誤2", msgRecordGetManager.Items.ErrMsg.ToString(), "確定");
                    return;
                }
                RefreshData();
            }
        }
        public void OnNavigatingTo(INavigationParameters parameters)
        {

        }

        /// <summary>
        /// Defaults to false, so load-more does nothing until OnNavigatedTo or PullToRefresh sets
        /// it to true.
        /// </summary>
        public bool NeedLoadingMore
        {
            get { return needLoadingMore; }
            set
            {
                if (needLoadingMore == value)
                {
                    return;
                }
                needLoadingMore = value;
            }
        }
        private bool needLoadingMore;

        /// <summary>
        /// Length of the trend window in both query branches: 7 hours.
        /// </summary>
        TimeSpan timeLength = new TimeSpan(7, 0, 0);

        /// <summary>
        /// Converts each returned record and appends it; existing items stay, so successive page
        /// loads accumulate.
        /// </summary>
        private void RefreshData()
        {
            foreach (var item in msgRecordGetManager.Items.Data)
            {
                alertPickerItem = new AlertPickerItem()
                {
                    Datetime = item.TimeStamp.ToString(),
                    IsReaded = item.IsRead,
                    Message = item.MsgContent,
                    ID = item.MsgId,
                    PITag = item.PITag,
                    Plant = item.Plant
                };
                // TimeStamp is counted as seconds after the 1970 epoch start, so 3661 gives
                // 01:01:01 on that day. The result replaces the raw value set above and matches
                // the offsets ShowAlertTrendCommand parses.
                DateTime timestampDateTime = new DateTime(1970, 1, 1, 0, 0, 0);
                timestampDateTime = timestampDateTime.AddSeconds(item.TimeStamp);
                alertPickerItem.Datetime = timestampDateTime.ToString("yyyy-MM-dd HH:mm:ss");
                AlertPickerItems.Add(alertPickerItem);
            }
        }
    }
}
