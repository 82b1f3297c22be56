/*
 * Wraps an HtmlAgilityPack document to pull link targets out of HTML text; CreateFromHtmlContent
 * parses the text into it.
 */
using System.Collections.Generic;
using System.Linq;

namespace LordetixTechnologies
{
    public class HtmlDocument
    {
        readonly HtmlAgilityPack.HtmlDocument _Document = new HtmlAgilityPack.HtmlDocument();

        public static HtmlDocument CreateFromHtmlContent(string html)
        {
            var document = new HtmlDocument();
            document._Document.LoadHtml(html);

            return document;
        }

        /// <summary>
        /// The non-empty src and href values of the document.
        /// </summary>
        public IEnumerable<string> GetAllUrls()
        {
            // The query is lazy and walks the document again on each enumeration. An img with src
            // a.png next to a link with an empty href yields only a.png.
            return _Document.DocumentNode.Descendants()
                .SelectMany(x => x.Attributes)
                .Where(x => (x.Name == "src" || x.Name == "href") && !string.IsNullOrEmpty(x.Value))
                .Select(x => x.Value);
        }
    }
}
