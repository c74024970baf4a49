/*
 * Drives one shared snackbar through the static Current instance. Show sets text, type, icon and
 * colour, keeps the snackbar displayed for a duration and then calls Dismiss. A single token
 * source is shared by all calls, so Dismiss or a newer Show can cut a pending display short.
 */
using DALVINOR.Inbox.Mobile.Papyrus.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace DALVINOR.Inbox.Mobile.Papyrus.ViewModels;

public partial class SnackbarViewModel : ObservableObject
{
	private CancellationTokenSource? _cancellationTokenSource;

	[ObservableProperty]
	private string _text;

	[ObservableProperty]
	private SnackbarType _type;

	[ObservableProperty]
	private bool _isDisplaying;

	[ObservableProperty]
	private string _snackbarIcon;

	[ObservableProperty]
	private Color _snackbarColor;

	static SnackbarViewModel()
	{
		Current = new SnackbarViewModel();
	}
	
	public static SnackbarViewModel Current { get; private set; }

	public ThemeViewModel ThemeViewModel => ThemeViewModel.Default;

	public async void Show(string text, SnackbarType type, int duration = 2_000)
	{
		// An identical message already on screen is ignored. For a different one, the running
		// display is cancelled; its own Show call then reaches Dismiss and hides it during the 400
		// ms pause before the new text appears.
		if (IsDisplaying)
		{
			if (text == Text && type == Type)
				return;
			
			_cancellationTokenSource?.Cancel();
			await Task.Delay(400);
		}
		
		_cancellationTokenSource = new CancellationTokenSource();
		Text = text;
		Type = type;
		UpdateColors();
		
		IsDisplaying = true;
		try
		{
			// Cancelling the token makes this delay throw; the exception is swallowed so Dismiss
			// still runs.
			await Task.Delay(duration, _cancellationTokenSource.Token);
		}
		catch
		{
			// ignored
		}
		
		Dismiss();
	}
	
	private void UpdateColors()
	{
		if (Type == SnackbarType.Positive)
		{
			SnackbarIcon = "check_circle";
			SnackbarColor = ThemeViewModel.PositiveSnackbarColor;
		}
		else
		{
			SnackbarIcon = "cross_circle";
			SnackbarColor = ThemeViewModel.NegativeSnackbarColor;
		}
	}

	public void ShowNoInternetMessage()
	{
		Show("No internet connection, please try later", SnackbarType.Negative);
	}

	public void ShowAddedToFavoritesMessage()
	{
		Show("Successfully added to Favorites", SnackbarType.Positive);
	}

    [RelayCommand]
	public void Dismiss()
	{
		// A second call, or one with nothing shown, returns here and leaves state unchanged.
		if (_cancellationTokenSource == null)
			return;
		
		_cancellationTokenSource.Cancel();
		_cancellationTokenSource.Dispose();
		_cancellationTokenSource = null;
		IsDisplaying = false;
	}
}
