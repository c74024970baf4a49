/*
 * Parses a notification body's JSON into its elements and extracts the first paragraph, a survey
 * link, or an incident marker. The parsing methods catch bad JSON, null input and missing parts,
 * and return an empty result instead of throwing.
 */
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Models;

namespace DALVINOR.Inbox.Mobile.Core.Utilities
{
    public static class NotificationMessageBodyUtilities
    {
        public static IEnumerable<NotificationMessageBodyElement> GetElements(string messageBody)
        {
            IEnumerable<NotificationMessageBodyElement> bodyElements;
            try
            {
                var parsedBody = Newtonsoft.Json.JsonConvert.DeserializeObject<NotificationMessageBody>(messageBody);
                // A missing msgbody makes .Elements throw. The catch below turns that into an
                // empty list, so the result is never null.
                bodyElements = parsedBody?.BodyElements.Elements;
                bodyElements = bodyElements ?? Enumerable.Empty<NotificationMessageBodyElement>();
            }
            catch (Exception)
            {
                bodyElements = new List<NotificationMessageBodyElement>();
            }
            return bodyElements;
        }

        public static string GetFirstParagraph(string messageBody)
        {
            try
            {
                NotificationMessageBody model = Newtonsoft.Json.JsonConvert.DeserializeObject<NotificationMessageBody>(messageBody);
                if (model?.BodyElements?.Elements is null)
                {
                    return string.Empty;
                }

                // Gives the display text of the first Paragraph element, or an empty string when
                // there is none or its text is null.
                return model.BodyElements.Elements.FirstOrDefault(e => e.Type == NotificationMessageBodyElementType.Paragraph)?.Display ?? string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public static bool TryGetSurveyLink(string messageBody, out string surveyLink)
        {
            // Takes the first href containing ngsurvey, matched case-sensitively; surveyLink is
            // null when none matches.
            surveyLink = GetElements(messageBody)
                .Where(e => !string.IsNullOrEmpty(e.Href) && IsNgSurveyLink(e.Href))
                .Select(e => e.Href)
                .FirstOrDefault();

            return !string.IsNullOrEmpty(surveyLink);
        }

        public static bool IsNgSurveyLink(this string url) => url.Contains("ngsurvey");

        /// <summary>
        /// A raw text search that needs exactly one space after the colon, as written.
        /// </summary>
        public static bool BodyContainsIncident(string body) => !string.IsNullOrEmpty(body) && body.Contains("type\": \"incident");
    }
}
