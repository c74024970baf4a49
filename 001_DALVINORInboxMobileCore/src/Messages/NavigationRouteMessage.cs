using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Models;


namespace DALVINOR.Inbox.Mobile.Core.Messages
{
	/// <summary>
	/// Message has to be passed when we need to navigate to the specific page from side menu.
	/// </summary>
	public class NavigationRouteMessage : IWeakReferenceMessage
    {
        /// <summary>
        /// Contains all needed information about nav menu item.
        /// </summary>
        public NavMenuItemDetails NavMenuItem { get; }

        /// <summary>
        /// The details are stored as given; no null check is made here.
        /// </summary>
        public NavigationRouteMessage(NavMenuItemDetails navMenuItemDetails)
        {
            NavMenuItem = navMenuItemDetails;
        }
    }
}
