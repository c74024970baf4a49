/*
 * Datasync row for table "configurations" holding one user's theme, font size, push notification
 * type, sign-in source flags, auto-theme flag and permission groups.
 */
using DALVINOR.Inbox.Mobile.Core.Enums;
using Microsoft.Datasync.Client;
using System.Collections.Generic;

namespace DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync.Models
{
    [DataTable("configurations")]
    public class DataSyncUserConfigurationDto : DatasyncClientData
    {
        public string UserId { get; set; }
        public ApplicationTheme Theme { get; set; }
        public ApplicationFontSizes FontSize { get; set; }
        public PushNotificationType NotificationSettings { get; set; }

        public bool LoggedInFromSentinel { get; set; }
        public bool LoggedInFromDalvinorMobile { get; set; }
        public bool LoggedInFromCommuteInfo { get; set; }

        /// <summary>
        /// True only when PermissionGroups is set and contains Level1 or Level2; a null collection
        /// gives false instead of throwing.
        /// </summary>
        public bool CanReadOtherPilotsData()
        {
            return PermissionGroups != null
                && (PermissionGroups.Contains(PermissionGroup.Level1) || PermissionGroups.Contains(PermissionGroup.Level2));
        }

        public bool IsAutoThemeEnabled { get; set; }

        public ICollection<PermissionGroup> PermissionGroups { get; set; }
    }
}
