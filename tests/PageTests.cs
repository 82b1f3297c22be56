/*
 * Tests pages through AdminTask: writing and updating pages, totals and lists under MaxCount, and
 * searching by title and by day. It also covers deleting and unpublishing, each of which returns
 * the pages that are listed afterwards.
 */
namespace Admin.Tests;

public class PageTests : BlogTest
{
    [Fact]
    public void PageAuthoring()
    {
        Admin.PublishPage("About", "<p>Us</p>").Wait();
        Admin.SavePage("Contact", "<p>Soon</p>").Wait();

        var page = Admin.GetPage(PageId("About")).Result;
        Assert.Equal(("About", "<p>Us</p>", false), (page.Title, page.Content, page.IsDraft));
        Assert.True(Admin.GetPage(PageId("Contact")).Result.IsDraft);

        // Title, content and draft state are all replaced in one call.
        Admin.UpdatePage(page.PageId, "Team", "<p>We</p>", true).Wait();
        page = Admin.GetPage(page.PageId).Result;
        Assert.Equal(("Team", "<p>We</p>", true), (page.Title, page.Content, page.IsDraft));
    }

    [Fact]
    public void PageListsAndCounts()
    {
        Admin.PublishPage("About", "<p>Us</p>").Wait();
        Admin.PublishPage("Rules", "<p>Be kind</p>").Wait();
        Admin.SavePage("Contact", "<p>Soon</p>").Wait();

        // The three totals are all pages, drafts and published pages: 3, 1 and 2.
        Assert.Equal((3, 1, 2), (Admin.TotalPage, Admin.TotalPageDraft, Admin.TotalPublishPage));
        Assert.Equal(3, Admin.GetAllPage().Result.Count());
        Configuration["MaxCount"] = 2;
        // Newest first: Contact was saved last, then Rules, and MaxCount 2 cuts off About.
        Assert.Equal(new[] { "Contact", "Rules" }, Admin.GetAllPage().Result.Select(x => x.PageName));
        // Sorted first, so only which pages are published is checked, not their order.
        Assert.Equal(new[] { "About", "Rules" }, Admin.GetPublishPage().Result.Select(x => x.PageName).Order());
        // A draft page reports its Type as "Draft".
        Assert.Equal("Draft", Admin.GetUnPublishPage().Result.Single().Type);
    }

    [Fact]
    public void PageSearch()
    {
        Admin.PublishPage("About Us", "<p>Us</p>").Wait();
        Admin.SavePage("Contact", "<p>Soon</p>").Wait();

        // The search is case-insensitive and matches part of the title.
        Assert.Equal("About Us", Admin.GetPageByName("about").Result.Single().PageName);
        Assert.Equal(2, Admin.GetPageByDate(DateTime.Today.ToString("yyyy-MM-dd")).Result.Count());
        Assert.Empty(Admin.GetPageByDate(DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd")).Result);
    }

    [Fact]
    public void PageManagement()
    {
        Admin.AddMedia(new MemoryStream(new byte[] { 1 }), "map.png", 1).Wait();
        Admin.PublishPage("One", "<img src=\"/map.png\">").Wait();
        Admin.PublishPage("Two", "<p>Two</p>").Wait();
        Admin.PublishPage("Three", "<p>Three</p>").Wait();
        Admin.PublishPage("Four", "<p>Four</p>").Wait();

        // Deleting page One also removes map.png, which its content refers to as /map.png, from
        // the list and from disk; the three other pages are returned.
        Assert.Equal(3, Admin.DeletePage(PageId("One")).Result.Count());
        Assert.Empty(Admin.GetFiles().Result);
        Assert.False(File.Exists(Path.Combine(Root, "wwwroot", "map.png")));
        Assert.Equal(2, Admin.DeletePage(new[] { PageId("Two") }).Result.Count());

        // The result holds every remaining page with its state: Three is now a draft and Four is
        // still published.
        Assert.Equal(new[] { ("Four", "Publish"), ("Three", "Draft") }, Admin.UnPublishPage(PageId("Three")).Result.OrderBy(x => x.PageName).Select(x => (x.PageName, x.Type)));
        Assert.Equal(new[] { "Draft", "Draft" }, Admin.UnPublishPage(new[] { PageId("Four") }).Result.Select(x => x.Type));
    }
}
