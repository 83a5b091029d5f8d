/*
 * Drives a page where the user ticks message subscriptions and saves them in batches. On
 * navigation it reloads login and subscription data from file. It builds one MsgSubscriptionNode
 * per loaded datum, in the same order, and counts the total and the ticked items. Item and
 * select-all commands change node states and keep AllCheckedItems and the select-all label in
 * step, while the filter commands pass the search text to a delegate supplied by the view. The
 * completion command compares nodes with the manager's data by index and sends one batch request
 * per target state, holding only codes whose state differs from the loaded data; on success it
 * copies the node states back into the manager's data.
 */
namespace lanlaLor.ViewModels
{
    using Acr.UserDialogs;
    using Newtonsoft.Json;
    using Prism.Commands;
    using Prism.Navigation;
    using Prism.Services;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using XFLib.Models;
    using XFLib.Services;
    using lanlaLor.Models;

    public class MsgCategorySubscriptionPageViewModel : System.ComponentModel.INotifyPropertyChanged, INavigationAware
    {
        /// <summary>
        /// View hooks called through ?., so each may be left null: the filter hook receives the
        /// search text, and the other two bracket bulk changes to MsgSubscriptionNodes.
        /// </summary>
        public Action<string> ListviewFilterDelegate;
        public Action DisconnectListviewDelegate;
        public Action ConnectListviewDelegate;
        private readonly INavigationService _navigationService;
        private readonly IPageDialogService dialogService;
        private readonly LoginManager loginManager;
        private readonly MsgSubscriptionManager msgSubscriptionManager;
        private readonly MsgSubscriptionUpdateManager msgSubscriptionUpdateManager;
        private readonly MsgUpdateSubBatchManager msgUpdateSubBatchManager;

        /// <summary>
        /// Label of the select-all control; the select-all command compares it with 全選 to decide
        /// which way a bulk change goes.
        /// </summary>
        private string selectAllText = "全選";
        private bool allCheckBoxCheckd = false;
        private bool completionLoading = false;

        private int _AllItems;
        private int _allCheckedItems;

        private bool beginAllOperation = false;
        private string searchBarText;
        /// <summary>
        /// Result of the latest batch request, checked before the manager's own success flag.
        /// </summary>
        private ManagerResult managerResult;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #region 訂閱對象區
        /// <summary>
        /// Data as read from file, in the same order as MsgSubscriptionNodes; completion uses it to
        /// skip codes whose state has not changed.
        /// </summary>
        private List<MsgSubscriptionDatum> hasLoadedMsgSubscriptionDatums = new List<MsgSubscriptionDatum>();
        private ObservableCollection<MsgSubscriptionNode> msgSubscriptionNodes = new ObservableCollection<MsgSubscriptionNode>();
        private List<MsgSubscriptionNode> hasChangedMsgSubscriptionNodes = new List<MsgSubscriptionNode>();
        private MsgSubscriptionNode msgSubscriptionNodeSelectedItem;
        /// <summary>
        /// Last node of the list during a select-all run.
        /// </summary>
        private MsgSubscriptionNode lastNode;
        #endregion 訂閱對象區

        #region 命令區
        private DelegateCommand itemTapCommand;
        private DelegateCommand completionCommand;
        private DelegateCommand allStateChangeCommand;
        private DelegateCommand filterCommand;
        private DelegateCommand searchBarEmptyCommand;
        private DelegateCommand<MsgSubscriptionNode> itemStateChangeCommand;
        #endregion 命令區

