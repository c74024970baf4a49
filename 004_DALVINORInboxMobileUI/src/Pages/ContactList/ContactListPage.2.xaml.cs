/*
 * Creates the contact list page, binding the injected view model before loading its XAML layout.
 */
using DALVINOR.Inbox.Mobile.UI.ViewModels;


namespace DALVINOR.Inbox.Mobile.UI.Pages.ContactList;

public partial class ContactListPage : ContentPage
{

    public ContactListPage(ContactListViewModel vm)
    {
        BindingContext = vm;

        InitializeComponent();
        
    }
}
