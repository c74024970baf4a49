using SQLite;
using SQLiteNetExtensions.Attributes;

namespace DALVINOR.Inbox.Mobile.Infrastructure.ContactList.Models;

/// <summary>
/// A hotline as the device keeps it; its phone numbers are stored as JSON text in
/// PhoneNumbersBlobbed.
/// </summary>
public class HotlineItem
{
    public HotlineItem()
    {
    }

    public HotlineItem(HotlineItemDto dto)
    {
        Title = dto.Title;
        Description = dto.Description;
        PhoneNumbers = dto.PhoneNumbers?.ToList();
    }

    [PrimaryKey, AutoIncrement]
    public int Id { get; set; }

    public string Title { get; set; }

    public string Description { get; set; }

    [TextBlob(nameof(PhoneNumbersBlobbed))]
    public List<string> PhoneNumbers { get; set; }

    public string PhoneNumbersBlobbed { get; set; }
}
