// Stand-in for Microsoft.AspNet.Web.Optimization's BundleTable, BundleCollection, BundleContext and BundleResponse.
using System.Collections.ObjectModel;

namespace System.Web.Optimization
{
    public static class BundleTable
    {
        public static BundleCollection Bundles { get; } = new BundleCollection();

        public static bool EnableOptimizations { get; set; }
    }

    /// <summary>
    /// Only the Collection&lt;Bundle&gt; members exist here; the library's BundleCollection adds
    /// bundle lookup by virtual path and ignore lists.
    /// </summary>
    public class BundleCollection : Collection<Bundle>
    {
    }

    public class BundleContext
    {
        public BundleContext(HttpContextBase context, BundleCollection collection, string bundleVirtualPath)
        {
            HttpContext = context;
            BundleCollection = collection;
            BundleVirtualPath = bundleVirtualPath;
        }

        public HttpContextBase HttpContext { get; }

        public BundleCollection BundleCollection { get; }

        public string BundleVirtualPath { get; }
    }

    public class BundleResponse
    {
        public string Content { get; set; }
    }
}
