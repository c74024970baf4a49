using System.Net;
using System.Threading.Tasks;


namespace DALVINOR.Inbox.Mobile.Core.Interfaces
{
    /// <summary>
    /// Service is responsible for manipulating with cookies.
    /// </summary>
    public interface ICookieManagerService
    {
        /// <summary>
        /// Gets the cookie container.
        /// </summary>
        /// <param name="domain">Url.</param>
        /// <returns><see cref="Task{CookieContainer}"/>The task object representing the cookie container for the domain.</returns>
        Task<CookieContainer> GetCookieContainerAsync(string domain);

        /// <summary>
        /// Method is needed to remove cookies if sabre session id is found in web-view.
        /// </summary>
        /// <returns><see cref="Task"/></returns>
        Task DeleteCookiesIfFoundInSabre();

        /// <summary>
        /// Indicates whether exist SABRESessionID in cookie.
        /// </summary>
        Task<bool> IsSABRESessioIDExistInCookie();

        /// <summary>
        /// Method allows to remove cookies for Reserve service.
        /// </summary>
        Task DeleteReserveCookies();
    }
}
