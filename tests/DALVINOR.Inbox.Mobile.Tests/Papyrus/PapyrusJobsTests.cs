/*
 * Works the Papyrus document library end to end as a user would: each test signs a new user in
 * through PapyrusApp, opens the page and drives its view models and commands on the main thread,
 * against the shared server fixture and the PapyrusDevice class fixture. The helpers read the
 * list's titles, find one item by title, and answer a context menu while its command is still
 * running. Work that finishes in the background is polled with Until, which fails after 20
 * seconds. Each test ends with SignOutAsync, which also fails the test if anything logged an
 * error.
 */
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Papyrus.Models;
using DALVINOR.Inbox.Mobile.Papyrus.Repositories;
using DALVINOR.Inbox.Mobile.Papyrus.Services.Queue;
using DALVINOR.Inbox.Mobile.Papyrus.ViewModels;
using DALVINOR.Inbox.Mobile.Papyrus.Views;
using DALVINOR.Inbox.Mobile.Tests.Server;
using Microsoft.Extensions.DependencyInjection;
using static DALVINOR.Inbox.Mobile.Tests.Papyrus.PapyrusApp;

namespace DALVINOR.Inbox.Mobile.Tests.Papyrus;

/// <summary>
/// Papyrus's jobs through PapyrusService and the view models of the page, as a user works them,
/// against the server stand-in's library: Safety (Fatigue Risk Guide, Safety Bulletin 24-01 and
/// Archive/Bulletin 23-07), Contract (Pay Rates 2024) and Crew Handbook at the top. Each test signs
/// in a user of its own, so each starts as a new user.
/// </summary>
[Collection(InboxServerFixture.Collection)]
public class PapyrusJobsTests(PapyrusDevice device) : IClassFixture<PapyrusDevice>
{
    /// <summary>
    /// Titles come back in the list's current order, so one assert checks both a folder's contents
    /// and its sorting.
    /// </summary>
    private static string[] Titles(DocumentsListViewModel list) => list.DocumentListItems.Select(x => x.Title).ToArray();

    /// <summary>
    /// Single fails the test if the title is missing or appears twice, so each lookup also checks
    /// that the item is listed exactly once.
    /// </summary>
    private static IDocumentViewModel Item(DocumentsListViewModel list, string title) => list.DocumentListItems.Single(x => x.Title == title);

    /// <summary>Opens a context menu of the page and picks one of its items, as a tap does.</summary>
    private static Task Pick(IAsyncRelayCommand open, ContextMenuViewModel menu, string title) => Ui(() =>
    {
        // The command's task is kept rather than awaited, so SetResult can answer the open menu
        // before the command finishes; Ui then awaits the returned task.
        var shown = open.ExecuteAsync(null);
        // Fails if the menu has no entry with this title or has more than one.
        menu.SetResult(menu.MenuItems.Single(x => x.Title == title));
        return shown;
    });

