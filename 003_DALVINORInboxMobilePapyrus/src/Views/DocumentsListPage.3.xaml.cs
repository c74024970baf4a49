using DALVINOR.Inbox.Mobile.Papyrus.DataTemplates;

namespace DALVINOR.Inbox.Mobile.Papyrus.Views;

public partial class DocumentsListPage : ContentPage
{
    public DocumentsListPage()
    {
        // Builds the XAML-defined content; named elements stay null until this runs.
        InitializeComponent();
    }

    /// <summary>
    /// Template that renders each document of the list
    /// </summary>
    public static DataTemplate DocumentTemplate { get; } = new DataTemplate(() => new DocumentView());
}
