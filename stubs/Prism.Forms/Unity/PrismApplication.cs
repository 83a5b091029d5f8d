// Stand-in for Prism.Forms/Prism.Unity.Forms, written from the app's callers in src.
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Services;
using Unity;
using Unity.Lifetime;
using Xamarin.Forms;

namespace Prism.Unity
{
    /// <summary>
    /// An application on a Unity container: registers the navigation, dialog and event services,
    /// then the app's and the platform's types, then runs OnInitialized.
    /// </summary>
    public abstract class PrismApplication : Application
    {
        protected PrismApplication(IPlatformInitializer initializer = null)
        {
            var container = new UnityContainer();
            NavigationRegistry.Reset(container);
            container.RegisterType<INavigationService, PageNavigationService>();
            container.RegisterType<IPageDialogService, PageDialogService>();
            container.RegisterType<IEventAggregator, EventAggregator>(new ContainerControlledLifetimeManager());
            NavigationService = new PageNavigationService();
            var registry = new ContainerRegistry(container);
            RegisterTypes(registry);
            initializer?.RegisterTypes(registry);
            OnInitialized();
        }

        /// <summary>The application's navigation; an absolute name sets MainPage.</summary>
        protected INavigationService NavigationService { get; }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();
    }
}
