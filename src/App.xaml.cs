using lanlaLor.ViewModels;
using lanlaLor.Views;
using Prism;
using Prism.Ioc;
using Prism.Unity;
using Xamarin.Forms.Xaml;
using XFLib.Services;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
namespace lanlaLor
{
    public partial class App : PrismApplication
    {
        public App() : this(null) { }

        public App(IPlatformInitializer initializer) : base(initializer) { }

        protected override async void OnInitialized()
        {
            InitializeComponent();

            await NavigationService.NavigateAsync("SplashPage");
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Each view model gets its own managers; they share state through the managers' files.
            containerRegistry.Register<LoginManager>();
            containerRegistry.Register<LoginStatusManager>();
            containerRegistry.Register<SystemStateManager>();
            containerRegistry.Register<MItemManager>();
            containerRegistry.Register<LogDataManager>();
            containerRegistry.Register<SourceIPManager>();
            containerRegistry.Register<MsgRecordGetManager>();
            containerRegistry.Register<MsgRecordReadBatchManager>();
            containerRegistry.Register<MsgCategoryManager>();
            containerRegistry.Register<MsgSubscriptionManager>();
            containerRegistry.Register<MsgSubscriptionListManager>();
            containerRegistry.Register<MsgSubscriptionUpdateManager>();
            containerRegistry.Register<MsgUpdateSubBatchManager>();

            containerRegistry.RegisterForNavigation<SplashPage>();
            containerRegistry.RegisterForNavigation<TestLoginPage, LoginPageViewModel>("LoginPage");
            containerRegistry.RegisterForNavigation<MDPage>();
            containerRegistry.RegisterForNavigation<NaviPage>();
            containerRegistry.RegisterForNavigation<HomeMenuPage>();
        }
    }
}
