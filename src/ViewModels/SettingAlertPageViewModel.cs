/*
 * View model for the alert settings page: it keeps the injected navigation service and implements
 * Prism's navigation callbacks with empty bodies, so navigating to or from the page changes no
 * state and raises no property changes.
 */
using Prism.Navigation;

namespace lanlaLor.ViewModels
{
    public class SettingAlertPageViewModel : System.ComponentModel.INotifyPropertyChanged, INavigationAware
    {
        private readonly INavigationService _navigationService;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public SettingAlertPageViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }
    }
}
