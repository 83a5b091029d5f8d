/*
 * Holds the date range and keyword used to filter alert messages. OnNavigatedTo takes the caller's
 * AlertMessageSettingPara to prefill the fields and keep its paging values. SearchCommand goes
 * back with a new parameter object that carries those paging values and the edited criteria under
 * the same key, while CancelCommand goes back with no parameters.
 */
using Prism.Commands;
using Prism.Navigation;
using XFLib.Models;
using System;
using System.ComponentModel;
using lanlaLor.Models;

namespace lanlaLor.ViewModels
{
    public class AlertConditionPageViewModel : INotifyPropertyChanged, INavigationAware
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private readonly INavigationService _navigationService;
        private ManagerResult managerResult;
        bool isOnNavigatedFrom;

        public AlertConditionPageViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;

            SearchCommand = new DelegateCommand(async () =>
            {
                NavigationParameters para = new NavigationParameters ();
                // Paging values come from the stored parameter, and dates and keyword from the
                // bound properties; when nothing was received, the paging values are those of a
                // newly constructed AlertMessageSettingPara.
                AlertMessageSettingPara searchPara = new AlertMessageSettingPara()
                {
                    PageSize = alertMessageSettingPara.PageSize,
                    BeginDate = BeginDate,
                    BeginIndex = alertMessageSettingPara.BeginIndex,
                    EndDate = CompletionDate,
                    EndIndex = alertMessageSettingPara.EndIndex,
                    Keyword = SearchKeyword
                };
                // Same key that OnNavigatedTo reads, so the parameter object travels back under
                // the name it arrived with.
                para.Add("AlertMessageSettingPara", searchPara);
                await _navigationService.GoBackAsync(para);

            });

            CancelCommand = new DelegateCommand(async () =>
            {
                // No parameters are passed, so the returned navigation parameters hold no
                // AlertMessageSettingPara entry.
                await _navigationService.GoBackAsync();
            });
        }
        public DateTime BeginDate { get; set; }
        public DateTime CompletionDate { get; set; }
        public string SearchKeyword { get; set; } = "";
        public DelegateCommand SearchCommand { get; set; }
        public DelegateCommand CancelCommand { get; set; }
        /// <summary>
        /// Last received search parameters, replaced in OnNavigatedTo and read by SearchCommand for
        /// PageSize and the indexes.
        /// </summary>
        AlertMessageSettingPara alertMessageSettingPara = new AlertMessageSettingPara();

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            AlertMessageSettingPara received = parameters.GetValue<AlertMessageSettingPara>("AlertMessageSettingPara");

            // Without a received parameter the fields keep their current values, which on a new
            // page are DateTime.MinValue dates and an empty keyword.
            if (received != null )
            {
                alertMessageSettingPara = received;
                SearchKeyword = alertMessageSettingPara.Keyword;
                BeginDate = alertMessageSettingPara.BeginDate;
                CompletionDate = alertMessageSettingPara.EndDate;
            }
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }

        public void SearchingData()
        {
        }

    }
}
