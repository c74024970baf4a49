/*
 * A MAUI frame that shows or hides itself with a 200 ms scale-and-fade animation whenever its view
 * model's IsDisplaying changes. On its first size allocation it sets a margin once from the iOS
 * bottom safe-area inset. It listens to whichever SnackbarViewModel is its binding context and
 * stops listening on Dispose.
 */
using CommunityToolkit.Mvvm.Input;
using DALVINOR.Inbox.Mobile.Papyrus.ViewModels;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;
using Application = Microsoft.Maui.Controls.Application;

namespace DALVINOR.Inbox.Mobile.Papyrus.Controls;

public partial class Snackbar : Frame, IDisposable
{
    /// <summary>
    /// Keeps the margin from being recomputed on every later size allocation.
    /// </summary>
    bool _isMarginSet;
    public Snackbar()
    {
        InitializeComponent();
    }

    public SnackbarViewModel? ViewModel =>
        BindingContext as SnackbarViewModel;

    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);

        if (_isMarginSet == false)
        {
            var safeArea = Application.Current!.MainPage!.On<iOS>().SafeAreaInsets();
            // Thickness(horizontal, vertical): a bottom inset of 34 gives 16 at the sides and 58
            // at the top and bottom.
            Margin = new Thickness(16, 24 + safeArea.Bottom);
            _isMarginSet = true;
        }
    }

    protected override void OnBindingContextChanged()
    {
        if (ViewModel is not null)
        {
            // Removing before adding keeps a handler from being attached twice to the same view
            // model.
            ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
        }

        base.OnBindingContextChanged();

        if (ViewModel is not null)
        {
            ViewModel.PropertyChanged += OnViewModelPropertyChanged;
        }
    }

    async void OnViewModelPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName is not nameof(SnackbarViewModel.IsDisplaying))
        {
            return;
        }

        if (ViewModel!.IsDisplaying)
        {
            // Starting values are set before the frame becomes visible, so it appears small and
            // transparent, then grows and fades in.
            Scale = 0.7;
            Opacity = 0;
            IsVisible = true;
            await Task.WhenAll(
                this.ScaleTo(1, 200, Easing.CubicOut),
                this.FadeTo(1, 200, Easing.CubicOut));
        }
        else
        {
            await Task.WhenAll(
                this.ScaleTo(0.7, 200, Easing.CubicIn),
                this.FadeTo(0, 200, Easing.CubicIn));
            // Hidden only after the fade-out completes, so the exit animation stays visible.
            IsVisible = false;
        }
    }

    public void Dispose()
    {
        if (ViewModel is not null)
        {
            ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
        }

        GC.SuppressFinalize(this);
    }
}
