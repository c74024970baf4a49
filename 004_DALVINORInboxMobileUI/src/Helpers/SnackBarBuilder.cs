/*
 * Supplies the snackbar severity, icon path markup and message for an info view type.
 */
using DALVINOR.Inbox.Mobile.Core.Enums;
using MudBlazor;

namespace DALVINOR.Inbox.Mobile.UI.Helpers;

public class SnackBarBuilder
{
    private static string _errorMessage = "Something went wrong, please try again later.";
    
    public static Tuple<Severity, string, string> GenerateSnackbarOptions(InfoViewType infoViewType)
    {
        // Only SomethingWentWrong is mapped, to Error severity with the shared generic message;
        // every other type returns null, so callers must check for it.
        if (infoViewType == InfoViewType.SomethingWentWrong) //invalid username or password
        {
            return new Tuple<Severity, string, string>(Severity.Error, 
                "<path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm1 15h-2v-2h2v2zm0-4h-2V7h2v6z\"/>",
                _errorMessage);
        }

        return null;
    }
}
