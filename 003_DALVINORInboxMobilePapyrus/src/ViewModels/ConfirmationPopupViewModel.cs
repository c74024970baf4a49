/*
 * Holds the message, title, the two option captions and whether tapping outside may close a
 * confirmation popup, as observable properties for binding.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace DALVINOR.Inbox.Mobile.Papyrus.ViewModels;

public partial class ConfirmationPopupViewModel : ViewModelBase
{
    /// <summary>
    /// Assigns through the generated properties rather than the fields, so each value passes
    /// through the toolkit's change-notifying setters.
    /// </summary>
    public ConfirmationPopupViewModel(string text, string title, string positiveOption, string negativeOption, bool canBeDismissedByTappingOutside)
    {
        Text = text;
        Title = title;
        PositiveOption = positiveOption;
        NegativeOption = negativeOption;
        CanBeDismissedByTappingOutside = canBeDismissedByTappingOutside;
    }

    [ObservableProperty]
    private string _text;

    [ObservableProperty]
    private string _title;

    [ObservableProperty]
    private string _positiveOption;

    [ObservableProperty]
    private string _negativeOption;

    [ObservableProperty]
    private bool _canBeDismissedByTappingOutside;
}
