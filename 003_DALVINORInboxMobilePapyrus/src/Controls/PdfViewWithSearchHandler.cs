using Android.Webkit;
using Java.Interop;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Handlers;
using Newtonsoft.Json;

namespace DALVINOR.Inbox.Mobile.Papyrus.Controls
{
    public class PdfViewWithSearchHandler : WebViewHandler
    {
        CancellationTokenSource jsMessageLimiter;

        public static IPropertyMapper<PdfViewWithSearch, PdfViewWithSearchHandler> PDFPropertyMapper = new PropertyMapper<PdfViewWithSearch, PdfViewWithSearchHandler>(WebViewHandler.Mapper)
        {
            [nameof(PdfViewWithSearch.PdfPath)] = PdfPathChanged,
            [nameof(PdfViewWithSearch.SearchPath)] = SearchPathChanged,
        };

        public static CommandMapper<PdfViewWithSearch, PdfViewWithSearchHandler> PDFCommandMapper = new CommandMapper<PdfViewWithSearch, PdfViewWithSearchHandler>(WebViewHandler.CommandMapper)
        {
            [nameof(PdfViewWithSearch.GoToSearchItem)] = MapGoToSearchItem,
            [nameof(PdfViewWithSearch.GoToPage)] = MapGoToPage,
        };

        private static void SearchPathChanged(PdfViewWithSearchHandler handler, PdfViewWithSearch search)
        {
            var finds = handler.GetControlString(search.SearchPath, SearchOptions.Find);
            handler.PlatformView.EvaluateJavascript(finds, null);

            //In case it's a new request with a different criteria, research again when loading the document.
            EventHandler<WebNavigatedEventArgs> findAgain = null;
            findAgain = (o, s) =>
            {
                handler.PlatformView.EvaluateJavascript(finds, null);
                search.Navigated -= findAgain;
            };

            search.Navigated += findAgain;
        }

        private static void PdfPathChanged(PdfViewWithSearchHandler handler, PdfViewWithSearch search)
        {
            handler.PlatformView.ClearCache(false);

            var nextControl = handler.GetUrl(search.PdfPath);
            search.Source = nextControl;
        }

        private static void MapGoToSearchItem(PdfViewWithSearchHandler handler, PdfViewWithSearch search, object arg3)
        {
            if (arg3 is int item)
            {
                string script = $"setSearchElement({item});";
                handler.PlatformView.EvaluateJavascript(script, null);
            }
        }

        private static void MapGoToPage(PdfViewWithSearchHandler handler, PdfViewWithSearch search, object arg3)
        {
            if (arg3 is int item)
            {
                var script = $"window.PDFViewerApplication.page = {item};";
                handler.PlatformView.EvaluateJavascript(script, null);
            }
        }

        public PdfViewWithSearchHandler() : base(PDFPropertyMapper, PDFCommandMapper)
        {
        }

        protected override Android.Webkit.WebView CreatePlatformView()
        {
            var platformView = base.CreatePlatformView();

            platformView.Settings.JavaScriptEnabled = true;
            platformView.Settings.UserAgentString = "Papyrus";
            platformView.Settings.AllowFileAccess = true;
            platformView.Settings.AllowFileAccessFromFileURLs = true;
            platformView.Settings.AllowUniversalAccessFromFileURLs = false;
            platformView.Settings.CacheMode = CacheModes.NoCache;

            platformView.AddJavascriptInterface(new JSInterop().Bind(this), "MAUIContext");

            return platformView;
        }

        #region JS Interop

        private class JSInterop : Java.Lang.Object
        {
            PdfViewWithSearchHandler handler;

            public JSInterop Bind(PdfViewWithSearchHandler handler)
            {
                this.handler = handler;
                return this;
            }

            [Android.Webkit.JavascriptInterface]
            [Export("postMessage")]
            public void PostMessage(string message)
            {
                handler?.PushJsMessage(message);
            }
        }

        #endregion

        private string GetUrl(string pdfFile)
        {
            if (pdfFile == "about:blank")
            {
                return pdfFile;
            }

            return $"file:///android_asset/pdfjs/web/viewer.html?file=file://{pdfFile}";
        }

        private string GetControlString(string query, SearchOptions searchOptions)
        {
            var type = searchOptions == SearchOptions.Find ? string.Empty : "again";
            var findPrevious = searchOptions == SearchOptions.Previous;
            var quotedQuery = JsonConvert.SerializeObject(query ?? string.Empty);

            return $"window.PDFViewerApplication.eventBus.dispatch(\"find\", {{ source: window.PDFViewerApplication, type: \"{type}\", query: {quotedQuery}, caseSensitive: false, entireWord: false, highlightAll: false, findPrevious: {findPrevious.ToString().ToLower()},  matchDiacritics: false }});";
        }

        private async void PushJsMessage(string message)
        {
            if (jsMessageLimiter != null)
            {
                jsMessageLimiter.Cancel();
            }

            jsMessageLimiter = new CancellationTokenSource();

            try
            {
                await Task.Delay(50, jsMessageLimiter.Token);

                var data = JsonConvert.DeserializeObject<JsMessageResponse>(message);
                MainThread.BeginInvokeOnMainThread(() =>
                    {
                        if (VirtualView == null)
                        {
                            return;
                        }

                        (VirtualView as PdfViewWithSearch).SetPdfSearchResult(new PDFSearchResult
                        {
                            ResultsCount = data.Total,
                            SelectedResult = data.Current,
                        });
                    }
                );
            }
            catch (TaskCanceledException)
            {
                //Do nothing
            }
        }

        private enum SearchOptions
        {
            Find,
            Next,
            Previous
        }

        private class JsMessageResponse
        {
            [JsonProperty("current")]
            public int Current { get; set; }

            [JsonProperty("total")]
            public int Total { get; set; }
        }
    }
}
