using LordetixTechnologies.BloggerDotCore.Interface;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LordetixTechnologies.BloggerDotCore.Service
{
    public class MailService
    {
        public MailService(IConfiguration configuration)
        {
        }

        public Task Save(string to, string subject, string body) => throw new NotImplementedException();

        public Task Send(string to, string subject, string message) => throw new NotImplementedException();

        public Task SendSubscriber(string subject, string message) => throw new NotImplementedException();

        public Task<IEnumerable<Mail>> Get(MailStatus status) => throw new NotImplementedException();

        public Task<IEnumerable<Mail>> Search(DateTime date, MailStatus status) => throw new NotImplementedException();

        public Task<Mail> Read(int index, MailStatus status) => throw new NotImplementedException();
    }

    public static class EmailService
    {
        public static string GetMailStatus(MailStatus status) => throw new NotImplementedException();

        public static MailStatus GetMailStatus(string status) => throw new NotImplementedException();
    }
}
