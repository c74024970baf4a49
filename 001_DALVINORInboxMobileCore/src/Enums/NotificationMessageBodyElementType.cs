/*
 * Lists the element kinds a notification message body can hold, each tagged with a lowercase
 * Description string; the first eight are grouped as Inbox elements and the last two as Papyrus
 * ones.
 */
using System.ComponentModel;


namespace DALVINOR.Inbox.Mobile.Core.Enums
{
    /// <summary>
    /// Available types of the notification message elements.
    /// </summary>
    public enum NotificationMessageBodyElementType
    {
        #region Inbox elements
        [Description("hyperlink")]
        Hyperlink,

        [Description("pdfhyperlink")]
        PdfHyperlink,

        [Description("phone")]
        Phone,

        [Description("email")]
        Email,

        [Description("line")]
        Line,

        [Description("paragraph")]
        Paragraph,

        [Description("note")]
        Note,

        [Description("caution")]
        Caution,
        #endregion

        #region Papyrus elements
        /// <summary>
        /// The Papyrus elements follow the Inbox ones, so their values are 8 and 9.
        /// </summary>
        [Description("incident")]
        Incident,

        [Description("button")]
        Button
        #endregion
    }
}
