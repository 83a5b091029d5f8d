using Prism.Commands;
using Prism.Navigation;
using PropertyChanged;
using System.ComponentModel;

namespace lanlaLor.ViewModels
{
    /// <summary>
    /// CEMS home page. Each command opens one stack's readings page by its page name, and all
    /// commands are created once in the constructor.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class VALMETIXHomePageViewModel : INotifyPropertyChanged, INavigationAware
    {
        DelegateCommand _JWCEMSJP1Command;
        DelegateCommand _JWCEMSJP3Command;
        DelegateCommand _JWCEMSJP4Command;
        DelegateCommand _JWCEMSJP5Command;

        public event PropertyChangedEventHandler PropertyChanged;

        public DelegateCommand JWCEMSJP1Command
        {
            get { return _JWCEMSJP1Command; }
            set
            {
                if (Equals(_JWCEMSJP1Command, value)) return;
                _JWCEMSJP1Command = value;
                RaisePropertyChanged(nameof(JWCEMSJP1Command));
            }
        }
        public DelegateCommand JWCEMSJP3Command
        {
            get { return _JWCEMSJP3Command; }
            set
            {
                if (Equals(_JWCEMSJP3Command, value)) return;
                _JWCEMSJP3Command = value;
                RaisePropertyChanged(nameof(JWCEMSJP3Command));
            }
        }
        public DelegateCommand JWCEMSJP4Command
        {
            get { return _JWCEMSJP4Command; }
            set
            {
                if (Equals(_JWCEMSJP4Command, value)) return;
                _JWCEMSJP4Command = value;
                RaisePropertyChanged(nameof(JWCEMSJP4Command));
            }
        }
        public DelegateCommand JWCEMSJP5Command
        {
            get { return _JWCEMSJP5Command; }
            set
            {
                if (Equals(_JWCEMSJP5Command, value)) return;
                _JWCEMSJP5Command = value;
                RaisePropertyChanged(nameof(JWCEMSJP5Command));
            }
        }
        readonly INavigationService navigationService;
        public VALMETIXHomePageViewModel(INavigationService navigationService)
        {
            this.navigationService = navigationService;
            // Each key must match a page name registered for navigation.
            JWCEMSJP1Command = new DelegateCommand(() => {
                navigationService.NavigateAsync("JWCEMSJP1Page");
            });
            JWCEMSJP3Command = new DelegateCommand(() => {
                navigationService.NavigateAsync("JWCEMSJP3Page");
            });
            JWCEMSJP4Command = new DelegateCommand(() => {
                navigationService.NavigateAsync("JWCEMSJP4Page");
            });
            JWCEMSJP5Command = new DelegateCommand(() => {
                navigationService.NavigateAsync("JWCEMSJP5Page");
            });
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
