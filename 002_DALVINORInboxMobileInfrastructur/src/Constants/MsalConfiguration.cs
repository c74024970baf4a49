namespace DALVINOR.Inbox.Mobile.Infrastructure.Constants;

/// <summary>
/// MSAL sign-in settings. Empty until the selected environment's values are assigned at startup
/// (ServerConfiguration) or sign-in (AuthorizationService).
/// </summary>
public static class MsalConfiguration
{
    /// <summary>
    /// The ADFS authority without a scheme, e.g. "auth.example/adfs"; AUTHORITY is it with https.
    /// </summary>
    public static string OIDC_AUTHORITY = default!;
    public static string USER_DOMAIN_NAME = default!;
    public static string CLIENT_ID = default!;
    public static string AUTHORITY = default!;
    public static string SABRE_TASK_BASE_URL = default!;
    public static string[] SCOPES = { "openid" };
}
