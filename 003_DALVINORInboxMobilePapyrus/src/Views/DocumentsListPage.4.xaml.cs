using DALVINOR.Inbox.Mobile.Core.Painting;
using DALVINOR.Inbox.Mobile.Papyrus.ViewModels;
using DALVINOR.Inbox.Mobile.Papyrus.DataTemplates;
using Microsoft.Extensions.DependencyInjection;

namespace DALVINOR.Inbox.Mobile.Papyrus.Views;

/// <summary>
/// Documents list page with inline search functionality.
/// </summary>
public partial class DocumentsListPage : ContentPage
{
    /// <summary>
    /// Assigned once in the constructor; the null-conditional call in OnDisappearing also tolerates
    /// a null argument.
    /// </summary>
    private readonly DocumentsViewModel? _viewModel;

    /// <summary>
    /// Built once per page, so each mode always maps to the same template instance.
    /// </summary>
    private readonly DataTemplate _loadDataTemplate;
    private readonly DataTemplate _source1SearchDataTemplate;
    private readonly DataTemplate _source2SearchDataTemplate;
    private readonly DataTemplate _noSourcesConfiguredDataTemplate;
    private readonly DataTemplate _emptyDataTemplate;

    /// <summary>
    /// Single constructor - ViewModel injected, no scope management.
    /// </summary>
    public DocumentsListPage(DocumentsViewModel viewModel)
    {
        InitializeComponent();

        // Create reusable DataTemplates
        _loadDataTemplate = new DataTemplate(() => new DocumentResultView());
        _source1SearchDataTemplate = new DataTemplate(() => new DocumentResultView());
        _source2SearchDataTemplate = new DataTemplate(() => new DocumentResultView());
        _noSourcesConfiguredDataTemplate = new DataTemplate(() => new DocumentResultView());
        _emptyDataTemplate = new DataTemplate(() => new DocumentResultView());

        // Kept apart from BindingContext so cleanup still reaches this view model if the binding
        // context is replaced.
        _viewModel = viewModel;
        BindingContext = viewModel;
    }

    /// <summary>
    /// Called when page disappears. Cleanup subscriptions.
    /// </summary>
    protected override void OnDisappearing()
    {
        // This runs on every disappearance, including when another page is pushed on top, not only
        // on final removal.
        base.OnDisappearing();

        // Trigger ViewModel cleanup to unsubscribe from events
        _viewModel?.Cleanup();
    }

    /// <summary>
    /// Gets the data template based on the current mode.
    /// </summary>
    /// <param name="vm">The documents view model.</param>
    /// <returns>The appropriate data template for the current mode.</returns>
    private DataTemplate? GetDataTemplate(DocumentsViewModel vm)
    {
        // Modes not listed fall through to the empty template, so the result is never null.
        return vm.CurrentMode switch
        {
            DocumentsViewModel.ViewMode.Load => _loadDataTemplate,
            DocumentsViewModel.ViewMode.Source1Search => _source1SearchDataTemplate,
            DocumentsViewModel.ViewMode.Source2Search => _source2SearchDataTemplate,
            DocumentsViewModel.ViewMode.NoSourcesConfigured => _noSourcesConfiguredDataTemplate,
            _ => _emptyDataTemplate
        };
    }
}
