/*
 * Contracts for the blog's services and the settings they share. Posts are handled through their
 * Label, which owns the Post, and comments hang off a post's PostId. Widgets live in the applied
 * template's layout file. PostService, CommentService and WidgetService implement the first three
 * service contracts, and each service reads its settings from IConfiguration by key.
 */
using Microsoft.Extensions.Hosting;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace LordetixTechnologies.BloggerDotCore.Interface
{
    public interface IConfiguration
    {
        /// <summary>
        /// With Configuration, a missing key throws KeyNotFoundException because this is a
        /// Dictionary indexer; values are objects that callers read back with ToString.
        /// </summary>
        object this[string key] { get; }
        IHostEnvironment HostEnvironment { get; }
    }

    public interface IPostService
    {
        /// <summary>
        /// Each event carries the Label, with its Post, after the change is saved; PostService
        /// raises one event per affected post.
        /// </summary>
        event EventHandler<BlogEventArgs<Label>> OnPublish;
        event EventHandler<BlogEventArgs<Label>> OnUnPublish;
        event EventHandler<BlogEventArgs<Label>> OnUpdate;
        event EventHandler<BlogEventArgs<Label>> OnDelete;
        Task<IEnumerable<Label>> Get();
        Task<IEnumerable<Label>> Get(Expression<Func<Label, bool>> predicate);
        Task<Label> Get(string postId);
        Task<IEnumerable<Label>> Search(DateTime date);
        Task<IEnumerable<Label>> Search(string title);
        Task Publish(string labelName, string author, string title, string content);
        /// <summary>
        /// Unlike the id overloads, this one makes a new post stored as a draft rather than
        /// changing an existing one.
        /// </summary>
        Task UnPublish(string labelName, string author, string title, string content);
        Task UnPublish(string postId);
        Task UnPublish(IEnumerable<string> postIds);
        Task Update(string postId, string labelName, string title, string content, string author, bool isDraft);
        Task UpdateLabelName(string postId, string labelName);
        Task UpdateLabelName(IEnumerable<string> postIds, string labelName);
        Task Delete(string postId);
        Task Delete(IEnumerable<string> postIds);
        Task PublishToFacebookPage(string pageId, string userAccessToken, string message, string link);
    }

    public interface ICommentServices
    {
        event EventHandler<BlogEventArgs<Comment>> OnPublish;
        Task<IEnumerable<Comment>> Get();
        Task<IEnumerable<Comment>> Get(string postId);
        Task<IEnumerable<Comment>> Search(DateTime date);
        Task Add(string postId, string name, string content);
        /// <summary>
        /// A comment is removed only if its CommentId is in commentIds and its post's PostId is in
        /// postIds.
        /// </summary>
        Task Delete(IEnumerable<string> commentIds, IEnumerable<string> postIds);
    }

    public interface IWidgetService
    {
        Task<IEnumerable<Widget>> GetWidgets();
        Task<Layout> GetLayoutWidgets();
        Task AddWidget(string parentTagName, string tagName, string widgetName);
        /// <summary>
        /// widgetIndex counts only the data-widget children of the first parentTagName element,
        /// starting from zero.
        /// </summary>
        Task RemoveWidget(string parentTagName, int widgetIndex);
    }

    public interface IFileService
    {
        Task CreateFile(Stream sourceStream, string fileNameWithExtension, long fileSize, FileMeta fileMeta = null);
        Task<string> CreateFileName(Stream sourceStream, string fileNameWithExtension, long fileSize, FileMeta fileMeta = null);
        Task DeleteFileFromUrl(string url);
        Task DeleteFilesFromUrl(IEnumerable<string> urls);
        Task<IEnumerable<FileModel>> GetFiles();
        Task<IEnumerable<FileModel>> GetFileByName(string name, string category);
        Task<IEnumerable<FileModel>> GetFileByCategory(string category);
        Task<IEnumerable<FileModel>> GetFileByDate(string date);
    }
}
