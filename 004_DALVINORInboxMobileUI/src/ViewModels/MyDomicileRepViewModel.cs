/*
 * Backs a popup that shows the user's domicile contacts and hotline numbers, and offers SMS, phone
 * and email actions on them. The constructor starts an unawaited load that fills both collections
 * through the contact list service, then sets ShowPopup. If no contacts come back or the load
 * throws, it closes the popup through the caller-supplied CloseAction. Unless the current page is
 * already "Contact List", it also shows a snackbar and sends a navigation message to /ContactList
 * over the weak-reference messenger. MainLayoutViewModel is read only for its CurrentPageName.
 */
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Infrastructure.ContactList.Models;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.UI.Helpers;
using DALVINOR.Inbox.Mobile.UI.Services;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using System.Collections.ObjectModel;
using Microsoft.IdentityModel.Tokens;
using Microsoft.Maui.ApplicationModel.Communication;

namespace DALVINOR.Inbox.Mobile.UI.ViewModels
{
    public partial class MyDomicileRepViewModel : ObservableObject
    {
        private readonly IContactListService _contactListService;
        private readonly MainLayoutViewModel _mainLayoutViewModel;
        private readonly INativeSnackbarService _nativeSnackbarService;
        private readonly ILogger _logger;

        [ObservableProperty]
        private string _domicileAbbreviation = string.Empty;

        [ObservableProperty]
        private UserAppConfiguration _userConfiguration = UserAppConfiguration.Default;

        [ObservableProperty]
        private ApplicationFontSizes _fontSize = UserAppConfiguration.Default.FontSize;

        [ObservableProperty]
        private string _errorMessage = string.Empty;

        [ObservableProperty]
        private ObservableCollection<ContactItem> _contactItems = [];

        [ObservableProperty]
        private ObservableCollection<HotlineItem> _hotlineItems = [];

        [ObservableProperty]
        private bool _isBusy = false;

        [ObservableProperty]
        private bool _showPopup = false;

        /// <summary>
        /// The creator must set this in an object initializer; ClosePopup invokes it to dismiss the
        /// popup.
        /// </summary>
        public required Action CloseAction { get; set; }

        public MyDomicileRepViewModel(IContactListService contactListService,
                               MainLayoutViewModel mainLayoutViewModel,
                               INativeSnackbarService nativeSnackbarService,
                               ILogger logger)
        {
            _contactListService = contactListService;
            _mainLayoutViewModel = mainLayoutViewModel;
            _nativeSnackbarService = nativeSnackbarService;
            _logger = logger;

            // Not awaited, so the constructor returns while loading goes on; LoadDataAsync catches
            // its own exceptions.
            LoadDataAsync();
        }

        [RelayCommand]
        private void SendSms(string phoneNumber)
        {
            // On devices that can't compose SMS the command silently does nothing.
            if (!Sms.Default.IsComposeSupported)
                return;

            var recipients = new[] { phoneNumber };

            var message = new SmsMessage(string.Empty, recipients);
            // The compose task is started but not awaited.
            Sms.Default.ComposeAsync(message);
        }

        [RelayCommand]
        private void DialPhoneNumber(string phoneNumber)
        {
            // On devices without a dialer the command does nothing.
            if (PhoneDialer.IsSupported)
            {
                PhoneDialer.Open(phoneNumber);
            }
        }

        [RelayCommand]
        private void NavigateToContactList()
        {
            // Closes the popup first, so the navigation happens without it open.
            ClosePopup();
            WeakReferenceMessenger.Default.Send(new NavigationRouteMessage(new NavMenuItemDetails()
            {
                Route = "/ContactList",
                Title = "Contact List"
            }));
        }

        [RelayCommand]
        private async Task OpenDefaultEmailApp(string mailTo)
        {
            if (Email.Default.IsComposeSupported)
            {
                var messageCommunityToolkit = new EmailMessage
                {
                    BodyFormat = EmailBodyFormat.PlainText,
                    To = new List<string> { mailTo }
                };

                await Email.Default.ComposeAsync(messageCommunityToolkit);
            }
        }

        [RelayCommand]
        private void ClosePopup()
        {
            CloseAction.Invoke();
        }

        private async Task LoadDataAsync()
        {
            try
            {
                IsBusy = true;
                var (contactItems, raaMessage) = await _contactListService.GetContactItemsFromBaseAsync();

                ContactItems = new ObservableCollection<ContactItem>(contactItems);
                // Empty contact list: closes only if already on the Contact List page. Otherwise
                // it notifies, closes, waits 500 ms and navigates there. Execution then continues,
                // so hotline items still load and ShowPopup is still set.
                if (ContactItems.IsNullOrEmpty())
                {
                    if (_mainLayoutViewModel.CurrentPageName == "Contact List")
                        ClosePopup();
                    else
                    {
                        await _nativeSnackbarService.ShowSnackbarAsync("Base not found; redirecting to Contact List.");
                        ClosePopup();
                        await Task.Delay(500);
                        WeakReferenceMessenger.Default.Send(new NavigationRouteMessage(new NavMenuItemDetails
                        {
                            Route = "/ContactList",
                            Title = "Contact List"
                        }));
                    }
                }

                var (hotlineItems, message) = await _contactListService.GetMyDomRepHotlineItemsAsync();

                HotlineItems = new ObservableCollection<HotlineItem>(hotlineItems);

                // Uses the first contact's abbreviation. For example, an empty list or a null
                // CategoryAbbreviation yields "My Domicile".
                DomicileAbbreviation = ContactItems.FirstOrDefault()?.CategoryAbbreviation ?? "My Domicile";

                // Reached only when both service calls return without throwing.
                ShowPopup = true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to load data", nameof(LoadDataAsync));

                // Same fallback as the empty-list case, but with a 1000 ms delay before
                // navigating.
                if (_mainLayoutViewModel.CurrentPageName == "Contact List")
                    ClosePopup();
                else
                {
                    await _nativeSnackbarService.ShowSnackbarAsync("Base not found; redirecting to Contact List.");
                    ClosePopup();
                    await Task.Delay(1000);
                    WeakReferenceMessenger.Default.Send(new NavigationRouteMessage(new NavMenuItemDetails
                    {
                        Route = "/ContactList",
                        Title = "Contact List"
                    }));
                }
            }
            finally
            {
                // Runs on success and on failure, so the busy indicator always clears.
                IsBusy = false;
            }

        }
    }
}
