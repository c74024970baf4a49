/*
 * A user's given name and family name, plus an abbreviation string.
 */
using DALVINOR.Inbox.Mobile.Core.Utilities;

namespace DALVINOR.Inbox.Mobile.Core.Models
{
    public class UserDetails
    {
        public string Abbreviation { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }
}
