/*
 * Lists the theme choices Auto, Light and Dark, numbered 0 to 2.
 */
namespace DALVINOR.Inbox.Mobile.Core.Enums
{
    public enum ApplicationTheme
    {
        Auto,
        Light,
        Dark
    }
}
