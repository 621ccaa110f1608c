/*
 * Builds a System.Web.Optimization bundle from a JSON list of files kept in a plugin folder. It
 * registers the bundle in the global BundleTable and renders its combined content as an HTTP
 * response. GetScripts and GetStyles each build the bundle through InitBundle and hand it to
 * GetResponse, so every call rereads the list file.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Web;
using System.Web.Hosting;
using System.Web.Optimization;
using Newtonsoft.Json;

namespace WelraTro.Toolkit.Web
{
    public class PluginBundle
    {
        private static readonly string[] FixedBaseUrls = new[] { "/", "http://", "https://" };

        private readonly string _sourcePath;
        private readonly string _url;

        public PluginBundle(string sourcePath, string urlInsidePlugin)
        {
            _sourcePath = sourcePath;
            // For example sourcePath "/Plugins/Chart" and urlInsidePlugin "main" give
            // "~/Plugins/Chart/main_pluginbundle.js"; sourcePath needs a leading slash for this to
            // be app-relative.
            _url = "~" + _sourcePath + "/" + urlInsidePlugin + "_pluginbundle.js";
        }

        public HttpResponseMessage GetScripts(string scriptListFile)
        {
            return GetResponse(InitBundle(scriptListFile, false, MinificationType.Scripts), "text/javascript");
        }

        public HttpResponseMessage GetStyles(string scriptListFile)
        {
            return GetResponse(InitBundle(scriptListFile, false, MinificationType.Css), "text/css");
        }

        /// <param name="isNested">Store URLs in the list file as nested list.</param>
        /// <param name="scriptListFile">JSON file containing a list of all files which should be loaded</param>
        public Bundle InitBundle(string scriptListFile, bool isNested = false, MinificationType minificationType = default(MinificationType))
        {
            var bund = new Bundle(_url);

            var path = _sourcePath + "/" + scriptListFile;

            // A nested list such as [["a.js"],["b.js","c.js"]] is flattened in order to a.js,
            // b.js, c.js.
            var files = isNested
                ? ReadJson<string[][]>(path).SelectMany(s => s)
                : ReadJson<string[]>(path);

            foreach (var file in files)
            {
                string filePath;

                // Entries starting with "~" or "/" are taken as application paths, http and https
                // entries are skipped, and anything else is resolved inside the plugin folder.
                if (file.StartsWith("~"))
                {
                    filePath = VirtualPathUtility.ToAppRelative(file);
                }
                else if (FixedBaseUrls.Any(u => file.StartsWith(u)))
                {
                    if (!file.StartsWith("/"))
                    {
                        // External URLs cannot be read into a bundle.
                        continue;
                    }

                    filePath = VirtualPathUtility.ToAppRelative(file);
                }
                else
                {
                    filePath = "~" + _sourcePath + "/" + file;
                    // Only plugin-relative entries are checked here; a missing file fails the
                    // whole bundle, and the message names the list file.
                    if (!HostingEnvironment.VirtualPathProvider.FileExists(filePath))
                    {
                        throw new FileNotFoundException(filePath + " in Bundle " + scriptListFile, filePath);
                    }
                }

                bund.Include(filePath);
            }

            // With optimizations off, or with the default MinificationType value 0 that matches
            // neither member, files are concatenated without minification.
            if (BundleTable.EnableOptimizations)
            {
                if (minificationType == MinificationType.Css)
                {
                    bund.Transforms.Add(new CssMinify());
                }

                if (minificationType == MinificationType.Scripts)
                {
                    bund.Transforms.Add(new JsMinify());
                }
            }

            // Registered under _url, which is the same path for scripts and styles built by one
            // instance.
            BundleTable.Bundles.Add(bund);

            return bund;
        }

        internal HttpResponseMessage GetResponse(Bundle bundle, string mediaType)
        {
            // The context is built around an EmptyHttpContext stub, not the live request.
            var context = new BundleContext(new EmptyHttpContext(), BundleTable.Bundles, _url);

            var response = bundle.GenerateBundleResponse(context);

            return new HttpResponseMessage
            {
                Content = new StringContent(response.Content, Encoding.UTF8, mediaType)
            };
        }

        private static T ReadJson<T>(string virtualPath)
        {
            // The list file is opened through the virtual path provider, so _sourcePath + "/" +
            // name is treated as a virtual path.
            using (var f = new StreamReader(HostingEnvironment.VirtualPathProvider.GetFile(virtualPath).Open()))
            {
                var text = f.ReadToEnd();

                return JsonConvert.DeserializeObject<T>(text);
            }
        }

        public enum MinificationType
        {
            Css = 1,
            Scripts = 2
        }

        private class EmptyHttpContext : HttpContextBase
        {
        }
    }
}
