/*
 * Gets the unread notification count by passing one call to the inbox API client with the fixed
 * version string "1.0" and returning that call's task without awaiting it, so any failure reaches
 * the caller.
 */
using System.Threading.Tasks;
using DALVINOR.Inbox.Mobile.Core.Interfaces;

namespace DALVINOR.Inbox.Mobile.Infrastructure.Notifications
{
    public class InboxApiNotificationsService : INotificationsService
    {
        private readonly IInboxApiSpecClientService _apiServiceWrapper;

        public InboxApiNotificationsService(IInboxApiSpecClientService apiServiceWrapper)
        {
            _apiServiceWrapper = apiServiceWrapper;
        }

        public Task<int> GetUnreadNotificationsCountAsync()
        {
            return _apiServiceWrapper.UnreadCountAsync("1.0");
        }
    }
}