        public MsgCategorySubscriptionPageViewModel(INavigationService navigationService, IPageDialogService dialogService, LoginManager LoginManager, MsgSubscriptionManager MsgSubscriptionManager, MsgSubscriptionUpdateManager MsgSubscriptionUpdateManager, MsgUpdateSubBatchManager msgUpdateSubBatchManager)
        {
            _navigationService = navigationService;
            this.dialogService = dialogService;
            this.loginManager = LoginManager;
            this.msgSubscriptionManager = MsgSubscriptionManager;
            this.msgSubscriptionUpdateManager = MsgSubscriptionUpdateManager;
            this.msgUpdateSubBatchManager = msgUpdateSubBatchManager;
            CompletionCommand = new DelegateCommand(async () =>
            {
                await SubscriptionCompletionAsync();
            });

            AllStateChangeCommand = new DelegateCommand(async () =>
            {
                if (MsgSubscriptionNodes.Count == 0)
                {
                    return;
                }
                // The label is read once before any change, so both branches below follow the
                // state the user tapped even though RefreshAllItemText rewrites the label at the
                // end.
                var tappedText = SelectAllText;
                // The list view is detached while every node changes and reattached afterwards.
                DisconnectListviewDelegate?.Invoke();
                lastNode = MsgSubscriptionNodes.Last();
                bool newState = false;
                BeginAllOperation = true;
                CompletionLoading = false;
                // The last node first gets the opposite of newState, so the loop below always
                // assigns it a value different from the one it holds.
                if (tappedText == "全選")
                {
                    newState = true;
                    lastNode.IsEnabled = false;
                }
                else
                {
                    newState = false;
                    lastNode.IsEnabled = true;
                }
                foreach (var item in MsgSubscriptionNodes)
                {
                    item.IsEnabled = newState;
                }
                ConnectListviewDelegate?.Invoke();
                // CompletionLoading stays false from before the loop until 150 ms after the list
                // is reattached.
                await Task.Delay(150);
                CompletionLoading = true;
                // Counts are set directly instead of summed: 全選 means every node is now ticked,
                // otherwise none is; with 12 nodes, 全選 gives 12 of 12 and the label turns to 全不選.
                if (tappedText == "全選")
                {
                    AllCheckedItems = AllItems;
                }
                else
                {
                    AllCheckedItems = 0;
                }
                RefreshAllItemText();
            });
            // x already carries its new IsEnabled value, so the count moves by one in that
            // direction; if x is null, the exception is caught and nothing changes.
            ItemStateChangeCommand = new DelegateCommand<MsgSubscriptionNode>((x) =>
            {
                try
                {
                    if (x.IsEnabled)
                    {
                        AllCheckedItems = AllCheckedItems + 1;
                    }
                    else
                    {
                        AllCheckedItems = AllCheckedItems - 1;
                    }
                    MessageSubscriptionChange(x);
                    RefreshAllItemText();
                }
                catch
                {
                }
            });
            FilterCommand = new DelegateCommand(() =>
            {
                ListviewFilterDelegate?.Invoke(SearchBarText);
            });
            // Runs the filter only once the search text is null or empty, so clearing the box
            // reapplies the filter with no text.
            SearchBarEmptyCommand = new DelegateCommand(() =>
            {
                if (string.IsNullOrEmpty(SearchBarText))
                {
                    ListviewFilterDelegate?.Invoke(SearchBarText);
                }
            });
        }

        private void MessageSubscriptionChange(MsgSubscriptionNode msgSubscriptionNode)
        {
        }

