// Stand-in for Prism.Forms/Prism.Unity.Forms, written from the app's callers in src.
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Prism.Navigation
{
    /// <summary>Finds the pages on show under Application.MainPage.</summary>
    static class PageChain
    {
        /// <summary>The page shown at the root: the last modal page, else the main page.</summary>
        internal static Page TopRoot()
        {
            var mainPage = Application.Current.MainPage;
            return mainPage?.Navigation.ModalStack.LastOrDefault() ?? mainPage;
        }

        /// <summary>The page and the pages shown inside it (detail, navigation top), outermost first.</summary>
        internal static List<Page> Visible(Page root)
        {
            var chain = new List<Page>();
            for (var p = root; p != null;)
            {
                chain.Add(p);
                p = p is MasterDetailPage md ? md.Detail
                    : p is NavigationPage np ? np.CurrentPage
                    : null;
            }
            return chain;
        }
    }
}
