/*
 * Tests comments and media through AdminTask. The comment test covers adding comments, listing
 * them under MaxCount, searching by day and deleting. The media test checks that files land in
 * wwwroot under their file name only and that AddMediaFileName gives a random name that keeps the
 * extension. It also covers lookups by name, category and day, and checks that deleting removes
 * both the file and its row.
 */
using LordetixTechnologies.BloggerDotCore;

namespace Admin.Tests;

public class CommentAndMediaTests : BlogTest
{
    [Fact]
    public void Comments()
    {
        Admin.PublishPost("News", "Opening", "<p>The post's own text</p>", "Ann").Wait();
        var postId = PostId("Opening");

        var comment = Admin.AddComment(postId, "Reader", "Nice <b>post</b>").Result.Single();
        // A comment carries its post's label ("News") as Label and the post's title.
        Assert.Equal(("Reader", "News", "Opening"), (comment.Name, comment.Label, comment.PostTitle));
        Admin.AddComment(postId, "Other", "Fine").Wait();
        Assert.Equal(2, Admin.GetComments().Result.Count());
        // MaxCount is changed after both comments were added, and the next list holds only
        // "Other", the newer of the two.
        Configuration["MaxCount"] = 1;
        Assert.Equal("Other", Admin.GetComments().Result.Single().Name);

        // The day is passed as text in yyyy-MM-dd form.
        var found = Admin.GetCommentByDate(DateTime.Today.ToString("yyyy-MM-dd")).Result.Single(x => x.Name == "Reader");
        // The message comes back exactly as given, with its tags.
        Assert.Equal("Nice <b>post</b>", found.Message);
        Assert.Empty(Admin.GetCommentByDate(DateTime.Today.AddDays(1).ToString("yyyy-MM-dd")).Result);

        // The result is the comments left after the delete.
        Assert.Equal("Other", Admin.DeleteComment(new[] { postId }, new[] { comment.CommentId }).Result.Single().Name);
    }

    [Fact]
    public void Media()
    {
        var webRoot = Path.Combine(Root, "wwwroot");
        // Given meta, the category is "images"; without meta, it would be taken from the
        // extension.
        Admin.AddMedia(new MemoryStream(new byte[] { 1, 2 }), "photo.jpg", 2, new FileMeta { Category = "images" }).Wait();
        // A full path is cut to its file name, so the file goes to wwwroot/scan.png and not beside
        // the root.
        Admin.AddMedia(new MemoryStream(new byte[] { 4 }), Path.Combine(Root, "scan.png"), 1).Wait();
        Assert.False(File.Exists(Path.Combine(Root, "scan.png")));
        // Removed at once, so the counts below see only photo.jpg and the report.
        Admin.DeleteMedia("/scan.png").Wait();
        var name = Admin.AddMediaFileName(new MemoryStream(new byte[] { 3 }), "report.pdf", 1).Result;

        Assert.Equal(new byte[] { 1, 2 }, File.ReadAllBytes(Path.Combine(webRoot, "photo.jpg")));
        // The name is random but keeps the ".pdf" extension.
        Assert.True(name != "report.pdf" && name.EndsWith(".pdf") && File.Exists(Path.Combine(webRoot, name)));
        Assert.Equal(2, Admin.GetFiles().Result.Count());
        Assert.Equal("photo.jpg", Admin.GetFileByName("photo", "images").Result.Single().Name);
        Assert.Empty(Admin.GetFileByName("photo", "pdf").Result);
        // The report has no meta, so its category is "pdf", taken from its extension.
        Assert.Equal(name, Admin.GetFileByCategory("pdf").Result.Single().Name);
        // Both remaining files were added today.
        Assert.Equal(2, Admin.GetFileByDate(DateTime.Today.ToString("yyyy-MM-dd")).Result.Count());
        Assert.Empty(Admin.GetFileByDate(DateTime.Today.AddDays(1).ToString("yyyy-MM-dd")).Result);

        Admin.DeleteMedia("/photo.jpg").Wait();
        Assert.False(File.Exists(Path.Combine(webRoot, "photo.jpg")));
        Admin.DeleteMedia(new[] { "/" + name }).Wait();
        Assert.Empty(Admin.GetFiles().Result);
        // Both rows and both files are gone, so wwwroot is empty.
        Assert.Empty(Directory.GetFiles(webRoot));
    }
}
