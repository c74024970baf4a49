/*
 * String tests and rewrites for URLs: redirecting back-end hosts, recognizing PDF, token-auth and
 * sign-in pages, and extracting host names and phone numbers. The tests are plain substring
 * searches, so a hit anywhere in host, path or query counts.
 */
namespace DALVINOR.Inbox.Mobile.Core.Utilities
{
    public static class HttpUrlUtilities
    {
        /// <summary>
        /// Markers whose presence anywhere in a URL, in any letter case, makes IsTokenAuth true.
        /// </summary>
        private const string SENTINEL_PATH = @"sentinel";
        private const string COMMUTE_PATH = @"commute";
        private const string MYOT_PATH = @"myot";
        private const string INBOX_SERVER_URL = "INBOX_SERVER_URL";

        /// <summary>
        /// Where the environment variable INBOX_SERVER_URL is set (the server stand-in), the URL
        /// keeps its path and query and takes that server's scheme, host and port; a URL written
        /// without a scheme ("auth.example/adfs") stays without one. Unset, the URL is returned as
        /// it is.
        /// </summary>
        public static string ToInboxServer(string url)
        {
            var server = Environment.GetEnvironmentVariable(INBOX_SERVER_URL);
            if (string.IsNullOrEmpty(server) || string.IsNullOrEmpty(url))
            {
                return url;
            }
            // Throws if the variable holds something that isn't an absolute URI.
            var serverUri = new Uri(server);
            var schemeEnd = url.IndexOf("://", StringComparison.Ordinal);
            // For an https URL, schemeEnd is 5, so the search starts at index 8, past the scheme's
            // slashes. A scheme-less URL is searched from index 0 and gets no scheme back.
            var pathStart = url.IndexOfAny(['/', '?', '#'], schemeEnd < 0 ? 0 : schemeEnd + 3);
            // Authority carries the server's host and any non-default port. When no '/', '?' or
            // '#' follows the host, only the server authority is returned.
            return (schemeEnd < 0 ? string.Empty : serverUri.Scheme + "://") + serverUri.Authority + (pathStart < 0 ? string.Empty : url[pathStart..]);
        }

        public static bool IsPdfFileUrl(this string url)
        {
            // Local file URLs count only when they end in .pdf. For other URLs the redirect part
            // is cut off first, so a .pdf inside the redirect target doesn't count.
            if (url.StartsWith("file:///", StringComparison.OrdinalIgnoreCase) && url.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            int value = url.IndexOf("?redirect_uri=");
            if (value >= 0)
            {
                url = url.Substring(0, value);
            }
            return url.Contains(".pdf", StringComparison.OrdinalIgnoreCase)
                || url.Contains("association.example/Reports/OnerousReport", StringComparison.OrdinalIgnoreCase)
                || url.Contains("LinkClick.aspx", StringComparison.OrdinalIgnoreCase);
        }

        public static string GetDomainNameFromUrl(string url)
        {
            try
            {
                // Any URL the Uri constructor rejects, relative ones included, yields an empty
                // host.
                return new Uri(url).Host;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public static bool IsTokenAuth(string url)
        {
            if (url.Contains(SENTINEL_PATH, StringComparison.InvariantCultureIgnoreCase)
                || url.Contains(COMMUTE_PATH, StringComparison.InvariantCultureIgnoreCase)
                || url.Contains(MYOT_PATH, StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }

            return false;
        }

        public static string GetPhoneNumberFromUrl(string url)
        {
            try
            {
                // Only the text between the first and second colon is used, and a string with no
                // colon throws on index 1, which yields an empty string. For example,
                // tel:12.34%2056 unescapes to 12.34 56 and gives 123456.
                var results = url.ToLowerInvariant().Split(":");
                if (results[1] != null)
                {
                    //get rid of any /.,and space characters
                    return System.Text.RegularExpressions.Regex.Replace(Uri.UnescapeDataString(results[1]), @"[\/., ]+", "");

                }
                else
                {
                    return string.Empty;
                }
            }
            catch
            {
                return string.Empty;
            }
        }

        public static bool IsAuthorizationUrl(this string url)
        {
            // The checks are case-sensitive, and a null or empty URL counts as an authorization
            // URL.
            if (string.IsNullOrEmpty(url) || url.Contains("auth") || url.Contains("redirect") || url.Contains("login") || url.Contains("about:blank") || url.Contains("login") || url.Contains("identity") || url.Contains("signin-oidc") || url.Contains("ExternalLoginCallback") || url.Contains("widgets") )
            {
                return true;
            }

            return false;
        }
    }
}
