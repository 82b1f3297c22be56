/*
 * Declares the admin contract for a blog: posts, pages, comments, messages, templates and themes,
 * layout widgets, and media files. Many removal and status operations come in pairs, one taking a
 * single id and one taking a sequence of ids. Most of these return a sequence of view models
 * rather than nothing. Dates are passed as strings, and their format is left to the
 * implementation.
 */
using LordetixTechnologies.BloggerDotCore;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Admin
{
    public interface IAdmin
    {
        // Post
        int TotalPost { get; }
        /// <summary>
        /// Read-only counters for drafts and published posts; the interface does not state how they
        /// relate to TotalPost.
        /// </summary>
        int TotalPostDraft { get; }
        int TotalPublishPost { get; }
        Task PublishPost(string LableName, string Title, string Content, string Author);
        Task SavePost(string LableName, string Title, string Content, string Author);
        Task<IEnumerable<ViewPost>> GetPublishPost();
        /// <summary>
        /// Fetching a single post by id yields a Label, not a ViewPost.
        /// </summary>
        Task<Label> GetPost(string postId);
        /// <summary>
        /// The isDraft argument lets one call both edit a post and set whether it is a draft.
        /// </summary>
        Task UpdatePost(string PostId, string LabelName, string Title, string Content, string Author,bool isDraft);
        Task<IEnumerable<ViewPost>> GetAllPost();
        Task<IEnumerable<ViewPost>> GetUnPublishPost();
        Task<IEnumerable<ViewPost>> GetPostByDate(string date);
        Task<IEnumerable<ViewPost>> GetPostByName(string Name);
        /// <summary>
        /// The single-id and multi-id overloads share the same return type.
        /// </summary>
        Task<IEnumerable<ViewPost>> DeletePost(string postId);
        Task<IEnumerable<ViewPost>> DeletePost(IEnumerable<string> postIds);
        Task<IEnumerable<ViewPost>> UnPublishPost(string postId);
        Task<IEnumerable<ViewPost>> UnPublishPost(IEnumerable<string> postId);
        Task<IEnumerable<ViewPost>> ApplyLabel(IEnumerable<string> postId, string LabelName);
        Task<IEnumerable<ViewPost>> ApplyLabel(string postId, string LabelName);

        // page
        int TotalPageDraft { get; }
        int TotalPage { get; }
        int TotalPublishPage { get; }
        Task PublishPage(string PageName, string Content);
        Task SavePage(string PageName, string Content);
        /// <summary>
        /// A single page comes back as Page, while the page listings use ViewPage.
        /// </summary>
        Task<Page> GetPage(string pageId);
        /// <summary>
        /// As with UpdatePost, isDraft sets the saved draft state.
        /// </summary>
        Task UpdatePage(string PageId, string PageName, string Content, bool isDraft);
        Task<IEnumerable<ViewPage>> GetPublishPage();
        Task<IEnumerable<ViewPage>> GetAllPage();
        Task<IEnumerable<ViewPage>> GetUnPublishPage();
        Task<IEnumerable<ViewPage>> GetPageByDate(string date);
        Task<IEnumerable<ViewPage>> GetPageByName(string PageName);
        Task<IEnumerable<ViewPage>> DeletePage(string pageId);
        Task<IEnumerable<ViewPage>> DeletePage(IEnumerable<string> pageIds);
        Task<IEnumerable<ViewPage>> UnPublishPage(string pageId);
        Task<IEnumerable<ViewPage>> UnPublishPage(IEnumerable<string> pageId);

        // Comment
        Task<IEnumerable<ViewComment>> DeleteComment(IEnumerable<string> PostIds, IEnumerable<string> CommentIds);
        Task<IEnumerable<ViewComment>> GetCommentByDate(string Date);
        Task<IEnumerable<ViewComment>> GetComments();
        Task<IEnumerable<ViewComment>> AddComment(string PostId, string Name, string Message);

        // Message
        Task SaveMessage(string To, string Subject, string Message);
        /// <summary>
        /// Same fields as SaveMessage, plus SubscribersEnable.
        /// </summary>
        Task SendMessage(string To, string Subject, string Message, bool SubscribersEnable);
        Task<IEnumerable<ViewMessage>> GetMessageByMailType(string MailType);
        Task<IEnumerable<ViewMessage>> SearchMessageByDate(string Date, string MailType);
        Task<IEnumerable<ViewMessage>> GetMessage(MailStatus mailStatus);
        /// <summary>
        /// With an index, the lookup returns one Mail instead of a sequence.
        /// </summary>
        Task<Mail> GetMessage(MailStatus mailStatus, int index);
        Task<Mail> GetMessage(string MailType, int index);


        // Template
        Task AddTemplate(string ZipFile);
        /// <summary>
        /// Templates can be added from a zip path or from a stream with its file name.
        /// </summary>
        Task AddTemplate(Stream zipFileStream, string fileName);
        Task<IEnumerable<Template>> GetThemes();
        /// <summary>
        /// Theme files are found by theme name and file name; GetTemplate uses only a file name.
        /// </summary>
        Task<Template> GetTheme(string ThemName, string FileName);
        Task<Template> GetTemplate(string FileName);
        Task UpdateTemplate(string FileName, string Content);
        Task UpdateTheme(string FileName, string theme, string Content);
        Task DeleteTemplate(string Name);
        Task ApplyTemplate(string Name);
        Task<IEnumerable<Widget>> GetWidget();
        Task<Layout> GetLayout();
        Task AddWidget(string parentTagName, string TagName, string WidgetName);
        /// <summary>
        /// Widgets are added by tag names but removed by their position under a parent tag.
        /// </summary>
        Task RemoveWidget(string ParentTagName, int WidgetIndex);

        Task AddMedia(Stream sourceStream, string fileNameWithExtension, long fileSize, FileMeta fileMeta = null);
        /// <summary>
        /// Takes the same arguments as AddMedia but returns a string; fileMeta is optional and
        /// defaults to null.
        /// </summary>
        Task<string> AddMediaFileName(Stream sourceStream, string fileNameWithExtension, long fileSize, FileMeta fileMeta = null);
        Task DeleteMedia(string Url);
        /// <summary>
        /// Media is deleted by URL, one at a time or in a batch.
        /// </summary>
        Task DeleteMedia(IEnumerable<string> Urls);
        Task<IEnumerable<FileModel>> GetFiles();
        Task<IEnumerable<FileModel>> GetFileByName(string Name, string Category);
        Task<IEnumerable<FileModel>> GetFileByCategory(string Category);
        Task<IEnumerable<FileModel>> GetFileByDate(string Date);
    }
}
