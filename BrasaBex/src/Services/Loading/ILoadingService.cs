/*
 * Declares a loading service where a receiver is registered for a set of starter names, and
 * loading is then started and finished by passing one starter name.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrasaBex.Services.Loading
{
    public interface ILoadingService
    {
        void RegisterForNotifications(IGetLoadingNotifications receiver, IEnumerable<string> starters);

        Task StartLoading(string starter);

        Task FinishLoading(string starter);
    }

}
