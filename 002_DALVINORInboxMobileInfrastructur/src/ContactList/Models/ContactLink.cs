namespace DALVINOR.Inbox.Mobile.Infrastructure.ContactList.Models;

/// <summary>
/// A titled link of a contact; kept inside its ContactItem's row.
/// </summary>
public class ContactLink
{
    public string Title { get; set; }

    public string Link { get; set; }
}
