/*
 * Builds one LINQ predicate over synced notifications from three inputs: status flags, a date
 * range and a list of category ids. Each stage takes the predicate built so far and hands it to
 * AddFilterConditions. That method uses the first condition as the predicate when nothing exists
 * yet, and otherwise joins the new condition with AndAlso or OrElse. Every added condition is
 * rebound to the first lambda's parameter, so the combined tree has a single parameter. If there
 * are no flags, the date is AnyTime and there are no categories, the result is null, and callers
 * must treat that as no filtering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Extensions;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync.Models;

namespace DALVINOR.Inbox.Mobile.Infrastructure.Notifications.NotificationFiltering
{
    public class NotificationsFilteringService : INotificationsFilteringService
    {
        /// <summary>
        /// Both lists must be non-null because Any() is called on them, and an unlisted DateFilter
        /// throws. For example, Unread with ThisWeek and categories ["a","b"] yields !IsRead
        /// &amp;&amp; WhenReceived &gt;= start &amp;&amp; WhenReceived &lt;= end &amp;&amp;
        /// (NotificationCategoryId == "a" || NotificationCategoryId == "b").
        /// </summary>
        public Expression<Func<DataSyncNotificationDto, bool>> GetNotificationFilters(
            List<NotificationsFilterType> importantUnreadFlaggedFilters,
            List<string> categoriesId, DateFilter dateFilter)
        {
            // Null means no condition yet; AddFilterConditions takes the first condition it
            // receives as the whole predicate.
            Expression<Func<DataSyncNotificationDto, bool>> compositeFilter = null;

            compositeFilter = ApplyCommonFilter(importantUnreadFlaggedFilters, compositeFilter);

            compositeFilter = ApplyDateFilter(dateFilter, compositeFilter);

            compositeFilter = ApplyCategoryFilter(categoriesId, compositeFilter);

            return compositeFilter;
        }

        private Expression<Func<DataSyncNotificationDto, bool>> ApplyCommonFilter(List<NotificationsFilterType> importantUnreadFlaggedFilters, Expression<Func<DataSyncNotificationDto, bool>> compositeFilter)
        {
            // Multiple flags are ANDed; for example, Unread plus Flagged keeps only items
            // that are both unread and flagged.
            if (importantUnreadFlaggedFilters.Any())
            {
                importantUnreadFlaggedFilters.ForEach((NotificationsFilterType filter) =>
                {
                    switch (filter)
                    {
                        case NotificationsFilterType.Important:
                            compositeFilter = AddFilterConditions(compositeFilter,
                                item => item.Priority == NotificationsPriorityType.High, nameof(FilterOperator.AND));
                            break;
                        case NotificationsFilterType.Unread:
                            compositeFilter = AddFilterConditions(compositeFilter,
                                item => !item.IsRead, nameof(FilterOperator.AND));
                            break;
                        case NotificationsFilterType.Flagged:
                            compositeFilter = AddFilterConditions(compositeFilter,
                                item => item.IsFlagged, nameof(FilterOperator.AND));
                            break;
                        // Filter types other than Important, Unread and Flagged add no condition.
                        default:
                            break;
                    }
                });
            }

            return compositeFilter;
        }

        private Expression<Func<DataSyncNotificationDto, bool>> ApplyCategoryFilter(List<string> categoriesId, Expression<Func<DataSyncNotificationDto, bool>> compositeFilter)
        {
            // Category ids are ORed together in their own expression, which is then ANDed in as
            // one group. Unread with categories A and B therefore gives !IsRead && (A || B), not
            // (!IsRead && A) || B.
            if (categoriesId.Any())
            {
                Expression<Func<DataSyncNotificationDto, bool>> filterOfCompositeCategoryFilter = null;
                foreach (var categoriId in categoriesId)
                {
                    // Each foreach iteration has its own categoriId variable, so every lambda
                    // compares against its own id rather than the last one.
                    filterOfCompositeCategoryFilter = AddFilterConditions(filterOfCompositeCategoryFilter,
                        item => item.NotificationCategoryId == categoriId, nameof(FilterOperator.OR));
                }

                if (filterOfCompositeCategoryFilter != null)
                {
                    compositeFilter = AddFilterConditions(compositeFilter, filterOfCompositeCategoryFilter, nameof(FilterOperator.AND));
                }
            }

            return compositeFilter;
        }

        private Expression<Func<DataSyncNotificationDto, bool>> ApplyDateFilter(DateFilter dateFilter, Expression<Func<DataSyncNotificationDto, bool>> compositeFilter)
        {
            switch (dateFilter)
            {
                case DateFilter.Today:
                    // DateTime.Now sits inside the expression, so it is read when the predicate
                    // runs, not when it is built. The day, month and year checks together match
                    // any time on the current calendar date.
                    compositeFilter = AddFilterConditions(compositeFilter,
                        item => item.WhenReceived.Day == DateTime.Now.Day, nameof(FilterOperator.AND));

                    compositeFilter = AddFilterConditions(compositeFilter,
                        item => item.WhenReceived.Month == DateTime.Now.Month, nameof(FilterOperator.AND));

                    compositeFilter = AddFilterConditions(compositeFilter,
                        item => item.WhenReceived.Year == DateTime.Now.Year, nameof(FilterOperator.AND));

                    return compositeFilter;
                case DateFilter.ThisWeek:
                    DateTime firstSunday = DateTime.Now.StartOfWeek(DayOfWeek.Sunday);
                    // One second before next Sunday, so all of Saturday is within the week.
                    DateTime lastSaturday = firstSunday.AddDays(7).AddSeconds(-1);
                    return DateWithin(firstSunday, lastSaturday, compositeFilter);
                case DateFilter.ThisMonth:
                    // Midnight on the first of the current month; adding one month and subtracting
                    // a second gives the end of the month, for example 1 March 00:00:00 to 31
                    // March 23:59:59.
                    DateTime firstDayOfMonth = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                    DateTime lastDayOfMonth = firstDayOfMonth.AddMonths(1).AddSeconds(-1);
                    return DateWithin(firstDayOfMonth, lastDayOfMonth, compositeFilter);
                case DateFilter.Last6Months:
                    // AddMonths clamps to the last valid day, so building the filter on 31 August
                    // starts the range on the last day of February. Both bounds are fixed when the
                    // filter is built.
                    var fromDateLast6Months = DateTime.Now.AddMonths(-6);
                    var toDateLast6Months = DateTime.Now;
                    return DateWithin(fromDateLast6Months, toDateLast6Months, compositeFilter);
                case DateFilter.AnyTime:
                    return compositeFilter;
                default:
                    // Any DateFilter value without a case here is rejected.
                    throw new ArgumentException(nameof(DateFilter));
            }
        }

        /// <summary>
        /// Adds inclusive lower and upper bounds on WhenReceived as two AND conditions; the dates
        /// are captured values, frozen at build time.
        /// </summary>
        private Expression<Func<DataSyncNotificationDto, bool>> DateWithin(DateTime fromDate, DateTime toDate, Expression<Func<DataSyncNotificationDto, bool>> compositeFilter)
        {
            compositeFilter = AddFilterConditions(compositeFilter,
                item => item.WhenReceived >= fromDate, nameof(FilterOperator.AND));

            compositeFilter = AddFilterConditions(compositeFilter,
                item => item.WhenReceived <= toDate, nameof(FilterOperator.AND));

            return compositeFilter;
        }

        /// <summary>
        /// The operator is compared by its string name, and any value other than "AND" falls
        /// through to OrElse. When compositeFilter is null the operator is ignored, which is how
        /// the first category OR seeds its group.
        /// </summary>
        private Expression<Func<DataSyncNotificationDto, bool>> AddFilterConditions(
            Expression<Func<DataSyncNotificationDto, bool>> compositeFilter,
            Expression<Func<DataSyncNotificationDto, bool>> filterCondition, string logicalOperator)
        {

            if (compositeFilter == null)
            {
                return filterCondition;
            }

            if (logicalOperator == FilterOperator.AND.ToString())
            {
                // Reuses the composite's parameter; filterCondition's body is rebound to it.
                return Expression.Lambda<Func<DataSyncNotificationDto, bool>>(
                Expression.AndAlso(compositeFilter.Body, RebindBody(filterCondition, compositeFilter.Parameters[0])), compositeFilter.Parameters);
            }

            // OR path: same parameter reuse as the AND branch.
            return Expression.Lambda<Func<DataSyncNotificationDto, bool>>(
                Expression.OrElse(compositeFilter.Body, RebindBody(filterCondition, compositeFilter.Parameters[0])), compositeFilter.Parameters);
        }

        /// <summary>
        /// The condition's body with its own parameter replaced by the given one.
        /// </summary>
        private static Expression RebindBody(Expression<Func<DataSyncNotificationDto, bool>> condition, ParameterExpression parameter)
            => new ParameterRebinder(condition.Parameters[0], parameter).Visit(condition.Body);

        /// <summary>
        /// Every lambda carries its own ParameterExpression. Joining their bodies without this swap
        /// would leave an unbound parameter, and compiling or translating the tree would fail. Only
        /// the node that is reference-equal to the source parameter is replaced.
        /// </summary>
        private class ParameterRebinder(ParameterExpression from, ParameterExpression to) : ExpressionVisitor
        {
            protected override Expression VisitParameter(ParameterExpression node) => node == from ? to : node;
        }

        /// <summary>
        /// Used only through nameof and ToString; both produce the member name, so renaming a
        /// member keeps them consistent.
        /// </summary>
        enum FilterOperator
        {
            AND,
            OR
        }
    }
}
