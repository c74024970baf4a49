using System.Threading.Tasks;


namespace DALVINOR.Inbox.Mobile.Core.Interfaces
{
    /// <summary>
    /// Represents a common contract for feature popup action service.
    /// </summary>
    public interface IFeaturePopupAction
    {
        /// <summary>
        /// Indicates whether the features popup can be executed.
        /// </summary>
        Task<bool> CanExecute();
    }
}
