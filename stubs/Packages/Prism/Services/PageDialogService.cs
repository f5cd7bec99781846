// Stand-in for Prism.Forms (not served here): alerts shown on the page on screen — the topmost
// modal page, else Application.Current.MainPage.
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Prism.Services
{
    public interface IPageDialogService
    {
        Task DisplayAlertAsync(string title, string message, string cancelButton);

        Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton);
    }

    public class PageDialogService : IPageDialogService
    {
        public Task DisplayAlertAsync(string title, string message, string cancelButton)
        {
            return PageOnScreen().DisplayAlert(title, message, cancelButton);
        }

        public Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton)
        {
            return PageOnScreen().DisplayAlert(title, message, acceptButton, cancelButton);
        }

        private static Page PageOnScreen()
        {
            var mainPage = Application.Current?.MainPage
                ?? throw new InvalidOperationException("There is no page to show the alert on.");

            // The alert goes on the last modal page, else on the main page itself; this stub does
            // not look inside navigation or tabbed pages for their current page, as Prism does.
            return mainPage.Navigation.ModalStack.LastOrDefault() ?? mainPage;
        }
    }
}
