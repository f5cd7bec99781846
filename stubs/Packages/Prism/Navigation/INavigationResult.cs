// Stand-in for Prism.Forms (not served here): the outcome of a navigation; a failed navigation
// reports it here instead of throwing.
namespace Prism.Navigation
{
    public interface INavigationResult
    {
        bool Success { get; }
    }

    public class NavigationResult : INavigationResult
    {
        public NavigationResult(bool success)
        {
            Success = success;
        }

        public bool Success { get; }
    }
}
