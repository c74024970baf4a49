/*
 * Pulls user applications from remote and reads them from the local store.
 */
namespace DALVINOR.Inbox.Mobile.Infrastructure.UserApplications;

public interface IUserApplicationsService
{

    Task PullApplicationsFromRemoteAsync();
    ValueTask<List<UserApplicationsDtoV2>> GetApplicationsFromLocalStoreAsync();

}
