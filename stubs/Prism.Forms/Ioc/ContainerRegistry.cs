// Stand-in for Prism.Forms/Prism.Unity.Forms, written from the app's callers in src.
using Prism.Navigation;
using Unity;
using Unity.Lifetime;

namespace Prism.Ioc
{
    public interface IContainerRegistry
    {
        IContainerRegistry Register<T>();

        IContainerRegistry RegisterSingleton<T>();

        /// <summary>Registers the page under its type name.</summary>
        IContainerRegistry RegisterForNavigation<TView>();

        IContainerRegistry RegisterForNavigation<TView>(string key);

        /// <summary>Registers the page under the key (default its type name) with the view model its autowiring uses.</summary>
        IContainerRegistry RegisterForNavigation<TView, TViewModel>(string key = null);
    }

    /// <summary>Registrations into the Unity container.</summary>
    class ContainerRegistry : IContainerRegistry
    {
        readonly IUnityContainer container;

        internal ContainerRegistry(IUnityContainer container)
        {
            this.container = container;
        }

        public IContainerRegistry Register<T>()
        {
            container.RegisterType<T>();
            return this;
        }

        public IContainerRegistry RegisterSingleton<T>()
        {
            container.RegisterType<T>(new ContainerControlledLifetimeManager());
            return this;
        }

        public IContainerRegistry RegisterForNavigation<TView>() => RegisterForNavigation<TView>(typeof(TView).Name);

        public IContainerRegistry RegisterForNavigation<TView>(string key)
        {
            NavigationRegistry.Pages[key] = typeof(TView);
            return this;
        }

        public IContainerRegistry RegisterForNavigation<TView, TViewModel>(string key = null)
        {
            NavigationRegistry.ViewModels[typeof(TView)] = typeof(TViewModel);
            return RegisterForNavigation<TView>(key ?? typeof(TView).Name);
        }
    }
}
