namespace DALVINOR.Inbox.Mobile.Papyrus.Helpers;

/// <summary>
/// Helper methods for expressing a file size in bytes as a number and a size unit.
/// </summary>
public static class FileSizeHelper
{
    /// <summary>
    /// Calculate the number component and the largest fitting size unit
    /// based on an original size provided in Bytes.
    /// </summary>
    public static (int size, string sizeUnits) GetFileSize(long originalSize)
    {
        string originalSizeString = originalSize.ToString();

        // Each group of three decimal digits moves one unit up; for 1,234,567 (7 digits) the
        // offset is 2, giving 1 MB.
        int unitOffset = originalSizeString.Length / 3;

        // A length that divides by three would otherwise reach the next unit with a zero number
        // part, so step back one; 123,456 (6 digits) gives 123 KB, not 0 MB.
        if (originalSizeString.Length % 3 == 0)
        {
            // Math.Max keeps a zero-length string from reaching -1, although ToString never yields
            // an empty string.
            unitOffset = Math.Max(0, unitOffset - 1);
        }

        // Digits are truncated rather than rounded, so 1,999 gives 1 KB. A negative value counts
        // its minus sign as a digit, and more than 15 digits runs past the units array.
        return (int.Parse(new string(originalSizeString.Take(originalSizeString.Length - (unitOffset * 3)).ToArray())), _sizes[unitOffset]);
    }
    
    /// <summary>
    /// Calculate the number component of a size provided in Bytes when expressed in the
    /// provided "size units".
    /// For example, a sizeUnits of "MB" would return the number that would be formatted as "XXX MB".
    /// </summary>
    public static int GetFileSize(long originalSize, string sizeUnits)
    {
        // An unknown unit string keeps the offset at 0, so the result is plain bytes.
        var unitOffset = 0;

        switch (sizeUnits)
        {
            case "B":
                unitOffset = 0;
                break;
            case "KB":
                unitOffset = 1;
                break;
            case "MB":
                unitOffset = 2;
                break;
            case "GB":
                unitOffset = 3;
                break;
            case "TB":
                unitOffset = 4;
                break;
        }

        string originalSizeString = originalSize.ToString();

        // Sizes too small for the unit give 0; 500 bytes in "KB" gives 0 and 2,500,000 in "KB"
        // gives 2500 after truncation.
        return originalSizeString.Length <= 3 * unitOffset
            ? 0
            : int.Parse(new string(originalSizeString.Take(originalSizeString.Length - (unitOffset * 3)).ToArray()));
    }

    private static readonly string[] _sizes = { "B", "KB", "MB", "GB", "TB" };
}
