// Stand-in for Prism.Forms (not served here): Prism.AppModel, which the app imports; a view model
// implementing this would hear the app sleep and resume, which no view model here does.
namespace Prism.AppModel
{
    public interface IApplicationLifecycleAware
    {
        void OnResume();

        void OnSleep();
    }
}
