// Stand-in for Microsoft.AspNet.Web.Optimization's Bundle: concatenates the included virtual files and applies its transforms.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Hosting;

namespace System.Web.Optimization
{
    public class Bundle
    {
        private readonly List<string> _paths = new List<string>();

        public Bundle(string virtualPath)
        {
            Path = virtualPath;
        }

        public string Path { get; }

        public IList<IBundleTransform> Transforms { get; } = new List<IBundleTransform>();

        public Bundle Include(params string[] virtualPaths)
        {
            // Paths are kept exactly as given here, whereas the real Bundle.Include also expands
            // wildcards such as * and {version}.
            _paths.AddRange(virtualPaths);
            return this;
        }

        public BundleResponse GenerateBundleResponse(BundleContext context)
        {
            var response = new BundleResponse { Content = string.Join(Environment.NewLine, _paths.Select(ReadFile)) };
            foreach (var transform in Transforms)
            {
                transform.Process(context, response);
            }
            return response;
        }

        private static string ReadFile(string virtualPath)
        {
            using (var reader = new StreamReader(HostingEnvironment.VirtualPathProvider.GetFile(virtualPath).Open()))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
