/*
 * String helpers for building initials and for wrapping script text.
 */
using System.Text;

namespace DALVINOR.Inbox.Mobile.Core.Utilities
{
    public static class StringUtilities
    {
        public static string GetAbbreviation(string givenName, string familyName)
        {
            // Joins the upper-cased first non-blank letters, so " ab " and "cd" give AC. A blank
            // name contributes nothing.
            return GetFirstLetter(givenName) + GetFirstLetter(familyName);
        }

        public static StringBuilder AppendScriptWrappedInTryCatch(this StringBuilder stringBuilder, string script)
        {
            // Produces try {script; } catch {}, so errors in the script are swallowed, and returns
            // the same builder for chaining.
            return stringBuilder
                .Append("try {")
                .Append(script)
                .Append("; } catch {}");
        }

        private static string GetFirstLetter(string name)
        {
            return string.IsNullOrWhiteSpace(name) ? string.Empty : Char.ToUpper(name.Trim()[0]).ToString();
        }
    }
}
