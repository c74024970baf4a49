/*
 * Generic SQLite table store for one record type. Each operation first awaits Init, which on first
 * use opens a connection at the database location and creates the table for T. The operation then
 * makes one async call on that connection. Subclasses reach the same connection through the
 * protected field.
 */
using SQLite;

namespace DALVINOR.Inbox.Mobile.Papyrus.Repositories.Database
{
    public class Database<T> where T : new()
    {
        protected SQLiteAsyncConnection? _database;

        public async Task Init()
        {
            // Once the connection is set, later calls skip both the open and the table creation.
            if (this._database is null)
            {
                this._database = new SQLiteAsyncConnection(LocalFileRepository.GetDatabaseLocation());
                
#pragma warning disable CA1416 // This call site is reachable on all platforms. 'SQLiteAsyncConnection.SQLiteAsyncConnection(string, bool)' is unsupported on: 'ios', 'maccatalyst', 'tvos'
                await this._database.CreateTableAsync<T>();
#pragma warning restore CA1416 // This call site is reachable on all platforms. 'SQLiteAsyncConnection.SQLiteAsyncConnection(string, bool)' is unsupported on: 'ios', 'maccatalyst', 'tvos'
            }

        }

        public async Task<List<T>> List()
        {
            await Init();
            return await this._database!.Table<T>().ToListAsync();
        }

        public async Task<T> Create(T entity)
        {
            await Init();
            await this._database!.InsertAsync(entity);
            // Returns the same instance that was passed in; sqlite-net writes an auto-increment
            // key back onto it if T declares one.
            return entity;
        }

        public async Task Update(T entity)
        {
            await Init();
            await this._database!.UpdateAsync(entity);
        }

        public async Task Delete(T entity)
        {
            await Init();
            await this._database!.DeleteAsync(entity);
        }

        public async Task Clear()
        {
            await Init();
            await this._database!.DeleteAllAsync<T>();
        }

        /// <summary>
        /// Returns an unexecuted query, so the caller can add filters before running it.
        /// </summary>
        public async Task<AsyncTableQuery<T>> GetTableQuery()
        {
            await Init();
            return this._database!.Table<T>();
        }

        public async Task BulkInsert(IEnumerable<T> elements)
        {
            await Init();
            // With runInTransaction false, the rows are not wrapped in a transaction, so a failure
            // partway through can leave the earlier rows stored.
            await this._database!.InsertAllAsync(elements, runInTransaction: false);
        }
    }
}
