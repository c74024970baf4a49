/*
 * Tone of a snackbar message: positive or negative.
 */
namespace DALVINOR.Inbox.Mobile.Papyrus.Models;

public enum SnackbarType
{
    Positive,
    Negative,
}
