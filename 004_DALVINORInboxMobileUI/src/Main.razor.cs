/*
 * Defines the app's root component, which renders a Router over the types in this assembly. A
 * matched route is shown through RouteView with MainLayout as the default layout, and focus moves
 * to the page's first h1. An unmatched address shows an alert paragraph inside the same layout.
 */
using System;
using Microsoft.AspNetCore.Components;
using System.Reflection;
using DALVINOR.Inbox.Mobile.UI.Shared;

namespace DALVINOR.Inbox.Mobile.UI;

/// <inheritdoc />
public class Main : ComponentBase
{
    /// <inheritdoc />
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // The integer arguments are sequence numbers. The render-tree diff relies on each one
        // staying fixed for its position, so any new frame needs a new number rather than a reused
        // one.
        __builder.OpenComponent<Microsoft.AspNetCore.Components.Routing.Router>(0);
        __builder.AddComponentParameter(1, "AppAssembly", (object?)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Assembly>(typeof(Main).Assembly));
        __builder.AddAttribute(2, "Found", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.RouteData>)((routeData) => (__builder2) => {
            __builder2.OpenComponent<Microsoft.AspNetCore.Components.RouteView>(3);
            __builder2.AddComponentParameter(4, "RouteData", (object?)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.RouteData>(routeData));
            __builder2.AddComponentParameter(5, "DefaultLayout", (object?)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Type>(typeof(MainLayout)));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(6, "\r\n        ");
            // After each navigation, FocusOnNavigate moves focus to the element matched by the
            // selector, here the first h1 of the newly rendered page.
            __builder2.OpenComponent<Microsoft.AspNetCore.Components.Routing.FocusOnNavigate>(7);
            __builder2.AddComponentParameter(8, "RouteData", (object?)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.RouteData>(routeData));
            __builder2.AddComponentParameter(9, "Selector", (object?)"h1");
            __builder2.CloseComponent();
        }
        ));
        __builder.AddAttribute(10, "NotFound", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.OpenComponent<Microsoft.AspNetCore.Components.LayoutView>(11);
            __builder2.AddComponentParameter(12, "Layout", (object?)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Type>(typeof(MainLayout)));
            // NotFound content uses LayoutView rather than RouteView because there is no RouteData
            // to render. The layout is passed in explicitly so the alert still appears inside
            // MainLayout.
            __builder2.AddAttribute(13, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                __builder3.AddMarkupContent(14, "<p role=\"alert\">Sorry, there\'s nothing at this address.</p>");
            }
            ));
            __builder2.CloseComponent();
        }
        ));
        __builder.CloseComponent();
    }
}