        /// <summary>
        /// Saves the ticked states: it returns without an alert on an empty list, shows a notice
        /// when nothing differs from the manager's data, and otherwise sends at most two batch
        /// requests, the true state first and then false.
        /// </summary>
        private async Task SubscriptionCompletionAsync()
        {
            var AllState = new List<bool>() { true, false };
            int UpdatedRecords = 0;
            if (MsgSubscriptionNodes.Count == 0)
            {
                return;
            }
            MsgUpdateSubBatchQueryString m;
            int changed = 0;
            int dataCount = msgSubscriptionManager.Items.Data.Count;
            // Nodes were built from Data in the same order, so index i pairs a datum with its
            // node; the first mismatch is enough to go on.
            for (int i = 0; i < dataCount; i++)
            {
                if (msgSubscriptionManager.Items.Data[i].IsEnabled != MsgSubscriptionNodes[i].IsEnabled)
                {
                    changed = 1;
                    break;
                }
            }
            bool hasDataChanged = changed == 1;

            if (hasDataChanged)
            {
                // The loading dialog closes when the using block ends, including on the early
                // returns after a failed request.
                using (Acr.UserDialogs.UserDialogs.Instance.Loading("訊息訂閱更新中...", null, null, true, Acr.UserDialogs.MaskType.Black))
                {
                    // Yielding lets the dialog show before the requests start.
                    await Task.Yield();
                    foreach (var state in AllState)
                    {
                        var nodesInState = MsgSubscriptionNodes.Where(x => x.IsEnabled == state).ToList();
                        if (nodesInState.Count > 0)
                        {
                            m = new MsgUpdateSubBatchQueryString()
                            {
                                IsEnabled = state,
                                Token = this.loginManager.Items.Data.Token,
                            };
                            foreach (var item in nodesInState)
                            {
                                // Codes that the loaded data already holds in this state are left
                                // out. Example: loaded A on, B on, C off, now A on, B off, C on:
                                // the true pass sends [C], the false pass sends [B], and
                                // UpdatedRecords ends at 2.
                                if (HasLoadedMsgSubscriptionDatums.FirstOrDefault(x => x.MsgCode == item.MsgCode && x.IsEnabled == state) == null)
                                {
                                    m.msgCodes.Add(item.MsgCode);
                                    UpdatedRecords += 1;
                                }
                            }
                            if (m.msgCodes.Count > 0)
                            {
                                // A failure in either the call or the response stops the run with
                                // an alert, before the next state is sent and before the manager
                                // data is updated; a batch already sent for true stays sent.
                                managerResult = await this.msgUpdateSubBatchManager.GetAsync(m);
                                if (!managerResult.Success)
                                {
                                    await dialogService.DisplayAlertAsync("警告", $"訊息訂閱更新失敗 : {managerResult.Message}", "確定");
                                    return;
                                }
                                if (!this.msgUpdateSubBatchManager.Items.IsSuccessful)
                                {
                                    await dialogService.DisplayAlertAsync("警告", $"訊息訂閱更新失敗 : {msgUpdateSubBatchManager.Items.ErrMsg}", "確定");
                                    return;
                                }
                            }
                        }
                    }
                    // Copying node states into the manager's data makes them the baseline for the
                    // next comparison; any exception during the copy is swallowed and the success
                    // alert still shows.
                    if (UpdatedRecords > 0)
                    {
                        try
                        {
                            for (int i = 0; i < dataCount; i++)
                            {
                                msgSubscriptionManager.Items.Data[i].IsEnabled = MsgSubscriptionNodes[i].IsEnabled;
                            }
                        }
                        catch (Exception)
                        {
                        }
                        await dialogService.DisplayAlertAsync("警告", $"訊息訂閱更新成功 ", "確定");
                    }
                }
            }
            else
            {
                await dialogService.DisplayAlertAsync("通知", $"沒有設定任何訊息訂閱項目 ", "確定");
            }
        }

        #region INavigationAware Methods
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        /// <summary>
        /// async void: Task.Yield hands control back to the navigation caller before the reload
        /// begins.
        /// </summary>
        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            await Task.Yield();
            await RefreshMessageCatetoryItems();
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }
        #endregion INavigationAware Methods

        /// <summary>
        /// Rebuilds the list from the files: it clears nodes and loaded data, resets both counts,
        /// then adds one node and one loaded datum per item while counting the ticked ones.
        /// </summary>
        private async Task RefreshMessageCatetoryItems()
        {
            DisconnectListviewDelegate?.Invoke();
            using (Acr.UserDialogs.UserDialogs.Instance.Loading("資料更新中...", null, null, true, Acr.UserDialogs.MaskType.Black))
            {
                await loginManager.ReadFromFileAsync();
                await msgSubscriptionManager.ReadFromFileAsync();
                MsgSubscriptionNodes.Clear();
                HasLoadedMsgSubscriptionDatums.Clear();
                AllItems = 0;
                AllCheckedItems = 0;
                foreach (var item in this.msgSubscriptionManager.Items.Data)
                {
                    try
                    {
                        var node = new MsgSubscriptionNode
                        {
                            IsEnabled = item.IsEnabled,
                            MsgCategoryName = item.MsgCategoryName,
                            MsgCode = item.MsgCode,
                            MsgName = item.MsgName,
                        };
                        this.MsgSubscriptionNodes.Add(node);
                        this.HasLoadedMsgSubscriptionDatums.Add(item);
                        // Yields after every 100th item (100, 200, ...) so a long list does not
                        // hold the thread; an item that throws before this line is skipped and not
                        // counted.
                        if (++AllItems % 100 == 0)
                        {
                            await Task.Yield();
                        }
                        if (item.IsEnabled) ++AllCheckedItems;
                    }
                    catch (Exception)
                    {

                    }

                }
                ConnectListviewDelegate?.Invoke();
                // The label chosen here is replaced by RefreshAllItemText at the end of the
                // method.
                if (AllItems == AllCheckedItems)
                {
                    SelectAllText = "全選";
                }
                else
                {
                    SelectAllText = "全不選";
                }
            }
            CompletionLoading = true;
            RefreshAllItemText();
        }

