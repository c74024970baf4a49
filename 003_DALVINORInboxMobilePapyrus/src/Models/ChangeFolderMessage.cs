/*
 * A plain holder for a single settable folder view model, NewFolder.
 */
using DALVINOR.Inbox.Mobile.Papyrus.ViewModels;

namespace DALVINOR.Inbox.Mobile.Papyrus.Models
{
	public class ChangeFolderMessage
	{
		public DocumentFolderViewModel NewFolder { get; set; }
	}
}
