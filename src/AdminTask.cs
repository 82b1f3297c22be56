/*
 * Carries out blog administration on top of post, comment, page, mail, template, widget and file
 * services that the constructor builds from one configuration object. Each public method blocks on
 * its service call with Wait or Result and returns a task that is already complete, so service
 * exceptions are thrown from the call itself rather than from the task. The one exception is a
 * failed Facebook share in PublishPost, which comes back as a faulted task. List results come from
 * the private GetPostValue, GetPageValue, GetCommentValue and GetMessageValue helpers, which
 * filter service data, cap it at MaxCount and map it to view objects. Several delete, unpublish,
 * label and comment methods attach a handler to a service event for one call and return whatever
 * list that handler built. When a post or page delete event fires, uploaded wwwroot files linked
 * from its HTML are removed if no post or page content still contains their link.
 */
using LordetixTechnologies;
using LordetixTechnologies.BloggerDotCore;
using LordetixTechnologies.BloggerDotCore.Interface;
using LordetixTechnologies.BloggerDotCore.Service;
using LordetixTechnologies.Extension;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web;

namespace Admin
{
    public class AdminTask : IAdmin
    {
        #region Instance Variables
        /// <summary>
        /// Read through its indexer, whose values are converted with ToString or cast straight to
        /// bool below. HostEnvironment.ContentRootPath is also read from it when uploaded files are
        /// located on disk.
        /// </summary>
        IConfiguration Configuration;
        IPostService _PostService;
        ICommentServices _CommentServices;
        PageService _PageService;
        MailService _MailService;
        TemplateService _TemplateService;
        IWidgetService _WidgetService;
        IFileService _FileService;
        /// <summary>
        /// Read fresh from configuration on every access and parsed with int.Parse, so the
        /// "MaxCount" entry must hold an integer string, or FormatException is thrown. It is the
        /// cap passed to every GetXValue helper call in this class.
        /// </summary>
        private int MaxCount
        {
            get => int.Parse(Configuration["MaxCount"].ToString());
        }
        /// <summary>
        /// Each of the six counters runs a filtered Get against a service and blocks on Result to
        /// count it, so every read is a new service query and nothing is cached. TotalPost and
        /// TotalPage count only entries with a positive Id.
        /// </summary>
        public int TotalPost
        {
            get => _PostService.Get(x => x.Id > 0).Result.Count();
        }

        /// <summary>
        /// The draft and published counters split on IsDraft rather than on Id, so their filters
        /// differ from the Id &gt; 0 filter used by TotalPost and TotalPage.
        /// </summary>
        public int TotalPostDraft
        {
            get => _PostService.Get(x => x.Post.IsDraft.Equals(true)).Result.Count();
        }

        public int TotalPublishPost
        {
            get => _PostService.Get(x => x.Post.IsDraft.Equals(false)).Result.Count();
        }

        public int TotalPage
        {
            get => _PageService.Get(x => x.Id > 0).Result.Count();
        }

        public int TotalPageDraft
        {
            get => _PageService.Get(x => x.IsDraft.Equals(true)).Result.Count();
        }

        public int TotalPublishPage
        {
            get => _PageService.Get(x => x.IsDraft.Equals(false)).Result.Count();
        }
        #endregion

        /// <summary>
        /// Every service gets the same configuration, but each AdminTask owns its own service
        /// instances. Several methods attach a handler to these instances' events while one call
        /// runs. Two overlapping calls on one AdminTask would therefore each receive the other
        /// call's events.
        /// </summary>
        public AdminTask(IConfiguration configuration)
        {
            Configuration = configuration;
            _PostService = new PostService(configuration);
            _CommentServices = new CommentService(configuration);
            _PageService = new PageService(configuration);
            _MailService = new MailService(configuration);
            _TemplateService = new TemplateService(configuration);
            _WidgetService = new WidgetService(configuration);
            _FileService = new FileService(configuration);
        }


