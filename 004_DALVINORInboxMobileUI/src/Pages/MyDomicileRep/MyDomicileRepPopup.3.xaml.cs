/*
 * Shows a popup where checking or unchecking a radio button publishes the change through
 * MessagingCenter, one message for the representative removed and one for the one assigned. The
 * constructor keeps the localizer and passes it to GetStrings before the XAML is built.
 */
using DALVINOR.Inbox.Mobile.UI.Models;
using CommunityToolkit.Maui.Behaviors;
using Microsoft.Extensions.Localization;

namespace DALVINOR.Inbox.Mobile.UI.Pages.MyDomicileRep;

public partial class MyDomicileRepPopup
{
    IStringLocalizer<Resources.Strings.AppResources> stringLocalizer;
    public Command<ContactList> SetEditModeCommand { get; } 

    public MyDomicileRepPopup(IStringLocalizer<Resources.Strings.AppResources> stringLocalizer)
    {
        this.stringLocalizer = stringLocalizer;
        GetStrings(this.stringLocalizer);

        InitializeComponent();

        // Tapping outside the popup does not close it.
        CanBeDismissedByTappingOutsideOfPopup = false;
    }

    private void GetStrings(IStringLocalizer<Resources.Strings.AppResources> stringLocalizer)
    {
       
    }

    private void RadioButton_CheckChanged(object? sender, CheckedChangedEventArgs e)
    {
        if (!e.Value)
        {
            // The removed entry carries only an Id, parsed from the button's CommandParameter as
            // text.
            ContactList odldMyDomicileRep = new ContactList
            {
                Id = Guid.Parse(((RadioButton)sender).CommandParameter.ToString())
            };
            MessagingCenter.Send(this, "MyDomicileRepOldRemoved", odldMyDomicileRep);           
        }
        else
        {
            // Checking sends the CommandParameter itself, cast to ContactList.
            ContactList newMyDomicileRep = (ContactList)((RadioButton)sender).CommandParameter;
            MessagingCenter.Send(this, "MyDomicileRepNewAssigned", newMyDomicileRep);
        }
    }    
    
    private void Autocomplete_SelectedSuggestionMyDomicileRep(object sender, Microsoft.Maui.Controls.SelectionChangedEventArgs e)
    {
    }
}
