/*
 * Drives the in-app web view for external links. It builds authenticated URLs for web pages, turns
 * remote PDF links into local pdf.js viewer URLs, and saves the currently viewed PDF to a folder
 * the user picks. GeneratePdfViewerUrlAsync records the last HTTP PDF URL and the local file it
 * was stored to, and DownloadCurrentlyOpenedPdfFileAsync depends on that shared state being set
 * first. TransformUrl appends an access token query or wraps the route in a redirect, optionally
 * rewritten by JSON rules that describe split or replace commands. Cross-app messages are passed
 * to handlers produced by a factory.
 */
using System.Text.Json;
using System.Web;
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Core.Utilities;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync;
using DALVINOR.Inbox.Mobile.UI.CrossAppMessageHandlers;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using DALVINOR.Inbox.Mobile.UI.Platforms.Android.Services;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.FileWrapper;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.MainPageNavigationWrapper;

namespace DALVINOR.Inbox.Mobile.UI.ViewModels
{
    public class WebsiteExternalLinksViewModel : ViewModelBase
    {
        #region Private Fields
        private readonly ILogger _logger;
        private readonly INativeSnackbarService _nativeSnackbarService;
        private readonly IFileSaverService _fileSaverService;
        private readonly IFileWrapper _fileWrapper;
        private readonly ICrossAppMessageHandlerFactory _crossAppMessageHandlerFactory;
        /// <summary>
        /// Appended directly to route or base URLs together with the token, so a route must end
        /// where this query can follow without a separator.
        /// </summary>
        private const string AUTH_TOKEN_QUERY_PREFIX = "authToken?accessToken=";
        /// <summary>
        /// Placeholder in custom URL templates that TransformUrl replaces with the full token
        /// query.
        /// </summary>
        private const string AUTH_TOKEN_TEMPLATE_PARAM = "#authTokenQueryParameter#";
        private string _currentlyOpenedPdfFileLocation;
        private string _currentlyOpenedPdfFileHttpUrl;
        #endregion
        #region Public Properties
        /// <summary>
        /// Reads the interaction color from the application resources, choosing the dark variant
        /// when the loaded configuration has IsDark set; the as cast yields null if the resource is
        /// not a Color.
        /// </summary>
        public Color LoaderColor
        {
            get
            {
                if (!this.UserApplicationConfiguration.IsDark)
                    return Microsoft.Maui.Controls.Application.Current.Resources["MainInteraction"] as Color;
                else
                    return Microsoft.Maui.Controls.Application.Current.Resources["MainInteractionDark"] as Color;
            }
        }
        #endregion
        #region Constructor
        public WebsiteExternalLinksViewModel(IMainPageNavigationWrapper mainPageNavigationWrapper, IDataSyncClient dataSyncClient, IPreferencesService preferencesService, IApplicationLifeCycleState applicationLifeCycleState, ILogger logger, INativeSnackbarService nativeSnackbarService, IFileSaverService fileSaverService, IFileWrapper fileWrapper, IUserConfigurationService userConfigurationService, ICrossAppMessageHandlerFactory crossAppMessageHandlerFactory) : base(mainPageNavigationWrapper, dataSyncClient, preferencesService, applicationLifeCycleState, logger, userConfigurationService)
        {
            _logger = logger;
            _nativeSnackbarService = nativeSnackbarService;
            _fileSaverService = fileSaverService;
            _fileWrapper = fileWrapper;
            _crossAppMessageHandlerFactory = crossAppMessageHandlerFactory;
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// The factory chooses a handler from the raw message text; the handler's work is awaited,
        /// so failures surface to the caller.
        /// </summary>
        public async Task HandleCrossAppMessages(string message)
        {
            var crossAppCommandHandler = this._crossAppMessageHandlerFactory.Create(message);
            await crossAppCommandHandler.HandleAsync();
        }
        /// <summary>
        /// Three outcomes: an empty string when the URL already points at the pdf.js viewer and its
        /// local file still exists; null when storing the file gives no location; otherwise a
        /// viewer URL. A viewer URL whose file is gone is replaced by the last HTTP URL, which is
        /// then downloaded again.
        /// </summary>
        public async Task<string> GeneratePdfViewerUrlAsync(string pdfUrl)
        {
            if (pdfUrl.ToLowerInvariant().Contains("file:///android_asset/pdfjs"))
            {
                string filePath = FileNameUtilities.GetFilePathFromUrl(pdfUrl);
                if (_fileWrapper.IsExists(filePath))
                {
                    return string.Empty;
                }
                else
                {
                    pdfUrl = _currentlyOpenedPdfFileHttpUrl;
                }
            }
            // Stored before the download so DownloadCurrentlyOpenedPdfFileAsync can fetch it again
            // if the local copy disappears.
            _currentlyOpenedPdfFileHttpUrl = pdfUrl;
            var fileLocation = await _fileSaverService.StoreFileFromUrlAsync(pdfUrl);
            if (!string.IsNullOrEmpty(fileLocation))
            {
                _currentlyOpenedPdfFileLocation = fileLocation;
                return "file:///android_asset/pdfjs/web/viewer.html?file=file://" + fileLocation;
            }
            return null;
        }
        /// <summary>
        /// Re-downloads from the remembered HTTP URL when the local path is blank or the file no
        /// longer exists, then asks the file saver to move the file to a user-chosen folder. A
        /// success snackbar appears only when a non-blank moved path comes back, and its action
        /// opens the containing folder.
        /// </summary>
        public async Task DownloadCurrentlyOpenedPdfFileAsync()
        {
            if (string.IsNullOrWhiteSpace(_currentlyOpenedPdfFileLocation) || !_fileWrapper.IsExists(_currentlyOpenedPdfFileLocation))
            {
                var tempCurrentlyOpenedPdfFileLocation = await _fileSaverService.StoreFileFromUrlAsync(_currentlyOpenedPdfFileHttpUrl);
                _currentlyOpenedPdfFileLocation = tempCurrentlyOpenedPdfFileLocation;
            }
            string movedFilePath = await _fileSaverService.MoveFileToFolderSelectedByUserAsync(_currentlyOpenedPdfFileLocation);
            await Task.Delay(100);
            if (!string.IsNullOrWhiteSpace(movedFilePath))
            {
                await this._nativeSnackbarService.ShowSuccessSnackbarAsync("Download successful", "Open file", () =>
                {
                    // The action runs later from the snackbar, so exceptions are logged here
                    // instead of reaching the awaiting code.
                    try
                    {
                        AppSettingsHelper.OpenExplorerActivity(Path.GetDirectoryName(movedFilePath));
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(ex, "Error downloading opened PDF.", nameof(DownloadCurrentlyOpenedPdfFileAsync));
                    }
                });
            }
        }
        public string TransformUrl(string routeUrl, string accessToken, string? customUrl = null, string? redirectUrl = null)
        {
            #region Unify Urls Backend
            string unifyUrlAuthQueryParam = AUTH_TOKEN_QUERY_PREFIX + accessToken;
            if (string.IsNullOrEmpty(customUrl))
            {
                if (!string.IsNullOrEmpty(redirectUrl))
                {
                    routeUrl = $"{GetBaseUrl(redirectUrl)}/{unifyUrlAuthQueryParam}&redirectPath={HttpUtility.UrlEncode(routeUrl)}";
                    return routeUrl;
                }
                else if (string.IsNullOrEmpty(redirectUrl))
                {
                    return routeUrl + unifyUrlAuthQueryParam;
                }
            }
            // Reached only with a non-empty customUrl, since both branches for an empty customUrl
            // return; the JSON text null yields a null object and the plain append below.
            WebAppCustomUrlParams customUrlObject = JsonSerializer.Deserialize<WebAppCustomUrlParams>(customUrl);
            if (customUrlObject != null)
            {
                var urlKeys = customUrlObject.UrlKeyTemplateDictionary.Keys.ToList();
                if (urlKeys.Any(routeUrl.Contains))
                {
                    // The first template key, in dictionary order, found anywhere in the route is
                    // the one used.
                    var urlKey = urlKeys.Where(routeUrl.Contains).First();
                    switch (customUrlObject.CommandType)
                    {
                        case CustomUrlHandlerCommandType.SplitCommand:
                            // Part 0 is the text before the first occurrence of the key, and part
                            // 1 is the text up to the next occurrence or the end. Example: route
                            // a/KEY/b gives a/ and /b, which fill #routeParam1# and #routeParam2#,
                            // while the token placeholder gets the token query.
                            var routeUrlParts = routeUrl.Split(urlKey);
                            return customUrlObject.UrlKeyTemplateDictionary[urlKey].Replace("#routeParam1#", routeUrlParts[0]).Replace(AUTH_TOKEN_TEMPLATE_PARAM, unifyUrlAuthQueryParam).Replace("#routeParam2#", routeUrlParts[1]);

                        case CustomUrlHandlerCommandType.ReplaceCommand:
                            string customUrlTemplate = customUrlObject.UrlKeyTemplateDictionary[urlKey];
                            // Every occurrence of the key in the route becomes
                            // ReplaceCommandParam. The matched template is then appended with its
                            // token placeholder filled and #routeParam# set to the dictionary's
                            // first key, which is not necessarily the matched one.
                            return routeUrl.Replace(urlKey, customUrlObject.ReplaceCommandParam) + customUrlTemplate.Replace(AUTH_TOKEN_TEMPLATE_PARAM, unifyUrlAuthQueryParam).Replace("#routeParam#", customUrlObject.UrlKeyTemplateDictionary.Keys.First());
                    }
                }
            }
            // Fallback when no key occurs in the route, the command type matches neither case, or
            // the JSON deserialized to null.
            return routeUrl + unifyUrlAuthQueryParam;
            #endregion
        }


        private static string GetBaseUrl(string url)
        {
            var uri = new Uri(url);
            var baseUrl = $"{uri.Scheme}://{uri.Host}";
            if (!uri.IsDefaultPort)
            {
                baseUrl += $":{uri.Port}";
            }
            return baseUrl;
        }
        #endregion
    }
}