        #region Views
        /// <summary>
        /// Shared projection for post lists. It filters the labels returned by the post service and
        /// keeps the first Count in the order the service returned them. Unlike the page, comment
        /// and message helpers there is no sort here. Each kept label becomes a ViewPost.
        /// </summary>
        private IEnumerable<ViewPost> GetPostValue(Func<Label, bool> func, int Count)
        {
            var labels = _PostService.Get().Result.Where(func);
            // Take runs after Where, so Count limits how many matches are kept, not how many rows
            // are scanned. A Count of zero or less yields an empty sequence.
            labels = labels.Take(Count);

            // The query is deferred. The projection, including one blocking comment lookup per
            // post for Comments, runs only when the caller enumerates the result, and runs again
            // on every further enumeration.
            var viewPosts = from x in labels
                    select new ViewPost()
                    {
                        // Title.Length is read without a null check, so Post.Title must not be
                        // null. A 109-character title is kept as is, while a 110-character one
                        // goes through StringLength with 110 and gets "...." appended. An empty
                        // title gives a TitleFirstLetter holding the null char, because
                        // FirstOrDefault returns the default char. IsDraft equal to true gives
                        // "Draft" and anything else gives "Publish".
                        Title = x.Post.Title.Length < 110 ? x.Post.Title : HtmlStringExtension.StringLength(x.Post.Title, 110) + "....",
                        TitleFirstLetter = x.Post.Title?.FirstOrDefault().ToString(),
                        Name = x.Name,
                        TitleLink = HtmlStringExtension.StringLength(x.Post.Title, 30),
                        FormattedDate = x.Post.PostedDate.ToLongDateString(),
                        PostId = x.Post.PostId,
                        Type = x.Post.IsDraft == true ? "Draft" : "Publish",
                        Comments = _CommentServices.Get(x.Post.PostId).Result.Count()
                    };

            return viewPosts;
        }
        /// <summary>
        /// Page counterpart of GetPostValue. It sorts by PageDate, newest first, before Take, so
        /// the cap always keeps the most recent matching pages.
        /// </summary>
        private IEnumerable<ViewPage> GetPageValue(Func<Page, bool> func, int Count)
        {
            var pages = _PageService.Get().Result.Where(func);
            pages = pages.OrderByDescending(x => x.PageDate).Take(Count);

            var viewPages = from x in pages
                    select new ViewPage()
                    {
                        // PageName keeps the full title with no "...." form; only TitleLink goes
                        // through StringLength with 30.
                        PageName = x.Title,
                        TitleLink = HtmlStringExtension.StringLength(x.Title, 30),
                        TitleFirstLetter = x.Title?.FirstOrDefault().ToString(),
                        FormattedDate = x.PageDate.ToLongDateString(),
                        PageId = x.PageId,
                        Type = x.IsDraft == true ? "Draft" : "Publish"
                    };

            return viewPages;
        }
        /// <summary>
        /// Builds comment views, newest CommemtDate first, capped at Count. On enumeration, each
        /// comment also costs a blocking post lookup through GetPost to fill Label, on top of the
        /// single comment fetch.
        /// </summary>
        private IEnumerable<ViewComment> GetCommentValue(Func<Comment, bool> func, int Count)
        {
            var comments = _CommentServices.Get().Result.Where(func);
            comments = comments.OrderByDescending(x => x.CommemtDate).Take(Count);

            var viewComments = from x in comments
                    select new ViewComment()
                    {
                        // Content longer than 150 characters goes through StringLength with 150
                        // and gets "...." for Message, while content of exactly 150 characters is
                        // kept whole; Content always keeps the full text. x.Post is read for
                        // PostId, PostTitle and TitleLink without a null check, so every comment
                        // must have its Post set.
                        Name = x.Name,
                        NameFirstLetter = x.Name?.FirstOrDefault().ToString(),
                        FormattedDate = x.CommemtDate.ToLongDateString(),
                        CommentId = x.CommentId,
                        PostId = x.Post.PostId,
                        PostTitle = x.Post.Title,
                        Message = x.Content.Length > 150 ? HtmlStringExtension.StringLength(x.Content, 150) + "...." : x.Content,
                        Content = x.Content,
                        Label = GetPost(x.Post.PostId).Result.Name,
                        TitleLink = HtmlStringExtension.StringLength(x.Post.Title, 30)
                    };

            return viewComments;
        }

        /// <summary>
        /// Fetches only mails of the given status, sorts them by MessageDate, newest first, and
        /// caps the result at Count. Type comes from the GetMailStatus overload that takes a
        /// MailStatus, so every message in one result carries the same Type.
        /// </summary>
        private IEnumerable<ViewMessage> GetMessageValue(Func<Mail, bool> func, int Count, MailStatus mailStatus)
        {
            var mails = _MailService.Get(mailStatus).Result.Where(func);
            mails = mails.OrderByDescending(x => x.MessageDate).Take(Count);

            var viewMessages = from x in mails
                    select new ViewMessage()
                    {
                        FromName = x.FromName,
                        Type = EmailService.GetMailStatus(mailStatus),
                        Title = x.Subject,
                        FormattedDate = x.MessageDate.ToLongDateString()
                    };

            return viewMessages;
        }

        #endregion

        #region Posts and Pages
        /// <summary>
        /// Reduced Load - not all data are reloadable. Only data that have been updated are reloadable.
        /// </summary>
        public Task<IEnumerable<ViewPost>> ApplyLabel(IEnumerable<string> postId, string LabelName)
        {
            // Updates the labels, then rebuilds the list without waiting on OnUpdate, so a list is
            // returned whether or not the service raises an event. The single-id overload below
            // differs on this point.
            _PostService.UpdateLabelName(postId, LabelName).Wait();
            IEnumerable<ViewPost> viewPosts = GetPostValue(x => x.Post.Id > 0, MaxCount);

            return Task.FromResult(viewPosts);
        }
        /// <summary>
        /// Reduced Load - not all data are reloadable. Only data that have been updated are reloadable.
        /// </summary>
        public Task<IEnumerable<ViewPost>> ApplyLabel(string postId, string LabelName)
        {
            IEnumerable<ViewPost> viewPosts = new List<ViewPost>();
            // Only this handler replaces the empty list. If UpdateLabelName raises no OnUpdate
            // before it returns, the caller gets an empty list. The handler is removed right after
            // the wait, so later updates through the same service instance do not run it.
            EventHandler<BlogEventArgs<Label>> handler = (object sender, BlogEventArgs<Label> args) =>
            {
                viewPosts = GetPostValue(x => x.Post.Id > 0, MaxCount);
            };
            _PostService.OnUpdate += handler;

            _PostService.UpdateLabelName(postId, LabelName).Wait();
            _PostService.OnUpdate -= handler;

            return Task.FromResult(viewPosts);
        }

