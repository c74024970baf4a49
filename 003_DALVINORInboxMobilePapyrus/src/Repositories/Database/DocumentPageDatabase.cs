/*
 * Table store for page text with substring search and per-document deletion. The raw SQL variants
 * upper-case both the text and the word, so matching ignores case. The LINQ variants leave
 * Contains for sqlite-net to translate. Either kind can limit results to a set of document ids.
 */
using DALVINOR.Inbox.Mobile.Papyrus.Models;

namespace DALVINOR.Inbox.Mobile.Papyrus.Repositories.Database;

public class DocumentPageDatabase : Database<DocumentPageRecord>
{
    /// <summary>
    /// Find ignoring case
    /// </summary>
    public async Task<List<DocumentPageRecord>> FindIgnoreCase(string word, int limit)
    {
        await Init();
        
        // Wrapping the word in % lets LIKE match it anywhere in the text; ordering by PageNumber
        // puts earlier pages first before LIMIT cuts the list.
        return await this._database!.QueryAsync<DocumentPageRecord>("SELECT * FROM DocumentPageRecord WHERE UPPER(Text) like ? ORDER BY PageNumber LIMIT ?", "%" + word.ToUpper() + "%", limit);
    }
    
    public async Task<List<DocumentPageRecord>> FindIgnoreCase(string word, int limit, IEnumerable<string> documentIds)
    {
        await Init();

        var ids = documentIds.ToList();
        // One ? per id keeps the ids as bound parameters, so for ids [a, b] the clause reads in
        // (?,?). The arguments must follow placeholder order: the pattern, then the ids, then the
        // limit.
        var placeholders = string.Join(",", ids.Select(_ => "?"));

        var args = new List<object> { "%" + word.ToUpper() + "%" };
        args.AddRange(ids);
        args.Add(limit);

        return await this._database!.QueryAsync<DocumentPageRecord>($"SELECT * FROM DocumentPageRecord WHERE UPPER(Text) like ? And DocumentId in ({placeholders}) ORDER BY PageNumber LIMIT ?", args.ToArray());
    }

    public async Task<List<DocumentPageRecord>> Find(string word, int limit)
    {
        await Init();
        return await this._database!.Table<DocumentPageRecord>().Where(x => x.Text.Contains(word)).Take(limit).ToListAsync();
    }

    public async Task<List<DocumentPageRecord>> Find(string word, int limit, string[] ids)
    {
        await Init();
        return await this._database!.Table<DocumentPageRecord>().Where(x => ids.Contains(x.DocumentId)).Where(x => x.Text.Contains(word)).Take(limit).ToListAsync();
    }

    public async Task DeleteWhereDocumentId(string id)
    {
        await Init();
        // Removes every page row of that document in one statement.
        await this._database!.Table<DocumentPageRecord>().DeleteAsync(x => x.DocumentId == id);
    }
}
