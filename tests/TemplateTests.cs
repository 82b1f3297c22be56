/*
 * Tests themes, the applied template and widgets through AdminTask. It uses a theme built in
 * memory as a zip holding layout.html with an about widget in its aside, widgets/about.html and
 * style.css. Each theme is named after its zip file without the extension. Applying a theme gives
 * a working copy, and editing that copy leaves the theme itself unchanged.
 */
using System.IO.Compression;

namespace Admin.Tests;

public class TemplateTests : BlogTest
{
    /// <summary>
    /// A small theme: a layout with a widget in its aside, the widget, and a stylesheet.
    /// </summary>
    static MemoryStream Theme()
    {
        var stream = new MemoryStream();
        // leaveOpen keeps the stream usable after the archive is disposed. Disposing the archive
        // is what finishes the zip, so the stream is complete only after this block.
        using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
        {
            foreach (var (name, content) in new[]
            {
                ("layout.html", "<html><body><main></main><aside><div data-widget=\"about\"></div></aside></body></html>"),
                ("widgets/about.html", "<p>About</p>"),
                ("style.css", "body { color: black; }")
            })
            {
                // In Create mode only one entry can be open at a time, so each entry's stream is
                // closed before the next CreateEntry.
                using var writer = new StreamWriter(zip.CreateEntry(name).Open());
                writer.Write(content);
            }
        }
        // Rewound so that reading starts at the zip's first byte.
        stream.Position = 0;
        return stream;
    }

    [Fact]
    public void Themes()
    {
        var zipFile = Path.Combine(Root, "dark.zip");
        File.WriteAllBytes(zipFile, Theme().ToArray());
        // Adding from a path and adding from a stream with a file name both give a theme named
        // after the file: dark and light.
        Admin.AddTemplate(zipFile).Wait();
        Admin.AddTemplate(Theme(), "light.zip").Wait();
        Assert.Equal(new[] { "dark", "light" }, Admin.GetThemes().Result.Select(x => x.Name).Order());

        Admin.UpdateTheme("style.css", "dark", "body { color: white; }").Wait();
        Assert.Equal("body { color: white; }", Admin.GetTheme("dark", "style.css").Result.Content);
        // Adding the same zip again replaces the edited dark theme, so the stylesheet is black
        // again.
        Admin.AddTemplate(zipFile).Wait();
        Assert.Equal("body { color: black; }", Admin.GetTheme("dark", "style.css").Result.Content);

        Admin.DeleteTemplate("light").Wait();
        Assert.Equal("dark", Admin.GetThemes().Result.Single().Name);
    }

    [Fact]
    public void AppliedTemplate()
    {
        Admin.AddTemplate(Theme(), "dark.zip").Wait();
        Admin.ApplyTemplate("dark").Wait();
        // The applied template's files are read by their path inside the theme.
        Assert.Equal("<p>About</p>", Admin.GetTemplate("widgets/about.html").Result.Content);

        Admin.UpdateTemplate("style.css", "body { color: red; }").Wait();
        Assert.Equal("body { color: red; }", Admin.GetTemplate("style.css").Result.Content);
        // Editing the applied template leaves the dark theme's own stylesheet unchanged.
        Assert.Equal("body { color: black; }", Admin.GetTheme("dark", "style.css").Result.Content);
    }

    [Fact]
    public void Widgets()
    {
        Admin.AddTemplate(Theme(), "dark.zip").Wait();
        Admin.ApplyTemplate("dark").Wait();
        // The one widget is the about widget, found through the layout's data-widget element.
        Assert.Equal(("about", "<p>About</p>"), Admin.GetWidget().Result.Select(x => (x.Name, x.Content)).Single());

        // A section element for the widget "news" goes into aside, after the about widget.
        Admin.AddWidget("aside", "section", "news").Wait();
        Assert.Equal(new[] { ("about", "div", "aside"), ("news", "section", "aside") }, Admin.GetLayout().Result.Widgets.Select(x => (x.Name, x.TagName, x.ParentTagName)));

        // Index 0 within aside is the about widget, so only news is left.
        Admin.RemoveWidget("aside", 0).Wait();
        Assert.Equal(("news", "section", "aside"), Admin.GetLayout().Result.Widgets.Select(x => (x.Name, x.TagName, x.ParentTagName)).Single());
    }
}
