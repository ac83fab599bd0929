using System.Globalization;
using System.Net;

namespace GalsaNia.Quatatia.Helper
{
    /// <summary>
    /// Formats numbers and names for the labels of the UI.
    /// </summary>
    public static class StringUtils
    {
        /// <summary>
        /// Groups the thousands: 1234567 gives "1,234,567".
        /// </summary>
        public static string FormatNumber(this int value)
        {
            return value.ToString("#,0", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Rounded to a whole number and grouped like an int: 1234.6 gives "1,235".
        /// </summary>
        public static string FormatNumber(this float value)
        {
            return value.ToString("#,0", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Turns the HTML entities the server writes into names back into their characters:
        /// "Tom &amp; Jerry" gives "Tom & Jerry".
        /// </summary>
        public static string ReplaceHtmlChars(this string text)
        {
            return WebUtility.HtmlDecode(text);
        }
    }
}
