/*
 * Sends mail over SMTP and records messages in the store. Send mails first and records the message
 * as Sent only if that succeeds. Save records a Draft without sending. SendSubscriber mails every
 * subscriber and records nothing. EmailService turns a status into its name and back.
 */
using LordetixTechnologies.BloggerDotCore.Interface;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;

namespace LordetixTechnologies.BloggerDotCore.Service
{
    /// <summary>
    /// Messages: sent over SMTP (SmtpHost, SmtpPort, MailFrom) and kept in the store as Sent, or kept as Draft.
    /// </summary>
    public class MailService
    {
        readonly IConfiguration _Configuration;
        readonly BlogContext _Context;

        public MailService(IConfiguration configuration)
        {
            _Configuration = configuration;
            _Context = new BlogContext(configuration);
        }

        /// <summary>
        /// Read from the settings on each use; it serves as both the sender address and the stored
        /// FromName.
        /// </summary>
        string MailFrom => _Configuration["MailFrom"].ToString();

        public Task Save(string to, string subject, string body) => Keep(to, subject, body, MailStatus.Draft);

        public Task Send(string to, string subject, string message)
        {
            SendMail(to, subject, message);

            return Keep(to, subject, message, MailStatus.Sent);
        }

        public Task SendSubscriber(string subject, string message)
        {
            // ToList reads all addresses before the first send; an SMTP failure ends the loop, so
            // later subscribers are not mailed.
            foreach (var subscriber in _Context.Subscribers.AsNoTracking().ToList())
            {
                SendMail(subscriber.Email, subject, message);
            }

            return Task.CompletedTask;
        }

        IQueryable<Mail> Mails(MailStatus status) => _Context.Mails.AsNoTracking().Where(x => x.Status == status);

        public Task<IEnumerable<Mail>> Get(MailStatus status) => Task.FromResult<IEnumerable<Mail>>(Mails(status));

        /// <summary>
        /// Keeps mails of that status whose MessageDate falls on the same calendar day as date.
        /// </summary>
        public Task<IEnumerable<Mail>> Search(DateTime date, MailStatus status) => Task.FromResult<IEnumerable<Mail>>(Mails(status).Where(x => x.MessageDate.Date == date.Date));

        /// <summary>
        /// The mail at that position of the newest-first list of that status.
        /// </summary>
        public Task<Mail> Read(int index, MailStatus status) => Task.FromResult(Mails(status).OrderByDescending(x => x.MessageDate).ElementAtOrDefault(index));

        void SendMail(string to, string subject, string body)
        {
            // int.Parse throws FormatException when SmtpPort is not a whole number; the client and
            // the message are both disposed after the synchronous send.
            using (var client = new SmtpClient(_Configuration["SmtpHost"].ToString(), int.Parse(_Configuration["SmtpPort"].ToString())))
            using (var mail = new MailMessage(MailFrom, to, subject, body) { IsBodyHtml = true })
            {
                client.Send(mail);
            }
        }

        Task Keep(string to, string subject, string body, MailStatus status)
        {
            // MessageDate is local time, which Read's newest-first order and Search's day match
            // rely on.
            _Context.Mails.Add(new Mail { To = to, FromName = MailFrom, Subject = subject, Body = body, MessageDate = DateTime.Now, Status = status });
            _Context.SaveChanges();

            return Task.CompletedTask;
        }
    }

    public static class EmailService
    {
        public static string GetMailStatus(MailStatus status) => status.ToString();

        /// <summary>
        /// Reads a status back from its name, in any case.
        /// </summary>
        public static MailStatus GetMailStatus(string status)
        {
            // Matching against the names keeps numeric text out. "draft" gives Draft, while "1",
            // which Enum.Parse alone would read as Draft, throws ArgumentException.
            var name = Enum.GetNames<MailStatus>().FirstOrDefault(x => x.Equals(status, StringComparison.OrdinalIgnoreCase));

            return name != null ? Enum.Parse<MailStatus>(name) : throw new ArgumentException($"'{status}' is no mail status.", nameof(status));
        }
    }
}
