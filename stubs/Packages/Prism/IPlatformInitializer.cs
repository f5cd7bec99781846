// Stand-in for Prism.Forms (not served here): the hook through which a platform head adds its own
// registrations before the app's.
using Prism.Ioc;

namespace Prism
{
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }
}
