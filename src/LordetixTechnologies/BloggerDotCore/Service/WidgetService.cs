using LordetixTechnologies.BloggerDotCore.Interface;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LordetixTechnologies.BloggerDotCore.Service
{
    public class WidgetService : IWidgetService
    {
        public WidgetService(IConfiguration configuration)
        {
        }

        public Task<IEnumerable<Widget>> GetWidgets() => throw new NotImplementedException();

        public Task<Layout> GetLayoutWidgets() => throw new NotImplementedException();

        public Task AddWidget(string parentTagName, string tagName, string widgetName) => throw new NotImplementedException();

        public Task RemoveWidget(string parentTagName, int widgetIndex) => throw new NotImplementedException();
    }
}