        /// <summary>
        /// Removes files in wwwroot that the given HTML links to and that no post or page content
        /// still contains. Only the file name of each URL is used to find the file on disk:
        /// FileInfo.Name keeps the last path segment, which is joined to ContentRootPath/wwwroot.
        /// Empty or null HTML, or a null link list, deletes nothing.
        /// </summary>
        private void DeleteFileFromServer(string HtmlContent)
        {
            if (!string.IsNullOrEmpty(HtmlContent))
            {
                IEnumerable<string>? links = HtmlDocument.CreateFromHtmlContent(HtmlContent).GetAllUrls();
                
                if (links != null)
                {
                    foreach (string? link in links)
                    {
                        FileInfo fileInfo = new FileInfo(link);
                        var wwwpath = Path.Combine(Configuration.HostEnvironment.ContentRootPath, "wwwroot");
                        // Example: "/photo.png" gives Name "photo.png" and passes the root test
                        // below. "/img/photo.png" also gives "photo.png" but fails that test, so
                        // it is never deleted. Contains is a plain substring test, so content
                        // holding "/img/photo.png" still counts as a link to "/photo.png" and
                        // keeps that file.
                        string phypath = Path.Combine(wwwpath, fileInfo.Name);

                        // Only an uploaded file (its Url is "/" + its name) that no other post or page still links.
                        if (link == "/" + fileInfo.Name && !_PostService.Get(x => x.Post.Content.Contains(link)).Result.Any() && !_PageService.Get(x => x.Content.Contains(link)).Result.Any())
                        {
                            // Receives the physical wwwroot path built above, not the link. Any
                            // failure is thrown out of the delete event handler that called this
                            // method.
                            _FileService.DeleteFileFromUrl(phypath).Wait();
                        }
                    }

                }
            }

        }
        /// <summary>
        /// Reduced Load - not all data are reloadable. Only data that have been updated are reloadable.
        /// </summary>
        public Task<IEnumerable<ViewPost>> DeletePost(string postId)
        {
            IEnumerable<ViewPost> viewPosts = new List<ViewPost>();
            // On each OnDelete, the deleted entry's post content is scanned for uploaded files to
            // remove, and then the list is rebuilt. A null Post skips only the file cleanup, not
            // the rebuild. The returned list stays empty unless the event fires during Delete.
            EventHandler<BlogEventArgs<Label>> handler = (object sender, BlogEventArgs<Label> args) =>
            {
                if (args.Value.Post != null)
                {
                    DeleteFileFromServer(args.Value.Post.Content);
                }
                viewPosts = GetPostValue(x => x.Post.Id > 0, MaxCount);
            };
            _PostService.OnDelete += handler;

            _PostService.Delete(postId).Wait();
            _PostService.OnDelete -= handler;

            return Task.FromResult(viewPosts);
        }
        /// <summary>
        /// Reduced Load - not all data are reloadable. Only data that have been updated are reloadable.
        /// </summary>
        public Task<IEnumerable<ViewPost>> DeletePost(IEnumerable<string> postIds)
        {
            IEnumerable<ViewPost> viewPosts = new List<ViewPost>();
            // Same flow as the single-id overload. If the service raises OnDelete once per deleted
            // post, files are cleaned for each post and the list is rebuilt each time, and the
            // last rebuild is the one returned.
            EventHandler<BlogEventArgs<Label>> handler = (object sender, BlogEventArgs<Label> args) =>
            {
                if (args.Value.Post != null)
                {
                    DeleteFileFromServer(args.Value.Post.Content);
                }
                viewPosts = GetPostValue(x => x.Post.Id > 0, MaxCount);

            };
            _PostService.OnDelete += handler;

            _PostService.Delete(postIds).Wait();
            _PostService.OnDelete -= handler;

            return Task.FromResult(viewPosts);
        }

