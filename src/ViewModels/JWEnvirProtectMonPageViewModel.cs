/*
 * Backs a landing page whose tap commands lead into area home pages through Prism navigation. The
 * constructor creates the VALMETIX and JWCWMS commands, and each one awaits NavigateAsync with a
 * fixed page key. The command properties announce a replacement through RaisePropertyChanged and
 * skip values equal to the current one. The navigation callbacks do nothing.
 */
using Acr.UserDialogs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using PropertyChanged;
using System;
using System.ComponentModel;
using lanlaLor.Views;

namespace lanlaLor.ViewModels
{
    /// <summary>
    /// This class has no weaving attribute, so change notification comes only from the handwritten
    /// event and setters.
    /// </summary>
    public class JWEnvirProtectMonPageViewModel : INotifyPropertyChanged, INavigationAware
    {
        DelegateCommand _VALMETIXTapCommand;
        DelegateCommand _JWCWMSTapCommand;
        DelegateCommand _JWIPCCTapCommand;

        public event PropertyChangedEventHandler PropertyChanged;

        readonly INavigationService navigationService;
        public JWEnvirProtectMonPageViewModel(INavigationService navigationService)
        {
            this.navigationService = navigationService;
            // DelegateCommand takes an Action, so this async lambda becomes async void. Execute
            // returns at the first await, and an exception from NavigateAsync never reaches the
            // caller of Execute.
            VALMETIXTapCommand = new DelegateCommand(async () => {
                await navigationService.NavigateAsync("VALMETIXHomePage");
            });

            JWCWMSTapCommand = new DelegateCommand(async () => {
                await navigationService.NavigateAsync("JWCWMSHomePage");
            });
        }
        public DelegateCommand VALMETIXTapCommand
        {
            get { return _VALMETIXTapCommand; }
            set
            {
                if (Equals(_VALMETIXTapCommand, value)) return;
                _VALMETIXTapCommand = value;
                RaisePropertyChanged(nameof(VALMETIXTapCommand));
            }
        }
        public DelegateCommand JWCWMSTapCommand
        {
            get { return _JWCWMSTapCommand; }
            set
            {
                if (Equals(_JWCWMSTapCommand, value)) return;
                _JWCWMSTapCommand = value;
                RaisePropertyChanged(nameof(JWCWMSTapCommand));
            }
        }
        public DelegateCommand JWIPCCTapCommand
        {
            get { return _JWIPCCTapCommand; }
            set
            {
                if (Equals(_JWIPCCTapCommand, value)) return;
                _JWIPCCTapCommand = value;
                RaisePropertyChanged(nameof(JWIPCCTapCommand));
            }
        }
        /// <summary>
        /// These Prism hooks are empty, so navigation parameters sent to this page are ignored.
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

        /// <summary>
        /// The handler is snapshotted and then invoked, so an unsubscribe during the call cannot
        /// cause a null reference, and with no listeners nothing is raised.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
