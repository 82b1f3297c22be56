/*
 * Keeps media as files in wwwroot under the content root and as FileModel rows in the store, and
 * writes or removes both together. The constructor creates the folder and a BlogContext of its
 * own. CreateFile copies the stream to disk, then adds and saves the row. CreateFileName first
 * swaps the given name for a random one. The deletes remove each file by name, then every row with
 * that Name. All lookups go through Get, which filters an untracked query by a predicate. Each
 * method does its work before returning and hands back an already completed task.
 */
using LordetixTechnologies.BloggerDotCore.Interface;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace LordetixTechnologies.BloggerDotCore.Service
{
    /// <summary>
    /// Media: the files in wwwroot/ and their list in the store.
    /// </summary>
    public class FileService : IFileService
    {
        /// <summary>
        /// A context of this service's own, made from the configuration; PageService makes a
        /// separate one the same way.
        /// </summary>
        readonly BlogContext _Context;
        readonly string _WebRoot;

        public FileService(IConfiguration configuration)
        {
            _Context = new BlogContext(configuration);
            _WebRoot = Path.Combine(configuration.HostEnvironment.ContentRootPath, "wwwroot");
            // CreateDirectory does nothing when the folder already exists, so several services
            // over one root can each run this.
            Directory.CreateDirectory(_WebRoot);
        }

        public Task CreateFile(Stream sourceStream, string fileNameWithExtension, long fileSize, FileMeta fileMeta = null)
        {
            // A file lands in wwwroot/ under its own name, whatever folder the given name holds.
            fileNameWithExtension = Path.GetFileName(fileNameWithExtension);
            // File.Create overwrites a file of the same name, and the row below is still added, so
            // one name can have two rows.
            using (var file = File.Create(Path.Combine(_WebRoot, fileNameWithExtension)))
            {
                // CopyTo reads from the stream's current position, so a stream that has just been
                // written must be rewound first.
                sourceStream.CopyTo(file);
            }
            // Category is the meta's category, or else the extension without its dot: "scan.png"
            // with no meta gives "png". Url is the name after a slash, which DeleteFilesFromUrl
            // reduces back to the name. Date is local time.
            _Context.Files.Add(new FileModel
            {
                Name = fileNameWithExtension,
                Url = "/" + fileNameWithExtension,
                Category = fileMeta?.Category ?? Path.GetExtension(fileNameWithExtension).TrimStart('.'),
                Size = fileSize,
                Date = DateTime.Now
            });
            // The file is already on disk when this save runs, so a failing save leaves the file
            // without a row.
            _Context.SaveChanges();

            return Task.CompletedTask;
        }

        public Task<string> CreateFileName(Stream sourceStream, string fileNameWithExtension, long fileSize, FileMeta fileMeta = null)
        {
            // Only the extension of the given name is kept: "report.pdf" becomes a GUID in N
            // format (32 hex digits) followed by ".pdf".
            var name = Guid.NewGuid().ToString("N") + Path.GetExtension(fileNameWithExtension);
            // CreateFile does all its work before it returns, so any error is thrown from the call
            // itself rather than through Wait.
            CreateFile(sourceStream, name, fileSize, fileMeta).Wait();

            return Task.FromResult(name);
        }

        public Task DeleteFileFromUrl(string url) => DeleteFilesFromUrl(new[] { url });

        /// <summary>
        /// Takes each file, named by its URL or its path, out of wwwroot/ and the list.
        /// </summary>
        public Task DeleteFilesFromUrl(IEnumerable<string> urls)
        {
            // Path.GetFileName keeps only what follows the last separator, so "/photo.jpg", a link
            // ending in "/photo.jpg" and a full disk path all become "photo.jpg".
            var names = urls.Select(x => Path.GetFileName(x)).ToList();
            // File.Delete does not throw for a missing file, so a name with no file on disk still
            // has its rows removed.
            names.ForEach(x => File.Delete(Path.Combine(_WebRoot, x)));
            // EF Core turns Contains on the list of names into an IN filter over Name, so every
            // row with a matching name goes, duplicates included.
            _Context.Files.RemoveRange(_Context.Files.Where(x => names.Contains(x.Name)));
            _Context.SaveChanges();

            return Task.CompletedTask;
        }

        public Task<IEnumerable<FileModel>> GetFiles() => Get(x => true);

        /// <summary>
        /// The name matches on a part ("photo" finds "photo.jpg"), but the category must match in
        /// full.
        /// </summary>
        public Task<IEnumerable<FileModel>> GetFileByName(string name, string category) => Get(x => x.Name.Contains(name) && x.Category == category);

        public Task<IEnumerable<FileModel>> GetFileByCategory(string category) => Get(x => x.Category == category);

        public Task<IEnumerable<FileModel>> GetFileByDate(string date)
        {
            // DateTime.Parse reads the text in the current culture and throws FormatException when
            // it can't. Only the day is compared, so the time a file was added plays no part.
            var day = DateTime.Parse(date).Date;

            return Get(x => x.Date.Date == day);
        }

        /// <summary>
        /// The query is returned without being run. It runs against this context each time the
        /// result is enumerated, and its rows aren't tracked.
        /// </summary>
        Task<IEnumerable<FileModel>> Get(Expression<Func<FileModel, bool>> predicate) => Task.FromResult<IEnumerable<FileModel>>(_Context.Files.AsNoTracking().Where(predicate));
    }
}
