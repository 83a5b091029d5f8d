/*
 * Backs a home page whose six commands each navigate, through the injected Prism navigation
 * service, to another page named by a fixed string. The constructor stores the service before
 * building the commands, and every command lambda reads that stored field; the navigation hooks do
 * nothing.
 */
using Prism.Commands;
using Prism.Navigation;
using PropertyChanged;

namespace lanlaLor.ViewModels
{
    /// <summary>
    /// The PropertyChanged weaver adds INotifyPropertyChanged, so replacing a command through its
    /// setter notifies bound views.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class DorleDorHomePageViewModel : INavigationAware
    {
        readonly INavigationService navigationService;

        public DelegateCommand DMFPolymerizationCommand { get; set; }
        public DelegateCommand DMFDistillationACommand { get; set; }
        public DelegateCommand DMFDistillationBCommand { get; set; }

        public DelegateCommand DMSOPolymerizationCommand { get; set; }
        public DelegateCommand DMSOSpinningCommand { get; set; }

        public DelegateCommand RawMaterialInventoryCommand { get; set; }


        public DorleDorHomePageViewModel(INavigationService _navigationService)
        {
            navigationService = _navigationService;

            // Each page name must match a name registered for navigation. The returned task is not
            // awaited, so the command returns before navigation completes.
            DMFPolymerizationCommand = new DelegateCommand(() => {
                navigationService.NavigateAsync("DorleDorDMFPolyPage");
            });

            DMFDistillationACommand = new DelegateCommand(() => {
                navigationService.NavigateAsync("DorleDorDMFDistillAPage");
            });

            DMFDistillationBCommand = new DelegateCommand(() => {
                navigationService.NavigateAsync("DorleDorDMFDistillBPage");
            });

            DMSOPolymerizationCommand = new DelegateCommand(() => {
                navigationService.NavigateAsync("DorleDorDMSOPolyPage");
            });

            DMSOSpinningCommand = new DelegateCommand(() => {
                navigationService.NavigateAsync("DorleDorDMSOSpinPage");
            });

            RawMaterialInventoryCommand = new DelegateCommand(() => {
                navigationService.NavigateAsync("DorleDorRawMaterInventPage");
            });
        }

        #region 路由函数
        /// <summary>
        /// These hooks are present to satisfy INavigationAware; no navigation parameters are read.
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
        #endregion
    }
}
