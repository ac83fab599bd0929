/*
 * Replaces only the first occurrence of search in text and returns text unchanged when search is
 * not found.
 */
namespace GalsaNia.Quatatia.Helper
{
    public class TextUtils
    {
        public static string ReplaceFirst(string text, string search, string replace)
        {
            int pos = text.IndexOf(search);
            if (pos < 0)
            {
                return text;
            }
            return text.Substring(0, pos) + replace + text.Substring(pos + search.Length);
        }
    }
}
