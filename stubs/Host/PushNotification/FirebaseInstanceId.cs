// Stands in for Firebase's FirebaseInstanceId (the Firebase Cloud Messaging SDK): the device's
// push token, which the host's "token" command refreshes and the device keeps across starts.
using BrasaBex.Droid.Platform;

namespace BrasaBex.Droid.PushNotification
{
    public static class FirebaseInstanceId
    {
        public static string Token => DeviceState.Current.FirebaseToken;

        internal static void Refresh(string token)
        {
            DeviceState.Update(state => state.FirebaseToken = token);
        }

        public static void DeleteInstanceId()
        {
            DeviceState.Update(state => state.FirebaseToken = null);
        }
    }
}
