// Stand-in for Prism.Forms/Prism.Unity.Forms, written from the app's callers in src.
namespace Prism.Navigation
{
    /// <summary>Called on a page (and its BindingContext) before it is shown.</summary>
    public interface INavigatingAware
    {
        void OnNavigatingTo(INavigationParameters parameters);
    }

    /// <summary>Called on the page left and on the page shown.</summary>
    public interface INavigatedAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);

        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface INavigationAware : INavigatedAware, INavigatingAware
    {
    }
}
