using DALVINOR.Inbox.Mobile.Infrastructure.ApiClientCustomization;
using DALVINOR.Inbox.Mobile.Infrastructure.Constants;

namespace DALVINOR.Inbox.Mobile.Infrastructure;
using System = global::System;
