/*
 * Contract for opening a web address, with a second method for external addresses.
 */
namespace BrasaBex.Services
{
    public interface IBrowserService
    {
        void OpenUrl(string url);
        void OpenExternalUrl(string url);
    }
}
