/*
 * Runs the admin against FacebookGraphStub on a free loopback port, with page posting switched on.
 * The stub gives a page token only for the user token it was made with, and it records each feed
 * post. The tests check two things: published posts reach the feed with their blog link, and a
 * post that the page refuses is not kept.
 */
namespace Admin.Tests;

public class FacebookTests : BlogTest
{
    /// <summary>
    /// The stub's page id and user token must equal the FacebookPageId and FacebookUserAccessToken
    /// values set below.
    /// </summary>
    readonly FacebookGraphStub _Graph = new FacebookGraphStub(FreePort(), "1234", "user-token");

    public FacebookTests()
    {
        // These are set after the base constructor has already built Admin.
        Configuration["Enable_Facebook_Page"] = true;
        Configuration["FacebookGraphUrl"] = _Graph.Url;
        Configuration["FacebookPageId"] = "1234";
        Configuration["FacebookUserAccessToken"] = "user-token";
        Configuration["BlogAddress"] = "http://blog.test/";
    }

    public override void Dispose()
    {
        // The stub stops listening before the base class deletes the root.
        _Graph.Dispose();
        base.Dispose();
    }

    [Fact]
    public void PublishPostReachesThePage()
    {
        Admin.PublishPost("News", "Opening", "<p>Open</p>", "Ann").Wait();
        Admin.PublishPost("Events", "Party", "<p>Come</p>", "Ann").Wait();

        // Each feed entry is the title as message, with a link built from BlogAddress, the label,
        // the title and the post id, joined by slashes.
        Assert.Equal(new[] { ("Opening", "http://blog.test/News/Opening/" + PostId("Opening")), ("Party", "http://blog.test/Events/Party/" + PostId("Party")) }, _Graph.Feed);
    }

    [Fact]
    public void PublishPostThatThePageRefusesIsTakenBack()
    {
        // The stub answers an unknown user token with 400, and the test expects the post to fail
        // and leave nothing stored.
        Configuration["FacebookUserAccessToken"] = "other-token";

        Assert.True(Admin.PublishPost("News", "Opening", "<p>Open</p>", "Ann").IsFaulted);
        Assert.Equal(0, Admin.TotalPost);
        Assert.Empty(_Graph.Feed);
    }
}
