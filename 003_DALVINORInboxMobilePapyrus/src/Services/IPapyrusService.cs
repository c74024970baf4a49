/*
 * Contract for the module's entry point. It covers initialization with an enablement callback,
 * logout, loading document view models with an optional forced update, building a folder hierarchy
 * from them, and creating the main page inside a flyout page.
 */
using DALVINOR.Inbox.Mobile.Papyrus.ViewModels;

using Microsoft.Maui.Controls;

namespace DALVINOR.Inbox.Mobile.Papyrus.Services;

public interface IPapyrusService
{
    Task InitializeServiceAsync(Func<Task<bool>> isApplicationEnabledCallback);
    Task LogoutAsync();

    Task<List<DocumentViewModel>> GetDocumentViewModels(bool forceUpdate);

    Task<DocumentFolderViewModel> BuildHierarchy (List<DocumentViewModel> input);

    PapyrusMainPage GetMainPapyrusPage(FlyoutPage flyoutPage);

    bool HasCachedMetadata();

    public Task ShowPopupIfMoreThanXMegaBytesToDownload();
    bool IsInitialized { get; }
}
