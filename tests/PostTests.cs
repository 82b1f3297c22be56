/*
 * Tests posts through AdminTask. It covers writing and updating with a label and an author, totals
 * and per-post comment counts under MaxCount, and search. Deletion is checked to take along the
 * media and comments that only that post used, and unpublishing and relabelling are checked too.
 * Finally, a post changed directly in SQLite must drop out of the full list but still be counted.
 */
using Microsoft.Data.Sqlite;

namespace Admin.Tests;

public class PostTests : BlogTest
{
    [Fact]
    public void PostAuthoring()
    {
        Admin.PublishPost("News", "Opening", "<p>Open</p>", "Ann").Wait();
        Admin.SavePost("Notes", "Later", "<p>Soon</p>", "Bob").Wait();

        var post = Admin.GetPost(PostId("Opening")).Result;
        // On the result, Name is the label and the post's own fields sit under Post.
        Assert.Equal(("News", "<p>Open</p>", "Ann", false), (post.Name, post.Post.Content, post.Post.Author, post.Post.IsDraft));
        Assert.True(Admin.GetPost(PostId("Later")).Result.Post.IsDraft);

        Admin.UpdatePost(post.Post.PostId, "Events", "Closing", "<p>Shut</p>", "Cy", true).Wait();
        post = Admin.GetPost(post.Post.PostId).Result;
        Assert.Equal(("Events", "Closing", "<p>Shut</p>", "Cy", true), (post.Name, post.Post.Title, post.Post.Content, post.Post.Author, post.Post.IsDraft));
    }

    [Fact]
    public void PostListsAndCounts()
    {
        // Set before the posts are added, so every list below holds at most two.
        Configuration["MaxCount"] = 2;
        foreach (var title in new[] { "One", "Two", "Three" })
        {
            Admin.PublishPost("News", title, "<p>Text</p>", "Ann").Wait();
        }
        Admin.SavePost("News", "Draft", "<p>Text</p>", "Ann").Wait();
        Admin.AddComment(PostId("One"), "Reader", "Nice").Wait();
        Admin.AddComment(PostId("One"), "Other", "Fine").Wait();

        Assert.Equal((4, 1, 3), (Admin.TotalPost, Admin.TotalPostDraft, Admin.TotalPublishPost));
        // With MaxCount 2, One comes back with its two comments and Two with none.
        Assert.Equal(new[] { ("One", 2), ("Two", 0) }, Admin.GetAllPost().Result.Select(x => (x.Title, x.Comments)));
        Assert.Equal(new[] { "One", "Two" }, Admin.GetPublishPost().Result.Select(x => x.Title));
        Assert.Equal("Draft", Admin.GetUnPublishPost().Result.Single().Type);
    }

    [Fact]
    public void PostStampedOutsidePostServiceDropsOutOfAllPosts()
    {
        Admin.PublishPost("News", "Kept", "<p>Text</p>", "Ann").Wait();
        Admin.PublishPost("News", "Changed", "<p>Text</p>", "Ann").Wait();
        // A second AdminTask over the same configuration sees both posts, so they are read from
        // the SQLite file.
        Assert.Equal(2, new AdminTask(Configuration).GetAllPost().Result.Count());

        using (var connection = new SqliteConnection(Configuration["ConnectionString"].ToString()))
        {
            connection.Open();
            // Content is changed straight in SQLite, bypassing the admin; the test expects this
            // post to be left out of GetAllPost but still counted in TotalPost.
            new SqliteCommand("UPDATE Posts SET Content = '<p>Forged</p>' WHERE Title = 'Changed'", connection).ExecuteNonQuery();
        }

        Assert.Equal("Kept", Admin.GetAllPost().Result.Single().Title);
        Assert.Equal(2, Admin.TotalPost);
    }

    [Fact]
    public void PostSearch()
    {
        Admin.PublishPost("News", "Summer Fair", "<p>Text</p>", "Ann").Wait();
        Admin.SavePost("News", "Winter", "<p>Text</p>", "Ann").Wait();

        Assert.Equal("Summer Fair", Admin.GetPostByName("fAIR").Result.Single().Title);
        Assert.Equal(2, Admin.GetPostByDate(DateTime.Today.ToString("yyyy-MM-dd")).Result.Count());
        Assert.Empty(Admin.GetPostByDate(DateTime.Today.AddDays(1).ToString("yyyy-MM-dd")).Result);
    }

    [Fact]
    public void PostManagement()
    {
        Admin.AddMedia(new MemoryStream(new byte[] { 1 }), "a.png", 1).Wait();
        Admin.AddMedia(new MemoryStream(new byte[] { 2 }), "b.png", 1).Wait();
        Admin.AddMedia(new MemoryStream(new byte[] { 3 }), "logo.png", 1).Wait();
        // Post One refers to /a.png on this site and to logo.png only on another host.
        Admin.PublishPost("News", "One", "<img src=\"/a.png\"><img src=\"https://cdn.test/logo.png\">", "Ann").Wait();
        Admin.PublishPost("News", "Two", "<a href=\"/b.png\">b</a>", "Ann").Wait();
        Admin.PublishPost("News", "Three", "<img src=\"/b.png\">", "Ann").Wait();
        Admin.PublishPost("News", "Four", "<p>Text</p>", "Ann").Wait();
        Admin.AddComment(PostId("One"), "Reader", "Nice").Wait();

        // Deleting One removes a.png, which only One used, and One's comment. logo.png stays
        // because One's link to it points at another host.
        Assert.Equal(new[] { "Two", "Three", "Four" }, Admin.DeletePost(PostId("One")).Result.Select(x => x.Title));
        Assert.False(File.Exists(Path.Combine(Root, "wwwroot", "a.png")));
        Assert.Empty(Admin.GetComments().Result);
        // b.png stays after Two is deleted because Three still uses it.
        Assert.Equal(new[] { "Three", "Four" }, Admin.DeletePost(new[] { PostId("Two") }).Result.Select(x => x.Title));
        Assert.Equal(new[] { "b.png", "logo.png" }, Admin.GetFiles().Result.Select(x => x.Name).Order());
        Assert.Equal(2, Admin.TotalPost);

        // The remaining posts come back: Three is now a draft and Four is still published.
        Assert.Equal(new[] { "Draft", "Publish" }, Admin.UnPublishPost(PostId("Three")).Result.Select(x => x.Type));
        Assert.Equal(new[] { "Draft", "Draft" }, Admin.UnPublishPost(new[] { PostId("Four") }).Result.Select(x => x.Type));
        // Only Three's label changes, to Events; Four keeps News.
        Assert.Equal(new[] { "Events", "News" }, Admin.ApplyLabel(PostId("Three"), "Events").Result.Select(x => x.Name));
        Assert.Equal(new[] { "Notes", "Notes" }, Admin.ApplyLabel(new[] { PostId("Three"), PostId("Four") }, "Notes").Result.Select(x => x.Name));
        // Relabelled and unpublished posts are all still listed.
        Assert.Equal(2, Admin.GetAllPost().Result.Count());
    }
}