    [Fact]
    public async Task Library_FolderTreeFromPaths_BrowseWithBack_AndSortOrders()
    {
        // Started off line, so nothing downloads and each document shows its server date.
        var app = await SignInAsync(device, "papyrus-browse", online: false);
        // Going on line only after the start lets the page load the library from the server while
        // the start itself downloaded nothing.
        device.Device.SetOnline(true);
        var list = await app.OpenAsync();

        // Folders are listed ahead of documents, so Crew Handbook, the only top-level document,
        // comes last here and again after the Z-A sort.
        Assert.Equal(["Contract", "Safety", "Crew Handbook"], Titles(list));
        // A stored automatic theme on a dark phone shows Papyrus dark.
        device.Device.SetDarkTheme(true);
        // An empty round trip through the main thread lets the device's theme change take effect
        // before the configuration message is sent.
        await Ui(() => { });
        WeakReferenceMessenger.Default.Send(new UserConfigurationUpdatedMessage(new UserConfiguration { Theme = ApplicationTheme.Auto }));
        // With Theme set to Auto, the resolved theme follows the device, which is dark at this
        // point.
        Assert.Equal(AppTheme.Dark, ThemeViewModel.GetActualAppTheme());
        // Switched back so that later tests on the same device start with a light theme.
        device.Device.SetDarkTheme(false);
        // The first entry into a folder from the library's root lists its items.
        await Ui(() => Item(list, "Contract").ItemTappedCommand.Execute(null));
        Assert.Equal(("Contract", true), (list.FolderName, list.CanGoback));
        Assert.Equal(["Pay Rates 2024"], Titles(list));
        await Ui(() => list.NavigateBackCommand.Execute(null));
        await Pick(list.ShowSortingOptionsCommand, list.SortingContextMenuViewModel, "From Z-A");
        Assert.Equal(["Safety", "Contract", "Crew Handbook"], Titles(list));

        await Ui(() => Item(list, "Safety").ItemTappedCommand.Execute(null));
        // Inside a folder the page state is NavigaionEnabled; at the root it returns to Default,
        // as checked below.
        Assert.Equal(("Safety", true, DocumentListPageState.NavigaionEnabled), (list.FolderName, list.CanGoback, list.DocumentListPageState));
        // The Archive subfolder stays ahead of the documents under every sort order that follows.
        Assert.Equal(["Archive", "Fatigue Risk Guide", "Safety Bulletin 24-01"], Titles(list));
        await Pick(list.ShowSortingOptionsCommand, list.SortingContextMenuViewModel, "Newest - Oldest");
        // Only the documents are reordered by their dates; the folder keeps its place first.
        Assert.Equal(["Archive", "Safety Bulletin 24-01", "Fatigue Risk Guide"], Titles(list));
        await Pick(list.ShowSortingOptionsCommand, list.SortingContextMenuViewModel, "Oldest - Newest");
        Assert.Equal(["Archive", "Fatigue Risk Guide", "Safety Bulletin 24-01"], Titles(list));

        // Archive holds the document that the device fixture added two folders deep.
        await Ui(() => Item(list, "Archive").ItemTappedCommand.Execute(null));
        Assert.Equal(["Bulletin 23-07"], Titles(list));
        await Ui(() => list.NavigateBackCommand.Execute(null));
        // Back from Archive goes up one level to Safety, not to the root.
        Assert.Equal("Safety", list.FolderName);
        Assert.Equal(["Archive", "Fatigue Risk Guide", "Safety Bulletin 24-01"], Titles(list));
        // Returns true because a folder level was left to go back from, here from Safety to the
        // root.
        Assert.True(await MainThread.InvokeOnMainThreadAsync(list.NavigateBackRequest));
        Assert.Equal(("Documents", false, DocumentListPageState.Default), (list.FolderName, list.CanGoback, list.DocumentListPageState));
        // A pull to refresh at the root rebuilds the library in place of the old root.
        await Ui(() => list.IsRefreshing = true);
        await Until(() => !list.IsRefreshing, "the refresh");
        // After the refresh rebuilt the root, there is no level left to go back to, so the request
        // is not handled.
        Assert.False(await MainThread.InvokeOnMainThreadAsync(list.NavigateBackRequest));
        await app.SignOutAsync();
    }

