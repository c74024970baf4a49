/*
 * A contact as the national contact list API sends it. ContactItem's constructor copies it into
 * the device table and turns Phones and OfficialLinks into lists.
 */
using System.Collections.Generic;
using DALVINOR.Inbox.Mobile.Infrastructure.ContactList.Models;

namespace DALVINOR.Inbox.Mobile.Infrastructure
{
    /// <summary>
    /// A contact of the national contact list.
    /// </summary>
    public partial class ContactItemDto
    {
        public int GroupId { get; set; }

        public string? Category { get; set; }

        public string? TitleAndFullName { get; set; }

        public string? OfficialPhone { get; set; }

        public string? OfficialEmail { get; set; }

        public ICollection<string>? Phones { get; set; }

        /// <summary>
        /// Starts as an empty list, which stays when the JSON has no links at all.
        /// </summary>
        public ICollection<ContactLink> OfficialLinks { get; set; } = new List<ContactLink>();
    }
}
