using SQLite;
using SQLiteNetExtensions.Attributes;

namespace DALVINOR.Inbox.Mobile.Infrastructure.ContactList.Models;

/// <summary>
/// A contact of the national contact list as the device keeps it. The phone and link lists are
/// stored as JSON text in their *Blobbed columns, so the table alone holds the whole contact.
/// </summary>
public class ContactItem
{
    public ContactItem()
    {
    }

    public ContactItem(ContactItemDto dto)
    {
        GroupId = dto.GroupId;
        Category = dto.Category;
        TitleAndFullName = dto.TitleAndFullName;
        OfficialPhone = dto.OfficialPhone;
        OfficialEmail = dto.OfficialEmail;
        Phones = dto.Phones?.ToList();
        OfficialLinks = dto.OfficialLinks?.ToList();
    }

    [PrimaryKey, AutoIncrement]
    public int Id { get; set; }

    /// <summary>
    /// Group 1 is the national headquarters.
    /// </summary>
    public int GroupId { get; set; }

    public string Category { get; set; }

    /// <summary>
    /// The domicile's code (e.g. "LGA"), matched against the user's base.
    /// </summary>
    public string CategoryAbbreviation { get; set; }

    public string TitleAndFullName { get; set; }

    public string OfficialPhone { get; set; }

    public string OfficialEmail { get; set; }

    [TextBlob(nameof(PhonesBlobbed))]
    public List<string> Phones { get; set; }

    public string PhonesBlobbed { get; set; }

    [TextBlob(nameof(OfficialLinksBlobbed))]
    public List<ContactLink> OfficialLinks { get; set; }

    public string OfficialLinksBlobbed { get; set; }
}
