/*
 * Renders the theme settings page at /application-theme. The page shows a theme selector with a
 * prompt, a footer Save button, and a loader overlay while the theme view model is busy. Save can
 * be reached from the button or a SaveChangesBeforeLeavingMessage; it marks settings unchanged,
 * updates the status bar, signals the save, and acts at most once per instance. Save does not
 * navigate; instead, the view model's PropertyChanged handler rerenders on every IsBusy change and
 * goes back in history when IsBusy becomes false. Dispose unhooks both the messenger and the
 * event.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.UI.Controls;
using DALVINOR.Inbox.Mobile.UI.Controls.ControlsGroup;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using System.ComponentModel;

namespace DALVINOR.Inbox.Mobile.UI.Shared;

/// <summary>
/// Manages the application theme.
/// </summary>
[Route("/application-theme")]
public class ManageApplicationTheme : ComponentBase, IDisposable
{
	#region Private Fields

	private bool _disposed;
	/// <summary>
	/// Set by the first Save and never cleared in this class, so later clicks or leave messages
	/// return early.
	/// </summary>
	private bool _saveButtonLocked;
	#endregion


	#region Static Fields
	const string SELECT_THEME_TEXT = "Select the theme you want to have your interface in: ";
	#endregion

	#region Properties
	[Inject]
	private MainLayoutViewModel MainLayoutViewModel { get; set; }

	[Inject]
	private ManageApplicationThemeViewModel ManageApplicationThemeViewModel { get; set; }

	[Inject]
	private IJSRuntime JsRuntime { get; set; }

	
	[Inject]
	private IComponentsCommunicationService ComponentsCommunicationService { get; set; }
	#endregion

	#region Public Methods

	/// <summary>
	/// Handles save button click event.
	/// </summary>
	private void Save()
	{
		if (_saveButtonLocked)
		{
			return;
		}
		
		// This flag feeds the button's IsDisabled, so the next render disables Save.
		MainLayoutViewModel.UnSavedSettingsChanges.SettingsNotChanged = true;
		_saveButtonLocked = true;
		WeakReferenceMessenger.Default.Send(new UpdateStatusBarMessage(true));

		ComponentsCommunicationService.SaveButtonClicked();
	}

	#endregion

	#region Event Handlers
	protected override void OnInitialized()
	{
		base.OnInitialized();

		// The matching unsubscribe in Dispose keeps the view model from calling back into a
		// disposed page.
		ManageApplicationThemeViewModel.PropertyChanged += PropertyChangedHandler;

		WeakReferenceMessenger.Default.Register<SaveChangesBeforeLeavingMessage>(this, (r, m) =>
		{
			Save();
		});
	}

	public void Dispose()
	{
		Dispose(disposing: true);
		GC.SuppressFinalize(this);
	}

	protected virtual void Dispose(bool disposing)
	{
		// A second Dispose returns here without touching the messenger or the event again.
		if (_disposed)
		{
			return;
		}
		
		if (disposing)
		{
			WeakReferenceMessenger.Default.Unregister<SaveChangesBeforeLeavingMessage>(this);
				
			ManageApplicationThemeViewModel.PropertyChanged -= PropertyChangedHandler;
		}

		_disposed = true;
	}

	private async void PropertyChangedHandler(object sender, PropertyChangedEventArgs args)
	{
		if (args.PropertyName == nameof(ManageApplicationThemeViewModel.IsBusy))
		{
			// The rerender comes first so the loader appears or disappears together with IsBusy.
			await InvokeAsync(StateHasChanged);

			if (!(sender as ManageApplicationThemeViewModel).IsBusy && args.PropertyName == nameof(ManageApplicationThemeViewModel.IsBusy))
			{
				// Reached only when IsBusy has just turned false; the page then leaves through
				// browser history.
				await JsRuntime.InvokeVoidAsync("history.back");
			}
		}
	}

	#endregion

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		// Sequence numbers are fixed literals so Blazor's diff can match frames across renders.
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "b-b04t2p1hso");

		builder.OpenElement(2, "section");
		builder.AddAttribute(3, "class", "content");
		builder.AddAttribute(4, "b-b04t2p1hso");
		builder.OpenComponent<SelectAppTheme>(5);
		builder.AddComponentParameter(6, "SelectThemeText", SELECT_THEME_TEXT);
		// The selector is told not to save by itself; the Save button below signals the save.
		builder.AddComponentParameter(7, "IsAutoSave", false);
		builder.CloseComponent();
		builder.CloseElement();

		builder.AddMarkupContent(8, "\r\n\r\n    ");

		builder.OpenElement(9, "section");
		builder.AddAttribute(10, "class", "save-button");
		builder.AddAttribute(11, "b-b04t2p1hso");
		builder.OpenComponent<CustomizedMudFooter>(12);
		builder.AddAttribute(13, "ChildContent", (RenderFragment)(footerBuilder =>
		{
			footerBuilder.OpenComponent<CustomizedMudButton>(14);
			footerBuilder.AddComponentParameter(15, "ClickEvent", EventCallback.Factory.Create(this, new Action(Save)));
			footerBuilder.AddComponentParameter(16, "Label", "Save");
			// Stays disabled while settings are marked unchanged, including right after Save sets
			// the flag.
			footerBuilder.AddComponentParameter(17, "IsDisabled", MainLayoutViewModel.UnSavedSettingsChanges.SettingsNotChanged);
			footerBuilder.AddComponentParameter(18, "Classes", "customized-button");
			footerBuilder.AddComponentParameter(19, "Id", "save-button");
			footerBuilder.CloseComponent();
		}));
		builder.CloseComponent();
		builder.CloseElement();

		// Checked on every render, so the loader is added while IsBusy is true and removed by the
		// rerender that follows IsBusy turning false.
		if (ManageApplicationThemeViewModel.IsBusy)
		{
			builder.OpenElement(20, "div");
			builder.AddAttribute(21, "class", "loader-container");
			builder.AddAttribute(22, "b-b04t2p1hso");
			builder.OpenComponent<CustomizedMudLoader>(23);
			builder.CloseComponent();
			builder.CloseElement();
		}

		builder.CloseElement();
	}

}
