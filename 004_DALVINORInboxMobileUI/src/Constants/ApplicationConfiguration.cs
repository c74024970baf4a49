/*
 * Holds local database file names and the SQLite open flags; the contact list database path is
 * resolved once, when the type initializes, under the MAUI app data directory.
 */
using SQLite;
using System.IO;
using Microsoft.Maui.Storage;
namespace DALVINOR.Inbox.Mobile.UI.Constants
{
    public static class ApplicationConfiguration
    {
        public const string OFFLINE_DB_PATH = "inboxOfflineData.db";
        const string CONTACT_LIST_LOCAL_DB = "ContactList.db3";
        public const SQLiteOpenFlags CONTACT_LIST_SQ_LITE_OPEN_FLAGS = SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.SharedCache;
        public static readonly string ContactListDatabasePath = Path.Combine(FileSystem.AppDataDirectory, CONTACT_LIST_LOCAL_DB);
    }
}
