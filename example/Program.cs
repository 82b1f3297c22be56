using Admin;
using LordetixTechnologies.BloggerDotCore;
using Microsoft.Extensions.Hosting.Internal;

// A blog's admin back end over a new SQLite file in a temporary content root, as a web host would hand them in.
var root = Directory.CreateTempSubdirectory("blog").FullName;
var configuration = new Configuration(new HostingEnvironment { ContentRootPath = root })
{
    ["MaxCount"] = 20,
    ["ConnectionString"] = $"Data Source={Path.Combine(root, "blog.db")}",
    ["Enable_Facebook_Page"] = false
};
IAdmin admin = new AdminTask(configuration);

await admin.PublishPost("News", "Hello, world", "<p>The blog is open.</p>", "Admin");
await admin.PublishPost("News", "Opening hours", "<p>Every day but Sunday.</p>", "Admin");
await admin.SavePost("Drafts", "Next week", "<p>Not written yet.</p>", "Admin");

foreach (var post in await admin.GetAllPost())
{
    Console.WriteLine($"{post.Type}: {post.Title} [{post.Name}] {post.FormattedDate}");
}
Console.WriteLine($"Posts: {admin.TotalPost}, drafts: {admin.TotalPostDraft}, published: {admin.TotalPublishPost}");

Directory.Delete(root, true);
