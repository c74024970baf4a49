/*
 * A document view model that also holds child nodes and accepts new ones.
 */
namespace DALVINOR.Inbox.Mobile.Papyrus.ViewModels;

public interface IDocumentViewModelContainer : IDocumentViewModel
{
    public IEnumerable<IDocumentViewModel> GetNodes();
    public void AddSubNode(IDocumentViewModel node);
}
