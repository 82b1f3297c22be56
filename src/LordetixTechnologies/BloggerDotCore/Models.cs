/*
 * Entity and data shapes for the blog. Label, Post, Page, Comment, Mail, Subscriber and FileModel
 * are the tables of BlogContext. A Label owns one Post and a Comment points to one Post, both
 * through navigation properties that EF Core maps to foreign keys. Template, Widget and Layout
 * carry file and layout data for the template and widget services.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace LordetixTechnologies.BloggerDotCore
{
    public class Label
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public Post Post { get; set; }
    }

    public class Post
    {
        public int Id { get; set; }
        /// <summary>
        /// A 32-digit hex GUID (format N) set by PostService.Add; the services look up, comment on
        /// and delete posts by it rather than by Id, which the store assigns on save.
        /// </summary>
        public string PostId { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
        public string Author { get; set; }
        public bool IsDraft { get; set; }
        public DateTime PostedDate { get; set; }
        /// <summary>
        /// Left out of JSON, so the SHA-256 stamp that PostService writes here covers the label and
        /// every other post field but not itself; a stamp that hashed its own old value could never
        /// match again.
        /// </summary>
        [JsonIgnore]
        public string SecurityStamp { get; set; }
    }

    public class Page
    {
        public int Id { get; set; }
        public string PageId { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
        public bool IsDraft { get; set; }
        public DateTime PageDate { get; set; }
    }

    public class Comment
    {
        public int Id { get; set; }
        public string CommentId { get; set; }
        public string Name { get; set; }
        public string Content { get; set; }
        /// <summary>
        /// Spelled as it stands; CommentService sets it to local time on Add, and Search compares
        /// only its date part.
        /// </summary>
        public DateTime CommemtDate { get; set; }
        public Post Post { get; set; }
    }

    /// <summary>
    /// EF Core stores this as its integer value, so reordering the members would change what
    /// existing Mail rows mean.
    /// </summary>
    public enum MailStatus
    {
        Sent,
        Draft
    }

    public class Mail
    {
        public int Id { get; set; }
        public string To { get; set; }
        /// <summary>
        /// MailService fills this with the MailFrom address, not a display name.
        /// </summary>
        public string FromName { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public DateTime MessageDate { get; set; }
        public MailStatus Status { get; set; }
    }

    public class Subscriber
    {
        public int Id { get; set; }
        /// <summary>
        /// SendSubscriber mails a copy to each address stored here.
        /// </summary>
        public string Email { get; set; }
    }

    public class FileModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }
        public string Category { get; set; }
        public long Size { get; set; }
        public DateTime Date { get; set; }
    }

    public class FileMeta
    {
        public string Category { get; set; }
    }

    public class Template
    {
        /// <summary>
        /// The theme's folder name; GetThemes fills only this, while GetTheme also fills FileName
        /// and Content from disk.
        /// </summary>
        public string Name { get; set; }
        public string FileName { get; set; }
        public string Content { get; set; }
    }

    public class Widget
    {
        /// <summary>
        /// For a file in widgets/, Name is the file name without its extension; for the layout,
        /// Name is the data-widget value, and TagName and ParentTagName come from the element.
        /// </summary>
        public string Name { get; set; }
        public string TagName { get; set; }
        public string ParentTagName { get; set; }
        public string Content { get; set; }
    }

    public class Layout
    {
        public IEnumerable<Widget> Widgets { get; set; }
    }

    public class ViewPost
    {
        public string Title { get; set; }
        public string TitleFirstLetter { get; set; }
        public string Name { get; set; }
        public string TitleLink { get; set; }
        public string FormattedDate { get; set; }
        public string PostId { get; set; }
        public string Type { get; set; }
        public int Comments { get; set; }
    }

    public class ViewPage
    {
        public string PageName { get; set; }
        public string TitleLink { get; set; }
        public string TitleFirstLetter { get; set; }
        public string FormattedDate { get; set; }
        public string PageId { get; set; }
        public string Type { get; set; }
    }

    public class ViewComment
    {
        public string Name { get; set; }
        public string NameFirstLetter { get; set; }
        public string FormattedDate { get; set; }
        public string CommentId { get; set; }
        public string PostId { get; set; }
        public string PostTitle { get; set; }
        public string Message { get; set; }
        public string Content { get; set; }
        public string Label { get; set; }
        public string TitleLink { get; set; }
    }

    public class ViewMessage
    {
        public string FromName { get; set; }
        public string Type { get; set; }
        public string Title { get; set; }
        public string FormattedDate { get; set; }
    }

    public class BlogEventArgs<T> : EventArgs
    {
        /// <summary>
        /// The entity the event is about, as saved.
        /// </summary>
        public T Value { get; set; }
    }
}
