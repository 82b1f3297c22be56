/*
 * Reads and edits the widgets of the applied template on disk. Each call parses
 * Template/layout.html afresh, and the two edit methods save it back at once, so nothing is cached
 * between calls.
 */
using LordetixTechnologies.BloggerDotCore.Interface;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace LordetixTechnologies.BloggerDotCore.Service
{
    /// <summary>
    /// The applied template's widgets (Template/widgets/) and the places in Template/layout.html that carry them (data-widget).
    /// </summary>
    public class WidgetService : IWidgetService
    {
        const string WidgetAttribute = "data-widget";
        readonly string _Template;

        public WidgetService(IConfiguration configuration)
        {
            _Template = Path.Combine(configuration.HostEnvironment.ContentRootPath, "Template");
        }

        string LayoutFile => Path.Combine(_Template, "layout.html");

        public Task<IEnumerable<Widget>> GetWidgets()
        {
            // Takes every file directly in widgets/, not in its subfolders; ToList reads them all
            // before the task returns.
            var widgets = Directory.GetFiles(Path.Combine(_Template, "widgets"))
                .Select(x => new Widget { Name = Path.GetFileNameWithoutExtension(x), Content = File.ReadAllText(x) });

            return Task.FromResult<IEnumerable<Widget>>(widgets.ToList());
        }

        public Task<Layout> GetLayoutWidgets()
        {
            // Every element in the layout that has a data-widget attribute, in document order,
            // however deeply it is nested.
            var widgets = LoadLayout().DocumentNode.Descendants()
                .Where(x => x.Attributes.Contains(WidgetAttribute))
                .Select(x => new Widget { Name = x.GetAttributeValue(WidgetAttribute, ""), TagName = x.Name, ParentTagName = x.ParentNode.Name });

            return Task.FromResult(new Layout { Widgets = widgets.ToList() });
        }

        public Task AddWidget(string parentTagName, string tagName, string widgetName)
        {
            var layout = LoadLayout();
            var widget = layout.CreateElement(tagName);
            widget.SetAttributeValue(WidgetAttribute, widgetName);
            // The widget goes into the first element with that tag name, as its last child; First
            // throws InvalidOperationException if there is no such element.
            layout.DocumentNode.Descendants(parentTagName).First().AppendChild(widget);
            layout.Save(LayoutFile);

            return Task.CompletedTask;
        }

        public Task RemoveWidget(string parentTagName, int widgetIndex)
        {
            var layout = LoadLayout();
            // The index counts only direct children that carry data-widget, starting from zero.
            // With children div a, p, div b, index 1 removes div b. An index past the end throws
            // ArgumentOutOfRangeException.
            layout.DocumentNode.Descendants(parentTagName).First().ChildNodes
                .Where(x => x.Attributes.Contains(WidgetAttribute))
                .ElementAt(widgetIndex)
                .Remove();
            layout.Save(LayoutFile);

            return Task.CompletedTask;
        }

        HtmlAgilityPack.HtmlDocument LoadLayout()
        {
            var layout = new HtmlAgilityPack.HtmlDocument();
            layout.Load(LayoutFile);

            return layout;
        }
    }
}
