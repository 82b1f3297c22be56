/*
 * Stores and reads comments on posts through its own BlogContext. Reads return untracked queries
 * with the post loaded, wrapped in finished tasks, so each query runs when the caller enumerates
 * it. Writes save at once, and Add then raises OnPublish.
 */
using LordetixTechnologies.BloggerDotCore.Interface;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LordetixTechnologies.BloggerDotCore.Service
{
    public class CommentService : ICommentServices
    {
        readonly BlogContext _Context;

        public event EventHandler<BlogEventArgs<Comment>> OnPublish;

        public CommentService(IConfiguration configuration)
        {
            _Context = new BlogContext(configuration);
        }

        IQueryable<Comment> Comments => _Context.Comments.AsNoTracking().Include(x => x.Post);

        public Task<IEnumerable<Comment>> Get() => Task.FromResult<IEnumerable<Comment>>(Comments);

        public Task<IEnumerable<Comment>> Get(string postId) => Task.FromResult<IEnumerable<Comment>>(Comments.Where(x => x.Post.PostId == postId));

        /// <summary>
        /// Matches any time on the same calendar day as date.
        /// </summary>
        public Task<IEnumerable<Comment>> Search(DateTime date) => Task.FromResult<IEnumerable<Comment>>(Comments.Where(x => x.CommemtDate.Date == date.Date));

        public Task Add(string postId, string name, string content)
        {
            var comment = new Comment
            {
                CommentId = Guid.NewGuid().ToString("N"),
                Name = name,
                Content = content,
                CommemtDate = DateTime.Now,
                Post = _Context.Posts.First(x => x.PostId == postId)
            };
            _Context.Comments.Add(comment);
            _Context.SaveChanges();
            // Raised after saving, so the comment already carries its store-assigned Id.
            OnPublish?.Invoke(this, new BlogEventArgs<Comment> { Value = comment });

            return Task.CompletedTask;
        }

        public Task Delete(IEnumerable<string> commentIds, IEnumerable<string> postIds)
        {
            _Context.Comments.RemoveRange(_Context.Comments.Where(x => commentIds.Contains(x.CommentId) && postIds.Contains(x.Post.PostId)));
            _Context.SaveChanges();

            return Task.CompletedTask;
        }
    }
}
