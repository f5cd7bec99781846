/*
 * Contract for recording and reading which CurrentPageDescription screen is current.
 */
namespace BrasaBex.Services
{
    public interface ICurrentPageService
    {
        CurrentPageDescription GetCurrentPage();
        void SetCurrentPage(CurrentPageDescription currentPage);
    }
}