        /// <summary>
        /// Reduced Load - not all data are reloadable. Only data that have been updated are reloadable.
        /// </summary>
        public Task<IEnumerable<ViewPost>> GetAllPost()
        {
            // Where runs before Take, so posts whose VerifyHash check fails against their
            // SecurityStamp are dropped without using up any of the MaxCount slots.
            var value = GetPostValue(x => x.Post.Id > 0 && SecurityUtilities.VerifyHash<Label>(x, x.Post.SecurityStamp), MaxCount);

            return Task.FromResult(value);
        }
        /// <summary>
        ///  Reduced Load - not all data are reloadable. Only data that have been updated are reloadable.
        /// </summary>
        public Task<IEnumerable<ViewPost>> GetPostByDate(string date)
        {
            // DateTime.Parse reads the string with the current culture and throws FormatException
            // on text it cannot read, before any service is called.
            var dt = DateTime.Parse(date);
            var postByDate = _PostService.Search(dt).Result;
            // Search results are not capped by MaxCount. They are sorted newest PostedDate first,
            // titles switch to the "...." form at 120 characters rather than 110, and TitleLink is
            // left unset.
            var posts = from x in postByDate
                        orderby x.Post.PostedDate descending
                        select new ViewPost()
                        {
                            Title = x.Post.Title.Length < 120 ? x.Post.Title : HtmlStringExtension.StringLength(x.Post.Title, 120) + "....",
                            TitleFirstLetter = x.Post.Title?.FirstOrDefault().ToString(),
                            Name = x.Name,
                            FormattedDate = x.Post.PostedDate.ToLongDateString(),
                            PostId = x.Post.PostId,
                            Type = x.Post.IsDraft == true ? "Draft" : "Publish",
                            Comments = _CommentServices.Get(x.Post.PostId).Result.Count()
                        };

            return Task.FromResult(posts);
        }

        /// <summary>
        /// Reduced Load - not all data are reloadable. Only data that have been updated are reloadable.
        /// </summary>
        public Task<IEnumerable<ViewPost>> GetPublishPost()
        {
            // Goes through GetPostValue, so the list is capped at MaxCount and keeps the service's
            // order with no date sort.
            var value = GetPostValue(x=>x.Post.IsDraft.Equals(false), MaxCount);

            return Task.FromResult(value);
        }
        /// <summary>
        /// Reduced Load - not all data are reloadable. Only data that have been updated are reloadable.
        /// </summary>
        public Task<IEnumerable<ViewPost>> GetUnPublishPost()
        {
            var value = GetPostValue(x => x.Post.IsDraft.Equals(true), MaxCount);

            return Task.FromResult(value);
        }
        
        /// <summary>
        /// The Facebook step runs inside the OnPublish handler, so it happens only if Publish
        /// raises that event. Its failure reaches the caller through the returned task rather than
        /// as a thrown exception.
        /// </summary>
        public Task PublishPost(string LableName, string Title, string Content, string Author)
        {
            var task = Task.CompletedTask;

            EventHandler<BlogEventArgs<Label>> handler = (object sender, BlogEventArgs<Label> args) =>
            {
                // The setting is unboxed straight to bool, so it must hold a boolean value. Any
                // other type throws InvalidCastException and null throws NullReferenceException;
                // either is thrown inside the handler but outside the try.
                if ((bool)Configuration["Enable_Facebook_Page"])
                {
                    try
                    {
                        // The link is BlogAddress, then the encoded label, "/", the encoded
                        // StringLength(title, 30), "/", and PostId. The whole string then passes
                        // through UrlPathEncode. UrlEncode turns a label "Tech News" into
                        // "Tech+News", so that segment reaches UrlPathEncode without spaces.
                        _PostService.PublishToFacebookPage(Configuration["FacebookPageId"].ToString(),
                        Configuration["FacebookUserAccessToken"].ToString(), args.Value.Post.Title,
                        HttpUtility.UrlPathEncode(Configuration["BlogAddress"]?.ToString() + HttpUtility.UrlEncode(LableName) + "/" + HttpUtility.UrlEncode(HtmlStringExtension.StringLength(args.Value.Post.Title, 30)) + "/" + args.Value.Post.PostId)).Wait();
                    }
                    catch (Exception ex)
                    {
                        // A failed share deletes the post that was just published. The caught
                        // exception, which is the AggregateException thrown by Wait, becomes the
                        // returned faulted task. If this Delete itself throws, that exception
                        // escapes the handler instead.
                        _PostService.Delete(args.Value.Post.PostId).Wait();
                        task = Task.FromException(ex);
                    }
                }
            };
            _PostService.OnPublish += handler;

            // The service takes label, author, title, content, which differs from this method's
            // own order of label, title, content, author.
            _PostService.Publish(LableName, Author, Title, Content).Wait();
            _PostService.OnPublish -= handler;

            return task;

        }
        public Task SavePost(string LableName, string Title, string Content, string Author)
        {
            // Stores the post through the four-argument UnPublish in the same label, author,
            // title, content order as Publish, with no event handler and no list returned.
            _PostService.UnPublish(LableName, Author, Title, Content).Wait();

            return Task.CompletedTask;
        }
        /// <summary>
        /// Reduced Load - not all data are reloadable. Only data that have been updated are reloadable.
        /// </summary>
        public Task<IEnumerable<ViewPost>> UnPublishPost(string postId)
        {
            IEnumerable<ViewPost> viewPosts = new List<ViewPost>();
            // Rebuilds the list on OnUnPublish; the returned list stays empty if the event is not
            // raised during UnPublish.
            EventHandler<BlogEventArgs<Label>> handler = (object sender, BlogEventArgs<Label> args) =>
            {
                viewPosts = GetPostValue(x => x.Post.Id > 0, MaxCount);
            };
            _PostService.OnUnPublish += handler;

            _PostService.UnPublish(postId).Wait();
            _PostService.OnUnPublish -= handler;

            return Task.FromResult(viewPosts);
        }
        /// <summary>
        /// Reduced Load - not all data are reloadable. Only data that have been updated are reloadable.
        /// </summary>
        public Task<IEnumerable<ViewPost>> UnPublishPost(IEnumerable<string> postId)
        {
            IEnumerable<ViewPost> viewPosts = new List<ViewPost>();
            // Same event-driven rebuild as the single-id overload, with the last rebuild winning
            // if the event fires more than once.
            EventHandler<BlogEventArgs<Label>> handler = (object sender, BlogEventArgs<Label> args) =>
            {
                viewPosts = GetPostValue(x=>x.Post.Id > 0, MaxCount);
            };
            _PostService.OnUnPublish += handler;

            _PostService.UnPublish(postId).Wait();
            _PostService.OnUnPublish -= handler;

            return Task.FromResult(viewPosts);
        }

