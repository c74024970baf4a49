/*
 * Holds the state for a feature popup that points at a page element, and works out where the popup
 * box and its arrow are placed. RecalculateLocation optionally fetches the target element's
 * position through the JS context service and writes it into the two coordinate objects. It then
 * transforms both objects and publishes the results as ArrowBounds and PopupBounds. Those setters
 * go through SetProperty, so bound views are notified only when a rectangle actually changes.
 */
using System.Drawing;
using PointF = System.Drawing.PointF;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Models.FeaturePopup;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Utilities;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.MainPageNavigationWrapper;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Mvvm.ComponentModel;
namespace DALVINOR.Inbox.Mobile.UI.Controls.Popups;

public partial class FeaturePopupBindingContext : ObservableObject
{
    public const int POPUP_WIDTH = 235;

    private const int ARROW_LENGTH = 40;
    private const int ARROW_HEIGHT = 20;

    /// <summary>
    /// Compared with Id in RecalculateLocation; a match offsets the popup point and halves the
    /// arrow height.
    /// </summary>
    private const string FILTERS_POPUP_ID = "5";

    private Microsoft.Maui.Graphics.Rect _arrowBounds;
    private Microsoft.Maui.Graphics.Rect _popupBounds;

    public string Id { get; set; }
    public string TitleText { get; set; }
    public string BodyText { get; set; }

    public Core.Models.FeaturePopup.FeaturePopupButtonType ButtonType { get; set; }
    public int PopupTriangleDirection { get; set; }

    public Microsoft.Maui.Graphics.Rect ArrowBounds
    {
        get => _arrowBounds;
        private set => SetProperty(ref _arrowBounds, value);
    }
    public Microsoft.Maui.Graphics.Rect PopupBounds
    {
        get => _popupBounds;
        private set => SetProperty(ref _popupBounds, value);
    }
    public Microsoft.Maui.Layouts.AbsoluteLayoutFlags ArrowLayoutFlags { get; }
    public Microsoft.Maui.Layouts.AbsoluteLayoutFlags PopupLayoutFlags { get; }

    public CustomizedPoint FeaturePopupArrowCoordinates { get; set; }
    public CustomizedPoint FeaturePopupPopupCoordinates { get; set; }

    public string TargetElementSelector { get; set; }

    public required MainLayoutViewModel MainLayoutViewModel { get; init; }
    public required FeaturePopupsViewModel FeaturePopupsViewModel { get; init; }
    public required IMainPageNavigationWrapper MainPageNavigationWrapper { get; init; }
    public required ILogger Logger { get; init; }
    public required IJsContextService JsContextService { get; init; }

    public async Task RecalculateLocation()
    {
        // With no selector, the coordinate objects keep whatever values they already hold, and
        // only the transform and bounds below are recomputed.
        if (TargetElementSelector != null)
        {
            var targetPosition = await JsContextService.GetElementPosition(TargetElementSelector);

            // For the filters popup, the popup point's Y is increased by ARROW_HEIGHT while the
            // arrow keeps the raw position. For example, a target at (100, 300) gives a popup
            // point of (100, 320) and an arrow point of (100, 300).
            PopupLocationUtilities.MutateCoordinates(
                FeaturePopupPopupCoordinates,
                Id == FILTERS_POPUP_ID ? new PointF(targetPosition.X, targetPosition.Y + ARROW_HEIGHT) : targetPosition
            );

            PopupLocationUtilities.MutateCoordinates(FeaturePopupArrowCoordinates, targetPosition);
        }

        var arrowLocation = PopupLocationUtilities.TransformCoordinates(FeaturePopupArrowCoordinates);
        var popupLocation = PopupLocationUtilities.TransformCoordinates(FeaturePopupPopupCoordinates);

        // The arrow is ARROW_LENGTH (40) wide, and 40 tall, or ARROW_HEIGHT (20) tall for the
        // filters popup.
        ArrowBounds = new Microsoft.Maui.Graphics.Rect(
            arrowLocation.X,
            arrowLocation.Y,
            ARROW_LENGTH,
            Id == FILTERS_POPUP_ID ? ARROW_HEIGHT : ARROW_LENGTH
        );
        // The width is fixed at POPUP_WIDTH (235), and AutoSize lets the layout measure the height
        // from the content.
        PopupBounds = new Microsoft.Maui.Graphics.Rect(
            popupLocation.X,
            popupLocation.Y,
            FeaturePopupBindingContext.POPUP_WIDTH,
            Microsoft.Maui.Controls.AbsoluteLayout.AutoSize
        );
    }
}
