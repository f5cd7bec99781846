// Stand-in for Prism.Forms (not served here): called on the view model of a page removed from the
// navigation stacks.
namespace Prism.Navigation
{
    public interface IDestructible
    {
        void Destroy();
    }
}
