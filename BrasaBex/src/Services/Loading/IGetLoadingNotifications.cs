/*
 * Declares the receiving side of loading notifications as asynchronous show and hide calls.
 */
using System.Threading.Tasks;

namespace BrasaBex.Services.Loading
{
    public interface IGetLoadingNotifications
    {
        Task ShowLoading();
        Task HideLoading();
    }

}
