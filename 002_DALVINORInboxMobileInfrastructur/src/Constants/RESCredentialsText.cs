/*
 * Holds the user-facing texts for the RES password check, one for each outcome: failure, cancel or
 * timeout, a thrown error, and success.
 */
namespace DALVINOR.Inbox.Mobile.Infrastructure.Constants
{
    public static class RESCredentialsText
    {
        private const string IT_HELP_DESK_PHONE = "(555) 010-0199";
        public const string FAILED_TO_VERIFY_RES_PASSWORD_ERROR_MESSAGE = "Failed to verify your RES password. Try again and contact Example Air IT Help Desk (555) 010-0199 if the problem persists.";
        /// <summary>
        /// One text covers both cancellation and timeout, so callers need not tell the two apart.
        /// </summary>
        public const string RES_PASSWORD_AUTHENTICATION_REQUEST_CANCELED = "The RES password Auth request was canceled or timed out.";
        public const string ERROR_WAS_THROWN_WHILE_RES_PASSWORD_VERIFICATION = "An error has been thrown while trying to verify your RES password. Try again and contact the IT Help Desk (555) 010-0199 if the problem persists.";
        public const string RES_PASSWORD_VERIFIED_AND_SETUP_COMPLETED = "RES password verified and setup completed!";
    }
}
