/*
 * Root-route component that shows a loading spinner inside the main section while the view model
 * initializes the application, then either stays on this page or navigates to the route the view
 * model returns. Blazor renders once when OnInitializedAsync first yields, so the loader is
 * visible while InitializeApplicationAsync runs; the render after the method completes drops it.
 */
using DALVINOR.Inbox.Mobile.UI.Controls;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace DALVINOR.Inbox.Mobile.UI.Pages;

[Route("/")]
public class Index : ComponentBase
{
    [Inject]
    private MainLayoutViewModel MainLayoutViewModel { get; set; }
    [Inject]
    private NavigationManager NavigationManager { get; set; }
    [Inject]
    private IndexViewModel ViewModel { get; set; }

    private bool _loading;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "main");
        if (_loading)
        {
            builder.OpenComponent<CustomizedMudLoader>(2);
            builder.CloseComponent();
        }
        builder.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {
        ViewModel.PrintToLocalLog("Index.razor: Start loading ... ");
        _loading = true;

        ViewModel.PrintToLocalLog("Index.razor: Start InitializeApplicationAsync ...  ");
        string navigationRoute = await ViewModel.InitializeApplicationAsync();
        ViewModel.PrintToLocalLog("Index.razor: Finish InitializeApplicationAsync ...  ");

        // The page stays put only when the layout reports the Inbox page and no route came back;
        // for example, CurrentPageName "Inbox" with a null route clears the loader and returns
        // without navigating.
        if(MainLayoutViewModel.CurrentPageName == "Inbox" && string.IsNullOrEmpty(navigationRoute))
        {
            ViewModel.PrintToLocalLog("Index.razor: CurrentPageName equals ApplicationsList.INBOX_APP or route is null or empry.");
            _loading = false;
            return;
        }

        ViewModel.PrintToLocalLog($"Index.razor: Navigate to {navigationRoute} ");
        NavigationManager.NavigateTo(navigationRoute, forceLoad: false, replace: false);
        _loading = false;
        
        ViewModel.PrintToLocalLog("Index.razor: Finish loading ... ");
    }
}
