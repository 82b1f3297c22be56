using System.Text.RegularExpressions;

namespace LordetixTechnologies.Extension
{
    public static class HtmlStringExtension
    {
        /// <summary>
        /// The text without its HTML tags, cut to at most <paramref name="length"/> characters.
        /// </summary>
        public static string StringLength(this string text, int length)
        {
            var plain = Regex.Replace(text ?? "", "<[^>]*>", "");

            return plain.Length > length ? plain.Substring(0, length) : plain;
        }
    }
}
