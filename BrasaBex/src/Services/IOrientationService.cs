/*
 * Declares calls that lock the screen to landscape or portrait.
 */
namespace BrasaBex.Services
{
    public interface IOrientationService
    {
        void ForceLandscape();
        void ForcePortrait();
    }
}
