/*
 * Provides NAT and hotline contact lists, either fetched with an error message returned alongside
 * or loaded locally, plus last-update dates, an app version check and dropping the local database.
 */
using DALVINOR.Inbox.Mobile.Infrastructure.ContactList.Models;

namespace DALVINOR.Inbox.Mobile.UI.Services
{
    public interface IContactListService
    {
        /// <summary>
        /// The tuple pairs the list with an ErrorMessage string, so callers should check both
        /// elements; the local loaders below return only a sequence.
        /// </summary>
        Task<(IEnumerable<ContactItem> NatList, string ErrorMessage)> GetNatListAsync();
        Task<IEnumerable<ContactItem>> LoadLocalNatListAsync();
        Task<(IEnumerable<HotlineItem> HotlineList, string ErrorMessage)> GetHotlineItemsAsync();
        Task<IEnumerable<HotlineItem>> LoadLocalHotlineItemsAsync();

        Task<DateTime> GetNatListLastUpdateAsync(DateTime dateTime);
        Task<DateTime> GetHotlineListLastUpdateAsync(DateTime dateTime);
        Task<bool> CheckAndHandleAppVersionDiscrepancy(Version savedVersion);
        Task DropLocalDatabaseAsync();
        Task<(IEnumerable<ContactItem> ContactItems, string ErrorMessage)> GetContactItemsFromBaseAsync();
        Task<(IEnumerable<HotlineItem> HotlineItems, string ErrorMessage)> GetMyDomRepHotlineItemsAsync();
    }
}
