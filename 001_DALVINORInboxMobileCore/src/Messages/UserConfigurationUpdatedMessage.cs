using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Models;


namespace DALVINOR.Inbox.Mobile.Core.Messages
{
	/// <summary>
	/// Message occurs when the user configuration is updated.
	/// </summary>
	public class UserConfigurationUpdatedMessage : IWeakReferenceMessage
    {
        public UserConfiguration Configuration { get; }

        /// <summary>
        /// Stores the reference it is given; receivers share the same configuration object.
        /// </summary>
        public UserConfigurationUpdatedMessage(UserConfiguration configuration)
        {
            Configuration = configuration;
        }
    }
}
