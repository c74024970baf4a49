/*
 * Downloads a PDF over HTTP using the cookies held for the target URL and returns its bytes
 * together with a file name.
 */
using DALVINOR.Inbox.Mobile.Core.Exceptions;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Core.Utilities;
using DALVINOR.Inbox.Mobile.Infrastructure.Factories;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using System.Net.Http.Headers;

namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Services;

public class FileDownloaderService : IFileDownloaderService
{
    private readonly ICookieManagerService _cookieManagerService;
    private readonly ILogger _logger;
    private readonly IHttpClientFactory _httpClientFactory;

    public FileDownloaderService(ICookieManagerService cookieManagerService, ILogger logger, IHttpClientFactory httpClientFactory)
    {
        _cookieManagerService = cookieManagerService;
        _logger = logger;
        _httpClientFactory = httpClientFactory;
    }

    public async Task<DownloadedFile> SendHttpRequestToDownloadFileAsync(string url)
    {
        var cookieContainer = await _cookieManagerService.GetCookieContainerAsync(url);
        using var client = _httpClientFactory.CreateHttpClient(cookieContainer);

        var request = new HttpRequestMessage(HttpMethod.Get, url);
        request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/pdf"));
        // The client is built from the URL's cookie container and disposed when the method ends.
        // ResponseContentRead buffers the whole body before SendAsync returns.
        var response = await client.SendAsync(request, HttpCompletionOption.ResponseContentRead).ConfigureAwait(false);
        // A non-success code is logged and thrown as UnsuccessfulStatusCodeException, which
        // carries the status code.
        if (!response.IsSuccessStatusCode)
        {
            _logger.LogWarning($"Received response with unsuccessful status code: {response.StatusCode}", nameof(SendHttpRequestToDownloadFileAsync));
            throw new UnsuccessfulStatusCodeException($"Received response with unsuccessful status code: {response.StatusCode}", response.StatusCode);
        }

        var bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);

        // The media type must be exactly "application/pdf". A missing Content-Type yields null and
        // also throws InvalidMediaTypeException, after the body has already been read.
        if (response.Content.Headers.ContentType?.MediaType != "application/pdf")
        {
            _logger.LogError("Downloaded file with unexpected media type: " + response.Content.Headers.ContentType?.MediaType, nameof(SendHttpRequestToDownloadFileAsync));
            throw new InvalidMediaTypeException("Expected PDF file but got something else: " + response.Content.Headers.ContentType?.MediaType);
        }

        // The name comes from Content-Disposition when present, otherwise from the URL.
        // Surrounding quotes and backslashes are trimmed and spaces become underscores, so a
        // quoted header name of Q1 Report.pdf yields Q1_Report.pdf.
        return new DownloadedFile
        {
            Name = (response.Content.Headers.ContentDisposition?.FileName ?? FileNameUtilities.GetFileNameFromHttpUrl(url))
                .Trim('"', '\\').Replace(" ", "_"),
            FileBytes = bytes
        };
    }
}
