// Stands in for BrasaBex.Droid.Services.OrientationService (locks the Android activity's
// orientation): prints the orientation the activity is locked to.
using BrasaBex.Droid.Platform;
using BrasaBex.Services;

namespace BrasaBex.Droid.Services
{
    public class OrientationService : IOrientationService
    {
        public void ForceLandscape()
        {
            DeviceOutput.Print("the screen turns to landscape");
        }

        public void ForcePortrait()
        {
            DeviceOutput.Print("the screen turns to portrait");
        }
    }
}
