#pragma warning disable 1591

namespace DALVINOR.Inbox.Mobile.Papyrus {
	
	
	/// <summary>
	///  Automatically generated from xml2cs.xslt, do not edit!
	/// </summary>
	public partial class Resource : _Microsoft.Android.Resource.Designer.Resource {
		public Resource() : 
				base() {
		}
	}
}
#pragma warning restore 1591
