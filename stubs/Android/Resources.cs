// Stand-in for the Android host's generated resource designer (_Microsoft.Android.Resource.Designer):
// the ids of the app's Android resources that the code names. The ids are numbered as Android's
// resource compiler numbers them: package 0x7f, one type byte each, entries in name order.
namespace _Microsoft.Android.Resource.Designer;

public class ResourceConstant
{
    public class Drawable
    {
        public const int splash = 0x7f080000;
    }

    public class Mipmap
    {
        public const int appiconfcm = 0x7f0d0000;
    }

    public class Raw
    {
        public const int alarm_police_fire = 0x7f110000;
        public const int bright_notifications = 0x7f110001;
        public const int cash_register_purchase = 0x7f110002;
        public const int choir_notification = 0x7f110003;
        public const int click = 0x7f110004;
        public const int f106_fly_by = 0x7f110005;
        public const int harp_motif = 0x7f110006;
        public const int livechat = 0x7f110007;
        public const int message_notification = 0x7f110008;
        public const int new_message = 0x7f110009;
        public const int new_notification = 0x7f11000a;
        public const int notification = 0x7f11000b;
        public const int off = 0x7f11000c;
        public const int soft_tone = 0x7f11000d;
        public const int tritone_chime = 0x7f11000e;
        public const int wrong_answer = 0x7f11000f;
    }
}

/// <summary>
/// The base that a library's Resource class derives from.
/// </summary>
public class Resource : ResourceConstant
{
}
