/*
 * Builds Papyrus API URLs. The endpoint constants compose path segments under /api/v1 at compile
 * time. Each On method puts one environment's base host in front of a path and passes the joined
 * string through HttpUrlUtilities.ToInboxServer.
 */
using DALVINOR.Inbox.Mobile.Core.Utilities;

namespace DALVINOR.Inbox.Mobile.Papyrus.Constants;

internal static class Urls
{
    public const string SCHEMA = "https://";

    public const string QA = "https://papyrus-api-qa.integ.example";
    public const string INTEG = "https://papyrus-api.integ.example";
    /// <summary>
    /// UAT has the same host as INTEG, so OnUat and OnInteg produce identical URLs for the same
    /// path.
    /// </summary>
    public const string UAT = "https://papyrus-api.integ.example";
    public const string PROD = "https://papyrus-api.example";

    public const string API_V1 = "/api/v1";
    public const string DOCUMENTS_API = $"{API_V1}/Documents";
    public const string FAVORITES_API = $"{API_V1}/Favorites";

    /// <summary>
    /// Example: GET_DOCUMENT_ENDPOINT resolves to /api/v1/Documents/get-document, and OnProd of it
    /// joins the PROD host with that path before calling ToInboxServer.
    /// </summary>
    public const string GET_DOCUMENT_ENDPOINT = $"{DOCUMENTS_API}/get-document";
    public const string GET_DOCUMENT_METADATA_ENDPOINT = $"{DOCUMENTS_API}/get-documents-metadata";

    public const string ADD_FAVORITES_ENDPOINT = $"{FAVORITES_API}/add-favorites";
    public const string GET_FAVORITES_ENDPOINT = $"{FAVORITES_API}/get-favorites";
    /// <summary>
    /// The delete endpoint's path segment is remove-favorites, not delete-favorites.
    /// </summary>
    public const string DELETE_FAVORITES_ENDPOINT = $"{FAVORITES_API}/remove-favorites";

    /// <summary>
    /// Plain concatenation, so the input must start with a slash, as the endpoint constants do;
    /// where INBOX_SERVER_URL is set, the host is the server stand-in's.
    /// </summary>
    public static string OnQA(string input)
    {
        return HttpUrlUtilities.ToInboxServer($"{QA}{input}");
    }

    public static string OnInteg(string input)
    {
        return HttpUrlUtilities.ToInboxServer($"{INTEG}{input}");
    }

    public static string OnUat(string input)
    {
        return HttpUrlUtilities.ToInboxServer($"{UAT}{input}");
    }

    public static string OnProd(string input)
    {
        return HttpUrlUtilities.ToInboxServer($"{PROD}{input}");
    }
}
