/*
 * Checks small helper rules with fixed inputs and direct assertions: notification dates formatted
 * in local time, the JSON message body read into elements with fallbacks for broken input, file
 * names and paths taken from URLs, the PIN hash format, and URL and string helpers. Each test
 * builds its expected value from its own inputs, and no state is shared between tests.
 */
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Utilities;

namespace DALVINOR.Inbox.Mobile.Tests.Core;

/// <summary>
/// Rules of Core that the inbox, downloads, the app lock and the web views rest on.
/// </summary>
public class CoreRulesTests
{
    [Fact]
    public void NotificationDate_TodayShowsTime_EarlierDayShowsDayAndMonth()
    {
        // The helper is given UTC, but the expected text is formatted from local time. So a
        // same-day instant must be shown as a local 12-hour clock time.
        var now = DateTime.Now;
        Assert.Equal(now.ToString("hh:mm tt"), DateFormatUtilities.FormatDateShort(now.ToUniversalTime()));

        // December 31 of the previous year is an earlier day than today whatever the current date
        // is, so the short form must switch to day and month.
        var lastYear = new DateTime(now.Year - 1, 12, 31, 10, 0, 0, DateTimeKind.Local);
        Assert.Equal(lastYear.ToString("dd MMM"), DateFormatUtilities.FormatDateShort(lastYear.ToUniversalTime()));
        // The long form puts the time and the full date on two lines, split by a newline.
        Assert.Equal(lastYear.ToString("hh:mm tt\ndd MMM yyyy"), DateFormatUtilities.FormatDateLong(lastYear.ToUniversalTime()));
    }

    [Fact]
    public void MessageBody_ParsesElements_AndToleratesBrokenJson()
    {
        // Four elements in order: line, paragraph, hyperlink, paragraph. The hyperlink at index 2
        // carries the href that the survey-link lookup must return. "First" counts as the first
        // paragraph even though a line element comes before it.
        const string body = "{\"msgbody\":{\"elements\":[" +
            "{\"type\":\"line\",\"display\":\"Header\"}," +
            "{\"type\":\"paragraph\",\"display\":\"First\"}," +
            "{\"type\":\"hyperlink\",\"display\":\"Survey\",\"href\":\"https://ngsurvey.example/s/1\"}," +
            "{\"type\":\"paragraph\",\"display\":\"Second\"}]}}";

        Assert.Equal(4, NotificationMessageBodyUtilities.GetElements(body).Count());
        Assert.Equal(NotificationMessageBodyElementType.Hyperlink, NotificationMessageBodyUtilities.GetElements(body).ElementAt(2).Type);
        Assert.Equal("First", NotificationMessageBodyUtilities.GetFirstParagraph(body));
        Assert.True(NotificationMessageBodyUtilities.TryGetSurveyLink(body, out var link));
        Assert.Equal("https://ngsurvey.example/s/1", link);

        // Each helper's fallback for input with no usable content: non-JSON gives an empty
        // sequence rather than an exception, an object without msgbody gives an empty string, and
        // a msgbody without elements gives false.
        Assert.Empty(NotificationMessageBodyUtilities.GetElements("not json"));
        Assert.Equal(string.Empty, NotificationMessageBodyUtilities.GetFirstParagraph("{}"));
        Assert.False(NotificationMessageBodyUtilities.TryGetSurveyLink("{\"msgbody\":{}}", out _));
        // The incident check is run on raw text with a top-level type field and a space after the
        // colon, not on the msgbody shape.
        Assert.True(NotificationMessageBodyUtilities.BodyContainsIncident("{\"type\": \"incident\"}"));
    }

    [Fact]
    public void DownloadFileNames_ComeFromTheUrl_OrFallBack()
    {
        // The query string is dropped and the last path segment is kept.
        Assert.Equal("report.pdf", FileNameUtilities.GetFileNameFromHttpUrl("https://host.example/docs/report.pdf?x=1"));
        // A string that isn't a URL still gets a name that starts with Unknown and ends in .pdf.
        Assert.Matches(@"^Unknown.*\.pdf$", FileNameUtilities.GetFileNameFromHttpUrl("not a url"));
        // The file parameter is decoded twice. As a query value, %3A%2F%2F becomes :// and %2520
        // becomes %20. As a file URI, %20 becomes a space, which gives /data/My File.pdf.
        Assert.Equal("/data/My File.pdf", FileNameUtilities.GetFilePathFromUrl("https://viewer.example/view?file=file%3A%2F%2F%2Fdata%2FMy%2520File.pdf"));
        // With no file parameter, the path is empty.
        Assert.Equal(string.Empty, FileNameUtilities.GetFilePathFromUrl("https://viewer.example/view?page=2"));
    }

    [Fact]
    public void PinHash_IsUppercaseSha256()
    {
        // The expected digest is 64 uppercase hex characters.
        Assert.Equal("03AC674216F3E15C761EE1A5E255F067953623C8B388B4459E13F978D7C846F4", HashHelper.ComputeHash("1234"));
        // Changing a single digit must change the hash.
        Assert.NotEqual(HashHelper.ComputeHash("1234"), HashHelper.ComputeHash("1235"));
    }

    [Fact]
    public void UrlHelpers_RecognisePdfPhoneTokenAndAuthorizationUrls()
    {
        // The extension is matched without regard to case, and file: URLs count as well as https
        // ones.
        Assert.True(HttpUrlUtilities.IsPdfFileUrl("file:///data/a.PDF"));
        Assert.True(HttpUrlUtilities.IsPdfFileUrl("https://host.example/a.pdf"));
        // Only the path is checked: a .pdf inside the query string does not make the URL a PDF.
        Assert.False(HttpUrlUtilities.IsPdfFileUrl("https://host.example/login?redirect_uri=https://x.example/a.pdf"));
        // The part after the colon is reduced to digits only: 555.123%204567 gives 5551234567.
        Assert.Equal("5551234567", HttpUrlUtilities.GetPhoneNumberFromUrl("tel:555.123%204567"));
        // Text with no colon gives no number.
        Assert.Equal(string.Empty, HttpUrlUtilities.GetPhoneNumberFromUrl("nocolon"));
        Assert.Equal("host.example", HttpUrlUtilities.GetDomainNameFromUrl("https://host.example/path"));
        // An unparsable URL gives an empty host rather than an exception.
        Assert.Equal(string.Empty, HttpUrlUtilities.GetDomainNameFromUrl("::"));
        Assert.True(HttpUrlUtilities.IsTokenAuth("https://x.example/Commute/home"));
        Assert.True(HttpUrlUtilities.IsAuthorizationUrl("https://x.example/signin-oidc"));
        Assert.False(HttpUrlUtilities.IsAuthorizationUrl("https://x.example/home"));
        // The leading space is trimmed before the initials are taken, and they are uppercased: "
        // ann" and "lee" give AL.
        Assert.Equal("AL", StringUtilities.GetAbbreviation(" ann", "lee"));
    }
}
