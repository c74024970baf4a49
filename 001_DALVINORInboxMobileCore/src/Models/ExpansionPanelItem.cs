/*
 * One panel in an expandable list, with optional text, optional Blazor content and an expanded
 * flag.
 */
using Microsoft.AspNetCore.Components;

namespace DALVINOR.Inbox.Mobile.Core.Models
{
    public class ExpansionPanelItem
    {
        /// <summary>
        /// Each new item gets a distinct GUID-based id unless it is overwritten.
        /// </summary>
        public string Id { get; set; } = $"item-{Guid.NewGuid()}";
        public string? Text { get; set; }
        public RenderFragment? ExpandableContent { get; set; }
        public bool IsExpanded { get; set; }
    }
}
