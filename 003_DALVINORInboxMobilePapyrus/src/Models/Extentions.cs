/*
 * Converts between server metadata responses and local document records, and builds favorites
 * models from records. A response can become a fresh record, be copied onto a matching record, or
 * be compared with one field by field. HasDifferences and UpdateRecord cover the same seven fields
 * besides the id, so a record that reports differences can be brought in line by UpdateRecord. A
 * string helper also derives a parent path by cutting a name out of a path.
 */
using System;

namespace DALVINOR.Inbox.Mobile.Papyrus.Models
{
    public static class Extentions
    {

        /// <summary>
        /// Only server fields come from the response; local-only fields start blank, with no file
        /// location, zero pages, sync time at DateTime.MinValue and null open and download times.
        /// asNew sets IsNew.
        /// </summary>
        public static DocumentMetadataRecord AsDocument(this DocumentMetadataResponse response, bool asNew = false)
        {
            return new DocumentMetadataRecord
            {
                DocumentId = response.DocumentId,
                FileLocation = string.Empty,
                IsRestricted = response.IsRestricted,
                LastModified = response.LastModified,
                LastSyncronized = DateTime.MinValue,
                LastDownloadedTime = null,
                LastOpened = null,
                PageCount = 0,
                Name = response.Name,
                Path = response.Path,
                Size = (int)response.Size,
                Title = response.Title,
                Type = response.Type,
                IsNew = asNew
                
            };
        }

        /// <summary>
        /// Puts the record's Id, not its DocumentId, into the new model as the only file entry;
        /// Folders stays empty.
        /// </summary>
        public static FavoritesModel AsFavorites(this DocumentMetadataRecord response)
        {
            var result = new FavoritesModel();
            result.Files.Add(response.Id);
            return result;
        }

        /// <summary>
        /// Puts the folder path into the new model as the only folder entry; Files stays empty.
        /// </summary>
        public static FavoritesModel AsFavorites(this FolderMetadataRecord response)
        {
            var result = new FavoritesModel();
            result.Folders.Add(response.FolderPath);
            return result;
        }

        public static void UpdateRecord(this DocumentMetadataRecord record, DocumentMetadataResponse otherRecord)
        {
            // A response for a different document is ignored without an error, leaving the record
            // as it was.
            if (record.DocumentId != otherRecord.DocumentId)
            {
                return;
            }

            record.Path = otherRecord.Path;
            record.Type = otherRecord.Type;
            record.Size = (int)otherRecord.Size;
            record.Name = otherRecord.Name;
            record.Title = otherRecord.Title;
            record.LastModified = otherRecord.LastModified;
            record.IsRestricted = otherRecord.IsRestricted;
        }

        /// <summary>
        /// Returns true as soon as any compared field differs, the id included; local-only fields
        /// such as FileLocation or LastOpened are never compared.
        /// </summary>
        public static bool HasDifferences(this DocumentMetadataRecord record, DocumentMetadataResponse otherRecord)
        {
            return record.DocumentId != otherRecord.DocumentId
                || record.Path != otherRecord.Path
                || record.Type != otherRecord.Type
                || record.Size != otherRecord.Size
                || record.Name != otherRecord.Name
                || record.Title != otherRecord.Title
                || record.LastModified != otherRecord.LastModified
                || record.IsRestricted != otherRecord.IsRestricted;
        }

        /// <summary>
        /// The path of the folder holding the last segment named: the path with the last occurrence
        /// of the name cut out and the trailing separator dropped. For example, "/A/B/Report.pdf"
        /// with "Report.pdf" gives "/A/B", and "/Safety/Safety" with "Safety" gives "/Safety".
        /// </summary>
        public static string ParentPathWithout(this string path, string name)
        {
            // The search is ordinal, so matching is exact and culture-independent; if the name
            // does not occur, the whole path is returned with only a trailing separator trimmed.
            var nameIndex = path.LastIndexOf(name, StringComparison.Ordinal);
            return System.IO.Path.TrimEndingDirectorySeparator(nameIndex >= 0 ? path.Remove(nameIndex, name.Length) : path);
        }
    }
}
