/*
 * Builds the contact list page from its XAML and binds it to a ContactListViewModel resolved from
 * Services.
 */
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;

namespace DALVINOR.Inbox.Mobile.UI.Pages.ContactList;

public partial class ContactListPage : ContentPage
{
    public ContactListPage()
	{
        this.InitializeComponent();
        // Set after InitializeComponent so the XAML-created bindings pick up this view model.
        this.BindingContext = this.Services.GetService<ContactListViewModel>();
    }
}
