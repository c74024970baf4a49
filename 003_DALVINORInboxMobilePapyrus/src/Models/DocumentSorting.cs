/*
 * Sort orders for documents: A to Z, Z to A, date, and descending date.
 */
namespace DALVINOR.Inbox.Mobile.Papyrus.Models;

public enum DocumentSorting
{
    A_Z,
    Z_A,
    Date,
    DateDesc,
}
