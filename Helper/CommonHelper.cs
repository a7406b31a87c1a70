using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Helper
{
    /// <summary>
    /// Text cutting by markers, as the adapters read the sites' pages.
    /// </summary>
    public static class CommonHelper
    {
        /// <summary>
        /// The first text between left and the next right after it; "" when either is absent.
        /// </summary>
        public static string GetMiddleText(string text, string left, string right)
        {
            string[] all = Middle(text, left, right, 1);
            return all.Length == 0 ? "" : all[0];
        }

        /// <summary>
        /// Every text between left and the next right after it, in order.
        /// </summary>
        public static string[] GetMiddleTextMultiple(string text, string left, string right)
        {
            return Middle(text, left, right, int.MaxValue);
        }

        private static string[] Middle(string text, string left, string right, int most)
        {
            List<string> found = new List<string>();
            int at = 0;
            while (text != null && found.Count < most)
            {
                int start = text.IndexOf(left, at, System.StringComparison.Ordinal);
                if (start < 0)
                {
                    break;
                }
                start += left.Length;
                int end = text.IndexOf(right, start, System.StringComparison.Ordinal);
                if (end < 0)
                {
                    break;
                }
                found.Add(text.Substring(start, end - start));
                at = end + right.Length;
                if (left.Length + right.Length == 0)
                {
                    break;
                }
            }
            return found.ToArray();
        }

        /// <summary>
        /// All the text after the first left; "" when it is absent.
        /// </summary>
        public static string GetRightText(string text, string left)
        {
            int start = text.IndexOf(left, System.StringComparison.Ordinal);
            return start < 0 ? "" : text.Substring(start + left.Length);
        }

        /// <summary>
        /// The first group of the pattern's first match; "" when nothing matches.
        /// </summary>
        public static string Extract(string pattern, string text)
        {
            return Regex.Match(text, pattern).Groups[1].Value;
        }

        /// <summary>
        /// The name without the characters that a Windows file name can't hold.
        /// </summary>
        public static string RemoveInvalidFile(string name)
        {
            return new string(name.Where(c => c >= ' ' && "\\/:*?\"<>|".IndexOf(c) < 0).ToArray());
        }
    }
}
