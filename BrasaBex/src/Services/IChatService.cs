/*
 * Contract for the chat: setup, reconnecting, checking for new messages, opening with optional
 * booking text, closing, logging out and clearing history.
 */
using System.Threading.Tasks;

namespace BrasaBex.Services
{
    public interface IChatService
    {
        void ClearHistory();
        Task<bool> HasNewMessages();
        void Initialize();
        Task Reconnect();
        void Logout();
        Task OpenChat(string bookingInfo = null);
        void CloseChat();
    }
}
