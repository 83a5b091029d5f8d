// Stand-in for Prism.Forms/Prism.Unity.Forms, written from the app's callers in src.
using System;
using System.Threading.Tasks;

namespace Prism.Navigation
{
    /// <summary>Navigates by page names registered for navigation ("/A/B/C?key=value" or "X").</summary>
    public interface INavigationService
    {
        Task<INavigationResult> NavigateAsync(string name);

        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters);

        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters, bool? useModalNavigation, bool animated);

        Task<INavigationResult> GoBackAsync();

        Task<INavigationResult> GoBackAsync(INavigationParameters parameters);
    }

    public interface INavigationResult
    {
        bool Success { get; }

        Exception Exception { get; }
    }

    class NavigationResult : INavigationResult
    {
        public bool Success { get; set; }

        public Exception Exception { get; set; }
    }

    public enum NavigationMode
    {
        Back,
        New,
    }
}
