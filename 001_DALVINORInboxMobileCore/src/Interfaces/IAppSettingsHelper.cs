/*
 * Declares calls that open the app's settings or the phone's settings.
 */
namespace DALVINOR.Inbox.Mobile.Core.Interfaces
{
    public interface IAppSettingsHelper
    {
        void OpenAppSettings();

        void OpenPhoneSettings();
    }
}
