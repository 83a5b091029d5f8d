/*
 * Backs a home page with two tap commands, each navigating through the injected navigation service
 * to a fixed page name without parameters. The navigation callbacks do nothing.
 */
using Prism.Commands;
using Prism.Navigation;
using PropertyChanged;
using System;

namespace lanlaLor.ViewModels
{
    [AddINotifyPropertyChangedInterface]
    public class EnvirProtectMonHomePageViewModel : INavigationAware, INavigatedAware
    {
        /// <summary>
        /// The setter skips the store when the same command instance is assigned again.
        /// </summary>
        private DelegateCommand jWEPMTapCommand;
        public DelegateCommand JWEPMTapCommand
        {
            get { return jWEPMTapCommand; }
            set
            {
                if (Equals(jWEPMTapCommand, value))
                {
                    return;
                }
                jWEPMTapCommand = value;
            }
        }
        private DelegateCommand lYEPMTapCommand;
        public DelegateCommand LYEPMTapCommand
        {
            get { return lYEPMTapCommand; }
            set
            {
                if (Equals(lYEPMTapCommand, value))
                {
                    return;
                }
                lYEPMTapCommand = value;
            }
        }
        private readonly INavigationService navigationService;
        /// <summary>
        /// Both commands are created once here, and each awaits NavigateAsync with its page name
        /// only.
        /// </summary>
        public EnvirProtectMonHomePageViewModel(INavigationService navigationService)
        {
            this.navigationService = navigationService;
            JWEPMTapCommand = new DelegateCommand(async () =>
            {
                await navigationService.NavigateAsync("JWEnvirProtectMonPage");
            });
            LYEPMTapCommand = new DelegateCommand(async () =>
            {
                await navigationService.NavigateAsync("LYEnvirProtectMonPage");
            });
        }
        /// <summary>
        /// All three navigation callbacks are empty, so arriving at or leaving this page changes no
        /// state.
        /// </summary>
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
