/*
 * Stores contact items with their child records in a local SQLite database, opening the
 * shared-cache connection lazily.
 */
namespace DALVINOR.Inbox.Mobile.UI.Repositories;

using Constants;
using Infrastructure.ContactList.Models;
using SQLite;
using SQLiteNetExtensionsAsync.Extensions;

public class ContactItemRepository
{
  SQLiteAsyncConnection _db;

  /// <summary>
  /// Every public method calls this first; it creates the connection once and ensures the
  /// ContactItem table exists.
  /// </summary>
  async Task Init()
  {
    if (_db is null)
    {
      _db = new SQLiteAsyncConnection(ApplicationConfiguration.ContactListDatabasePath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.SharedCache);
    }

    await _db.CreateTableAsync<ContactItem>();
  }

  public async Task<List<ContactItem>> GetContactItemsAsync()
  {
    await Init();
    return await _db.GetAllWithChildrenAsync<ContactItem>();
  }

  public async Task DropTableAndSaveContactItemsAsync(IEnumerable<ContactItem> contactItems)
  {
    // Deletes every stored row before inserting, so the table ends up holding only the given
    // items.
    await DropTableAsync();
    await Init();
    await _db.InsertAllWithChildrenAsync(contactItems);
  }

  public async Task DropTableAsync()
  {
    await Init();
    await _db.DeleteAllAsync<ContactItem>();
  }
}
