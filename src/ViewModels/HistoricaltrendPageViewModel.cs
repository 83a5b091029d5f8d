/*
 * Drives a chart page that plots up to five PI tags as time series around a chosen centre moment.
 * On navigation it copies the incoming query and runs Init, which builds the unit list, fixes the
 * half-window length and may re-centre the window. ComputerDataNumber then turns the centre and
 * half length into begin and end bounds plus a row estimate, and LoadDataAsync fetches each tag's
 * type and interpolated values into a digital or float series slot. The query, the ten series
 * collections and TrendDataNode are shared state that every command rewrites, so Init must run
 * before any estimate or load.
 */
using PropertyChanged;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Syncfusion.SfChart.XForms;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using lanlaLor.Models;
using XFLib.Models;
using Acr.UserDialogs;

namespace lanlaLor.ViewModels
{
    /// <summary>
    /// Change notification comes from the PropertyChanged.Fody weaver, which adds raising code to
    /// the property setters; no setter here raises PropertyChanged itself, so new bindable
    /// properties need nothing extra.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class HistoricaltrendPageViewModel : INotifyPropertyChanged, INavigationAware
    {
        private readonly INavigationService _navigationService;
        private readonly IPageDialogService dialogService;
        /// <summary>
        /// Half of the query time length in seconds, set only by Init; ComputerDataNumber puts the
        /// window this far either side of the centre time, so Init must run before any estimate or
        /// load.
        /// </summary>
        private double QueryHalfSeconds = 0.0;
        /// <summary>
        /// Full query time length in seconds, kept by Init only so that QueryHalfSeconds can be
        /// derived from it.
        /// </summary>
        private double QuerySeconds = 0.0;
        /// <summary>
        /// Set by the view and invoked at the end of a load in which every node succeeded; the
        /// null-conditional call lets a load run when nothing is attached.
        /// </summary>
        public System.Action RemoveSeriesDelegate = null;

        public event PropertyChangedEventHandler PropertyChanged;
        #region digital
        /// <summary>
        /// Each node slot 1 to 5 owns a digital series and a float series; a load fills at most one
        /// of the pair and clears the other, and the collections are cleared and refilled in place
        /// so the chart bindings keep the same instances.
        /// </summary>
        ObservableCollection<ChartDataPoint> _DigitalData1 = new ObservableCollection<ChartDataPoint>();
        public ObservableCollection<ChartDataPoint> DigitalData1
        {
            get { return _DigitalData1; }
            set
            {
                var aValue = value;
                if (object.Equals(DigitalData1, aValue))
                {
                    return;
                }

                _DigitalData1 = aValue;
            }
        }

        ObservableCollection<ChartDataPoint> _Float32Data1 = new ObservableCollection<ChartDataPoint>();
        public ObservableCollection<ChartDataPoint> Float32Data1
        {
            get { return _Float32Data1; }
            set
            {
                var aValue = value;
                if (object.Equals(Float32Data1, aValue))
                {
                    return;
                }

                _Float32Data1 = aValue;
            }
        }

        ObservableCollection<ChartDataPoint> _DigitalData2 = new ObservableCollection<ChartDataPoint>();
        public ObservableCollection<ChartDataPoint> DigitalData2
        {
            get { return _DigitalData2; }
            set
            {
                var aValue = value;
                if (object.Equals(DigitalData2, aValue))
                {
                    return;
                }

                _DigitalData2 = aValue;
            }
        }

        ObservableCollection<ChartDataPoint> _Float32Data2 = new ObservableCollection<ChartDataPoint>();
        public ObservableCollection<ChartDataPoint> Float32Data2
        {
            get { return _Float32Data2; }
            set
            {
                var aValue = value;
                if (object.Equals(Float32Data2, aValue))
                {
                    return;
                }

                _Float32Data2 = aValue;
            }
        }


        ObservableCollection<ChartDataPoint> _DigitalData3 = new ObservableCollection<ChartDataPoint>();
        public ObservableCollection<ChartDataPoint> DigitalData3
        {
            get { return _DigitalData3; }
            set
            {
                var aValue = value;
                if (object.Equals(DigitalData3, aValue))
                {
                    return;
                }

                _DigitalData3 = aValue;
            }
        }

        ObservableCollection<ChartDataPoint> _Float32Data3 = new ObservableCollection<ChartDataPoint>();
        public ObservableCollection<ChartDataPoint> Float32Data3
        {
            get { return _Float32Data3; }
            set
            {
                var aValue = value;
                if (object.Equals(Float32Data3, aValue))
                {
                    return;
                }

                _Float32Data3 = aValue;
            }
        }

        ObservableCollection<ChartDataPoint> _DigitalData4 = new ObservableCollection<ChartDataPoint>();
        public ObservableCollection<ChartDataPoint> DigitalData4
        {
            get { return _DigitalData4; }
            set
            {
                var aValue = value;
                if (object.Equals(DigitalData4, aValue))
                {
                    return;
                }

                _DigitalData4 = aValue;
            }
        }

        ObservableCollection<ChartDataPoint> _Float32Data4 = new ObservableCollection<ChartDataPoint>();
        public ObservableCollection<ChartDataPoint> Float32Data4
        {
            get { return _Float32Data4; }
            set
            {
                var aValue = value;
                if (object.Equals(Float32Data4, aValue))
                {
                    return;
                }

                _Float32Data4 = aValue;
            }
        }

        ObservableCollection<ChartDataPoint> _DigitalData5 = new ObservableCollection<ChartDataPoint>();
        public ObservableCollection<ChartDataPoint> DigitalData5
        {
            get { return _DigitalData5; }
            set
            {
                var aValue = value;
                if (object.Equals(DigitalData5, aValue))
                {
                    return;
                }

                _DigitalData5 = aValue;
            }
        }

        ObservableCollection<ChartDataPoint> _Float32Data5 = new ObservableCollection<ChartDataPoint>();
        public ObservableCollection<ChartDataPoint> Float32Data5
        {
            get { return _Float32Data5; }
            set
            {
                var aValue = value;
                if (object.Equals(Float32Data5, aValue))
                {
                    return;
                }

                _Float32Data5 = aValue;
            }
        }

        /// <summary>
        /// The six selectable interval units, rebuilt by Init; each Unit code must match a case in
        /// ComputerDataNumber and is appended to the interval sent with every data request.
        /// </summary>
        ObservableCollection<IntervalUnit> _IntervalUnit = new ObservableCollection<IntervalUnit>();
        public ObservableCollection<IntervalUnit> IntervalUnit
        {
            get { return _IntervalUnit; }
            set
            {
                var aValue = value;
                if (object.Equals(IntervalUnit, aValue))
                {
                    return;
                }

                _IntervalUnit = aValue;
            }
        }
        #endregion

        public bool ShowItem1 { get; set; } = false;


        /// <summary>
        /// True while the settings panel is open; SettingCommand sets it, while CancelCommand and
        /// LoadCommand clear it.
        /// </summary>
        public bool IsSetting { get; set; } = false;

        /// <summary>
        /// Text with the estimated row count, rewritten on each call to ComputerDataNumber.
        /// </summary>
        public string Summary { get; set; }

        public string UnitName { get; set; }

        public double ZoomPosition { get; set; } = 0.0D;

        public double ZoomFactor { get; set; }

        public TrendDataNode TrendDataNode { get; set; } = new TrendDataNode();
        /// <summary>
        /// Snapshot of TrendDataNode taken just before a left or right move and handed back to
        /// RestoreObject once the reload has finished.
        /// </summary>
        public TrendDataNode TrendDataNodeBackup { get; set; } = null;

        public HistoricaltrendQuery HistoricaltrendQuery { get; set; } = new HistoricaltrendQuery();
        /// <summary>
        /// Selected unit; Init picks the entry whose code equals the query's Unit, and
        /// ComputerDataNumber reads its Unit, so it must not be null when an estimate is computed.
        /// </summary>
        public IntervalUnit IntervalUnitSelectedItem { get; set; } = null;

        public DelegateCommand SettingCommand { get; set; }
        public DelegateCommand LoadCommand { get; set; }
        public DelegateCommand CancelCommand { get; set; }

        public DelegateCommand OnUnitCommand { get; set; }
        public DelegateCommand MoveRightCommand { get; set; }
        public DelegateCommand MoveLeftCommand { get; set; }

        #region Constructor
        public HistoricaltrendPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
        {
            this._navigationService = navigationService;
            this.dialogService = dialogService;
            // Moves the centre back by one time length, e.g. centre 10:00 with a 1-hour length
            // becomes 09:00, then reloads with keepNodeIsVisible set so the per-node digital and
            // float flags are left as they were.
            MoveLeftCommand = new DelegateCommand(async () =>
            {
                DateTime qDateTime = HistoricaltrendQuery.QueryDate + HistoricaltrendQuery.QueryTime;
                qDateTime -= HistoricaltrendQuery.TimeLength;
                HistoricaltrendQuery.QueryDate = qDateTime.Date;
                HistoricaltrendQuery.QueryTime = qDateTime.TimeOfDay;
                // The clone is taken before the reload because LoadDataAsync rewrites the node
                // tags, factories and names on TrendDataNode.
                TrendDataNodeBackup = TrendDataNode.Clone();

                await RefreshData(true);
                TrendDataNode.RestoreObject(TrendDataNodeBackup);
            });
            // Moves the centre forward by one time length; the move is refused only when the
            // centre is already later than now, so a single step from a centre before now can
            // still land past the current time.
            MoveRightCommand = new DelegateCommand(async () =>
            {
                DateTime qDateTime = HistoricaltrendQuery.QueryDate + HistoricaltrendQuery.QueryTime;
                if (qDateTime > DateTime.Now)
                    return;
                qDateTime += HistoricaltrendQuery.TimeLength;
                HistoricaltrendQuery.QueryDate = qDateTime.Date;
                HistoricaltrendQuery.QueryTime = qDateTime.TimeOfDay;
                TrendDataNodeBackup = TrendDataNode.Clone();

                await RefreshData(true);
                TrendDataNode.RestoreObject(TrendDataNodeBackup);
            });
            SettingCommand = new DelegateCommand(() =>
            {
                IsSetting = true;
            });
            CancelCommand = new DelegateCommand(() =>
            {
                IsSetting = false;
            });
            // Reloads using the QueryDatetimeBegin and QueryDatetimeEnd already stored on the
            // query, without recomputing them here, and with keepNodeIsVisible false so each
            // node's flags follow its point type.
            LoadCommand = new DelegateCommand(async () =>
            {
                IsSetting = false;
                await LoadDataAsync();
            });
            // Runs once on the TrendDataNode created with the view model; later loads set the
            // flags again per node.
            NodeReset();
        }

        /// <summary>
        /// Clears both type flags and marks each of the five node slots shown, so no series type is
        /// active until a load finds the tag's point type.
        /// </summary>
        private void NodeReset()
        {
            // Node1
            TrendDataNode.IsDigitalNode1 = false;
            TrendDataNode.IsFloat32Node1 = false;
            TrendDataNode.IsShowNode1 = true;
            // Node2
            TrendDataNode.IsDigitalNode2 = false;
            TrendDataNode.IsFloat32Node2 = false;
            TrendDataNode.IsShowNode2 = true;
            // Node3
            TrendDataNode.IsDigitalNode3 = false;
            TrendDataNode.IsFloat32Node3 = false;
            TrendDataNode.IsShowNode3 = true;
            // Node4
            TrendDataNode.IsDigitalNode4 = false;
            TrendDataNode.IsFloat32Node4 = false;
            TrendDataNode.IsShowNode4 = true;
            // Node5
            TrendDataNode.IsDigitalNode5 = false;
            TrendDataNode.IsFloat32Node5 = false;
            TrendDataNode.IsShowNode5 = true;
        }
        #endregion

        /// <summary>
        /// Detaches the estimate handler from the current query instance; OnNavigatedTo replaces
        /// that instance before attaching again, so each subscription belongs to one query.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            HistoricaltrendQuery.ComputeNumberOfNodeDelegate -= ComputerDataNumber;
        }