    [Fact]
    public async Task Download_Document_Folder_Selection_ExtractsEachPage_AndStops()
    {
        var app = await SignInAsync(device, "papyrus-download", online: false);
        device.Device.SetOnline(true);
        var list = await app.OpenAsync();
        var pages = app.Services.GetRequiredService<ILocalMetadataRepository>();
        var handbook = await app.Document("Crew Handbook");
        Assert.Equal(DocumentState.RequiresUpdate, handbook.DocumentState);

        // A download stopped while it waits for its turn in the queue leaves the document as it was.
        var turn = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        // Fills the queue with a task that stays pending until turn.SetResult, so the download
        // started below has to wait its turn.
        app.Services.GetRequiredService<QueueService>().EnqueueSingularTask(() => turn.Task);
        await Ui(() => handbook.ItemTappedCommand.Execute(null));
        // Tapping the progress icon stops the download while it is still waiting.
        await Ui(() => handbook.ItemProgressIconTappedCommand.Execute(null));
        turn.SetResult();
        // A fixed delay is used because the expected result is that nothing changes, and a poll
        // would pass at once.
        await Task.Delay(1000);
        Assert.Equal((DocumentState.RequiresUpdate, false), (handbook.DocumentState, handbook.HasFile));

        // A download that fails (the server has no such file) is not started again on its own.
        var documentId = handbook.DocumentRecord.DocumentId;
        // A new random id has no file on the server, so this download fails.
        handbook.DocumentRecord.DocumentId = Guid.NewGuid();
        int starts = 0;
        // Counts each switch into Updating, so a download that restarted by itself would push the
        // count past one.
        handbook.PropertyChanged += (_, e) => starts += e.PropertyName == nameof(handbook.DocumentState) && handbook.DocumentState == DocumentState.Updating ? 1 : 0;
        await Ui(() => handbook.ItemTappedCommand.Execute(null));
        // Waits until there has been exactly one start and the state is back at RequiresUpdate.
        await Until(() => starts == 1 && handbook.DocumentState == DocumentState.RequiresUpdate, "the failed download, once");
        // The real id is restored so that the next tap downloads the actual file.
        handbook.DocumentRecord.DocumentId = documentId;

        await Ui(() => handbook.ItemTappedCommand.Execute(null));
        await Until(() => handbook.DocumentState == DocumentState.Ready && handbook.HasFile, "the document");
        // The progress icon on a folder downloads everything the folder holds, Archive included.
        await Ui(() => Item(list, "Safety").ItemProgressIconTappedCommand.Execute(null));
        await Ui(() => Item(list, "Contract").IsSelected = true);
        await Pick(list.ShowSelectionOptionsCommand, list.SelectionContextMenuViewModel, "Download");
        var documents = await app.Papyrus.GetDocumentViewModels(false);
        // The Safety folder, the Contract selection and the handbook together cover every document
        // in the library, so all of them have to become Ready.
        await Until(() => documents.All(x => x.DocumentState == DocumentState.Ready && x.HasFile), "the folder and the selection");

        var stored = await pages.ReadPageMetadata();
        var fatigue = await app.Document("Fatigue Risk Guide");
        // Expected texts are the stored per-page extraction; the first page's text runs the title
        // straight into the body.
        Assert.Equal([(1, "Fatigue Risk GuidePage one: rest requirements before duty."), (2, "Page two: how to file a fatigue call.")],
            stored.Where(x => x.DocumentId == fatigue.DocumentRecord.Id).OrderBy(x => x.PageNumber).Select(x => (x.PageNumber, x.Text)));
        // There is one stored page record for each page of every document.
        Assert.All(documents, x => Assert.Equal(x.DocumentRecord.PageCount, stored.Count(p => p.DocumentId == x.DocumentRecord.Id)));
        Assert.All(documents, x => Assert.True(File.Exists(x.PdfPath)));
        await app.SignOutAsync();
    }