        /// <summary>
        /// All ticked gives 全不選, anything less gives 全選: 5 of 5 gives 全不選, 4 of 5 gives 全選, and an
        /// empty list (0 of 0) gives 全不選.
        /// </summary>
        private void RefreshAllItemText()
        {
            if (AllCheckedItems == AllItems)
            {
                SelectAllText = "全不選";
            }
            else
            {
                SelectAllText = "全選";
            }
        }

        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        #region 屬性集區
        /// <summary>
        /// Each setter returns early on an equal value, so PropertyChanged fires only on a real
        /// change; strings compare ordinally, and commands and collections compare with Equals.
        /// </summary>
        public string SelectAllText { get { return selectAllText; } set { if (string.Equals(selectAllText, value, StringComparison.Ordinal)) { return; } selectAllText = value; OnPropertyChanged(); } }
        public int AllItems { get { return _AllItems; } set { if (_AllItems == value) { return; } _AllItems = value; OnPropertyChanged(); } }
        public int AllCheckedItems { get { return _allCheckedItems; } set { if (_allCheckedItems == value) { return; } _allCheckedItems = value; OnPropertyChanged(); } }
        public DelegateCommand ItemTapCommand { get { return itemTapCommand; } set { if (Equals(itemTapCommand, value)) { return; } itemTapCommand = value; OnPropertyChanged(); } }
        public DelegateCommand CompletionCommand { get { return completionCommand; } set { if (Equals(completionCommand, value)) { return; } completionCommand = value; OnPropertyChanged(); } }
        public DelegateCommand AllStateChangeCommand { get { return allStateChangeCommand; } set { if (Equals(allStateChangeCommand, value)) { return; } allStateChangeCommand = value; OnPropertyChanged(); } }
        public DelegateCommand FilterCommand { get { return filterCommand; } set { if (Equals(filterCommand, value)) { return; } filterCommand = value; OnPropertyChanged(); } }
        public DelegateCommand SearchBarEmptyCommand { get { return searchBarEmptyCommand; } set { if (Equals(searchBarEmptyCommand, value)) { return; } searchBarEmptyCommand = value; OnPropertyChanged(); } }
        public DelegateCommand<MsgSubscriptionNode> ItemStateChangeCommand { get { return itemStateChangeCommand; } set { if (Equals(ItemStateChangeCommand, value)) { return; } itemStateChangeCommand = value; OnPropertyChanged(); } }

        public ObservableCollection<MsgSubscriptionNode> MsgSubscriptionNodes { get { return msgSubscriptionNodes; } set { if (Equals(MsgSubscriptionNodes, value)) { return; } msgSubscriptionNodes = value; OnPropertyChanged(); } }
        public MsgSubscriptionNode MsgSubscriptionNodeSelectedItem { get { return msgSubscriptionNodeSelectedItem; } set { if (Equals(msgSubscriptionNodeSelectedItem, value)) { return; } msgSubscriptionNodeSelectedItem = value; OnPropertyChanged(); } }
        public bool AllCheckBoxCheckd { get { return allCheckBoxCheckd; } set { if (allCheckBoxCheckd == value) { return; } allCheckBoxCheckd = value; OnPropertyChanged(); } }
        public bool CompletionLoading { get { return completionLoading; } set { if (completionLoading == value) { return; } completionLoading = value; OnPropertyChanged(); } }
        public bool BeginAllOperation { get { return beginAllOperation; } set { if (beginAllOperation == value) { return; } beginAllOperation = value; OnPropertyChanged(); } }
        public string SearchBarText { get { return searchBarText; } set { if (string.Equals(searchBarText, value, StringComparison.Ordinal)) { return; } searchBarText = value; OnPropertyChanged(); } }

        public List<MsgSubscriptionDatum> HasLoadedMsgSubscriptionDatums { get { return hasLoadedMsgSubscriptionDatums; } set { if (Equals(HasLoadedMsgSubscriptionDatums, value)) { return; } hasLoadedMsgSubscriptionDatums = value; OnPropertyChanged(); } }
        public List<MsgSubscriptionNode> HasChangedMsgSubscriptionNodes { get { return hasChangedMsgSubscriptionNodes; } set { if (Equals(HasChangedMsgSubscriptionNodes, value)) { return; } hasChangedMsgSubscriptionNodes = value; OnPropertyChanged(); } }
        #endregion 屬性集區
    }
}
