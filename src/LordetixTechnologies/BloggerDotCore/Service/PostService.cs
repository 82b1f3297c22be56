/*
 * Keeps blog posts in its own BlogContext, each as a Label that owns a Post. Reads return
 * untracked queries with the post loaded. Changes load tracked labels, edit them and go through
 * Save, which stamps each post, saves and raises the matching event once per label. Delete removes
 * rows directly in the store with ExecuteDelete and raises OnDelete with copies read beforehand.
 * PublishToFacebookPage talks to the Graph API over HTTP and reads or writes no stored data.
 */
using LordetixTechnologies.BloggerDotCore.Interface;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace LordetixTechnologies.BloggerDotCore.Service
{
    public class PostService : IPostService
    {
        readonly IConfiguration _Configuration;
        readonly BlogContext _Context;

        public event EventHandler<BlogEventArgs<Label>> OnPublish;
        public event EventHandler<BlogEventArgs<Label>> OnUnPublish;
        public event EventHandler<BlogEventArgs<Label>> OnUpdate;
        public event EventHandler<BlogEventArgs<Label>> OnDelete;

        public PostService(IConfiguration configuration)
        {
            _Configuration = configuration;
            _Context = new BlogContext(configuration);
        }

        IQueryable<Label> Labels => _Context.Labels.AsNoTracking().Include(x => x.Post);

        public Task<IEnumerable<Label>> Get() => Task.FromResult<IEnumerable<Label>>(Labels);

        /// <summary>
        /// Taking an Expression lets EF Core turn the predicate into SQL rather than filter rows in
        /// memory.
        /// </summary>
        public Task<IEnumerable<Label>> Get(Expression<Func<Label, bool>> predicate) => Task.FromResult<IEnumerable<Label>>(Labels.Where(predicate));

        /// <summary>
        /// Null when no post has that id.
        /// </summary>
        public Task<Label> Get(string postId) => Task.FromResult(Labels.FirstOrDefault(x => x.Post.PostId == postId));

        public Task<IEnumerable<Label>> Search(DateTime date) => Get(x => x.Post.PostedDate.Date == date.Date);

        /// <summary>
        /// A case-insensitive substring match, so "hello" finds "Hello, world".
        /// </summary>
        public Task<IEnumerable<Label>> Search(string title) => Get(x => x.Post.Title.ToLower().Contains(title.ToLower()));

        public Task Publish(string labelName, string author, string title, string content) => Add(labelName, author, title, content, false, OnPublish);

        /// <summary>
        /// Makes a new post stored as a draft; the id overloads below flag existing posts instead.
        /// </summary>
        public Task UnPublish(string labelName, string author, string title, string content) => Add(labelName, author, title, content, true, OnUnPublish);

        public Task UnPublish(string postId) => UnPublish(new[] { postId });

        public Task UnPublish(IEnumerable<string> postIds)
        {
            // The labels are tracked, so Save writes the flag change; ids with no matching post
            // are skipped.
            var labels = Tracked(postIds);
            labels.ForEach(x => x.Post.IsDraft = true);

            return Save(labels, OnUnPublish);
        }

        public Task Update(string postId, string labelName, string title, string content, string author, bool isDraft)
        {
            // PostedDate and PostId keep their values; only the label name, the text, the author
            // and the draft flag change.
            var labels = Tracked(new[] { postId });
            foreach (var label in labels)
            {
                label.Name = labelName;
                label.Post.Title = title;
                label.Post.Content = content;
                label.Post.Author = author;
                label.Post.IsDraft = isDraft;
            }

            return Save(labels, OnUpdate);
        }

        public Task UpdateLabelName(string postId, string labelName) => UpdateLabelName(new[] { postId }, labelName);

        public Task UpdateLabelName(IEnumerable<string> postIds, string labelName)
        {
            var labels = Tracked(postIds);
            labels.ForEach(x => x.Name = labelName);

            return Save(labels, OnUpdate);
        }

        public Task Delete(string postId) => Delete(new[] { postId });

        public Task Delete(IEnumerable<string> postIds)
        {
            // Read before deleting, because ExecuteDelete runs at once in the store and would
            // leave nothing to hand to OnDelete afterwards.
            var labels = Labels.Where(x => postIds.Contains(x.Post.PostId)).ToList();
            // Comments and labels are deleted before their posts, so no remaining row points to a
            // deleted post.
            _Context.Comments.Where(x => postIds.Contains(x.Post.PostId)).ExecuteDelete();
            _Context.Labels.Where(x => postIds.Contains(x.Post.PostId)).ExecuteDelete();
            _Context.Posts.Where(x => postIds.Contains(x.PostId)).ExecuteDelete();
            labels.ForEach(x => OnDelete?.Invoke(this, new BlogEventArgs<Label> { Value = x }));

            return Task.CompletedTask;
        }

        /// <summary>
        /// Asks the Graph API (FacebookGraphUrl) for the page's own token, then posts the message and link to the page's feed with it.
        /// </summary>
        public Task PublishToFacebookPage(string pageId, string userAccessToken, string message, string link)
        {
            var graphUrl = _Configuration["FacebookGraphUrl"].ToString();
            using (var client = new HttpClient())
            {
                // EnsureSuccessStatusCode throws HttpRequestException on a non-2xx answer, so a
                // refused user token stops the call before anything is posted.
                var page = client.Send(new HttpRequestMessage(HttpMethod.Get, $"{graphUrl}{pageId}?fields=access_token&access_token={Uri.EscapeDataString(userAccessToken)}")).EnsureSuccessStatusCode();
                var pageAccessToken = JsonDocument.Parse(page.Content.ReadAsStream()).RootElement.GetProperty("access_token").GetString();
                var fields = new Dictionary<string, string> { ["message"] = message, ["link"] = link, ["access_token"] = pageAccessToken };
                // Sent as a form-encoded body that carries the page token, not the user token.
                client.Send(new HttpRequestMessage(HttpMethod.Post, $"{graphUrl}{pageId}/feed") { Content = new FormUrlEncodedContent(fields) }).EnsureSuccessStatusCode();
            }

            return Task.CompletedTask;
        }

        Task Add(string labelName, string author, string title, string content, bool isDraft, EventHandler<BlogEventArgs<Label>> handler)
        {
            var label = new Label
            {
                Name = labelName,
                Post = new Post
                {
                    PostId = Guid.NewGuid().ToString("N"),
                    Title = title,
                    Content = content,
                    Author = author,
                    IsDraft = isDraft,
                    // SQLite gives a date back without its kind: the stamp is made on the date as it is read back.
                    PostedDate = DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Unspecified)
                }
            };
            _Context.Labels.Add(label);
            // This first save lets the store assign the label's and post's Ids, which the stamp
            // then covers; Save writes a second time to store the stamp.
            _Context.SaveChanges();

            return Save(new List<Label> { label }, handler);
        }

        List<Label> Tracked(IEnumerable<string> postIds)
        {
            // No AsNoTracking here, so the next SaveChanges picks up edits to these labels and
            // posts.
            return _Context.Labels.Include(x => x.Post).Where(x => postIds.Contains(x.Post.PostId)).ToList();
        }

        /// <summary>
        /// Stamps each changed post (with the ids that the store gave it), saves, then raises the event once for each.
        /// </summary>
        Task Save(List<Label> labels, EventHandler<BlogEventArgs<Label>> handler)
        {
            labels.ForEach(x => x.Post.SecurityStamp = SecurityUtilities.ComputeHash(x));
            // One SaveChanges writes every stamp together with any edits made before Save was
            // called.
            _Context.SaveChanges();
            labels.ForEach(x => handler?.Invoke(this, new BlogEventArgs<Label> { Value = x }));

            return Task.CompletedTask;
        }
    }
}