    [Fact]
    public async Task Search_TitlesAndDownloadedText_InFolderOrEverywhere_ThenRecentlyViewed()
    {
        // On line, signing in downloads the whole (small) library.
        var app = await SignInAsync(device, "papyrus-search");
        // These view model instances are updated as downloads finish, so polling them tracks the
        // download started at sign-in.
        var documents = await app.Papyrus.GetDocumentViewModels(false);
        await Until(() => documents.All(x => x.DocumentState == DocumentState.Ready && x.HasFile), "the library's download");
        var list = await app.OpenAsync();

        await Ui(() => list.IsSearching = true);
        await Ui(() => list.SearchText = "bulletin");
        // At the root, search covers the whole library; "bulletin" matches two titles in different
        // folders.
        await Until(() => list.SearchResultText == "2 documents");
        Assert.Equal(["Safety Bulletin 24-01", "Bulletin 23-07"], Titles(list));
        await Ui(() => list.SearchText = "runway");
        await Until(() => list.SearchResultText == "1 document");
        var hit = Assert.IsType<DocumentResultViewModel>(Assert.Single(list.DocumentListItems));
        // Content is an excerpt of the downloaded page text around the match, cut off mid-word at
        // both ends.
        Assert.Equal(("Safety Bulletin 24-01", "Safety", "ty Bulletin 24-01Report every runway incursion within 24 hou"), (hit.Title, hit.FolderName, hit.Content));
        await Ui(() => list.SearchText = "hourly");
        // "hourly" appears in no title, so the three hits come from the text of downloaded pages.
        await Until(() => list.SearchResultText == "3 documents");

        // Inside a folder only its documents (and its folders') are searched.
        await Ui(() => list.CancelSearchingCommand.Execute(null));
        await Ui(() => Item(list, "Safety").ItemTappedCommand.Execute(null));
        await Ui(() => list.IsSearching = true);
        await Ui(() => list.SearchText = "hourly");
        // Inside Safety only the Archive document matches, so the other two root hits lie outside
        // this folder.
        await Until(() => list.SearchResultText == "1 document");
        Assert.Equal(["Bulletin 23-07"], Titles(list));

        // Opening a hit shows the document's preview and puts it among the recently viewed.
        Page shown = null;
        // The messenger holds recipients weakly; this local object keeps the registration alive
        // and lets the test remove it by itself.
        var recipient = new object();
        WeakReferenceMessenger.Default.Register<PapyrusNavigationMessage>(recipient, (_, message) => shown = message.NewPage);
        await Ui(() => ((DocumentResultViewModel)list.DocumentListItems[0]).ItemTappedCommand.Execute(null));
        await Until(() => shown is not null, "the preview");
        var opened = await app.Document("Bulletin 23-07");
        // The preview is bound to the same view model instance that the service returns, not to a
        // copy.
        Assert.Same(opened, Assert.IsType<DocumentPreviewPage>(shown).BindingContext);
        // Clearing the search text switches the list to the recently viewed documents.
        await Ui(() => list.SearchText = "");
        Assert.Equal("Recently viewed", list.SearchResultText);
        Assert.Equal(["Bulletin 23-07"], Titles(list));
        Assert.True(((DocumentResultViewModel)list.DocumentListItems[0]).IsRecentlyViewed);
        // Unregistered so that navigation messages in later tests no longer write to this closure.
        WeakReferenceMessenger.Default.Unregister<PapyrusNavigationMessage>(recipient);
        await app.SignOutAsync();
    }

