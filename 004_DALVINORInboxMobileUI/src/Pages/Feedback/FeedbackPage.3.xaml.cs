#if ANDROID
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
#endif
using DALVINOR.Inbox.Mobile.Core.Globals;
using DALVINOR.Inbox.Mobile.Core.Helpers;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Infrastructure.Data;
using DALVINOR.Inbox.Mobile.UI.DataTemplates;
using CommunityToolkit.Maui.Storage;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Storage;
using Plugin.Fingerprint;

namespace DALVINOR.Inbox.Mobile.UI.Pages.Feedback;

public partial class FeedbackPage : FlyoutPage
{
	public FeedbackPage()
	{
		InitializeComponent();
	}
}
