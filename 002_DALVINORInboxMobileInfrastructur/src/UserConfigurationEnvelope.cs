using System.Collections.Generic;

namespace DALVINOR.Inbox.Mobile.Infrastructure
{
    /// <summary>
    /// The configurations table's page of items.
    /// </summary>
    public partial class UserConfigurationEnvelope
    {
        public ICollection<UserConfigurationDto>? Items { get; set; }
    }
}
