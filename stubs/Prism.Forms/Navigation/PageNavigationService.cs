// Stand-in for Prism.Forms/Prism.Unity.Forms, written from the app's callers in src.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Mvvm;
using Unity;
using Xamarin.Forms;

namespace Prism.Navigation
{
    /// <summary>
    /// Navigation from one page (the page a view model belongs to), or from the application when
    /// it has no page. Absolute names ("/A/B") replace Application.MainPage; relative names go
    /// into the page's MasterDetailPage detail, onto its NavigationPage, or modally.
    /// </summary>
    class PageNavigationService : INavigationService
    {
        /// <summary>The NavigationPage that GoBackAsync is popping.</summary>
        static NavigationPage goingBack;

        readonly Page page;

        public PageNavigationService()
        {
        }

        internal PageNavigationService(Page page)
        {
            this.page = page;
        }

        public Task<INavigationResult> NavigateAsync(string name) => NavigateAsync(name, null, null, true);

        public Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters) =>
            NavigateAsync(name, parameters, null, true);

        public async Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            try
            {
                await Navigate(name, parameters, useModalNavigation, animated);
                return new NavigationResult { Success = true };
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"Navigation to '{name}' failed: {ex}");
                return new NavigationResult { Success = false, Exception = ex };
            }
        }

        public Task<INavigationResult> GoBackAsync() => GoBackAsync(null);

        public async Task<INavigationResult> GoBackAsync(INavigationParameters parameters)
        {
            try
            {
                var backParameters = Copy(parameters);
                backParameters.Mode = NavigationMode.Back;
                var current = page ?? Application.Current.MainPage;
                var navigationPage = current as NavigationPage ?? EnclosingNavigationPage(current);
                List<Page> left;
                if (navigationPage != null && navigationPage.Navigation.NavigationStack.Count > 1)
                {
                    left = PageChain.Visible(navigationPage.CurrentPage);
                    goingBack = navigationPage;
                    try
                    {
                        await navigationPage.PopAsync(true);
                    }
                    finally
                    {
                        goingBack = null;
                    }
                }
                else if (Application.Current.MainPage.Navigation.ModalStack.Count > 0)
                {
                    left = PageChain.Visible(Application.Current.MainPage.Navigation.ModalStack.Last());
                    await Application.Current.MainPage.Navigation.PopModalAsync(true);
                }
                else
                {
                    return new NavigationResult { Success = false, Exception = new InvalidOperationException("There is no page to go back to.") };
                }
                foreach (var p in left)
                    Call<INavigatedAware>(p, a => a.OnNavigatedFrom(backParameters));
                Call<INavigatedAware>(PageChain.Visible(PageChain.TopRoot()).Last(), a => a.OnNavigatedTo(backParameters));
                return new NavigationResult { Success = true };
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"Going back failed: {ex}");
                return new NavigationResult { Success = false, Exception = ex };
            }
        }

        async Task Navigate(string name, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            var absolute = name.StartsWith("/");
            var segments = name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (segments.Length == 0)
                throw new ArgumentException($"'{name}' names no page.", nameof(name));

            // Create every page of the name; each learns it is coming before it shows.
            var pages = new List<Page>();
            var pageParameters = new List<NavigationParameters>();
            foreach (var segment in segments)
            {
                var q = segment.IndexOf('?');
                var segmentParameters = new NavigationParameters(q < 0 ? null : segment.Substring(q + 1));
                if (parameters != null)
                    foreach (var entry in parameters)
                        segmentParameters.Add(entry.Key, entry.Value);
                var created = CreatePage(q < 0 ? segment : segment.Substring(0, q));
                Call<INavigatingAware>(created, a => a.OnNavigatingTo(segmentParameters));
                pages.Add(created);
                pageParameters.Add(segmentParameters);
            }

            // Put each further page inside the one before it.
            for (var i = 1; i < pages.Count; i++)
                await PlaceAfter(pages[i - 1], pages[i], useModalNavigation, animated);

            var current = page ?? Application.Current.MainPage;
            var mainPage = Application.Current.MainPage;
            List<Page> left;
            if (absolute || mainPage == null)
            {
                left = mainPage == null ? new List<Page>() : PageChain.Visible(PageChain.TopRoot());
                while (mainPage != null && mainPage.Navigation.ModalStack.Count > 0)
                    await mainPage.Navigation.PopModalAsync(false);
                Application.Current.MainPage = pages[0];
            }
            else if ((current as MasterDetailPage ?? MasterOf(current)) is MasterDetailPage masterDetail)
            {
                left = masterDetail.Detail == null ? new List<Page>() : PageChain.Visible(masterDetail.Detail);
                masterDetail.Detail = pages[0];
                masterDetail.IsPresented = false;
            }
            else
            {
                var navigationPage = current as NavigationPage ?? EnclosingNavigationPage(current);
                var modal = useModalNavigation ?? navigationPage == null;
                left = new List<Page> { PageChain.Visible(modal ? PageChain.TopRoot() : navigationPage).Last() };
                if (modal)
                    await Application.Current.MainPage.Navigation.PushModalAsync(pages[0], animated);
                else if (navigationPage != null)
                    await navigationPage.PushAsync(pages[0], animated);
                else
                    throw new InvalidOperationException($"'{name}' cannot be pushed without modal navigation: the page is not in a NavigationPage.");
            }

            var fromParameters = Copy(parameters);
            foreach (var p in left)
                Call<INavigatedAware>(p, a => a.OnNavigatedFrom(fromParameters));
            for (var i = 0; i < pages.Count; i++)
                Call<INavigatedAware>(pages[i], a => a.OnNavigatedTo(pageParameters[i]));
        }

        /// <summary>Makes the page registered under the key, through the container, with its view model.</summary>
        static Page CreatePage(string key)
        {
            if (!NavigationRegistry.Pages.TryGetValue(key, out var pageType))
                throw new InvalidOperationException($"No page is registered for navigation under the name '{key}'.");
            var created = (Page)NavigationRegistry.Container.Resolve(pageType);
            if (!created.IsSet(ViewModelLocator.AutowireViewModelProperty))
                ViewModelLocator.Autowire(created);
            if (created is NavigationPage navigationPage)
                navigationPage.Popped += OnSystemBack;
            return created;
        }

        /// <summary>A pop not made by GoBackAsync (the system back button): the pages learn it as going back.</summary>
        static void OnSystemBack(object sender, NavigationEventArgs e)
        {
            if (ReferenceEquals(sender, goingBack))
                return;
            var backParameters = new NavigationParameters { Mode = NavigationMode.Back };
            foreach (var p in PageChain.Visible(e.Page))
                Call<INavigatedAware>(p, a => a.OnNavigatedFrom(backParameters));
            Call<INavigatedAware>(PageChain.Visible(((NavigationPage)sender).CurrentPage).Last(), a => a.OnNavigatedTo(backParameters));
        }

        static async Task PlaceAfter(Page previous, Page next, bool? useModalNavigation, bool animated)
        {
            if (previous is MasterDetailPage masterDetail)
            {
                masterDetail.Detail = next;
                return;
            }
            var navigationPage = previous as NavigationPage ?? EnclosingNavigationPage(previous);
            if (navigationPage != null && useModalNavigation != true)
                await navigationPage.PushAsync(next, false);
            else
                await previous.Navigation.PushModalAsync(next, animated);
        }

        static NavigationPage EnclosingNavigationPage(Page p)
        {
            for (var e = p?.Parent; e != null; e = e.Parent)
                if (e is NavigationPage navigationPage)
                    return navigationPage;
            return null;
        }

        static MasterDetailPage MasterOf(Page p) =>
            p?.Parent is MasterDetailPage masterDetail && masterDetail.Master == p ? masterDetail : null;

        static NavigationParameters Copy(INavigationParameters parameters)
        {
            var copy = new NavigationParameters();
            if (parameters != null)
                foreach (var entry in parameters)
                    copy.Add(entry.Key, entry.Value);
            return copy;
        }

        /// <summary>Calls the page, then its own view model (not one inherited from its parent), when they implement T.</summary>
        static void Call<T>(Page p, Action<T> action) where T : class
        {
            if (p is T pageAware)
                action(pageAware);
            if (p.BindingContext is T viewModelAware && !ReferenceEquals(p.BindingContext, p)
                && !ReferenceEquals(p.BindingContext, p.Parent?.BindingContext))
                action(viewModelAware);
        }
    }
}
