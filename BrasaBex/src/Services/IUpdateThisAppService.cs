/*
 * Declares showing an update-required alert or an update-available dialog carrying a message.
 */
namespace BrasaBex.Services
{
    public interface IUpdateThisAppService
    {
        void ShowUpdateRequiredAlert(string message);
        void ShowUpdateAvailableDialog(string message);
    }
}
