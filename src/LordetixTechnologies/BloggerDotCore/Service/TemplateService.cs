using LordetixTechnologies.BloggerDotCore.Interface;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace LordetixTechnologies.BloggerDotCore.Service
{
    public class TemplateService
    {
        public TemplateService(IConfiguration configuration)
        {
        }

        public Task Add(string zipFile) => throw new NotImplementedException();

        public Task AddOperation(Stream zipFileStream, string fileName) => throw new NotImplementedException();

        public Task<IEnumerable<Template>> GetThemes() => throw new NotImplementedException();

        public Task<Template> GetTheme(string themeName, string fileName) => throw new NotImplementedException();

        public Task<Template> Get(string fileName) => throw new NotImplementedException();

        public Task UpdateTemplate(string fileName, string content) => throw new NotImplementedException();

        public Task UpdateTheme(string fileName, string themeName, string content) => throw new NotImplementedException();

        public Task Delete(string name) => throw new NotImplementedException();

        public Task Apply(string name) => throw new NotImplementedException();
    }
}
