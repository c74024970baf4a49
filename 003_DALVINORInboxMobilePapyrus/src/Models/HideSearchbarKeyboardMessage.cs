/*
 * Holds a single settable flag, FromScroll, for whoever receives the message.
 */
namespace DALVINOR.Inbox.Mobile.Papyrus.Models;

public class HideSearchbarKeyboardMessage
{
	public bool FromScroll { get; set; }
}
