/*
 * Converts between DateTime values and whole seconds counted from the fixed instant sOrigin. It
 * also gives the count for now, a day ahead, this week's Monday and next Monday.
 */
using System;

namespace DOMINO
{
	public static class TimeConverter
	{
        public const int SecondsInDay = 60 * 60 * 24;
        public const int SecondsInWeek = SecondsInDay * 7;

        private static DateTime sOrigin = new DateTime(2010, 1, 1, 0, 0, 0, 0);

        /// <summary>
        /// Scratch value that SecondsNow and SecondsLocal overwrite on every call.
        /// </summary>
        private static TimeSpan sTimeSpanNow;

		/// <param name="_seconds">Seconds from 2010-01-01T00:00:00.000Z</param>
		public static DateTime ConvertFromUnixTimestamp(int _seconds)
		{
			return sOrigin.AddSeconds(_seconds);
		}

		public static DateTime ConvertFromUnixToLocal(int _seconds)
		{
			return sOrigin.AddSeconds(_seconds).ToLocalTime();
		}

        public static int SecondsNow()
        {
            sTimeSpanNow = System.DateTime.UtcNow - sOrigin;
            return (int)sTimeSpanNow.TotalSeconds;
        }

        public static int SecondsLocal()
        {
            // Uses local wall-clock time, so the result differs from SecondsNow by the local UTC
            // offset.
            sTimeSpanNow = System.DateTime.Now - sOrigin;
            return (int)sTimeSpanNow.TotalSeconds;
        }

        public static int SecondsNextDay()
        {
            // Exactly 86400 seconds from now, not the next midnight.
            int now = (int)((System.DateTime.UtcNow - sOrigin).TotalSeconds);

            return now + SecondsInDay;
        }

        public static int SecondsNextWeek()
        {
            System.DateTime now = System.DateTime.UtcNow;
            // Days to the next Monday, from 1 to 7: Sunday gives 1, Monday gives 7, and Wednesday
            // (3) gives 4 + 1 = 5.
            int next = (7 - (int)now.DayOfWeek) % 7 + 1;

            DateTime result = now.AddDays(next).Date;

            return (int)(result- sOrigin).TotalSeconds;
        }

        public static int SecondsCurWeek()
        {
            System.DateTime now = System.DateTime.UtcNow;
            // Days back to Monday: Sunday gives 6, Monday 0 and Wednesday 2; .Date then drops the
            // time of day.
            int daysFromMonday = ((7 + (int)now.DayOfWeek - 1) % 7);

            DateTime result = now.AddDays(-daysFromMonday).Date;

            return (int)(result - sOrigin).TotalSeconds;
        }

    }
}
