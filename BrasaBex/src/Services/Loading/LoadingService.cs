using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrasaBex.Services.Loading
{
    /// <summary>
    /// Keeps a separate nesting count per starter key and tells that key's registered receivers to
    /// show or hide loading.
    /// </summary>
    public class LoadingService : ILoadingService
    {
        /// <summary>
        /// Start count minus finish count per key; a key is added at 0 the first time either method
        /// sees it.
        /// </summary>
        Dictionary<string, int> loadingCounts = new Dictionary<string, int>();
        Dictionary<string, IEnumerable<IGetLoadingNotifications>> registrations = new Dictionary<string, IEnumerable<IGetLoadingNotifications>>();

        void CheckKey(string key)
        {
            if (loadingCounts.ContainsKey(key))
                return;
            loadingCounts.Add(key, 0);
        }
        public void RegisterForNotifications(IGetLoadingNotifications receiver, IEnumerable<string> starters)
        {
            foreach (var starter in starters)
            {
                // Every value stored here is a List, so the cast in the else branch can append to
                // it. Registering the same receiver twice for a key makes it notified twice.
                if (!registrations.ContainsKey(starter))
                    registrations.Add(starter, new List<IGetLoadingNotifications>
                    {
                        receiver
                    });
                else
                    (registrations[starter] as List<IGetLoadingNotifications>).Add(receiver);
            }

        }
        public async Task StartLoading(string starter)
        {
            CheckKey(starter);
            // Receivers are told to show loading on every start, even when loading is already
            // active.
            loadingCounts[starter]++;
            if (registrations.ContainsKey(starter))
                foreach (var reciever in registrations[starter])
                {
                    await reciever.ShowLoading();
                }
        }
        public async Task FinishLoading(string starter)
        {
            CheckKey(starter);
            loadingCounts[starter]--;
            // Hide fires only when the count returns to zero: two starts then one finish leave it
            // at 1 with no hide, and the second finish hides.
            if (loadingCounts[starter] == 0 && registrations.ContainsKey(starter))
                foreach (var reciever in registrations[starter])
                {
                    await reciever.HideLoading();
                }
        }
    }
}
