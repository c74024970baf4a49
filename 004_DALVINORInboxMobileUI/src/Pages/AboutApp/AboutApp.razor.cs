/*
 * Blazor page that shows the app logo, name, version and release history, built by hand with
 * RenderTreeBuilder instead of markup. On init it loads the release-note panel items, then
 * subscribes to back-button messages so a press steps browser history back. One press is skipped
 * when the layout view model asks for that. The page shows the environment name outside
 * Production. Disposal removes the subscription, because the static messenger would otherwise keep
 * calling this page after it is gone.
 */
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.UI.Controls;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Microsoft.Maui.ApplicationModel;
using MudBlazor;

namespace DALVINOR.Inbox.Mobile.UI.Pages.AboutApp;

[Route("/about")]
public class AboutApp : ComponentBase, IDisposable
{
	/// <summary>
	/// Scope attribute added to the elements this page renders, so rules in its scoped stylesheet
	/// match them.
	/// </summary>
	private const string CssScope = "b-gz4e91jrzu";

	private bool _isLoading = false;

	private bool _disposed = false;

	private List<ExpansionPanelItem> _expansionPanelItems = new();
	
	[Inject] private IJSRuntime JSRuntime { get; set; } = default!;
	[Inject] public ReleaseNotesViewModel ReleaseNotesViewModel { get; set; } = default!;
    [Inject] public MainLayoutViewModel MainLayoutViewModel { get; set; } = default!;
    [Inject] public AuthorizationViewModel AuthorizationViewModel { get; set; } = default!;

    protected override async Task OnInitializedAsync()
	{
		// If the load awaits, Blazor renders once before it completes, and this flag makes that
		// render show the loader.
		_isLoading = true;
		
		_expansionPanelItems = await ReleaseNotesViewModel.GetFeaturesListForTheCurrentAndLowerAppVersionsAsync();
		
		_isLoading = false;
		
		// The handler is registered only after the load finishes, so back presses during loading
		// are not handled by this page.
		WeakReferenceMessenger.Default.Register<AboutApp, BlazorPageBackButtonPressedMessage>(this, async (r, m) =>
		{
			if (MainLayoutViewModel.IsBackNavigationOnHistoryIgnored)
			{
				// The skip flag is reset here, so it consumes exactly one press and the next press
				// navigates.
				MainLayoutViewModel.IsBackNavigationOnHistoryIgnored = false;

				return;
			}

			await JSRuntime.InvokeVoidAsync("history.back");
		});
	}

	/// <summary>
	/// Sequence numbers are fixed literals, and nested fragments continue the same numbering, so
	/// Blazor's diff can match elements across renders.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "section");
		builder.AddAttribute(1, "class", "mx-3");
		builder.AddAttribute(2, CssScope);

		builder.OpenComponent<MudCard>(3);
		builder.AddComponentParameter(4, "Outlined", false);
		builder.AddComponentParameter(5, "Square", true);
		builder.AddComponentParameter(6, "Elevation", 0);
		builder.AddComponentParameter(7, "Class", "mt-6");
		builder.AddComponentParameter(8, "ChildContent", new RenderFragment(BuildCardContent));
		builder.CloseComponent();

		builder.OpenComponent<ExpansionPanelWithTitle>(40);
		builder.AddComponentParameter(41, "Title", "RELEASE HISTORY");
		builder.AddComponentParameter(42, "Items", _expansionPanelItems);
		builder.CloseComponent();

		// The loader is emitted after the release panel, and only while items are loading.
		if (_isLoading)
		{
			builder.OpenComponent<CustomizedMudLoader>(43);
			builder.CloseComponent();
		}

		builder.CloseElement();
	}

	private void BuildCardContent(RenderTreeBuilder builder)
	{
		builder.OpenComponent<MudCardHeader>(9);
		builder.AddComponentParameter(10, "CardHeaderAvatar", new RenderFragment(BuildCardHeaderAvatar));
		builder.AddComponentParameter(15, "CardHeaderContent", new RenderFragment(BuildCardHeaderContent));
		builder.CloseComponent();
	}

	private void BuildCardHeaderAvatar(RenderTreeBuilder builder)
	{
		builder.OpenComponent<MudImage>(11);
		builder.AddComponentParameter(12, "Src", MainLayoutViewModel?.DalvinorLogoIconSource);
		builder.AddComponentParameter(13, "Width", 55);
		builder.AddComponentParameter(14, "Height", 55);
		builder.CloseComponent();
	}

	private void BuildCardHeaderContent(RenderTreeBuilder builder)
	{
		builder.OpenComponent<MudText>(16);
		builder.AddComponentParameter(17, "Typo", Typo.subtitle1);
		builder.AddComponentParameter(18, "ChildContent", new RenderFragment(titleBuilder =>
		{
			// Raw markup does not get the scope attribute automatically, so it is written into the
			// b tag here.
			titleBuilder.AddMarkupContent(19, $"<b {CssScope}>DALVINOR Pilot</b>");
		}));
		builder.CloseComponent();

		builder.OpenComponent<MudText>(21);
		builder.AddComponentParameter(22, "Typo", Typo.subtitle2);
		builder.AddComponentParameter(23, "Color", MudBlazor.Color.Tertiary);
		builder.AddComponentParameter(24, "Class", "mt-2");
		builder.AddComponentParameter(25, "ChildContent", new RenderFragment(versionBuilder =>
		{
			versionBuilder.AddContent(26, "Current app version: ");
			versionBuilder.OpenElement(27, "b");
			versionBuilder.AddAttribute(28, CssScope);
			versionBuilder.AddContent(29, AppInfo.VersionString);
			versionBuilder.CloseElement();
		}));
		builder.CloseComponent();

		// This is a case-sensitive comparison, so any key other than exactly "Production" shows
		// the environment line.
		if (AuthorizationViewModel.Environment.EnvironmentKey != "Production")
		{
			builder.OpenComponent<MudText>(30);
			builder.AddComponentParameter(31, "Typo", Typo.subtitle2);
			builder.AddComponentParameter(32, "Color", MudBlazor.Color.Tertiary);
			builder.AddComponentParameter(33, "Class", "mt-2");
			builder.AddComponentParameter(34, "ChildContent", new RenderFragment(environmentBuilder =>
			{
				environmentBuilder.AddContent(35, "Current environment: ");
				environmentBuilder.OpenElement(36, "b");
				environmentBuilder.AddAttribute(37, CssScope);
				environmentBuilder.AddContent(38, AuthorizationViewModel.Environment.EnvironmentKey);
				environmentBuilder.CloseElement();
			}));
			builder.CloseComponent();
		}
	}
	
	public void Dispose()
	{
		Dispose(disposing: true);
		GC.SuppressFinalize(this);
	}

	protected virtual void Dispose(bool disposing)
	{
		// The guard makes repeated Dispose calls harmless, because unregistering runs at most
		// once.
		if (!_disposed)
		{
			if (disposing)
			{
				WeakReferenceMessenger.Default.Unregister<BlazorPageBackButtonPressedMessage>(this);
			}

			_disposed = true;
		}
	}
}
