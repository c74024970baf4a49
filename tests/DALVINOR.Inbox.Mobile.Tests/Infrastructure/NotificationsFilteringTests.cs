/*
 * Checks the expression that the filtering service builds for inbox queries, by compiling it and
 * running it on single in-memory items. Flag filters must all hold at once, category ids match if
 * any one of them matches, and each date filter bounds WhenReceived by local days. With no flags,
 * no categories and AnyTime, the service returns null rather than an always-true expression.
 */
using System.Linq.Expressions;
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Extensions;
using DALVINOR.Inbox.Mobile.Infrastructure.Notifications.NotificationFiltering;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync.Models;

namespace DALVINOR.Inbox.Mobile.Tests.Infrastructure;

/// <summary>
/// The inbox filters: flags ANDed, categories ORed, and the date ranges.
/// </summary>
public class NotificationsFilteringTests
{
    private readonly NotificationsFilteringService _service = new();

    /// <summary>
    /// The defaults describe an unread, unflagged, low-priority item in category 1 received now, so
    /// each call sets only the property under test.
    /// </summary>
    private static DataSyncNotificationDto Item(bool high = false, bool read = false, bool flagged = false, string category = "1", DateTime? received = null)
        => new() { Priority = high ? NotificationsPriorityType.High : NotificationsPriorityType.Low, IsRead = read, IsFlagged = flagged, NotificationCategoryId = category, WhenReceived = received ?? DateTime.Now };

    /// <summary>
    /// Compiles the expression and runs it on one item in memory.
    /// </summary>
    private static bool Keeps(Expression<Func<DataSyncNotificationDto, bool>> filter, DataSyncNotificationDto item) => filter.Compile()(item);

    /// <summary>
    /// No categories are passed, so only the flags and the date decide.
    /// </summary>
    private Expression<Func<DataSyncNotificationDto, bool>> Filter(DateFilter date, params NotificationsFilterType[] flags)
        => _service.GetNotificationFilters(flags.ToList(), new List<string>(), date);

    [Fact]
    public void Flags_AreAnded_CategoriesOred_NoFilterIsNull()
    {
        Assert.Null(Filter(DateFilter.AnyTime));

        var important = Filter(DateFilter.AnyTime, NotificationsFilterType.Important);
        Assert.True(Keeps(important, Item(high: true)));
        // A low-priority item fails the Important filter.
        Assert.False(Keeps(important, Item()));

        var unreadFlagged = Filter(DateFilter.AnyTime, NotificationsFilterType.Unread, NotificationsFilterType.Flagged);
        Assert.True(Keeps(unreadFlagged, Item(flagged: true)));
        // Unread and Flagged must both hold, so a read item that is flagged is dropped.
        Assert.False(Keeps(unreadFlagged, Item(read: true, flagged: true)));
        Assert.False(Keeps(unreadFlagged, Item()));

        // Either category 2 or 3 matches, while Unread still applies: the item in 3 is kept, the
        // item in 1 is dropped, and the read item in 2 is dropped.
        var categories = _service.GetNotificationFilters([NotificationsFilterType.Unread], ["2", "3"], DateFilter.AnyTime);
        Assert.True(Keeps(categories, Item(category: "3")));
        Assert.False(Keeps(categories, Item(category: "1")));
        Assert.False(Keeps(categories, Item(read: true, category: "2")));
    }

    [Fact]
    public void DateRanges_CoverTheirWholeFirstAndLastDays()
    {
        var now = DateTime.Now;
        Assert.True(Keeps(Filter(DateFilter.Today), Item(received: now)));
        // Yesterday at the same clock time falls outside Today.
        Assert.False(Keeps(Filter(DateFilter.Today), Item(received: now.AddDays(-1))));

        // The week runs from the Sunday that StartOfWeek returns through the last hour of
        // Saturday. One second before that Sunday is out, and so is exactly 7 days after it.
        var sunday = now.StartOfWeek(DayOfWeek.Sunday);
        // Unread is added to check the date bound combined with a flag; every item here is unread
        // by default.
        var week = Filter(DateFilter.ThisWeek, NotificationsFilterType.Unread);
        Assert.True(Keeps(week, Item(received: sunday)));
        Assert.True(Keeps(week, Item(received: sunday.AddDays(6).AddHours(23))));
        Assert.False(Keeps(week, Item(received: sunday.AddSeconds(-1))));
        Assert.False(Keeps(week, Item(received: sunday.AddDays(7))));

        // Midnight on the first of the month is in, the last minute of the month is in, and one
        // second before the first is out.
        var firstOfMonth = new DateTime(now.Year, now.Month, 1);
        var month = Filter(DateFilter.ThisMonth);
        Assert.True(Keeps(month, Item(received: firstOfMonth)));
        Assert.True(Keeps(month, Item(received: firstOfMonth.AddMonths(1).AddMinutes(-1))));
        Assert.False(Keeps(month, Item(received: firstOfMonth.AddSeconds(-1))));

        // Six months back from now: 5 months ago is in, 7 months ago is out, and tomorrow is out
        // too, so the range also has an upper bound.
        var sixMonths = Filter(DateFilter.Last6Months);
        Assert.True(Keeps(sixMonths, Item(received: now.AddMonths(-5))));
        Assert.False(Keeps(sixMonths, Item(received: now.AddMonths(-7))));
        Assert.False(Keeps(sixMonths, Item(received: now.AddDays(1))));
    }
}
