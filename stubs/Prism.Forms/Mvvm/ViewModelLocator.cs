// Stand-in for Prism.Forms/Prism.Unity.Forms, written from the app's callers in src.
using System;
using Prism.Navigation;
using Unity;
using Unity.Resolution;
using Xamarin.Forms;

namespace Prism.Mvvm
{
    /// <summary>
    /// AutowireViewModel="True" sets the view's BindingContext at once to its view model: the type
    /// registered for the view, else by convention (N.Views.XPage -> N.ViewModels.XPageViewModel).
    /// The view model comes from the container with the page's own INavigationService.
    /// </summary>
    public static class ViewModelLocator
    {
        public static readonly BindableProperty AutowireViewModelProperty =
            BindableProperty.CreateAttached("AutowireViewModel", typeof(bool), typeof(ViewModelLocator), false,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    if ((bool)newValue)
                        Autowire(bindable);
                });

        public static bool GetAutowireViewModel(BindableObject bindable) => (bool)bindable.GetValue(AutowireViewModelProperty);

        public static void SetAutowireViewModel(BindableObject bindable, bool value) => bindable.SetValue(AutowireViewModelProperty, value);

        internal static void Autowire(BindableObject view)
        {
            var viewModelType = ViewModelTypeFor(view.GetType());
            if (viewModelType == null)
                return;
            var container = NavigationRegistry.Container;
            if (view is Page page)
                view.BindingContext = container.Resolve(viewModelType,
                    new DependencyOverride<INavigationService>(new PageNavigationService(page)));
            else
                view.BindingContext = container.Resolve(viewModelType);
        }

        static Type ViewModelTypeFor(Type viewType)
        {
            if (NavigationRegistry.ViewModels.TryGetValue(viewType, out var registered))
                return registered;
            var ns = viewType.Namespace ?? "";
            if (ns == "Views")
                ns = "ViewModels";
            else if (ns.EndsWith(".Views"))
                ns = ns.Substring(0, ns.Length - "Views".Length) + "ViewModels";
            var name = (ns.Length > 0 ? ns + "." : "") + viewType.Name + "ViewModel";
            return viewType.Assembly.GetType(name);
        }
    }
}
