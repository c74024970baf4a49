/*
 * Declares a feedback page shown as a flyout, building its layout from XAML when constructed.
 */
using DALVINOR.Inbox.Mobile.UI.Controls;
using DALVINOR.Inbox.Mobile.UI.DataTemplates;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Mvvm.Input;

namespace DALVINOR.Inbox.Mobile.UI.Pages.Feedback;

public partial class FeedbackPage : FlyoutPage
{
    public FeedbackPage()
    {
        // Builds the controls declared in the page's XAML; named elements stay unset until this
        // runs.
        InitializeComponent();
    }
}
