using DALVINOR.Inbox.Mobile.Papyrus.Models;

using CommunityToolkit.Mvvm.Input;

namespace DALVINOR.Inbox.Mobile.Papyrus.ViewModels;

/// <summary>
/// Shared shape of documents and folders in the library tree.
/// </summary>
public interface IDocumentViewModel
{
    /// <summary>
    /// Used to order items in a list.
    /// </summary>
    public int Priority { get; }

    public string Path { get; }
    /// <summary>
    /// Writable so a path can be kept when the item moves in the hierarchy.
    /// </summary>
    public string OriginalPath { get; set; }
    public bool IsNewDocument { get; set; }
    public bool IsSelected { get; set; }
    public bool IsFavorite { get; set; }
    public bool HasFile { get; }
    public string Title { get; }
    public string SubtitleStatus { get; }
    /// <summary>
    /// Physical infromation: Pages amount
    /// </summary>
    public string SubtitileInfo { get; }
    public string SizeUnits { get; }
    public string Icon { get; }
    public DocumentState DocumentState { get; }
    /// <summary>
    /// Progress replresents number of last operation that was successfully performed.
    /// For documents it meanf downloaded MBs
    /// For Folder it means the amount of downloaded files.
    /// </summary>
    public int Progress { get; }
    public int Count { get; }
    public int DownloadedSize { get; }
    public int TotalSize { get; }
    /// <summary>
    /// Sizes in bytes sit beside the unit-based sizes shown in the list.
    /// </summary>
    public int TotalSizeInBytes { get; }
    public int DownloadedSizeInBytes { get; }
    public DateTime LastUpdated { get; }
    public DateTime? LastOpened { get; set; }

    public IRelayCommand ItemTappedCommand { get; }
    public IRelayCommand ItemProgressIconTappedCommand { get; }

    /// <summary>
    /// For a folder, this yields every document beneath it.
    /// </summary>
    IEnumerable<DocumentViewModel> EnumerateDocuments();


    /// <summary>
    /// Starts and stops following progress of the item.
    /// </summary>
    void StartSyncronization();
    void StopSyncronization();
}
