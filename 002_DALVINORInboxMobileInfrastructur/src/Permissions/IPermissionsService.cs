/*
 * Answers asynchronously whether the logged-in user can open Sentinel admin.
 */
namespace DALVINOR.Inbox.Mobile.Infrastructure.Permissions;

public interface IPermissionsService
{
    Task<bool> IsCurrentlyLoggedInUserCanOpenSentinelAdminAsync();
}