        public Task PublishPage(string PageName, string Content)
        {
            // Pages are published by name and content only, with no label or author, and no event
            // handler is attached.
            _PageService.Publish(PageName, Content).Wait();

            return Task.CompletedTask;
        }
        public Task SavePage(string PageName, string Content)
        {
            _PageService.UnPublish(PageName, Content).Wait();

            return Task.CompletedTask;
        }

        /// <summary>
        /// Reduced Load - not all data are reloadable. Only data that have been updated are reloadable.
        /// </summary>
        public Task<IEnumerable<ViewPage>> GetPublishPage()
        {
            // Page lists go through GetPageValue, so they are sorted newest PageDate first and
            // capped at MaxCount.
            var viewPages = GetPageValue(x => x.IsDraft.Equals(false), MaxCount);

            return Task.FromResult(viewPages);
        }

        /// <summary>
        /// Reduced Load - not all data are reloadable. Only data that have been updated are reloadable.
        /// </summary>
        public Task<IEnumerable<ViewPage>> GetAllPage()
        {
            var viewPages = GetPageValue(x => x.Id > 0, MaxCount);

            return Task.FromResult(viewPages);
        }

        /// <summary>
        ///  Reduced Load - not all data are reloadable. Only data that have been updated are reloadable.
        /// </summary>
        public Task<IEnumerable<ViewPage>> GetUnPublishPage()
        {
            var viewPages = GetPageValue(x => x.IsDraft.Equals(true), MaxCount);

            return Task.FromResult(viewPages);
        }

        /// <summary>
        ///  Reduced Load - not all data are reloadable. Only data that have been updated are reloadable.
        /// </summary>
        public Task<IEnumerable<ViewPage>> GetPageByDate(string date)
        {
            // As with posts, the date string goes through DateTime.Parse, the search result is
            // sorted by PageDate but not capped, and TitleLink is left unset.
            var dt = DateTime.Parse(date);
            var pageByDate = _PageService.Search(dt).Result;
            var pages = from x in pageByDate
                        orderby x.PageDate descending
                        select new ViewPage()
                        {
                            PageName = x.Title,
                            TitleFirstLetter = x.Title?.FirstOrDefault().ToString(),
                            FormattedDate = x.PageDate.ToLongDateString(),
                            PageId = x.PageId,
                            Type = x.IsDraft == true ? "Draft" : "Publish"
                        };

            return Task.FromResult(pages);
        }

        /// <summary>
        /// Reduced Load - not all data are reloadable. Only data that have been updated are reloadable.
        /// </summary>
        public Task<IEnumerable<ViewPage>> DeletePage(string pageId)
        {
            IEnumerable<ViewPage> viewPages = new List<ViewPage>();
            // For page deletes, args.Value is the Page itself, so the null check is on the page,
            // and its Content feeds the uploaded-file cleanup before the list is rebuilt.
            EventHandler<BlogEventArgs<Page>> handler = (object sender, BlogEventArgs<Page> args) =>
            {
                if (args.Value != null)
                {
                    DeleteFileFromServer(args.Value.Content);
                }
                viewPages = GetPageValue(x => x.Id > 0, MaxCount);
            };
            _PageService.OnDelete += handler;

            _PageService.Delete(pageId).Wait();
            _PageService.OnDelete -= handler;

            return Task.FromResult(viewPages);
        }

        /// <summary>
        /// Reduced Load - not all data are reloadable. Only data that have been updated are reloadable.
        /// </summary>
        public Task<IEnumerable<ViewPage>> DeletePage(IEnumerable<string> pageIds)
        {
            IEnumerable<ViewPage> viewPages = new List<ViewPage>();
            // Same flow as the single-id page delete; the list returned is the one built by the
            // last OnDelete during the call.
            EventHandler<BlogEventArgs<Page>> handler = (object sender, BlogEventArgs<Page> args) =>
            {
                if (args.Value != null)
                {
                    DeleteFileFromServer(args.Value.Content);
                }
                viewPages = GetPageValue(x => x.Id > 0, MaxCount);
            };
            _PageService.OnDelete += handler;

            _PageService.Delete(pageIds).Wait();
            _PageService.OnDelete -= handler;

            return Task.FromResult(viewPages);
        }

