using System.Drawing;
using System.Threading.Tasks;


namespace DALVINOR.Inbox.Mobile.Core.Interfaces
{
    /// <summary>
    /// Service to execute JS functions in the view
    /// </summary>
    public interface IJsContextService
    {
        /// <summary>
        /// Returns the element's position. RegisterResult supplies the point the pending call waits
        /// for.
        /// </summary>
        Task<PointF> GetElementPosition(string elementSelector);

        void RegisterResult(PointF point);
    }
}
