/*
 * Stores site pages in the BlogContext and changes whether each one is a draft. Reads return
 * untracked queries inside completed tasks. Writes load the rows tracked, change or remove them,
 * save, and only then raise OnUnPublish or OnDelete once for each page. Publish and the
 * two-argument UnPublish both add a new page and differ only in IsDraft.
 */
using LordetixTechnologies.BloggerDotCore.Interface;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace LordetixTechnologies.BloggerDotCore.Service
{
    public class PageService
    {
        /// <summary>
        /// A context of this service's own, separate from the one FileService makes.
        /// </summary>
        readonly BlogContext _Context;

        /// <summary>
        /// Raised after the save, once for each page that was unpublished, with that page in Value;
        /// by then the page is already stored as a draft.
        /// </summary>
        public event EventHandler<BlogEventArgs<Page>> OnUnPublish;
        /// <summary>
        /// Raised after the save, once for each removed page, with that page in Value; by then the
        /// page is no longer in the store.
        /// </summary>
        public event EventHandler<BlogEventArgs<Page>> OnDelete;

        public PageService(IConfiguration configuration)
        {
            _Context = new BlogContext(configuration);
        }

        public Task<IEnumerable<Page>> Get() => Get(x => true);

        public Task<IEnumerable<Page>> Get(Expression<Func<Page, bool>> predicate) => Task.FromResult<IEnumerable<Page>>(_Context.Pages.AsNoTracking().Where(predicate));

        /// <summary>
        /// Gives null when no page has the id.
        /// </summary>
        public Task<Page> Get(string pageId) => Task.FromResult(_Context.Pages.AsNoTracking().FirstOrDefault(x => x.PageId == pageId));

        /// <summary>
        /// Only the day is compared on both sides, so the time of day of either value makes no
        /// difference.
        /// </summary>
        public Task<IEnumerable<Page>> Search(DateTime date) => Get(x => x.PageDate.Date == date.Date);

        /// <summary>
        /// Both sides are lower-cased, so "about" finds "About Us".
        /// </summary>
        public Task<IEnumerable<Page>> Search(string title) => Get(x => x.Title.ToLower().Contains(title.ToLower()));

        public Task Publish(string title, string content) => Add(title, content, false);

        /// <summary>
        /// Adds a new draft page. The overloads that take ids change existing pages instead.
        /// </summary>
        public Task UnPublish(string title, string content) => Add(title, content, true);

        public Task UnPublish(string pageId) => UnPublish(new[] { pageId });

        public Task UnPublish(IEnumerable<string> pageIds)
        {
            var pages = Tracked(pageIds);
            // The pages are tracked, so setting IsDraft here is what Save writes.
            pages.ForEach(x => x.IsDraft = true);

            return Save(pages, OnUnPublish);
        }

        public Task Update(string pageId, string title, string content, bool isDraft)
        {
            // First throws InvalidOperationException when no page has the id, whereas Get(pageId)
            // returns null.
            var page = _Context.Pages.First(x => x.PageId == pageId);
            page.Title = title;
            page.Content = content;
            page.IsDraft = isDraft;
            _Context.SaveChanges();

            return Task.CompletedTask;
        }

        public Task Delete(string pageId) => Delete(new[] { pageId });

        public Task Delete(IEnumerable<string> pageIds)
        {
            var pages = Tracked(pageIds);
            // The list stays filled after RemoveRange, so the handlers still get each deleted
            // page.
            _Context.Pages.RemoveRange(pages);

            return Save(pages, OnDelete);
        }

        Task Add(string title, string content, bool isDraft)
        {
            // The id is a GUID in N format, and PageDate is local time, which the day searches
            // compare against.
            _Context.Pages.Add(new Page { PageId = Guid.NewGuid().ToString("N"), Title = title, Content = content, IsDraft = isDraft, PageDate = DateTime.Now });
            _Context.SaveChanges();

            return Task.CompletedTask;
        }

        /// <summary>
        /// Ids that match no page are skipped, so an empty or unmatched list saves nothing and
        /// raises no event.
        /// </summary>
        List<Page> Tracked(IEnumerable<string> pageIds) => _Context.Pages.Where(x => pageIds.Contains(x.PageId)).ToList();

        Task Save(List<Page> pages, EventHandler<BlogEventArgs<Page>> handler)
        {
            _Context.SaveChanges();
            // Handlers run only once SaveChanges has succeeded, so a throwing save raises no event
            // at all.
            pages.ForEach(x => handler?.Invoke(this, new BlogEventArgs<Page> { Value = x }));

            return Task.CompletedTask;
        }
    }
}
