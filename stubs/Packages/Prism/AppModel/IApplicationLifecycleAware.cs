// Stand-in for Prism.Forms (not served here): a view model implementing this hears when the app
// goes to sleep and resumes while its page is on screen (PrismApplication forwards OnSleep and
// OnResume).
namespace Prism.AppModel
{
    public interface IApplicationLifecycleAware
    {
        void OnResume();

        void OnSleep();
    }
}