        /// <summary>
        /// Reduced Load - not all data are reloadable. Only data that have been updated are reloadable.
        /// </summary>
        public Task<IEnumerable<ViewPage>> UnPublishPage(string pageId)
        {
            IEnumerable<ViewPage> viewPages = new List<ViewPage>();
            // The list is rebuilt only when OnUnPublish fires during the call; otherwise it stays
            // empty.
            EventHandler<BlogEventArgs<Page>> handler = (object sender, BlogEventArgs<Page> args) =>
            {
                viewPages = GetPageValue(x => x.Id > 0, MaxCount);
            };
            _PageService.OnUnPublish += handler;

            _PageService.UnPublish(pageId).Wait();
            _PageService.OnUnPublish -= handler;

            return Task.FromResult(viewPages);
        }
        /// <summary>
        /// Reduced Load - not all data are reloadable. Only data that have been updated are reloadable.
        /// </summary>
        public Task<IEnumerable<ViewPage>> UnPublishPage(IEnumerable<string> pageId)
        {
            // Unlike the single-id overload, this one rebuilds unconditionally after the update,
            // with no event handler.
            _PageService.UnPublish(pageId).Wait();
            var value = GetPageValue(x => x.Id > 0, MaxCount);

            return Task.FromResult(value);
        }

        public Task<Label> GetPost(string postId)
        {
            // Returns the Label entry, which carries both the label Name and its Post.
            // GetCommentValue relies on it to fill each comment's Label.
            var result = _PostService.Get(postId).Result;

            return Task.FromResult(result);
        }
        public Task UpdatePost(string PostId, string LabelName, string Title, string Content, string Author, bool isDraft)
        {
            // Passes the draft flag straight to the service; no handler is attached, so nothing is
            // rebuilt or returned.
            _PostService.Update(PostId, LabelName, Title, Content, Author, isDraft).Wait();

            return Task.CompletedTask;
        }
        public Task<Page> GetPage(string pageId)
        {
            var result = _PageService.Get(pageId).Result;

            return Task.FromResult(result);
        }
        public Task UpdatePage(string PageId, string PageName, string Content, bool isDraft)
        {
            _PageService.Update(PageId, PageName, Content, isDraft).Wait();

            return Task.CompletedTask;
        }

        #endregion

        #region Comments and Messages
        /// <summary>
        /// Reduced Load - not all data are reloadable. Only data that have been updated are reloadable.
        /// </summary>
        public Task<IEnumerable<ViewComment>> DeleteComment(IEnumerable<string> PostIds, IEnumerable<string> CommentIds)
        {
            // The comment list is fetched before Delete runs, while the projection itself runs
            // later, when the caller enumerates. CommentIds and PostIds are passed in the reverse
            // of this method's parameter order.
            var value = GetCommentValue(x => x.Id > 0, MaxCount);
            _CommentServices.Delete(CommentIds, PostIds).Wait();

            return Task.FromResult(value);
        }

        /// <summary>
        /// Reduced Load - not all data are reloadable. Only data that have been updated are reloadable.
        /// </summary>
        public Task<IEnumerable<ViewComment>> GetCommentByDate(string Date)
        {
            var dt = DateTime.Parse(Date);
            // Date search results are neither sorted nor capped, and Label, Content and TitleLink
            // are left unset in these views.
            var commentByDate = _CommentServices.Search(dt).Result;
            var comments = from x in commentByDate
                        select new ViewComment()
                        {
                            Name = x.Name,
                            NameFirstLetter = x.Name?.FirstOrDefault().ToString(),
                            FormattedDate = x.CommemtDate.ToLongDateString(),
                            CommentId = x.CommentId,
                            PostId = x.Post.PostId,
                            PostTitle = x.Post.Title,
                            Message = x.Content.Length > 150 ? HtmlStringExtension.StringLength(x.Content, 150) + "...." : x.Content,
                        };

            return Task.FromResult(comments);
        }

        /// <summary>
        /// Reduced Load - not all data are reloadable. Only data that have been updated are reloadable.
        /// </summary>
        public Task<IEnumerable<ViewComment>> AddComment(string PostId, string Name, string Message)
        {
            IEnumerable<ViewComment> viewComments = new List<ViewComment>();
            EventHandler<BlogEventArgs<Comment>> handler = (object sender, BlogEventArgs<Comment> args) =>
            {
                // Replaces the empty list only if Add raises OnPublish during the call.
                viewComments = GetCommentValue(x => x.Id > 0, MaxCount);
            };
            _CommentServices.OnPublish += handler;

            _CommentServices.Add(PostId, Name, Message).Wait();
            _CommentServices.OnPublish -= handler;

            return Task.FromResult(viewComments);
        }

