/*
 * Exposes five bindable commands for a home page, each of which asks Prism's navigation service to
 * open a fixed page key. The constructor builds all five commands once, and views read them
 * through the properties. Each property setter ignores an equal value; otherwise it stores the
 * value and raises PropertyChanged through RaisePropertyChanged. The three navigation callbacks
 * are empty, so arriving at or leaving this page changes no state.
 */
using Acr.UserDialogs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using PropertyChanged;
using System.ComponentModel;
using lanlaLor.Helpers;

namespace lanlaLor.ViewModels
{
    /// <summary>
    /// The weaving attribute from the PropertyChanged library marks the class for change
    /// notification, yet the class also declares its own event and raiser, and the setters below
    /// call that raiser explicitly.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class JWCWMSHomePageViewModel : INotifyPropertyChanged, INavigationAware
    {
        /// <summary>
        /// Backing fields for the commands, written through the properties so that any replacement
        /// is announced to bindings.
        /// </summary>
        DelegateCommand _JWCWMSD01Command;
        DelegateCommand _JWCWMSD02Command;
        DelegateCommand _JWCWMSD0320Command;
        DelegateCommand _JWCWMSD0345Command;
        DelegateCommand _JWCWMSD04Command;

        public event PropertyChangedEventHandler PropertyChanged;

        public DelegateCommand JWCWMSD01Command
        {
            get { return _JWCWMSD01Command; }
            set
            {
                // Reassigning the same command instance returns here, so no PropertyChanged event
                // is raised for it.
                if (Equals(_JWCWMSD01Command, value)) return;
                _JWCWMSD01Command = value;
                RaisePropertyChanged(nameof(JWCWMSD01Command));
            }
        }
        public DelegateCommand JWCWMSD02Command
        {
            get { return _JWCWMSD02Command; }
            set
            {
                if (Equals(_JWCWMSD02Command, value)) return;
                _JWCWMSD02Command = value;
                RaisePropertyChanged(nameof(JWCWMSD02Command));
            }
        }
        public DelegateCommand JWCWMSD0320Command
        {
            get { return _JWCWMSD0320Command; }
            set
            {
                if (Equals(_JWCWMSD0320Command, value)) return;
                _JWCWMSD0320Command = value;
                RaisePropertyChanged(nameof(JWCWMSD0320Command));
            }
        }
        public DelegateCommand JWCWMSD0345Command
        {
            get { return _JWCWMSD0345Command; }
            set
            {
                if (Equals(_JWCWMSD0345Command, value)) return;
                _JWCWMSD0345Command = value;
                RaisePropertyChanged(nameof(JWCWMSD0345Command));
            }
        }
        public DelegateCommand JWCWMSD04Command
        {
            get { return _JWCWMSD04Command; }
            set
            {
                if (Equals(_JWCWMSD04Command, value)) return;
                _JWCWMSD04Command = value;
                RaisePropertyChanged(nameof(JWCWMSD04Command));
            }
        }
        readonly INavigationService navigationService;
        /// <summary>
        /// The navigation service comes from Prism's container, and each command lambda captures
        /// it. Each key must match a page registered for navigation: for example,
        /// JWCWMSD0320Command asks for "JWCWMSD0320Page".
        /// </summary>
        public JWCWMSHomePageViewModel(INavigationService navigationService)
        {

            this.navigationService = navigationService;
            JWCWMSD01Command = new DelegateCommand(() => {
                // The task from NavigateAsync is not awaited, so Execute returns as soon as
                // navigation starts and its result is not inspected.
                navigationService.NavigateAsync("JWCWMSD01Page");
            });
            JWCWMSD02Command = new DelegateCommand(() => {

                navigationService.NavigateAsync("JWCWMSD02Page");
            });
            JWCWMSD0320Command = new DelegateCommand(() => {
                navigationService.NavigateAsync("JWCWMSD0320Page");
            });
            JWCWMSD0345Command = new DelegateCommand(() => {
                navigationService.NavigateAsync("JWCWMSD0345Page");
            });
            JWCWMSD04Command = new DelegateCommand(() => {
                navigationService.NavigateAsync("JWCWMSD04Page");
            });
        }
        /// <summary>
        /// Prism calls these hooks when the page is left, after it is shown and before it is shown.
        /// None of them reads its parameters, so values passed to this page are dropped.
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
        /// The event is copied to a local before the null check, so a handler removed between the
        /// check and the call cannot cause a null invocation. With no subscribers, nothing happens.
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
