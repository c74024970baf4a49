/*
 * Exposes version, device and model text, a refresh call, and feedback metadata per environment.
 */
namespace DALVINOR.Inbox.Mobile.Core.Interfaces
{
    public interface IFeedbackMetaDataWrapper
    {
        string AppVersion { get; }
        string DeviceInformation { get; }
        string Model { get; }
        void UpdateMetaData();

        string GetFeedbackMetaData(string environmentKey, bool isBeta);
    }
}
