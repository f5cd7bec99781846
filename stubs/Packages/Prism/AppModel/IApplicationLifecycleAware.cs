// Stand-in for Prism.Forms (not served here): Prism.AppModel, which the app imports.
namespace Prism.AppModel
{
    public interface IApplicationLifecycleAware
    {
    }
}
