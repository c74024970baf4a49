/*
 * Contract that hands out an HttpClient instance.
 */
namespace DALVINOR.Inbox.Mobile.Papyrus.Services;

public interface IPapyrusHttpClientProvider
{
    HttpClient GetHttpClientInstance();
}
