/*
 * Creates the main navigation bar control, wiring it to a view model and a popup service resolved
 * from the dependency-injection container.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.UI.Controls;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using Microsoft.Extensions.DependencyInjection;

namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Services;

public class ControlsService : IControlsService
{
    private readonly IServiceProvider _serviceProvider;
    private readonly INativePopupService _popupService;

    public ControlsService(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
        _popupService = _serviceProvider.GetService<INativePopupService>()!;
    }

    /// <summary>
    /// Builds a new MainNavigationBar on every call. Whether its MainLayoutViewModel is shared with
    /// other callers depends on how that view model is registered. Because of the null-forgiving
    /// operators, a service that is not registered would be assigned as null rather than fail here.
    /// </summary>
    public IControl GetNavigationBar()
    {
        MainLayoutViewModel mainLayoutViewModel = _serviceProvider.GetService<MainLayoutViewModel>()!;
        INativePopupService popupService = _serviceProvider.GetService<INativePopupService>()!;

        return new MainNavigationBar
        {
            BindingContext = mainLayoutViewModel,
            PopupService = popupService
        };
    }
}
