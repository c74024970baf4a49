/*
 * Holds one static table from notification sound names to raw audio resource ids, which callers
 * use to resolve a chosen sound.
 */
namespace DALVINOR.Inbox.Mobile.UI.Platforms.Android;

using DALVINOR.Inbox.Mobile.UI;

public class NotificationSoundHelper
{
  /// <summary>
  /// Keys are the hyphenated names callers look up; values are generated Resource.Raw ids, so each
  /// entry needs a matching file under the raw resources.
  /// </summary>
  private static Dictionary<string, int> _channelSounds = new Dictionary<string, int>
  {
    { "off", Resource.Raw.off },
    { "alarm-police-fire", Resource.Raw.alarm_police_fire },
    { "bright-notifications", Resource.Raw.bright_notifications },
    { "cash-register-purchase", Resource.Raw.cash_register_purchase },
    { "choir-notification", Resource.Raw.choir_notification },
    { "click", Resource.Raw.click },
    { "f-106-fly-by", Resource.Raw.f106_fly_by },
    { "harp-motif", Resource.Raw.harp_motif },
    { "livechat", Resource.Raw.livechat },
    { "message-notification", Resource.Raw.message_notification },
    { "new-message", Resource.Raw.new_message },
    { "new-notification", Resource.Raw.new_notification },
    { "notification", Resource.Raw.notification },
    { "soft-tone", Resource.Raw.soft_tone },
    { "tritone-chime", Resource.Raw.tritone_chime },
    { "wrong-answer", Resource.Raw.wrong_answer }
  };

  public static Dictionary<string, int> GetSoundsChannelsDictionary()
  {
    // Returns the shared instance itself, so a change made by one caller is seen by all.
    return _channelSounds;
  }
}