        /// <summary>
        /// Order matters: the query is replaced and filled first, Init then sets QueryHalfSeconds
        /// and IntervalUnitSelectedItem, and only after that may ComputerDataNumber run through the
        /// delegate or through RefreshData.
        /// </summary>
        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            // A fresh query is used even without a parameter, so any earlier page state is dropped
            // and the defaults of HistoricaltrendQuery apply.
            HistoricaltrendQuery = new HistoricaltrendQuery();
            if (parameters.ContainsKey("HistoricaltrendQuery"))
            {
                // Fields are copied one by one into the new instance instead of keeping the passed
                // object, so the handler attached below belongs to this view model's own query.
                HistoricaltrendQuery v = parameters["HistoricaltrendQuery"] as HistoricaltrendQuery;

                HistoricaltrendQuery.Interval = v.Interval;
                HistoricaltrendQuery.QueryDate = v.QueryDate;
                HistoricaltrendQuery.QueryDatetimeBegin = v.QueryDatetimeBegin;
                HistoricaltrendQuery.QueryDatetimeEnd = v.QueryDatetimeEnd;
                HistoricaltrendQuery.QueryNodes = v.QueryNodes;
                HistoricaltrendQuery.QueryTime = v.QueryTime;
                HistoricaltrendQuery.TimeLength = v.TimeLength;
                HistoricaltrendQuery.Unit = v.Unit;
            }
            Init();
            HistoricaltrendQuery.ComputeNumberOfNodeDelegate += ComputerDataNumber;
            await RefreshData();
        }

        /// <summary>
        /// Recomputes the window bounds and estimate, then loads; the move commands pass true so
        /// node visibility flags survive the reload.
        /// </summary>
        private async Task RefreshData(bool keepNodeIsVisible = false)
        {
            this.ComputerDataNumber();
            await LoadDataAsync(keepNodeIsVisible);
        }
        /// <summary>
        /// Turns the centre time and QueryHalfSeconds into begin and end bounds stored on the
        /// query, then estimates the number of rows as window seconds divided by interval seconds,
        /// truncated. Example: a 1-hour length gives a 3600-second window; Interval 5 with unit "m"
        /// gives 300 seconds per row, so the summary shows 12.
        /// </summary>
        private void ComputerDataNumber()
        {
            DateTime queryDateTime = this.HistoricaltrendQuery.QueryDate + this.HistoricaltrendQuery.QueryTime;

            DateTime qQueryDatetimeBegin = queryDateTime.AddSeconds(QueryHalfSeconds * -1);
            DateTime qQueryDatetimeEnd = queryDateTime.AddSeconds(QueryHalfSeconds);

            this.HistoricaltrendQuery.QueryDatetimeBegin = new DateTimeOffset(qQueryDatetimeBegin);
            this.HistoricaltrendQuery.QueryDatetimeEnd = new DateTimeOffset(qQueryDatetimeEnd);

            // The span always equals twice QueryHalfSeconds, because both bounds come from the
            // same centre.
            double totalSeconds = ((TimeSpan)(qQueryDatetimeEnd - qQueryDatetimeBegin)).TotalSeconds;
            int second = 1;
            // Month counts as 30 days and year as 12 such months, i.e. 360 days; an unknown code
            // keeps the default of 1 and counts rows per second.
            switch (IntervalUnitSelectedItem.Unit)
            {
                case "s":
                    second = HistoricaltrendQuery.Interval;
                    break;
                case "m":
                    second = HistoricaltrendQuery.Interval * 60;
                    break;
                case "h":
                    second = HistoricaltrendQuery.Interval * 60 * 60;
                    break;
                case "d":
                    second = HistoricaltrendQuery.Interval * 60 * 60 * 24;
                    break;
                case "month":
                    second = HistoricaltrendQuery.Interval * 60 * 60 * 24 * 30;
                    break;
                case "y":
                    second = HistoricaltrendQuery.Interval * 60 * 60 * 24 * 30 * 12;
                    break;
                default:
                    break;
            }

            int qNumber = (int)(totalSeconds / second);
            Summary = $"預估查詢資料約 {qNumber} 筆";
        }
        /// <summary>
        /// Required by INavigationAware; all navigation work happens in OnNavigatedTo.
        /// </summary>
        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }
        /// <summary>
        /// Builds the unit list, derives the half-window length from TimeLength and, when the
        /// current time falls inside the window, moves the centre to now plus half the length so
        /// the window starts at the current time. Example: a 2-hour length centred at 10:00 with
        /// now at 09:30 covers 09:00 to 11:00, so the centre becomes 10:30 and the window 09:30 to
        /// 11:30.
        /// </summary>
        public void Init()
        {
            #region 時間區段
            // Cleared first so that repeated navigation to this page does not append the six units
            // again.
            IntervalUnit.Clear();
            IntervalUnit.Add(new IntervalUnit()
            {
                Unit = "s",
                UnitDescription = "秒"
            });
            IntervalUnit.Add(new IntervalUnit()
            {
                Unit = "m",
                UnitDescription = "分"
            });
            IntervalUnit.Add(new IntervalUnit()
            {
                Unit = "h",
                UnitDescription = "小時"
            });
            IntervalUnit.Add(new IntervalUnit()
            {
                Unit = "d",
                UnitDescription = "天"
            });
            IntervalUnit.Add(new IntervalUnit()
            {
                Unit = "month",
                UnitDescription = "月"
            });
            IntervalUnit.Add(new IntervalUnit()
            {
                Unit = "y",
                UnitDescription = "年"
            });
            #endregion
            QuerySeconds = this.HistoricaltrendQuery.TimeLength.TotalSeconds;
            QueryHalfSeconds = QuerySeconds / 2.0;
            DateTime queryDateTime = this.HistoricaltrendQuery.QueryDate + this.HistoricaltrendQuery.QueryTime;
            DateTime now = DateTime.Now;
            DateTime qQueryDateTimeBegin = queryDateTime.AddSeconds(QueryHalfSeconds * -1);
            DateTime qQueryDateTimeEnd = queryDateTime.AddSeconds(QueryHalfSeconds);
            // Both ends are inclusive, so a window ending exactly now is also shifted.
            if (now >= qQueryDateTimeBegin && now <= qQueryDateTimeEnd)
            {
                TimeSpan diff = now - qQueryDateTimeBegin;
                qQueryDateTimeBegin += diff;
                qQueryDateTimeEnd += diff;

                // Only the centre written back to the query affects later loads, since
                // ComputerDataNumber recomputes the bounds from it.
                DateTime qDateTime = now.AddSeconds(QueryHalfSeconds);
                this.HistoricaltrendQuery.QueryDate = qDateTime.Date;
                this.HistoricaltrendQuery.QueryTime = qDateTime.TimeOfDay;
            }

            // The query's Unit must be one of the six codes above, otherwise no entry matches and
            // reading Unit on the next line throws.
            IntervalUnitSelectedItem = IntervalUnit.FirstOrDefault(x => x.Unit == this.HistoricaltrendQuery.Unit);
            UnitName = IntervalUnitSelectedItem.Unit;
        }

        /// <summary>
        /// Clears all ten series, then for each query node in order fetches the tag's metadata,
        /// picks the digital or float path from its point type, writes the node's tag, factory and
        /// names into TrendDataNode, requests interpolated values and fills that node's series. The
        /// first failed request shows an alert and ends the load, leaving later nodes empty and
        /// skipping RemoveSeriesDelegate.
        /// </summary>
        public async Task LoadDataAsync(bool keepNodeIsVisible = false)
        {
            XFLib.Services.PIInterpolatedDataManager PIInterpolatedDataManager = new XFLib.Services.PIInterpolatedDataManager();
            XFLib.Services.PIInterpolatedDataDigitalManager PIInterpolatedDataDigitalManager = new XFLib.Services.PIInterpolatedDataDigitalManager();
            #region digital
            // Clearing everything up front means slots with no matching query node, or loads cut
            // short by an error, end up with no data points.
            DigitalData1.Clear();
            Float32Data1.Clear();

            DigitalData2.Clear();
            Float32Data2.Clear();

            DigitalData3.Clear();
            Float32Data3.Clear();

            DigitalData4.Clear();
            Float32Data4.Clear();

            DigitalData5.Clear();
            Float32Data5.Clear();
            #endregion
            // One-based position of the current node; QueryNodes is read at NodeNumber - 1, which
            // is the same element as the loop item, and positions above five are still fetched but
            // match no slot, so nothing is stored for them.
            int NodeNumber = 0;
            XFLib.Services.PITagManager PITagManager;
            // The loading overlay is disposed when the block exits, including the early returns
            // after an error alert.
            using (UserDialogs.Instance.Loading("請稍後，查詢中...", null, null, true, MaskType.Black))
            {
                foreach (var item in HistoricaltrendQuery.QueryNodes)
                {
                    NodeNumber++;
                    PITagManager = new XFLib.Services.PITagManager();
                    ManagerResult mr1 = await PITagManager.GetAsync(new PITagQueryString()
                    {
                        FactoryCode = HistoricaltrendQuery.QueryNodes [NodeNumber - 1].Factory,
                        TagName = HistoricaltrendQuery.QueryNodes[NodeNumber - 1].Tag
                    });
                    if (!mr1.Success)
                    {
                        await this.dialogService.DisplayAlertAsync("警告 發生錯誤", mr1.Message, "確定");
                        return;
                    }
                    // Point types other than digital, float32 and float16 match neither branch, so
                    // that node's slot stays cleared and its flags are left unchanged.
                    if (PITagManager.Items.PointType.ToLower() == "digital")
                    {
                        if (NodeNumber == 1)
                        {
                            // The move commands pass keepNodeIsVisible so the user's visible
                            // series choice survives paging; only a normal load sets the flags
                            // from the point type.
                            if (!keepNodeIsVisible)
                            {
                                TrendDataNode.IsDigitalNode1 = true;
                                TrendDataNode.IsFloat32Node1 = false;
                            }
                            TrendDataNode.TagNode1 = HistoricaltrendQuery.QueryNodes[NodeNumber - 1].Tag;
                            TrendDataNode.FactoryNode1 = HistoricaltrendQuery.QueryNodes[NodeNumber - 1].Factory;
                            // The digital name takes the tag, falling back to an empty string,
                            // while the float name is blanked, so only one of the pair carries a
                            // label.
                            TrendDataNode.DigitalNameNode1 = HistoricaltrendQuery.QueryNodes[NodeNumber - 1].Tag ?? "";
                            TrendDataNode.Float32NameNode1 = "";
                        }
                        else if (NodeNumber == 2)
                        {
                            if (!keepNodeIsVisible)
                            {
                                TrendDataNode.IsDigitalNode2 = true;
                                TrendDataNode.IsFloat32Node2 = false;
                            }
                            TrendDataNode.TagNode2 = HistoricaltrendQuery.QueryNodes[NodeNumber - 1].Tag;
                            TrendDataNode.FactoryNode2 = HistoricaltrendQuery.QueryNodes[NodeNumber - 1].Factory;
                            TrendDataNode.DigitalNameNode2 = HistoricaltrendQuery.QueryNodes[NodeNumber - 1].Tag ?? "";
                            TrendDataNode.Float32NameNode2 = "";
                        }
                        else if (NodeNumber == 3)
                        {
                            if (!keepNodeIsVisible)
                            {
                                TrendDataNode.IsDigitalNode3 = true;
                                TrendDataNode.IsFloat32Node3 = false;
                            }
                            TrendDataNode.TagNode3 = HistoricaltrendQuery.QueryNodes[NodeNumber - 1].Tag;
                            TrendDataNode.FactoryNode3 = HistoricaltrendQuery.QueryNodes[NodeNumber - 1].Factory;
                            TrendDataNode.DigitalNameNode3 = HistoricaltrendQuery.QueryNodes[NodeNumber - 1].Tag ?? "";
                            TrendDataNode.Float32NameNode3 = "";
                        }
                        else if (NodeNumber == 4)
                        {
                            if (!keepNodeIsVisible)
                            {
                                TrendDataNode.IsDigitalNode4 = true;
                                TrendDataNode.IsFloat32Node4 = false;
                            }
                            TrendDataNode.TagNode4 = HistoricaltrendQuery.QueryNodes[NodeNumber - 1].Tag;
                            TrendDataNode.FactoryNode4 = HistoricaltrendQuery.QueryNodes[NodeNumber - 1].Factory;
                            TrendDataNode.DigitalNameNode4 = HistoricaltrendQuery.QueryNodes[NodeNumber - 1].Tag ?? "";
                            TrendDataNode.Float32NameNode4 = "";
                        }
                        else if (NodeNumber == 5)
                        {
                            if (!keepNodeIsVisible)
                            {
                                TrendDataNode.IsDigitalNode5 = true;
                                TrendDataNode.IsFloat32Node5 = false;
                            }
                            TrendDataNode.TagNode5 = HistoricaltrendQuery.QueryNodes[NodeNumber - 1].Tag;
                            TrendDataNode.FactoryNode5 = HistoricaltrendQuery.QueryNodes[NodeNumber - 1].Factory;
                            TrendDataNode.DigitalNameNode5 = HistoricaltrendQuery.QueryNodes[NodeNumber - 1].Tag ?? "";
                            TrendDataNode.Float32NameNode5 = "";
                        }
                        // The data manager is pointed at the interpolated-data link returned with
                        // the tag metadata, so it must be created after the tag lookup succeeds.
                        PIInterpolatedDataDigitalManager = new XFLib.Services.PIInterpolatedDataDigitalManager();
                        PIInterpolatedDataDigitalManager.ParseLink(PITagManager.Items.Links.InterpolatedData);

                        // Both bounds are shifted back 8 hours and formatted with a literal
                        // trailing Z; the interval is the number followed by the unit code, e.g. 5
                        // and "m" give "5m". RefreshDigitalPIInterpolatedData adds the 8 hours
                        // back to the returned timestamps.
                        ManagerResult mr3 = await PIInterpolatedDataDigitalManager.GetAsync(new PIInterpolatedDataQueryString()
                        {
                            starttime = HistoricaltrendQuery.QueryDatetimeBegin.AddHours(-8).ToString("yyyy-MM-dd HH:mm:ssZ"),
                            endtime = HistoricaltrendQuery.QueryDatetimeEnd.AddHours(-8).ToString("yyyy-MM-dd HH:mm:ssZ"),
                            interval = string.Format("{0}{1}", HistoricaltrendQuery.Interval, HistoricaltrendQuery.Unit)
                            // tz 無效參數不加入
                        });

                        if (!mr3.Success)
                        {
                            await this.dialogService.DisplayAlertAsync("警告 發生錯誤", mr3.Message, "確定");
                            return;
                        }
                        // Only the slot for this node is rewritten; earlier nodes keep their
                        // already loaded series.
                        RefreshDigitalPIInterpolatedData(PIInterpolatedDataDigitalManager.Items, NodeNumber);
                    }
                    else if (PITagManager.Items.PointType.ToLower() == "float32" || PITagManager.Items.PointType.ToLower() == "float16")
                    {
                        if (NodeNumber == 1)
                        {
                            if (!keepNodeIsVisible)
                            {
                                TrendDataNode.IsDigitalNode1 = false;
                                TrendDataNode.IsFloat32Node1 = true;
                            }
                            TrendDataNode.TagNode1 = HistoricaltrendQuery.QueryNodes[NodeNumber - 1].Tag;
                            TrendDataNode.FactoryNode1 = HistoricaltrendQuery.QueryNodes[NodeNumber - 1].Factory;
                            TrendDataNode.DigitalNameNode1 = "";
                            TrendDataNode.Float32NameNode1 = HistoricaltrendQuery.QueryNodes[NodeNumber - 1].Tag ?? "";
                        }
                        else if (NodeNumber == 2)
                        {
                            if (!keepNodeIsVisible)
                            {
                                TrendDataNode.IsDigitalNode2 = false;
                                TrendDataNode.IsFloat32Node2 = true;
                            }
                            TrendDataNode.TagNode2 = HistoricaltrendQuery.QueryNodes[NodeNumber - 1].Tag;
                            TrendDataNode.FactoryNode2 = HistoricaltrendQuery.QueryNodes[NodeNumber - 1].Factory;
                            TrendDataNode.DigitalNameNode2 = "";
                            TrendDataNode.Float32NameNode2 = HistoricaltrendQuery.QueryNodes[NodeNumber - 1].Tag ?? "";
                        }
                        else if (NodeNumber == 3)
                        {
                            if (!keepNodeIsVisible)
                            {
                                TrendDataNode.IsDigitalNode3 = false;
                                TrendDataNode.IsFloat32Node3 = true;
                            }
                            TrendDataNode.TagNode3 = HistoricaltrendQuery.QueryNodes[NodeNumber - 1].Tag;
                            TrendDataNode.FactoryNode3 = HistoricaltrendQuery.QueryNodes[NodeNumber - 1].Factory;
                            TrendDataNode.DigitalNameNode3 = "";
                            TrendDataNode.Float32NameNode3 = HistoricaltrendQuery.QueryNodes[NodeNumber - 1].Tag ?? "";
                        }
                        else if (NodeNumber == 4)
                        {
                            if (!keepNodeIsVisible)
                            {
                                TrendDataNode.IsDigitalNode4 = false;
                                TrendDataNode.IsFloat32Node4 = true;
                            }
                            TrendDataNode.TagNode4 = HistoricaltrendQuery.QueryNodes[NodeNumber - 1].Tag;
                            TrendDataNode.FactoryNode4 = HistoricaltrendQuery.QueryNodes[NodeNumber - 1].Factory;
                            TrendDataNode.DigitalNameNode4 = "";
                            TrendDataNode.Float32NameNode4 = HistoricaltrendQuery.QueryNodes[NodeNumber - 1].Tag ?? "";
                        }
                        else if (NodeNumber == 5)
                        {
                            if (!keepNodeIsVisible)
                            {
                                TrendDataNode.IsDigitalNode5 = false;
                                TrendDataNode.IsFloat32Node5 = true;
                            }
                            TrendDataNode.TagNode5 = HistoricaltrendQuery.QueryNodes[NodeNumber - 1].Tag;
                            TrendDataNode.FactoryNode5 = HistoricaltrendQuery.QueryNodes[NodeNumber - 1].Factory;
                            TrendDataNode.DigitalNameNode5 = "";
                            TrendDataNode.Float32NameNode5 = HistoricaltrendQuery.QueryNodes[NodeNumber - 1].Tag ?? "";
                        }

                        PIInterpolatedDataManager = new XFLib.Services.PIInterpolatedDataManager();
                        PIInterpolatedDataManager.ParseLink(PITagManager.Items.Links.InterpolatedData);
                        // Same request shape as the digital path, with bounds moved back 8 hours
                        // and the interval built from number and unit code.
                        ManagerResult mr2 = await PIInterpolatedDataManager.GetAsync(new PIInterpolatedDataQueryString()
                        {
                            starttime = HistoricaltrendQuery.QueryDatetimeBegin.AddHours(-8).ToString("yyyy-MM-dd HH:mm:ssZ"),
                            endtime = HistoricaltrendQuery.QueryDatetimeEnd.AddHours(-8).ToString("yyyy-MM-dd HH:mm:ssZ"),
                            interval = string.Format("{0}{1}", HistoricaltrendQuery.Interval, HistoricaltrendQuery.Unit)
                            // tz 無效參數不加入
                        });
                        if (!mr2.Success)
                        {
                            await this.dialogService.DisplayAlertAsync("警告 發生錯誤", mr2.Message, "確定");
                            return;
                        }
                        // The returned values are cast to double and placed in the float series of
                        // this node's slot.
                        RefreshFloat32PIInterpolatedData(PIInterpolatedDataManager.Items, NodeNumber);
                    }
                }
            }

            // Reached only after every node loaded without error.
            RemoveSeriesDelegate?.Invoke();
        }

        /// <summary>
        /// Fills the digital series of one slot and empties its float partner; each timestamp is
        /// moved forward 8 hours to undo the shift applied when the request was built, and samples
        /// not marked Good keep NaN as their Y value instead of a reading. Slot numbers outside 1
        /// to 5 change nothing.
        /// </summary>
        private void RefreshDigitalPIInterpolatedData(PIInterpolatedDataDigital PIInterpolatedDataDigital, int nodeNumber)
        {
            if (nodeNumber == 1)
            {
                DigitalData1.Clear();
                Float32Data1.Clear();
                foreach (var item in PIInterpolatedDataDigital.Items)
                {
                    // The point starts as NaN and gets a value only when the sample is Good, so
                    // every returned timestamp still yields exactly one point.
                    ChartDataPoint cdp = new ChartDataPoint(item.Timestamp.AddHours(8), double.NaN);
                    if (item.Good)
                    {
                        cdp.YValue = item.Value.DataValue;
                    }
                    DigitalData1.Add(cdp);
                }
            }
            else if (nodeNumber == 2)
            {
                DigitalData2.Clear();
                Float32Data2.Clear();
                foreach (var item in PIInterpolatedDataDigital.Items)
                {
                    ChartDataPoint cdp = new ChartDataPoint(item.Timestamp.AddHours(8), double.NaN);
                    if (item.Good)
                    {
                        cdp.YValue = item.Value.DataValue;
                    }
                    DigitalData2.Add(cdp);
                }
            }
            else if (nodeNumber == 3)
            {
                DigitalData3.Clear();
                Float32Data3.Clear();
                foreach (var item in PIInterpolatedDataDigital.Items)
                {
                    ChartDataPoint cdp = new ChartDataPoint(item.Timestamp.AddHours(8), double.NaN);
                    if (item.Good)
                    {
                        cdp.YValue = item.Value.DataValue;
                    }
                    DigitalData3.Add(cdp);
                }
            }
            else if (nodeNumber == 4)
            {
                DigitalData4.Clear();
                Float32Data4.Clear();
                foreach (var item in PIInterpolatedDataDigital.Items)
                {
                    ChartDataPoint cdp = new ChartDataPoint(item.Timestamp.AddHours(8), double.NaN);
                    if (item.Good)
                    {
                        cdp.YValue = item.Value.DataValue;
                    }
                    DigitalData4.Add(cdp);
                }
            }
            else if (nodeNumber == 5)
            {
                DigitalData5.Clear();
                Float32Data5.Clear();
                foreach (var item in PIInterpolatedDataDigital.Items)
                {
                    ChartDataPoint cdp = new ChartDataPoint(item.Timestamp.AddHours(8), double.NaN);
                    if (item.Good)
                    {
                        cdp.YValue = item.Value.DataValue;
                    }
                    DigitalData5.Add(cdp);
                }
            }
        }
        /// <summary>
        /// Float counterpart of the digital refill: clears both series of the slot, adds points
        /// shifted forward 8 hours, and casts Good values to double while other samples stay NaN.
        /// Slot numbers outside 1 to 5 leave every series unchanged.
        /// </summary>
        public void RefreshFloat32PIInterpolatedData(PIInterpolatedData PIInterpolatedData, int nodeNumber)
        {
            if (nodeNumber == 1)
            {
                DigitalData1.Clear();
                Float32Data1.Clear();
                foreach (var item in PIInterpolatedData.Items)
                {
                    // Same 8-hour forward shift as the digital path, matching the backward shift
                    // in the request bounds.
                    ChartDataPoint cdp = new ChartDataPoint(item.Timestamp.AddHours(8), double.NaN);
                    if (item.Good)
                    {
                        cdp.YValue = (double)item.Value;
                    }
                    Float32Data1.Add(cdp);
                }
            }
            else if (nodeNumber == 2)
            {
                DigitalData2.Clear();
                Float32Data2.Clear();
                foreach (var item in PIInterpolatedData.Items)
                {
                    ChartDataPoint cdp = new ChartDataPoint(item.Timestamp.AddHours(8), double.NaN);
                    if (item.Good)
                    {
                        cdp.YValue = (double)item.Value;
                    }
                    Float32Data2.Add(cdp);
                }
            }
            else if (nodeNumber == 3)
            {
                DigitalData3.Clear();
                Float32Data3.Clear();
                foreach (var item in PIInterpolatedData.Items)
                {
                    ChartDataPoint cdp = new ChartDataPoint(item.Timestamp.AddHours(8), double.NaN);
                    if (item.Good)
                    {
                        cdp.YValue = (double)item.Value;
                    }
                    Float32Data3.Add(cdp);
                }
            }
            else if (nodeNumber == 4)
            {
                DigitalData4.Clear();
                Float32Data4.Clear();
                foreach (var item in PIInterpolatedData.Items)
                {
                    ChartDataPoint cdp = new ChartDataPoint(item.Timestamp.AddHours(8), double.NaN);
                    if (item.Good)
                    {
                        cdp.YValue = (double)item.Value;
                    }
                    Float32Data4.Add(cdp);
                }
            }
            else if (nodeNumber == 5)
            {
                DigitalData5.Clear();
                Float32Data5.Clear();
                foreach (var item in PIInterpolatedData.Items)
                {
                    ChartDataPoint cdp = new ChartDataPoint(item.Timestamp.AddHours(8), double.NaN);
                    if (item.Good)
                    {
                        cdp.YValue = (double)item.Value;
                    }
                    Float32Data5.Add(cdp);
                }
            }

        }
        /// <summary>
        /// Named after the weaver's On&lt;Property&gt;Changed convention, so it runs whenever
        /// IntervalUnitSelectedItem changes and copies the chosen code into the query Unit; a null
        /// selection throws inside the try and is ignored, leaving Unit as it was.
        /// </summary>
        public void OnIntervalUnitSelectedItemChanged()
        {
            try
            {
                HistoricaltrendQuery.Unit = IntervalUnitSelectedItem.Unit;
            }
            catch { }
        }
    }
}
