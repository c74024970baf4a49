using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.UI.Constants;
using DALVINOR.Inbox.Mobile.UI.Helpers;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace DALVINOR.Inbox.Mobile.UI.Pages.Login;

/// <summary>
/// The sign-in page: employee number, password and, where more than one is available, the
/// environment. AuthorizationViewModel signs in and gives the route to open; when it gives back
/// this page, the sign-in failed and the error snackbar is shown.
/// </summary>
[Route(ApplicationRoutes.LOGIN)]
public partial class Login : ComponentBase
{
    [Inject]
    private AuthorizationViewModel ViewModel { get; set; } = null!;

    [Inject]
    private NavigationManager NavigationManager { get; set; } = null!;

    [Inject]
    private ISnackbar Snackbar { get; set; } = null!;

    private string _employeeNumber = string.Empty;
    private string _password = string.Empty;
    private bool _loading;

    private void OnPasswordChanged(string password)
    {
        _password = password;
    }

    private async Task SignInAsync()
    {
        _loading = true;
        Snackbar.Clear();

        string route = await ViewModel.Authorize(_employeeNumber, _password);

        _loading = false;

        if (route == ApplicationRoutes.LOGIN)
        {
            var (severity, icon, message) = SnackBarBuilder.GenerateSnackbarOptions(InfoViewType.SomethingWentWrong);
            Snackbar.Add(message, severity, options => options.Icon = icon);
            return;
        }

        NavigationManager.NavigateTo(route);
    }

    private Task OpenForgotPasswordAsync()
    {
        return Launcher.OpenAsync(ApplicationRoutes.FORGOT_PASSWORD);
    }
}
