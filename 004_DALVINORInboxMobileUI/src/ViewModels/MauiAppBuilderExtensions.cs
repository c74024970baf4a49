/*
 * Registers every view model with the dependency injection container under a chosen lifetime, and
 * returns the same builder so the call can be chained. Singleton view models are shared by every
 * consumer for the whole app, so their state persists across pages. Scoped ones are shared within
 * a scope. Transient ones are created anew on each resolve, so their constructors run again each
 * time.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Models;
using Microsoft.Extensions.Logging;
using System.Runtime.CompilerServices;

namespace DALVINOR.Inbox.Mobile.UI.ViewModels
{
    public static class MauiAppBuilderExtensions
    {
        /// <summary>
        /// Extension entry point; call it once while building the app, before the container is
        /// built.
        /// </summary>
        public static MauiAppBuilder ConfigureViewModels(this MauiAppBuilder builder)
        {
            builder.Services.AddScoped<SettingsViewModel>();
            builder.Services.AddSingleton<NotificationListViewModel>();
            builder.Services.AddScoped<ViewModelBase>();
            builder.Services.AddScoped<WizardViewModel>();
            builder.Services.AddScoped<AuthorizationViewModel>();
            builder.Services.AddScoped<IndexViewModel>();
            builder.Services.AddSingleton<MainLayoutViewModel>();
            builder.Services.AddSingleton<UpdateDialogViewModel>();
            builder.Services.AddScoped<DashboardViewModel>();
            builder.Services.AddScoped<ManageNotificationsViewModel>();
            builder.Services.AddScoped<WebsiteExternalLinksViewModel>();
            builder.Services.AddScoped<SabreCredsViewModel>();
            builder.Services.AddScoped<ReleaseNotesViewModel>();
            builder.Services.AddScoped<NotificationsSoundManagingViewModel>();
            builder.Services.AddScoped<NotificationDeleteViewModel>();
            builder.Services.AddScoped<RESCredsViewModel>();
            builder.Services.AddSingleton<ApplicationAuthorizationViewModel>();
            builder.Services.AddSingleton<FeaturePopupsViewModel>();
            // Transient, so each resolve runs the constructor again; MyDomicileRepViewModel
            // reloads its data this way.
            builder.Services.AddTransient<ContactListViewModel>();
            builder.Services.AddScoped<FeedbackViewModel>();
            builder.Services.AddTransient<MyDomicileRepViewModel>();
            builder.Services.AddSingleton<ManageApplicationThemeViewModel>();
            builder.Services.AddTransient<ReportsAndDebriefsViewModel>();
            return builder;
        }
    }
}