    [Fact]
    public async Task Favorites_SentToServer_OfflineChangesQueuedOnePerItem_AndSentWhenBackOnline()
    {
        var app = await SignInAsync(device, "papyrus-favorites", online: false);
        device.Device.SetOnline(true);
        var list = await app.OpenAsync();
        var remote = app.Services.GetRequiredService<IRemoteMetadataRepository>();
        var unsent = app.Services.GetRequiredService<ILocalMetadataRepository>();
        var (handbook, fatigue) = (await app.Document("Crew Handbook"), await app.Document("Fatigue Risk Guide"));
        var safety = (DocumentFolderViewModel)Item(list, "Safety");
        // Passes only when the server holds exactly this one file and this one folder as
        // favorites.
        Task<bool> ServerHas(string file, string folder) => remote.GetFavorites().ContinueWith(x => x.Result.Files.SequenceEqual([file]) && x.Result.Folders.SequenceEqual([folder]));

        await Ui(() => handbook.IsSelected = safety.IsSelected = true);
        await Pick(list.ShowSelectionOptionsCommand, list.SelectionContextMenuViewModel, "Favorites");
        await Until(() => ServerHas(handbook.DocumentRecord.Id, "/Safety"), "the favourites on the server");
        // Once anything is a favorite, a Favorites entry appears at the root ahead of the folders.
        Assert.Equal(["Favorites", "Contract", "Safety", "Crew Handbook"], Titles(list));

        // Off line each change waits in the queue, the last one of an item in place of the others.
        device.Device.SetOnline(false);
        // This removes the handbook from the favorites, while the next line adds the fatigue
        // guide.
        await Ui(() => handbook.ChangeIsFavoriteCommand.Execute(null));
        await Ui(() => fatigue.ChangeIsFavoriteCommand.Execute(null));
        await Ui(() => safety.IsFavorite = false);
        // Three changes to three items are queued as three records.
        await Until(async () => (await unsent.LoadFavorites()).Count == 3, "the queued changes");
        // Marking Safety again replaces its queued unfavorite instead of adding a fourth record.
        await Ui(() => safety.IsFavorite = true);
        await Until(async () => (await unsent.LoadFavorites()).Any(x => x.Value == "/Safety" && x.FavoritesRecordAction == FavoritesRecordAction.Favorite));
        // Equivalent ignores order; only the last action queued for each item remains.
        Assert.Equivalent(new[] { (handbook.DocumentRecord.Id, FavoritesRecordType.Document, FavoritesRecordAction.Unfavorite), (fatigue.DocumentRecord.Id, FavoritesRecordType.Document, FavoritesRecordAction.Favorite), ("/Safety", FavoritesRecordType.Folder, FavoritesRecordAction.Favorite) },
            (await unsent.LoadFavorites()).Select(x => (x.Value, x.RecordType, x.FavoritesRecordAction)));

        // Back on line, the next pull to refresh sends them first.
        device.Device.SetOnline(true);
        await Ui(() => list.IsRefreshing = true);
        await Until(() => !list.IsRefreshing, "the refresh");
        // After the refresh the server reflects the queued changes: the handbook is gone, and the
        // fatigue guide and Safety are favorites.
        Assert.True(await ServerHas(fatigue.DocumentRecord.Id, "/Safety"));
        // The queue is emptied once its changes have been sent.
        Assert.Empty(await unsent.LoadFavorites());
        await app.SignOutAsync();
    }

    [Fact]
    public async Task SignOut_ThenANewUser_ClearsTheCache_AndSendsNothingOfTheFormerUser()
    {
        var app = await SignInAsync(device, "papyrus-former");
        var documents = await app.Papyrus.GetDocumentViewModels(false);
        await Until(() => documents.All(x => x.DocumentState == DocumentState.Ready && x.HasFile), "the library's download");
        var unsent = app.Services.GetRequiredService<ILocalMetadataRepository>();
        device.Device.SetOnline(false);
        // Queues a favorite change for the former user while off line.
        await Ui(() => documents[0].ChangeIsFavoriteCommand.Execute(null));
        await Until(async () => (await unsent.LoadFavorites()).Any(), "the queued change");

        // As the app's clean-up on signing out, then the next user's start (off line, so that
        // nothing downloads) and the Papyrus page on line.
        await app.Papyrus.LogoutAsync();
        // After logout the service reports that it is not initialized, so it can be started again
        // for the next user.
        Assert.False(app.Papyrus.IsInitialized);
        // The faked preferences and token read UserId on each call, so changing it switches both
        // of them to the new user.
        app.UserId = "papyrus-next";
        await Ui(() => app.Papyrus.InitializeServiceAsync(() => Task.FromResult(true)));
        device.Device.SetOnline(true);
        await app.OpenAsync();

        // The former user's downloaded files are deleted.
        Assert.All(documents, x => Assert.False(File.Exists(x.PdfPath)));
        Assert.Empty(await unsent.LoadFavorites());
        // No favorites exist on the server for the new user, so the former user's queued change
        // was not sent under the new user's account.
        Assert.Empty((await app.Services.GetRequiredService<IRemoteMetadataRepository>().GetFavorites()).Files);
        // No document carries the former user's favorite or downloaded file.
        Assert.All(await app.Papyrus.GetDocumentViewModels(false), x => Assert.False(x.IsFavorite || x.HasFile));
        await app.SignOutAsync();
    }
}
