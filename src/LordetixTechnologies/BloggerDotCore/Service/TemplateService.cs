/*
 * Manages blog themes as folders of files under the content root. A theme arrives as a zip, is
 * unzipped into Themes/ and can be read and edited there. It goes live only when Apply copies it
 * over Template/. After that, edits to the theme and edits to Template/ don't affect each other
 * until the next Apply.
 */
using LordetixTechnologies.BloggerDotCore.Interface;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;

namespace LordetixTechnologies.BloggerDotCore.Service
{
    /// <summary>
    /// Themes, each unzipped under Themes/&lt;name&gt;/, and the applied one, copied to Template/.
    /// </summary>
    public class TemplateService
    {
        readonly string _Themes;
        readonly string _Template;

        public TemplateService(IConfiguration configuration)
        {
            _Themes = Path.Combine(configuration.HostEnvironment.ContentRootPath, "Themes");
            _Template = Path.Combine(configuration.HostEnvironment.ContentRootPath, "Template");
            // Themes/ is created up front so GetThemes works on a fresh root; Template/ appears
            // only on the first Apply.
            Directory.CreateDirectory(_Themes);
        }

        public Task Add(string zipFile)
        {
            using (var stream = File.OpenRead(zipFile))
            {
                // AddOperation finishes before it returns, so the file is closed only after
                // extraction is done.
                return AddOperation(stream, zipFile);
            }
        }

        /// <summary>
        /// Unzips a theme into Themes/&lt;file name without extension&gt;, in place of an older theme of that name.
        /// </summary>
        public Task AddOperation(Stream zipFileStream, string fileName)
        {
            // For "uploads/dark.zip", the theme folder is Themes/dark.
            var theme = Path.Combine(_Themes, Path.GetFileNameWithoutExtension(fileName));
            // The old folder is removed first because ExtractToDirectory without overwrite throws
            // IOException on an existing file, and this also leaves no files from the old theme
            // behind.
            Remove(theme);
            ZipFile.ExtractToDirectory(zipFileStream, theme);

            return Task.CompletedTask;
        }

        public Task<IEnumerable<Template>> GetThemes()
        {
            return Task.FromResult<IEnumerable<Template>>(Directory.GetDirectories(_Themes).Select(x => new Template { Name = Path.GetFileName(x) }).ToList());
        }

        public Task<Template> GetTheme(string themeName, string fileName)
        {
            // fileName is relative to the theme folder; File.ReadAllText throws if the file is
            // missing.
            return Task.FromResult(new Template { Name = themeName, FileName = fileName, Content = File.ReadAllText(Path.Combine(_Themes, themeName, fileName)) });
        }

        public Task<Template> Get(string fileName)
        {
            return Task.FromResult(new Template { FileName = fileName, Content = File.ReadAllText(Path.Combine(_Template, fileName)) });
        }

        public Task UpdateTemplate(string fileName, string content) => File.WriteAllTextAsync(Path.Combine(_Template, fileName), content);

        public Task UpdateTheme(string fileName, string themeName, string content) => File.WriteAllTextAsync(Path.Combine(_Themes, themeName, fileName), content);

        public Task Delete(string name)
        {
            // Throws DirectoryNotFoundException if no such theme exists; an applied copy in
            // Template/ stays in place.
            Directory.Delete(Path.Combine(_Themes, name), true);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Template/ becomes a copy of the theme.
        /// </summary>
        public Task Apply(string name)
        {
            var theme = Path.Combine(_Themes, name);
            // Template/ is cleared whole, so files the new theme lacks don't linger and File.Copy
            // never meets an existing file.
            Remove(_Template);
            foreach (var file in Directory.GetFiles(theme, "*", SearchOption.AllDirectories))
            {
                // Subfolders are kept: Themes/dark/widgets/a.html becomes Template/widgets/a.html.
                var target = Path.Combine(_Template, Path.GetRelativePath(theme, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }

            return Task.CompletedTask;
        }

        static void Remove(string folder)
        {
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
