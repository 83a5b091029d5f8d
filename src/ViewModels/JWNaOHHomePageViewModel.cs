/*
 * Serves as the home page view model, offering two commands that each go to a fixed page by name
 * through the injected Prism navigation service. The constructor creates both commands once. The
 * setters raise a change notification only when a different instance is assigned. The three
 * navigation callbacks do nothing.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using PropertyChanged;

using Xamarin.Essentials;
using Prism.Navigation;
using Prism.Services;
using Prism.Commands;

namespace lanlaLor.ViewModels
{
    public class JWNaOHHomePageViewModel : INotifyPropertyChanged, INavigationAware
    {
        public event PropertyChangedEventHandler PropertyChanged;

        DelegateCommand productTankCommand;
        public DelegateCommand ProductTankCommand
        {
            get { return productTankCommand; }
            // Returning early on an equal value means assigning the same command again raises no
            // PropertyChanged event.
            set { if (object.Equals(productTankCommand, value)) { return; } productTankCommand = value; OnPropertyChanged(); }
        }
        DelegateCommand flakeBurnerCommand;
        public DelegateCommand FlakeBurnerCommand
        {
            get { return flakeBurnerCommand; }
            set { if (object.Equals(flakeBurnerCommand, value)) { return; } flakeBurnerCommand = value; OnPropertyChanged(); }
        }

        private readonly INavigationService navigationService;
        public JWNaOHHomePageViewModel(INavigationService navigationService)
        {
            this.navigationService = navigationService;

            // The page name is passed to NavigateAsync only when the command runs, not when it is
            // created.
            ProductTankCommand = new DelegateCommand(() => {
                navigationService.NavigateAsync("JWNaOHProductTankPage");
            });

            FlakeBurnerCommand = new DelegateCommand(() => {
                navigationService.NavigateAsync("JWNaOHFlakeBurnerPage");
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

        /// <summary>
        /// CallerMemberName fills in the caller's name, so the ProductTankCommand setter reports
        /// "ProductTankCommand".
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
