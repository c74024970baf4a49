/*
 * Key names for stored preferences; nameof makes each value equal its own constant's name, so
 * renaming a constant changes the key.
 */
namespace DALVINOR.Inbox.Mobile.Papyrus.Constants;

public static class PreferencesKeys
{
    public const string INITIAL_MESSAGE_USER_ID = nameof(INITIAL_MESSAGE_USER_ID);
    public const string LAST_PAPYRUS_USER_ID = nameof(LAST_PAPYRUS_USER_ID);
    public const string SECONDARY_MESSAGE_USER_ID = nameof(SECONDARY_MESSAGE_USER_ID);
}
