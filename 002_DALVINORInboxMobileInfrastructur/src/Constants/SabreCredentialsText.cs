/*
 * Holds the user-facing texts for this class's password check, with the same four outcomes as
 * RESCredentialsText: failure, cancel or timeout, a thrown error, and success.
 */
namespace DALVINOR.Inbox.Mobile.Infrastructure.Constants
{
    public static class SabreCredentialsText
    {
        private const string IT_HELP_DESK_PHONE = "(555) 010-0199";
        public const string FAILED_TO_VERIFY_SABRE_PASSWORD_ERROR_MESSAGE = "Failed to verify your Sabre password. Try again and contact Example Air IT Help Desk (555) 010-0199 if the problem persists.";
        public const string SABRE_PASSWORD_AUTHENTICATION_REQUEST_CANCELED = "The Sabre password Auth request was canceled or timed out.";
        public const string ERROR_WAS_THROWN_WHILE_SABRE_PASSWORD_VERIFICATION = "An error has been thrown while trying to verify your Sabre password. Try again and contact the IT Help Desk (555) 010-0199 if the problem persists.";
        /// <summary>
        /// These are const values, so the compiler copies them into each assembly that uses them,
        /// and changing a text means rebuilding those callers.
        /// </summary>
        public const string SABRE_PASSWORD_VERIFIED_AND_SETUP_COMPLETED = "SABRE password verified and setup completed!";
    }
}
