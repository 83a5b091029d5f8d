/*
 * Holds three command properties and assigns one of them in the constructor: an asynchronous
 * action that navigates by name to the page registered as JALNOVIAHomePage through the injected
 * Prism navigation service. The navigation callbacks are empty, so this view model keeps no state
 * from navigation.
 */
using System;
using System.ComponentModel;
using XFLib;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Prism.Navigation;
using Prism.Commands;
using lanlaLor.Views;
using Newtonsoft.Json;
using Acr.UserDialogs;

namespace lanlaLor.ViewModels
{
    public class LYEnvirProtectMonPageViewModel: INotifyPropertyChanged,INavigationAware,INavigatedAware
    {

        #region Properties
        private readonly INavigationService navigationService;
        #endregion
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public DelegateCommand LYCEMSTapCommand { get; set; }
        public DelegateCommand LYCWMSTapCommand { get; set; }
        public DelegateCommand JALNOVIATapCommand { get; set; }

        public LYEnvirProtectMonPageViewModel(INavigationService navigationService)
        {
            this.navigationService = navigationService;
            // Unlike the home page commands, this action awaits NavigateAsync, so the rest of the
            // lambda runs only after navigation completes; the command call itself still returns
            // at the first await.
            JALNOVIATapCommand = new DelegateCommand(async () =>
            {
                await navigationService.NavigateAsync("JALNOVIAHomePage");
            });
        }
    }
}
