/*
 * Groups a list of contact items under a title, with an observable expanded flag so bound views
 * react when it changes. The title and list are set once, and the list reference is stored as
 * passed in.
 */
using DALVINOR.Inbox.Mobile.Infrastructure.ContactList.Models;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DALVINOR.Inbox.Mobile.UI.Models;

public partial class ContactExpander : ObservableObject
{
    [ObservableProperty] private bool _isExpanded;
    public string Title { get; }
    public List<ContactItem> ContactItems { get; }

    public ContactExpander(List<ContactItem> contactItems, string title)
    {
        Title = title;
        ContactItems = contactItems;
    }
}
