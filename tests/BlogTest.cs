/*
 * Base for the admin tests. Each test instance gets a new temporary content root, a Configuration
 * that points SQLite at a file inside that root, and an AdminTask built over that configuration.
 * Dispose deletes the whole root. Derived tests change Configuration entries after Admin has been
 * built, such as MaxCount, the Facebook settings and the SMTP settings.
 */
using LordetixTechnologies.BloggerDotCore;
using Microsoft.Extensions.Hosting.Internal;
using System.Net;
using System.Net.Sockets;

namespace Admin.Tests;

/// <summary>
/// An AdminTask over a new SQLite file in a temporary content root.
/// </summary>
public abstract class BlogTest : IDisposable
{
    protected readonly string Root = Directory.CreateTempSubdirectory("blog").FullName;
    protected readonly Configuration Configuration;
    protected readonly AdminTask Admin;

    protected BlogTest()
    {
        Configuration = new Configuration(new HostingEnvironment { ContentRootPath = Root })
        {
            ["MaxCount"] = 10,
            ["ConnectionString"] = $"Data Source={Path.Combine(Root, "blog.db")}",
            ["Enable_Facebook_Page"] = false
        };
        Admin = new AdminTask(Configuration);
    }

    protected static int FreePort()
    {
        // Port 0 lets the operating system pick a free port. The port is released before it is
        // returned, so the caller binds it again afterwards.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>
    /// Single throws unless the name search gives exactly one post, so titles used with this helper
    /// must not overlap.
    /// </summary>
    protected string PostId(string title) => Admin.GetPostByName(title).Result.Single().PostId;

    protected string PageId(string name) => Admin.GetPageByName(name).Result.Single().PageId;

    public virtual void Dispose() => Directory.Delete(Root, true);
}
