namespace DALVINOR.Inbox.Mobile.Core.Interfaces
{
    /// <summary>
    /// Gets or sets the value that specifies whether the application in the forground or backgroind.
    /// </summary>
    public interface IApplicationLifeCycleState
    {
        /// <summary>
        /// Gets or sets the value that specifies whether the application in the forground or backgroind.
        /// </summary>
        public bool IsApplicationInForeground { get; set; }
    }
}
