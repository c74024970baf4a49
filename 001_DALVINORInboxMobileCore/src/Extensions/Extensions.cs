using System;

namespace DALVINOR.Inbox.Mobile.Core.Extensions
{
	public static class Extensions
	{
		/// <summary>
		/// Calculates Week Start
		/// </summary>
		/// <param name="dt">Target DateTime</param>
		/// <param name="startDayOfWeek">First day of the week. Defaults to Sunday.</param>
		/// <returns>Start of the week</returns>
		public static DateTime StartOfWeek(this DateTime dt, DayOfWeek startDayOfWeek = DayOfWeek.Sunday)
		{
			// Drops the time of day, so the result is always midnight. The new value has
			// DateTimeKind.Unspecified whatever the Kind of the input.
			var Start = new DateTime(dt.Year, dt.Month, dt.Day);

			// If the date already falls on the start day, it is returned unchanged rather than
			// moved back a full week.
			if (Start.DayOfWeek == startDayOfWeek)
			{
				return Start;
			}
			int difference = (int)startDayOfWeek - (int)Start.DayOfWeek;
			// Negative or zero difference steps back directly; a positive one would land in the
			// future, so 7 is subtracted. Example: Wednesday with a Sunday start gives 0 - 3 = -3,
			// the previous Sunday. Sunday with a Monday start gives 1 - 0 = 1, then 1 - 7 = -6,
			// the previous Monday.
			return difference <= 0 ?
									Start.AddDays(difference) : Start.AddDays(difference - 7);
		}
	}
}
