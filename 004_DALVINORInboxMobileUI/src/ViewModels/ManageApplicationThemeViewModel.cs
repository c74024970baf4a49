/*
 * Exposes one observable busy flag, from which the toolkit's source generator creates an IsBusy
 * property that raises change notifications.
 */
using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace DALVINOR.Inbox.Mobile.UI.ViewModels
{
    public partial class ManageApplicationThemeViewModel : ObservableObject
    {
        public ManageApplicationThemeViewModel()
        {

        }

        [ObservableProperty]
        bool _isBusy;

    }
}
