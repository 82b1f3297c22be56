/*
 * Tests mail against a real SMTP receiver. Each instance starts aiosmtpd through python3 on a free
 * loopback port, and the server writes each mail it receives into a maildir inside the temporary
 * root. The constructor waits until the port accepts connections, then points the SMTP settings at
 * it. Received reads the delivered mails, and Dispose stops the server before the root is deleted.
 * The tests cover drafts, sending to an address and to subscribers, reading by index, searching by
 * day and type, and refusing an unknown type.
 */
using LordetixTechnologies.BloggerDotCore;
using System.Diagnostics;
using System.Net.Sockets;

namespace Admin.Tests;

/// <summary>
/// Each test runs against Debian's aiosmtpd on a free port, which keeps what it gets in a maildir.
/// </summary>
public class MailTests : BlogTest
{
    readonly Process _Server;
    readonly string _MailDir;

    public MailTests()
    {
        var port = FreePort();
        _MailDir = Path.Combine(Root, "maildir");
        // -n skips aiosmtpd's setuid step, -l sets the listening address, and -c picks the Mailbox
        // handler, which stores each message in the given maildir.
        _Server = Process.Start("/usr/bin/python3", $"-m aiosmtpd -n -l 127.0.0.1:{port} -c aiosmtpd.handlers.Mailbox {_MailDir}");
        // Polls every 50 ms until the port answers; if the process exits first, the test fails
        // instead of waiting on.
        while (!Connects(port))
        {
            Assert.False(_Server.HasExited, "aiosmtpd did not start");
            Thread.Sleep(50);
        }
        // Set after Admin was built, like the other settings that the tests change.
        Configuration["SmtpHost"] = "127.0.0.1";
        Configuration["SmtpPort"] = port;
        Configuration["MailFrom"] = "admin@blog.test";
    }

    static bool Connects(int port)
    {
        try
        {
            // A connection that opens is proof enough; it is closed straight away.
            using var client = new TcpClient("127.0.0.1", port);
            return true;
        }
        catch (SocketException)
        {
            return false;
        }
    }

    /// <summary>
    /// In a maildir each delivered message is one file under new/.
    /// </summary>
    string[] Received() => Directory.GetFiles(Path.Combine(_MailDir, "new")).Select(File.ReadAllText).ToArray();

    public override void Dispose()
    {
        // Stopped first, so the server no longer writes into the directory that base.Dispose
        // deletes.
        _Server.Kill();
        _Server.WaitForExit();
        base.Dispose();
    }

    [Fact]
    public void SaveMessage()
    {
        Admin.SaveMessage("reader@blog.test", "Sooner", "<p>Draft</p>").Wait();
        Admin.SaveMessage("reader@blog.test", "Later", "<p>Draft</p>").Wait();

        // With MaxCount 1, only the newer draft, "Later", is listed.
        Configuration["MaxCount"] = 1;
        Assert.Equal("Later", Admin.GetMessageByMailType("draft").Result.Single().Title);
        // Saving only stores drafts, so nothing is marked Sent and nothing reaches the server.
        Assert.Empty(Admin.GetMessage(MailStatus.Sent).Result);
        Assert.Empty(Received());
    }

    [Fact]
    public void SendMessage()
    {
        // The subscribers are written straight into the store through a BlogContext of the test's
        // own.
        using (var context = new BlogContext(Configuration))
        {
            context.Subscribers.AddRange(new Subscriber { Email = "one@blog.test" }, new Subscriber { Email = "two@blog.test" });
            context.SaveChanges();
        }

        // With true, the two subscribers get the mail as well, so three deliveries arrive.
        Admin.SendMessage("reader@blog.test", "News", "<p>Hello</p>", true).Wait();

        var received = Received();
        Assert.Equal(3, received.Length);
        foreach (var to in new[] { "reader@blog.test", "one@blog.test", "two@blog.test" })
        {
            // The Mailbox handler adds an X-RcptTo header that names the recipient. Each address
            // must have a mail with this subject and an HTML body.
            Assert.Contains(received, x => x.Contains($"X-RcptTo: {to}") && x.Contains("Subject: News") && x.Contains("text/html"));
        }
        var sent = Admin.GetMessage(MailStatus.Sent).Result.Single();
        // FromName is the MailFrom setting, and Type is the status name "Sent".
        Assert.Equal(("admin@blog.test", "News", "Sent"), (sent.FromName, sent.Title, sent.Type));
    }

    [Fact]
    public void ReadMessage()
    {
        Admin.SaveMessage("one@blog.test", "First", "<p>1</p>").Wait();
        Admin.SaveMessage("two@blog.test", "Second", "<p>2</p>").Wait();

        // Index 0 is the newest draft. The status can also be given as text in any case, as
        // "DRAFT" below shows.
        var mail = Admin.GetMessage(MailStatus.Draft, 0).Result;
        Assert.Equal(("two@blog.test", "Second", "<p>2</p>"), (mail.To, mail.Subject, mail.Body));
        mail = Admin.GetMessage("DRAFT", 1).Result;
        Assert.Equal(("one@blog.test", "First", "<p>1</p>"), (mail.To, mail.Subject, mail.Body));
    }

    [Fact]
    public void SearchMessageByDate()
    {
        Admin.SaveMessage("one@blog.test", "Draft", "<p>1</p>").Wait();
        Admin.SendMessage("two@blog.test", "Sent", "<p>2</p>", false).Wait();

        Assert.Equal("Sent", Admin.SearchMessageByDate(DateTime.Today.ToString("yyyy-MM-dd"), "sent").Result.Single().Title);
        // Both messages were made today, so searching yesterday finds nothing.
        Assert.Empty(Admin.SearchMessageByDate(DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"), "sent").Result);
    }

    [Fact]
    public void MailTypeThatIsNoStatusIsRefused()
    {
        // The exception must surface as ArgumentException itself through .Result, so it is thrown
        // before any task is returned.
        Assert.Throws<ArgumentException>(() => Admin.GetMessageByMailType("spam").Result);
    }
}
