/*
 * Declares recording app usage synchronously and asynchronously asking the user to rate the app.
 */
using System.Threading.Tasks;

namespace BrasaBex.Services
{
    public interface IRateService
    {
        Task AskForRateThisAppAsync();
        void RegisterAppUsage();
    }
}
