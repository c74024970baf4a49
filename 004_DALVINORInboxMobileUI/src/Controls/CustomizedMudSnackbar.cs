using MudBlazor;

namespace DALVINOR.Inbox.Mobile.UI.Controls
{
    /// <summary>
    /// One MudBlazor snackbar of a page: CreateSuccessSnackBar prepares it (message, close icon,
    /// action), Show adds it with a severity and an SVG icon, Hide removes it if it is still shown.
    /// A new instance holds nothing, so hiding it does nothing.
    /// </summary>
    public class CustomizedMudSnackbar
    {
        private ISnackbar _snackbarService;
        private string _message;
        private bool _showCloseIcon;
        private string _actionText;
        private Func<Snackbar, Task> _onClick;
        private Snackbar _snackbar;

        public CustomizedMudSnackbar CreateSuccessSnackBar(ISnackbar snackbarService, string message, bool showCloseIcon = true,
            string actionText = null, Func<Snackbar, Task> onClick = null)
        {
            return new CustomizedMudSnackbar
            {
                _snackbarService = snackbarService,
                _message = message,
                _showCloseIcon = showCloseIcon,
                _actionText = string.IsNullOrEmpty(actionText) ? null : actionText,
                _onClick = onClick
            };
        }

        public void Show(Severity severity, string icon)
        {
            _snackbar = _snackbarService?.Add(_message, severity, options =>
            {
                options.Icon = icon;
                options.ShowCloseIcon = _showCloseIcon;
                options.Action = _actionText;
                options.Onclick = _onClick;
            });
        }

        public void Hide()
        {
            if (_snackbar != null)
            {
                _snackbarService.Remove(_snackbar);
                _snackbar = null;
            }
        }
    }
}
