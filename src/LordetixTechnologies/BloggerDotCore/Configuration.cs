using LordetixTechnologies.BloggerDotCore.Interface;
using Microsoft.Extensions.Hosting;
using System.Collections.Generic;

namespace LordetixTechnologies.BloggerDotCore
{
    /// <summary>
    /// The blog's settings, filled by its caller, and the host's environment.
    /// </summary>
    public class Configuration : Dictionary<string, object>, IConfiguration
    {
        public IHostEnvironment HostEnvironment { get; }

        public Configuration(IHostEnvironment hostEnvironment)
        {
            HostEnvironment = hostEnvironment;
        }
    }
}
