// Stand-in for IeuanWalker.Maui.Switch (not served): the colour blend the project's popup uses
// to colour a switch as its knob moves.
namespace IeuanWalker.Maui.Switch.Helpers;

public static class ColorAnimationUtil
{
    /// <summary>
    /// The colour a fraction (0-1) of the way from one colour to the other, channel by channel.
    /// </summary>
    public static Color ColorAnimation(Color fromColor, Color toColor, double fraction) =>
        new((float)(fromColor.Red + (toColor.Red - fromColor.Red) * fraction),
            (float)(fromColor.Green + (toColor.Green - fromColor.Green) * fraction),
            (float)(fromColor.Blue + (toColor.Blue - fromColor.Blue) * fraction),
            (float)(fromColor.Alpha + (toColor.Alpha - fromColor.Alpha) * fraction));
}
