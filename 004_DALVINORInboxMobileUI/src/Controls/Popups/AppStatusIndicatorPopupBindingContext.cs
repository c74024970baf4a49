/*
 * Holds the text and placement state for a status indicator popup and works out where its arrow
 * and body sit on screen. RecalculateLocation reads the popup width. If a target selector is set,
 * it asks the JS context service for that element's position and writes it into both coordinate
 * objects, with the popup point moved down by the arrow height. It then transforms both coordinate
 * objects and publishes ArrowBounds and PopupBounds, which raise change notifications for the
 * bound layout.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Models.FeaturePopup;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.MainPageNavigationWrapper;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Threading.Tasks;
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.UI.Helpers;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Utilities;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using System.Drawing;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using PointF = System.Drawing.PointF;

namespace DALVINOR.Inbox.Mobile.UI.Controls.Popups;
public class AppStatusIndicatorPopupBindingContext : ObservableObject
{
    /// <summary>
    /// Arrow size in layout units; ARROW_HEIGHT is also the offset that places the popup body just
    /// below the arrow.
    /// </summary>
    private const int ARROW_LENGTH = 18;
    private const int ARROW_HEIGHT = 16;
    public required MainLayoutViewModel MainLayoutViewModel { get; init; }
    public required IMainPageNavigationWrapper MainPageNavigationWrapper { get; init; }
    public required IServiceProvider ServiceProvider { get; init; }
    public required ILogger Logger { get; init; }
    public required IJsContextService JsContextService { get; init; }

    public string TitleText { get; set; }
    public string Time { get; set; }
    public string BodyText { get; set; }
    public int PopupTriangleDirection { get; set; }

    private Rect _arrowBounds;
    public Rect ArrowBounds
    {
        get => _arrowBounds;
        // SetProperty raises PropertyChanged only when the new Rect differs from the stored one.
        private set => SetProperty(ref _arrowBounds, value, nameof(ArrowBounds));
    }

    private Rect _popupBounds;
    public Rect PopupBounds
    {
        get => _popupBounds;
        private set => SetProperty(ref _popupBounds, value, nameof(PopupBounds));
    }

    /// <summary>
    /// None means the bounds rectangles hold absolute positions and sizes, not proportions of the
    /// parent.
    /// </summary>
    public AbsoluteLayoutFlags ArrowLayoutFlags { get; } = AbsoluteLayoutFlags.None;
    public AbsoluteLayoutFlags PopupLayoutFlags { get; } = AbsoluteLayoutFlags.None;

    public AppStatusIndicatorPopupButtonType ButtonType { get; set; }
    public CustomizedPoint StatusIndicatorPopupArrowCoordinates { get; set; }
    public CustomizedPoint StatusIndicatorPopupPopupCoordinates { get; set; }

    public string TargetElementSelector { get; set; }
    public double PopupWidth { get; private set; }

    /// <summary>
    /// Both coordinate objects must be set before this is called, because they are passed to
    /// TransformCoordinates even when no selector is given; in that case their existing values are
    /// used.
    /// </summary>
    public async Task RecalculateLocation()
    {
        PopupWidth = PopupsHelper.GetAppStatusIndicatorPopuupWidth();

        if (TargetElementSelector is not null)
        {
            PointF elementPosition = await JsContextService.GetElementPosition(TargetElementSelector);
            // Example: an element at (100, 40) gives the popup the point (100, 56) and the arrow
            // the point (100, 40).
            PopupLocationUtilities.MutateCoordinates(StatusIndicatorPopupPopupCoordinates, new PointF(elementPosition.X, elementPosition.Y + ARROW_HEIGHT));
            PopupLocationUtilities.MutateCoordinates(StatusIndicatorPopupArrowCoordinates, elementPosition);
        }

        PointF arrowCoordinates = PopupLocationUtilities.TransformCoordinates(StatusIndicatorPopupArrowCoordinates);
        PointF popupCoordinates = PopupLocationUtilities.TransformCoordinates(StatusIndicatorPopupPopupCoordinates);

        ArrowBounds = new Rect(arrowCoordinates.X, arrowCoordinates.Y, ARROW_LENGTH, ARROW_HEIGHT);
        // The width is fixed and the height is AutoSize, so the popup grows to fit its text.
        PopupBounds = new Rect(popupCoordinates.X, popupCoordinates.Y, PopupWidth, AbsoluteLayout.AutoSize);
    }
}
