/*
 * A popup frame that shows and hides itself to match its view model's IsDisplaying flag, animating
 * scale and opacity in both directions. It asks the view model to dismiss when it loses focus or
 * when an Android touch sent through the messenger lands outside its native frame. It listens for
 * touch messages from construction on, and its PropertyChanged handler moves to each new binding
 * context.
 */
using DALVINOR.Inbox.Mobile.Papyrus.Platforms.Android.Extensions;
using DALVINOR.Inbox.Mobile.Papyrus.ViewModels;
using CommunityToolkit.Mvvm.Messaging;
using System.ComponentModel;
using Android.Views;

namespace DALVINOR.Inbox.Mobile.Papyrus.Controls
{
    public partial class ContextMenu : Frame, IDisposable
    {
        public ContextMenu()
        {
            InitializeComponent();

            // The weak messenger does not keep this control alive just because it is registered.
            WeakReferenceMessenger.Default.Register<MotionEvent>(this, OnTouched);
        }

        public ContextMenuViewModel ViewModel => BindingContext as ContextMenuViewModel;

        protected override void OnBindingContextChanged()
        {
            if (ViewModel is not null)
            {
                // Detach from the old view model before the base swaps the context, so a replaced
                // view model no longer drives this control.
                ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
            }

            base.OnBindingContextChanged();

            if (ViewModel is not null)
            {
                ViewModel.PropertyChanged += OnViewModelPropertyChanged;
            }
        }

        private async void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(ViewModel.IsDisplaying))
            {
                return;
            }

            if (ViewModel.IsDisplaying)
            {
                // Start at 70% scale and fully transparent so the 200 ms show animation grows and
                // fades in from there.
                Scale = 0.7;
                Opacity = 0;
                IsVisible = true;

                await Task.WhenAll([
                    this.ScaleTo(1, length: 200, Easing.CubicOut),
                    this.FadeTo(1, length: 200, Easing.CubicOut)]);
            }
            else
            {
                await Task.WhenAll([this.ScaleTo(0.7, length: 200, Easing.CubicIn),
                this.FadeTo(0, length: 200, Easing.CubicIn)]);

                // Hide only after the shrink-and-fade finishes, or the exit animation would never
                // be seen.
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

        void OnUnfocused(object sender, FocusEventArgs e)
        {
            ViewModel?.Dismiss();
        }
        public void OnTouched(object sender, MotionEvent args)
        {
            // Hit testing needs the Android compatibility frame renderer, so any other platform
            // view ignores the touch.
            if (Handler?.PlatformView is not Microsoft.Maui.Controls.Handlers.Compatibility.FrameRenderer renderer)
            {
                return;
            }

            // Touches inside the frame, or any touch while hidden, leave the menu as it is.
            if (ViewModel.IsDisplaying && !renderer.DidTouchInside(args))
            {
                ViewModel?.Dismiss();
            }
        }
    }
}
