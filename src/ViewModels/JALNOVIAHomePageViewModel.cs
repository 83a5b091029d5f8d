/*
 * Exposes fourteen parameterless commands, each of which sends the app to one fixed page by name
 * through the Prism navigation service given to the constructor. The constructor builds every
 * command once, and no other state is kept. The navigation callbacks are empty, so arriving at or
 * leaving this page changes nothing.
 */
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
    public class JALNOVIAHomePageViewModel: INotifyPropertyChanged,INavigationAware,INavigatedAware
    {
        #region Properties
        /// <summary>
        /// Stored from the constructor, but the command actions below capture the constructor
        /// parameter instead of this field; both hold the same service.
        /// </summary>
        private readonly INavigationService navigationService;
        #endregion
        /// <summary>
        /// The three navigation callbacks do nothing, so any parameters passed to or from this page
        /// are ignored.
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

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Each command is assigned in the constructor with no can-execute check, so it always
        /// reports itself as executable; the public setter lets other code replace a command
        /// afterwards.
        /// </summary>
        public DelegateCommand LYIPCCPVC1Command { get; set; }
        public DelegateCommand LYIPCCPVC2Command { get; set; }
        public DelegateCommand LYIPCCUT1Command { get; set; }
        public DelegateCommand LYIPCCUT2Command { get; set; }
        public DelegateCommand LYIPCCUT3Command { get; set; }
        public DelegateCommand LYIPCCVCM1Command { get; set; }
        public DelegateCommand LYIPCCVCM2Command { get; set; }
        public DelegateCommand LYIPCCVCM3Command { get; set; }

        /// <summary>
        /// These six follow the same pattern as the eight above, each with its own page name.
        /// </summary>
        public DelegateCommand LYIPCCPP1Command { get; set; }
        public DelegateCommand LYIPCCPP2Command { get; set; }
        public DelegateCommand LYIPCCPP3Command { get; set; }
        public DelegateCommand LYIPCCPP4Command { get; set; }
        public DelegateCommand LYIPCCPP5Command { get; set; }
        public DelegateCommand LYIPCCPP6Command { get; set; }

        public JALNOVIAHomePageViewModel(INavigationService navigationService)
        {
            this.navigationService = navigationService;
            // Each page string is a navigation key and must match a page name the navigation
            // service can resolve, or the command reaches no page.
            LYIPCCPVC1Command = new DelegateCommand(() =>
            {
                // The task from NavigateAsync is not awaited, so the command returns as soon as
                // navigation has started rather than after it finishes.
                navigationService.NavigateAsync("LYIPCCPVC1Page");
            });

            LYIPCCPVC2Command = new DelegateCommand(() =>
            {
                navigationService.NavigateAsync("LYIPCCPVC2Page");
            });

            LYIPCCUT1Command = new DelegateCommand(() =>
            {
                navigationService.NavigateAsync("LYIPCCUT1Page");
            });

            LYIPCCUT2Command = new DelegateCommand(() =>
            {
                navigationService.NavigateAsync("LYIPCCUT2Page");
            });
            LYIPCCUT3Command = new DelegateCommand(() =>
            {
                navigationService.NavigateAsync("LYIPCCUT3Page");
            });


            LYIPCCVCM1Command = new DelegateCommand(() =>
            {
                navigationService.NavigateAsync("LYIPCCVCM1Page");
            });


            LYIPCCVCM2Command = new DelegateCommand(() =>
            {
                navigationService.NavigateAsync("LYIPCCVCM2Page");
            });


            LYIPCCVCM3Command = new DelegateCommand(() =>
            {
                navigationService.NavigateAsync("LYIPCCVCM3Page");
            });
            LYIPCCPP1Command = new DelegateCommand(() =>
            {
                navigationService.NavigateAsync("LYIPCCPP1Page");
            });
            LYIPCCPP2Command = new DelegateCommand(() =>
            {
                navigationService.NavigateAsync("LYIPCCPP2Page");
            });
            LYIPCCPP3Command = new DelegateCommand(() =>
            {
                navigationService.NavigateAsync("LYIPCCPP3Page");
            });
            LYIPCCPP4Command = new DelegateCommand(() =>
            {
                navigationService.NavigateAsync("LYIPCCPP4Page");
            });
            LYIPCCPP5Command = new DelegateCommand(() =>
            {
                navigationService.NavigateAsync("LYIPCCPP5Page");
            });
            LYIPCCPP6Command = new DelegateCommand(() =>
            {
                navigationService.NavigateAsync("LYIPCCPP6Page");
            });
        }
    }
}
