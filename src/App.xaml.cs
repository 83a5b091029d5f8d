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
            containerRegistry.RegisterForNavigation<JALNOVIAHomePage>();
            containerRegistry.RegisterForNavigation<LYIPCCPVC1Page>();
            containerRegistry.RegisterForNavigation<LYIPCCPVC2Page>();
            containerRegistry.RegisterForNavigation<LYIPCCUT1Page>();
            containerRegistry.RegisterForNavigation<LYIPCCUT2Page>();
            containerRegistry.RegisterForNavigation<LYIPCCUT3Page>();
            containerRegistry.RegisterForNavigation<LYIPCCVCM1Page>();
            containerRegistry.RegisterForNavigation<LYIPCCVCM2Page>();
            containerRegistry.RegisterForNavigation<LYIPCCVCM3Page>();
            containerRegistry.RegisterForNavigation<LYIPCCPP1Page>();
            containerRegistry.RegisterForNavigation<LYIPCCPP1testPage>();
            containerRegistry.RegisterForNavigation<LYIPCCPP2Page>();
            containerRegistry.RegisterForNavigation<LYIPCCPP3Page>();
            containerRegistry.RegisterForNavigation<LYIPCCPP4Page>();
            containerRegistry.RegisterForNavigation<LYIPCCPP5Page>();
            containerRegistry.RegisterForNavigation<LYIPCCPP6Page>();
            containerRegistry.RegisterForNavigation<LYIPCCPP11Page>();
            containerRegistry.RegisterForNavigation<LYIPCCPP12Page>();
            containerRegistry.RegisterForNavigation<AlertMessagePage>();
            containerRegistry.RegisterForNavigation<AlertConditionPage>();
            containerRegistry.RegisterForNavigation<MsgCategorySubscriptionPage>();
            containerRegistry.RegisterForNavigation<AddMenuItemPage>();
            containerRegistry.RegisterForNavigation<WebPage>();
            containerRegistry.RegisterForNavigation<MsgCategorySettingPage>();
            containerRegistry.RegisterForNavigation<HistoricaltrendPage>();
            containerRegistry.RegisterForNavigation<TagTrendPage>();
            containerRegistry.RegisterForNavigation<JWNaOHTrendPage>();
            containerRegistry.RegisterForNavigation<DorleDorHomePage>();
            containerRegistry.RegisterForNavigation<DorleDorDMFDistillAPage>();
            containerRegistry.RegisterForNavigation<DorleDorDMFDistillBPage>();
            containerRegistry.RegisterForNavigation<DorleDorDMFPolyPage>();
            containerRegistry.RegisterForNavigation<DorleDorDMSOPolyPage>();
            containerRegistry.RegisterForNavigation<DorleDorDMSOSpinPage>();
            containerRegistry.RegisterForNavigation<DorleDorRawMaterInventPage>();
            containerRegistry.RegisterForNavigation<JWNaOHHomePage>();
            containerRegistry.RegisterForNavigation<JWNaOHFlakeBurnerPage>();
            containerRegistry.RegisterForNavigation<JWNaOHProductTankPage>();
            containerRegistry.RegisterForNavigation<EnvirProtectMonHomePage>();
            containerRegistry.RegisterForNavigation<JWEnvirProtectMonPage>();
            containerRegistry.RegisterForNavigation<LYEnvirProtectMonPage>();
            containerRegistry.RegisterForNavigation<VALMETIXHomePage>();
            containerRegistry.RegisterForNavigation<JWCEMSJP1Page>();
            containerRegistry.RegisterForNavigation<JWCEMSJP3Page>();
            containerRegistry.RegisterForNavigation<JWCEMSJP4Page>();
            containerRegistry.RegisterForNavigation<JWCEMSJP5Page>();
            containerRegistry.RegisterForNavigation<JWCWMSHomePage>();
            containerRegistry.RegisterForNavigation<JWCWMSD01Page>();
            containerRegistry.RegisterForNavigation<JWCWMSD02Page>();
            containerRegistry.RegisterForNavigation<JWCWMSD0320Page>();
            containerRegistry.RegisterForNavigation<JWCWMSD0345Page>();
            containerRegistry.RegisterForNavigation<JWCWMSD04Page>();
        }
    }
}
