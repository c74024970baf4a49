using DALVINOR.Inbox.Mobile.Infrastructure.ApiClientCustomization;
using DALVINOR.Inbox.Mobile.Infrastructure.Constants;
using DALVINOR.Inbox.Mobile.Infrastructure.Helpers;
using DALVINOR.Inbox.Mobile.Infrastructure.Localization;

namespace DALVINOR.Inbox.Mobile.Infrastructure;
using System = global::System;
