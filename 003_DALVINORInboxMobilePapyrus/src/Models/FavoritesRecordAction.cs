/*
 * Whether a favorites record marks or unmarks an item, stored as 0 or 1.
 */
namespace DALVINOR.Inbox.Mobile.Papyrus.Models;

public enum FavoritesRecordAction
{
    Favorite = 0,
    Unfavorite = 1
}
