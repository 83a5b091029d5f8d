// Stand-in for Prism.Forms/Prism.Unity.Forms, written from the app's callers in src.
using Prism.Ioc;

namespace Prism
{
    /// <summary>Lets a platform project add its own registrations.</summary>
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }
}
