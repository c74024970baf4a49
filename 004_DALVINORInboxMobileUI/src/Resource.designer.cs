namespace DALVINOR.Inbox.Mobile.UI
{
/* THIS IS A THROW-AWAY FILE THAT IS NOT COMPILED. ITS ONLY PURPOSE IS TO ASSIST VISUAL STUDIO IN PROVIDING IDE SUPPORT. */
public class Resource : _Microsoft.Android.Resource.Designer.ResourceConstant {
    public Resource() {
    }
}
}
