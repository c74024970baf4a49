/*
 * Describes one navigation step, either back or forward to a given page. The private constructor
 * and its two factories keep NavigateBack true exactly when NewPage is null.
 */
using Microsoft.Maui.Controls;

namespace DALVINOR.Inbox.Mobile.Papyrus.Models
{
    public class PapyrusNavigationMessage
    {

        public bool NavigateBack { get; }

        public Page? NewPage { get; }

        private PapyrusNavigationMessage(Page? page)
        {
            NavigateBack = page is null;
            NewPage = page;
        }


        public static PapyrusNavigationMessage Back()
        {
            return new PapyrusNavigationMessage(null);
        }

        public static PapyrusNavigationMessage Forward(Page page)
        {
            return new PapyrusNavigationMessage(page);
        }
    }
}
