using System;
using System.Globalization;

namespace GalsaNia.Quatatia.Helper
{
    /// <summary>
    /// Formats dates and spans of seconds for labels, tooltips and timers.
    /// </summary>
    public static class DateUtils
    {
        private static readonly CultureInfo Culture = CultureInfo.InvariantCulture;

        /// <summary>
        /// A span as its two largest units, e.g. "2d 4h", "3h 05m", "12m 30s"; without seconds a
        /// span of less than an hour ends at the minutes ("12m"). Negative spans count as zero.
        /// </summary>
        public static string timeSpanString(double seconds, bool withSeconds = true)
        {
            TimeSpan span = TimeSpan.FromSeconds(Math.Max(0, Math.Floor(seconds)));
            if (span.Days > 0)
            {
                return string.Format(Culture, "{0}d {1}h", span.Days, span.Hours);
            }
            if (span.Hours > 0)
            {
                return string.Format(Culture, "{0}h {1:00}m", span.Hours, span.Minutes);
            }
            if (!withSeconds)
            {
                return string.Format(Culture, "{0}m", span.Seconds > 0 ? span.Minutes + 1 : span.Minutes);
            }
            if (span.Minutes > 0)
            {
                return string.Format(Culture, "{0}m {1:00}s", span.Minutes, span.Seconds);
            }
            return string.Format(Culture, "{0}s", span.Seconds);
        }

        /// <summary>
        /// A timer: "hh:mm:ss" from one hour on, "mm:ss" below. Negative spans count as zero.
        /// </summary>
        public static string timeString(double seconds)
        {
            TimeSpan span = TimeSpan.FromSeconds(Math.Max(0, Math.Floor(seconds)));
            if (span.TotalHours >= 1)
            {
                return string.Format(Culture, "{0:00}:{1:00}:{2:00}", (int)span.TotalHours, span.Minutes, span.Seconds);
            }
            return string.Format(Culture, "{0:00}:{1:00}", span.Minutes, span.Seconds);
        }

        /// <summary>
        /// Date and time of day, e.g. "24.12.2015 18:30".
        /// </summary>
        public static string DateString(DateTime date)
        {
            return date.ToString("dd.MM.yyyy HH:mm", Culture);
        }

        /// <summary>
        /// The date alone, e.g. "24.12.2015".
        /// </summary>
        public static string DateOnlyString(DateTime date)
        {
            return date.ToString("dd.MM.yyyy", Culture);
        }

        /// <summary>
        /// The date alone of a date as the server writes it; text that is no date comes back as it is.
        /// </summary>
        public static string FormatDateOnlyString(string date)
        {
            DateTime parsed;
            if (DateTime.TryParse(date, Culture, DateTimeStyles.None, out parsed))
            {
                return DateOnlyString(parsed);
            }
            return date;
        }

        /// <summary>
        /// A span of seconds counted in days ("3d") from one day on, else as a timer.
        /// </summary>
        public static string FormatDeltaDaysString(double seconds)
        {
            TimeSpan span = TimeSpan.FromSeconds(Math.Max(0, Math.Floor(seconds)));
            if (span.Days > 0)
            {
                return string.Format(Culture, "{0}d", span.Days);
            }
            return timeString(seconds);
        }

        /// <summary>
        /// When a message came: the time of day for today's messages, else the date.
        /// </summary>
        public static string MessageDateString(DateTime date)
        {
            if (date.Date == DateTime.Now.Date)
            {
                return date.ToString("HH:mm", Culture);
            }
            return DateOnlyString(date);
        }
    }
}
