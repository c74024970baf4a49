/*
 * Wraps one DocumentViewModel as a single result row, copying its display values once at
 * construction and afterwards mirroring only its progress and state through a PropertyChanged
 * subscription. Taps are forwarded to the wrapped document after a message asking to hide the
 * search keyboard, and any search text is handed over shortly afterwards on the main thread.
 * Dispose removes the subscription; until then the wrapped document holds a reference to this
 * instance through its event.
 */
using DALVINOR.Inbox.Mobile.Papyrus.Models;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Maui.ApplicationModel;
using CommunityToolkit.Mvvm.Messaging;

namespace DALVINOR.Inbox.Mobile.Papyrus.ViewModels;

public partial class DocumentResultViewModel : ViewModelBase, IDocumentViewModel, IDisposable
{
    private bool _disposed;

    [ObservableProperty]
    private bool _isSelected;

    public string FolderName { get; set; }
    /// <summary>
    /// Count is always 1, since a result row stands for exactly one document.
    /// </summary>
    public int Count => 1;
    public int TotalSizeInBytes { get; set; }
    public int DownloadedSizeInBytes { get; set; }
    public int Priority { get; set; }

    [ObservableProperty]
    private string _title = string.Empty;

    [ObservableProperty]
    private string _subtitleStatus = string.Empty;

    [ObservableProperty]
    private string _subtitileInfo = string.Empty;

    [ObservableProperty]
    private DocumentState _documentState;

    [ObservableProperty]
    private int _progress;

    [ObservableProperty]
    private bool _isFavorite;

    [ObservableProperty]
    private bool _hasFile;

    [ObservableProperty]
    private int _downloadedSize;

    [ObservableProperty]
    private int _totalSize;

    [ObservableProperty]
    private string _sizeUnits = string.Empty;

    [ObservableProperty]
    private DateTime _lastUpdated;

    public string Path { get; }
    public bool IsNewDocument { get; set; }
    public DateTime? LastOpened { get; set; }
    public string InnerDocumentId { get; }
    public string OriginalPath { get; set; }

    [ObservableProperty]
    private string _highlightedText;

    [ObservableProperty]
    private bool _isRecentlyViewed;

    public string SearchText { get; set; }

    public DocumentViewModel BaseViewModel { get; }

    [ObservableProperty]
    private string _content;

    [ObservableProperty]
    private string _icon;

    public DocumentResultViewModel(
        DocumentViewModel document,
        string highlightedText = null,
        bool isRecentlyViewed = false)
    {
        Title = document.Title;
        // A root path "/" shows as "-"; otherwise the last path segment is used, so
        // "/Inbox/Reports" gives "Reports".
        FolderName = document.Path == "/" ? "-" : System.IO.Path.GetFileName(document.Path);
        // These backing fields are assigned directly, so no change notifications are raised for
        // them during construction, unlike Title or DocumentState, which go through their
        // generated setters.
        _sizeUnits = document.SizeUnits;
        _totalSize = document.TotalSize;
        _downloadedSize = document.TotalSize;
        _lastUpdated = document.LastUpdated;
        DocumentState = document.DocumentState;
        HighlightedText = highlightedText;
        IsRecentlyViewed = isRecentlyViewed;
        InnerDocumentId = document.GetInnerDocumentId().ToString();
        Icon = "pdf";
        DownloadedSizeInBytes = document.DownloadedSizeInBytes;
        TotalSizeInBytes = document.TotalSizeInBytes;
        BaseViewModel = document;
        // Built from the fields set just above, so a total size of 12 with units "MB" gives "12
        // MB"; it is not recomputed when the wrapped document changes later.
        _subtitileInfo = $"{_totalSize} {_sizeUnits}";

        // This handler stays attached until Dispose runs.
        BaseViewModel.PropertyChanged += BaseViewModel_PropertyChanged;
    }

    private void BaseViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Only Progress and DocumentState are kept in sync; other changes on the wrapped document,
        // such as its Title, do not reach this row.
        if (e.PropertyName == nameof(BaseViewModel.Progress))
        {
            Progress = BaseViewModel.Progress;
        }
        else if (e.PropertyName == nameof(BaseViewModel.DocumentState))
        {
            DocumentState = BaseViewModel.DocumentState;
        }
    }

    [RelayCommand]
    private void ItemTapped()
    {
        WeakReferenceMessenger.Default.Send(new HideSearchbarKeyboardMessage());
        BaseViewModel.ItemTapped();

        // The search text is passed on only when non-empty, after a 200 ms delay on a background
        // task, with the assignment itself marshalled back onto the main thread.
        if (!string.IsNullOrEmpty(SearchText))
        {
            Task.Run(async () =>
            {
                await Task.Delay(200);

                MainThread.BeginInvokeOnMainThread(() =>
                {
                    BaseViewModel.SearchText = SearchText;
                });
            });
        }
    }

    [RelayCommand]
    private void ItemProgressIconTapped()
    {
        BaseViewModel.ItemProgressIconTapped();
    }

    public void StartSyncronization()
    {
        throw new NotSupportedException();
    }

    public void StopSyncronization()
    {
        throw new NotSupportedException();
    }

    public IEnumerable<DocumentViewModel> EnumerateDocuments()
    {
        throw new NotSupportedException();
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        // The flag makes repeated Dispose calls do nothing, and the handler is detached only when
        // called with disposing set to true.
        if (!_disposed)
        {
            if (disposing)
            {
                BaseViewModel.PropertyChanged -= BaseViewModel_PropertyChanged;
            }
            _disposed = true;
        }
    }
}
