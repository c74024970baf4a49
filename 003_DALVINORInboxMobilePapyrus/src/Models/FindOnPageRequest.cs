/*
 * Immutable pair of a page number and the text to look for on that page.
 */
namespace DALVINOR.Inbox.Mobile.Papyrus.Models;

public record FindOnPageRequest(int Page, string Text);
