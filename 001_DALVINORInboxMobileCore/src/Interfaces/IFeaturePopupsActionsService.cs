using System.Collections.Generic;


namespace DALVINOR.Inbox.Mobile.Core.Interfaces
{
    /// <summary>
    /// Service allows to work with dictionary for feature popups actions.
    /// </summary>
    public interface IFeaturePopupsActionsService
    {
        /// <summary>
        /// Actions are looked up by string key; duplicate keys are not allowed by Dictionary.
        /// </summary>
        Dictionary<string, IFeaturePopupAction> FeaturePopupsActions { get; }
    }
}