        public Task SaveMessage(string To, string Subject, string Body)
        {
            _MailService.Save(To, Subject, Body).Wait();

            return Task.CompletedTask;
        }
        public Task SendMessage(string To, string Subject, string Message, bool SubscribersEnable)
        {
            // The direct send to To always runs first. With SubscribersEnable the subscriber send
            // follows, and it is skipped if the direct send throws.
            if (SubscribersEnable)
            {
                _MailService.Send(To, Subject, Message).Wait();
                _MailService.SendSubscriber(Subject, Message).Wait();
            }
            else
            {
                _MailService.Send(To, Subject, Message).Wait();
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Reduced Load - not all data are reloadable. Only data that have been updated are reloadable.
        /// </summary>
        public Task<IEnumerable<ViewMessage>> GetMessageByMailType(string mailType)
        {
            // The mail type string is mapped to a MailStatus before GetMessageValue filters, sorts
            // and caps at MaxCount.
            var mailStatus = EmailService.GetMailStatus(mailType);
            var messages = GetMessageValue(x => x.Id > 0, MaxCount, mailStatus);

            return Task.FromResult(messages);
        }

        /// <summary>
        /// Reduced Load - not all data are reloadable. Only data that have been updated are reloadable.
        /// </summary>
        public Task<IEnumerable<ViewMessage>> SearchMessageByDate(string Date, string MailType)
        {
            // Same mapping as GetMessageByMailType, but the date search result is neither sorted
            // nor capped.
            var mailStatus = EmailService.GetMailStatus(MailType);
            var dt = DateTime.Parse(Date);
            var mailByDate = _MailService.Search(dt, mailStatus).Result;
            var messages = from x in mailByDate
                        select new ViewMessage()
                        {
                            FromName = x.FromName,
                            Type = EmailService.GetMailStatus(mailStatus),
                            Title = x.Subject,
                            FormattedDate = x.MessageDate.ToLongDateString()
                        };

            return Task.FromResult(messages);
        }

        /// <summary>
        /// Reduced Load - not all data are reloadable. Only data that have been updated are reloadable.
        /// </summary>
        public Task<IEnumerable<ViewMessage>> GetMessage(MailStatus mailStatus)
        {
            var messages = GetMessageValue(x => x.Id > 0, MaxCount, mailStatus);

            return Task.FromResult(messages);
        }
        /// <summary>
        /// Reduced Load - not all data are reloadable. Only data that have been updated are reloadable.
        /// </summary>
        public Task<Mail> GetMessage(MailStatus mailStatus, int index)
        {
            // Read takes the index before the status, the reverse of this method's parameters; the
            // index is passed on unchanged.
            var mail = _MailService.Read(index, mailStatus).Result;

            return Task.FromResult(mail);
        }
        public Task<Mail> GetMessage(string MailType, int index)
        {
            MailStatus mailStatus = EmailService.GetMailStatus(MailType);
            var mail = _MailService.Read(index, mailStatus).Result;

            return Task.FromResult(mail);
        }
        #endregion

        #region Templates
        public Task AddTemplate(string ZipFile)
        {
            // A zip given by path goes to Add, while the stream overload below goes to
            // AddOperation together with the file name.
            _TemplateService.Add(ZipFile).Wait();

            return Task.CompletedTask;
        }
        public Task AddTemplate(Stream zipFileStream, string fileName)
        {
            _TemplateService.AddOperation(zipFileStream, fileName).Wait();

            return Task.CompletedTask;

        }

        /// <summary>
        /// Reduced Load - not all data are reloadable. Only data that have been updated are reloadable.
        /// </summary>
        public Task<IEnumerable<Template>> GetThemes()
        {
            // Blocks on the template service and returns its theme list as is, with no MaxCount
            // cap.
            var value = _TemplateService.GetThemes().Result;

            return Task.FromResult(value);
        }

        public Task<Template> GetTheme(string ThemeName, string FileName)
        {
            var value = _TemplateService.GetTheme(ThemeName, FileName).Result;

            return Task.FromResult(value);
        }
        public Task<Template> GetTemplate(string FileName)
        {
            var value = _TemplateService.Get(FileName).Result;

            return Task.FromResult(value);
        }
        public Task UpdateTemplate(string FileName, string Content)
        {
            _TemplateService.UpdateTemplate(FileName, Content).Wait();

            return Task.CompletedTask;
        }
        public Task UpdateTheme(string FileName, string themeName, string Content)
        {
            // Argument order matches the service: file name, then theme name, then content.
            _TemplateService.UpdateTheme(FileName, themeName, Content).Wait();

            return Task.CompletedTask;
        }
        public Task DeleteTemplate(string Name)
        {
            _TemplateService.Delete(Name).Wait();

            return Task.CompletedTask;
        }
        public Task ApplyTemplate(string Name)
        {
            _TemplateService.Apply(Name).Wait();

            return Task.CompletedTask;
        }
        #endregion

        #region Widgets

        /// <summary>
        /// Reduced Load - not all data are reloadable. Only data that have been updated are reloadable.
        /// </summary>
        public Task<IEnumerable<Widget>> GetWidget()
        {
            var value = _WidgetService?.GetWidgets().Result;

            return Task.FromResult(value);
        }

        public Task<Layout> GetLayout()
        {
            var value = _WidgetService.GetLayoutWidgets().Result;

            return Task.FromResult(value);
        }

        public Task AddWidget(string parentTagName, string TagName, string WidgetName)
        {
            // Widgets are added under a parent tag by name, while RemoveWidget below addresses
            // them by parent tag and position index.
            _WidgetService.AddWidget(parentTagName, TagName, WidgetName).Wait();

            return Task.CompletedTask;
        }
        public Task RemoveWidget(string ParentTagName, int widgetIndex)
        {
            _WidgetService.RemoveWidget(ParentTagName, widgetIndex).Wait();

            return Task.CompletedTask;
        }
        #endregion

        #region Comments and Search
        /// <summary>
        ///  Reduced Load - not all data are reloadable. Only data that have been updated are reloadable.
        /// </summary>
        public Task<IEnumerable<ViewComment>> GetComments()
        {
            // The filter is Id != 0, so entries with negative Ids are kept, unlike the Id > 0
            // filter in the other comment methods.
            var value = GetCommentValue(x => x.Id != 0, MaxCount);

            return Task.FromResult(value);
        }

        /// <summary>
        /// Reduced Load - not all data are reloadable. Only data that have been updated are reloadable.
        /// </summary>
        public Task<IEnumerable<ViewPost>> GetPostByName(string Name)
        {
            // Name search results are neither sorted nor capped and leave TitleLink unset. Each
            // post still costs one blocking comment lookup when the result is enumerated.
            var postByName = _PostService.Search(Name).Result;
            var posts = from x in postByName
                        select new ViewPost()
                        {
                            Title = x.Post.Title.Length < 120 ? x.Post.Title : HtmlStringExtension.StringLength(x.Post.Title, 120) + "....",
                            TitleFirstLetter = x.Post.Title?.FirstOrDefault().ToString(),
                            Name = x.Name,
                            FormattedDate = x.Post.PostedDate.ToLongDateString(),
                            PostId = x.Post.PostId,
                            Type = x.Post.IsDraft == true ? "Draft" : "Publish",
                            Comments = _CommentServices.Get(x.Post.PostId).Result.Count()
                        };

            return Task.FromResult(posts);
        }

        /// <summary>
        /// Reduced Load - not all data are reloadable. Only data that have been updated are reloadable.
        /// </summary>
        public Task<IEnumerable<ViewPage>> GetPageByName(string PageName)
        {
            // Page name search results are neither sorted nor capped, and TitleLink is left unset.
            var pageByName = _PageService.Search(PageName).Result;
            var pagesFound = from x in pageByName
                             select new ViewPage()
                             {
                                 PageName = x.Title,
                                 TitleFirstLetter = x.Title?.FirstOrDefault().ToString(),
                                 FormattedDate = x.PageDate.ToLongDateString(),
                                 PageId = x.PageId,
                                 Type = x.IsDraft == true ? "Draft" : "Publish"
                             };
            return Task.FromResult(pagesFound);
        }
        #endregion

        #region MEDIA
        public Task AddMedia(Stream sourceStream, string fileNameWithExtension, long fileSize, FileMeta? fileMeta = null)
        {
            // The name produced by the file service is discarded here; AddMediaFileName below
            // returns it.
            _FileService.CreateFile(sourceStream, fileNameWithExtension, fileSize, fileMeta).Wait();
            return Task.CompletedTask;
        }
        public Task<string> AddMediaFileName(Stream sourceStream, string fileNameWithExtension, long fileSize, FileMeta? fileMeta = null)
        {
            // Returns whatever string CreateFileName produces for the stored file.
            var result = _FileService.CreateFileName(sourceStream, fileNameWithExtension, fileSize, fileMeta).Result;
            return Task.FromResult(result);
        }

        public Task DeleteMedia(string Url)
        {
            // The URL is handed to the file service unchanged.
            _FileService.DeleteFileFromUrl(Url).Wait();

            return Task.CompletedTask;
        }
        public Task DeleteMedia(IEnumerable<string> Urls)
        {
            _FileService.DeleteFilesFromUrl(Urls).Wait();

            return Task.CompletedTask;
        }

        public Task<IEnumerable<FileModel>> GetFiles()
        {
            var value = _FileService.GetFiles().Result;
            return Task.FromResult(value);
        }

        public Task<IEnumerable<FileModel>> GetFileByName(string Name, string Category)
        {
            var value = _FileService.GetFileByName(Name, Category).Result;
            return Task.FromResult(value);
        }

        public Task<IEnumerable<FileModel>> GetFileByCategory(string Category)
        {
            var value = _FileService.GetFileByCategory(Category).Result;
            return Task.FromResult(value);
        }

        public Task<IEnumerable<FileModel>> GetFileByDate(string Date)
        {
            // The date stays a string here; any parsing is left to the file service.
            var value = _FileService.GetFileByDate(Date).Result;
            return Task.FromResult(value);
        }
        #endregion
    }
}
