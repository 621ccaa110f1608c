// Stand-in for Microsoft.AspNet.Web.Optimization's IBundleTransform, CssMinify and JsMinify (comment and whitespace stripping).
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Web.Optimization
{
    public interface IBundleTransform
    {
        void Process(BundleContext context, BundleResponse response);
    }

    public class CssMinify : IBundleTransform
    {
        public void Process(BundleContext context, BundleResponse response)
        {
            var css = Regex.Replace(response.Content, @"/\*.*?\*/", "", RegexOptions.Singleline);
            css = Regex.Replace(css, @"\s+", " ");
            response.Content = Regex.Replace(css, @"\s*([{};:,])\s*", "$1").Trim();
        }
    }

    /// <summary>
    /// This only trims lines and drops blank ones, unlike the library's JsMinify, which compacts
    /// the code itself.
    /// </summary>
    public class JsMinify : IBundleTransform
    {
        public void Process(BundleContext context, BundleResponse response)
        {
            var lines = response.Content.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0);
            response.Content = string.Join("\n", lines);
        }
    }
}
