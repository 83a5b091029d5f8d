// Stand-in for Prism.Forms/Prism.Unity.Forms, written from the app's callers in src.
using System;
using System.Collections.Generic;
using Unity;

namespace Prism.Navigation
{
    /// <summary>The running application's container and its navigation registrations.</summary>
    static class NavigationRegistry
    {
        internal static IUnityContainer Container { get; private set; }

        /// <summary>Page type by navigation key.</summary>
        internal static Dictionary<string, Type> Pages { get; private set; } = new Dictionary<string, Type>();

        /// <summary>View model type by view type (RegisterForNavigation&lt;TView, TViewModel&gt;).</summary>
        internal static Dictionary<Type, Type> ViewModels { get; private set; } = new Dictionary<Type, Type>();

        internal static void Reset(IUnityContainer container)
        {
            Container = container;
            Pages = new Dictionary<string, Type>();
            ViewModels = new Dictionary<Type, Type>();
        }
    }
}
