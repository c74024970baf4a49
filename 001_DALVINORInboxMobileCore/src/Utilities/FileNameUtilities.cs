/*
 * Extracts file paths and file names from URLs.
 */
using System.Web;

namespace DALVINOR.Inbox.Mobile.Core.Utilities
{
    public static class FileNameUtilities
    {
        public static string GetFilePathFromUrl(string url)
        {
            // Throws if url is not absolute. The file query value must itself be an absolute URL,
            // and its path is returned unescaped: a value whose path is /docs/a%20b.pdf gives
            // /docs/a b.pdf. No query or no file value gives an empty string.
            Uri uri = new Uri(url);
            string? query = uri.Query;

            if (!string.IsNullOrEmpty(query))
            {
                string? filePath = HttpUtility.ParseQueryString(query)["file"];
                if (!string.IsNullOrEmpty(filePath))
                {
                    Uri fileUri = new Uri(filePath);
                    return Uri.UnescapeDataString(fileUri.AbsolutePath);
                }
            }

            return string.Empty;
        }

        public static string GetFileNameFromHttpUrl(string url)
        {
            // create default file name to be "Unknown + file create date"
            var defaultFileName = $"Unknown{DateTime.Now.ToString("yyyy-MM-dd_hh-mm-ss-tt")}.pdf";

            // Any parse failure, or an empty local path, falls back to the Unknown name stamped
            // with the current time in the pattern above, ending in .pdf.
            try
            {
                Uri uri = new Uri(url);

                if (string.IsNullOrEmpty(uri.LocalPath))
                {
                    throw new ArgumentException("The local path is null or empty.");
                }

                // Only the last path segment is kept, and query and fragment are excluded because
                // LocalPath omits them.
                return Path.GetFileName(uri.LocalPath) ?? defaultFileName;
            }
            catch (Exception)
            {
                return defaultFileName;
            }
        }
    }
}
