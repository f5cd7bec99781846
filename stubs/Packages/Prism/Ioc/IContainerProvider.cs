// Stand-in for Prism.Forms (not served here): resolution from the app's container. An unregistered
// concrete class is built through its constructor; an unregistered interface throws.
namespace Prism.Ioc
{
    public interface IContainerProvider
    {
        T Resolve<T>();

        T Resolve<T>(string name);
    }
}
