/*
 * Resizes a rectangle around its own center.
 */
using Microsoft.Maui.Graphics;

namespace DALVINOR.Inbox.Mobile.Papyrus.Extensions;

public static class RectFExtensions
{
    public static RectF CropToSize(this RectF rect, double size)
        => rect.CropToSize(size, size);

    /// <summary>
    /// Width 100 cropped to 60 inflates by -20 per side, which keeps the center.
    /// </summary>
    public static RectF CropToSize(this RectF rect, double width, double height)
        => rect.Inflate(
            (float)(rect.Width - width) / -2f,
            (float)(rect.Height - height) / -2f);
}
