/*
 * Intercepts Blazor location changes; the LocationChangingContext lets an implementation prevent
 * the navigation.
 */
using Microsoft.AspNetCore.Components.Routing;

namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;

public interface IInterceptor
{
    public ValueTask Intercept(LocationChangingContext context);
}
