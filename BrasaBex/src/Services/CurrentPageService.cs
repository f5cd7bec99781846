/*
 * Holds one page description in memory; GetCurrentPage returns whatever SetCurrentPage last
 * stored, or null before any call to SetCurrentPage.
 */
using BrasaBex.Models;

namespace BrasaBex.Services
{
    public class CurrentPageService : ICurrentPageService
    {
        private CurrentPageDescription _currentPage;

        public CurrentPageDescription GetCurrentPage()
        {
            return _currentPage;
        }

        public void SetCurrentPage(CurrentPageDescription currentPage)
        {
            _currentPage = currentPage;
        }
    }
}
