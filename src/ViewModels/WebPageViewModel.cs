using Prism.Commands;
using Prism.Navigation;
using PropertyChanged;
using System.ComponentModel;

namespace lanlaLor.ViewModels
{
    /// <summary>
    /// Shows a menu entry's Link under its Title; busy until the web view has navigated.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class WebPageViewModel : INotifyPropertyChanged, INavigationAware
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string Title { get; set; }

        public string Link { get; set; }

        public bool IsBusy { get; set; } = true;

        public DelegateCommand NavigatedCommand { get; set; }

        public WebPageViewModel()
        {
            NavigatedCommand = new DelegateCommand(() =>
            {
                IsBusy = false;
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
            Title = parameters.GetValue<string>("Title");
            Link = parameters.GetValue<string>("Link");
        }
    }
}
