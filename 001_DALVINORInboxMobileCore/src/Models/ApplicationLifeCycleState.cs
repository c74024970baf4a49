/*
 * A mutable flag that records whether the app is in the foreground; any holder can set it.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;

namespace DALVINOR.Inbox.Mobile.Core.Models
{
    public class ApplicationLifeCycleState : IApplicationLifeCycleState
    {
        public bool IsApplicationInForeground { get; set; }
    }
}
