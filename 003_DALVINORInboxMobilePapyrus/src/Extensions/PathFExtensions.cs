/*
 * Builds a MAUI PathF from a simple SVG path string and scales each point from the viewBox into
 * the target rectangle. The string is split into whitespace-separated tokens. Each command reads
 * its own coordinates by advancing the shared loop index, so the next pass of the loop lands on
 * the following command.
 */
using Microsoft.Maui.Graphics;

namespace DALVINOR.Inbox.Mobile.Papyrus.Extensions;

public static class PathFExtensions
{
    public static void ParseSvg(this PathF path, RectF rect, string svg, SizeF viewBox)
    {
        // Commas become decimal points before the split, so a token such as 1,5 parses as 1.5
        // under the invariant culture.
        string[] tokens = svg
            .Replace(',', '.')
            .Split(new char[] { }, StringSplitOptions.RemoveEmptyEntries);

        // Zoom to fit the rect
        var zoomX = rect.Width / viewBox.Width;
        // X and Y scale separately, so a non-square rect stretches the shape; with a 24x24 viewBox
        // and a rect 48 wide at Left 10, x 12 maps to 12*2+10 = 34.
        var zoomY = rect.Height / viewBox.Height;

        var culture = System.Globalization.CultureInfo.InvariantCulture;
        
        for (int index = 0; index < tokens.Length; index++)
        {
            if (tokens[index] == "M") // MoveTo svg command
            {
                float x = float.Parse(tokens[++index], culture) * zoomX + rect.Left;
                float y = float.Parse(tokens[++index], culture) * zoomY + rect.Top;
                path.MoveTo(x, y);
            }
            else if (tokens[index] == "L") // LineTo svg command
            {
                float x = float.Parse(tokens[++index], culture) * zoomX + rect.Left;
                float y = float.Parse(tokens[++index], culture) * zoomY + rect.Top;
                path.LineTo(x, y);
            }
            else if (tokens[index] == "C") // CubicTo svg command
            {
                float x1 = float.Parse(tokens[++index], culture) * zoomX + rect.Left;
                float y1 = float.Parse(tokens[++index], culture) * zoomY + rect.Top;
                float x2 = float.Parse(tokens[++index], culture) * zoomX + rect.Left;
                float y2 = float.Parse(tokens[++index], culture) * zoomY + rect.Top;
                float x3 = float.Parse(tokens[++index], culture) * zoomX + rect.Left;
                float y3 = float.Parse(tokens[++index], culture) * zoomY + rect.Top;
                path.CurveTo(x1, y1, x2, y2, x3, y3);
            }
            else if (tokens[index] == "H") // Horizontal svg command
            {
                float x = float.Parse(tokens[++index], culture) * zoomX + rect.Left;
                // LastPoint is already in rect coordinates, so only the new x is scaled.
                path.LineTo(x, path.LastPoint.Y);
            }
            else if (tokens[index] == "V") // Vertical svg command
            {
                float y = float.Parse(tokens[++index], culture) * zoomY + rect.Top;
                path.LineTo(path.LastPoint.X, y);
            }
            else if (tokens[index] == "Z") // Close svg command
            {
                path.Close();
            }
            else
            {
                // Only the uppercase M, L, C, H, V and Z commands are handled; lowercase commands
                // or extra bare coordinates end here.
                throw new Exception("Wrong command");
            }
        }
    }
}
