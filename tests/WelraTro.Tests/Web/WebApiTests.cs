/*
 * Sends requests through an in-memory Web API pipeline to two ItemsController classes with the
 * same name in different namespaces. It checks that each controller is selected by its route and
 * keeps its own JSON settings. It also checks that the anti-forgery filter answers 403 to a
 * missing or made-up token.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using WelraTro.Toolkit.Web;
using WelraTro.Toolkit.Web.Http;
using Xunit;

namespace WelraTro.Tests.Web.Alpha.Controllers
{
    public enum State { Off, On }

    /// <summary>
    /// Property names become camelCase while dictionary keys such as "KeyOne" keep their case, and
    /// the enum is written as its name.
    /// </summary>
    [CamelCaseExceptDictionaryKeysResolverConfig]
    public class ItemsController : ApiController
    {
        [HttpGet, Route("api/alpha/items")]
        public object Get() => new { ItemName = "a", Map = new Dictionary<string, int> { ["KeyOne"] = 1 }, State = State.On };

        /// <summary>
        /// The action requires a valid anti-forgery token in the request.
        /// </summary>
        [HttpPost, Route("api/alpha/save"), ValidateHttpAntiForgeryToken]
        public string Save() => "saved";
    }
}

namespace WelraTro.Tests.Web.Beta.Controllers
{
    public class Slim
    {
        public string Name { get; set; }
        public int Count { get; set; }
        public string Note { get; set; }
    }

    /// <summary>
    /// The expected {"Name":"b"} shows that default values (Count 0, Note null) are left out and
    /// that property names keep their casing.
    /// </summary>
    [SlimResultSerializerConfig]
    public class ItemsController : ApiController
    {
        [HttpGet, Route("api/beta/items")]
        public Slim List() => new Slim { Name = "b" };
    }
}

namespace WelraTro.Tests.Web
{
    public class WebApiTests
    {
        // Controllers are looked up in this assembly only: other loaded assemblies hold WPF types Mono cannot load.
        class TestAssemblies : System.Web.Http.Dispatcher.IAssembliesResolver
        {
            public ICollection<System.Reflection.Assembly> GetAssemblies() => new[] { typeof(WebApiTests).Assembly };
        }

        /// <summary>
        /// Builds a fresh configuration for every request. The assembly resolver is replaced before
        /// the namespace selector and helper settings are applied.
        /// </summary>
        private static async Task<HttpResponseMessage> Send(HttpMethod method, string path, string token = null)
        {
            var config = new HttpConfiguration();
            config.Services.Replace(typeof(System.Web.Http.Dispatcher.IAssembliesResolver), new TestAssemblies());
            NamespaceHttpControllerSelector.Configure(config);
            WebApiDeveloperHelper.Configure(config);
            using (var client = new HttpClient(new HttpServer(config)))
            {
                var request = new HttpRequestMessage(method, "http://localhost/" + path);
                request.Headers.Accept.ParseAdd("application/json");
                // The header is always sent, holding an empty string when no token is given.
                request.Headers.Add("RequestVerificationToken", token ?? "");
                return await client.SendAsync(request);
            }
        }

        [Theory]
        [InlineData("api/alpha/items", "{\"itemName\":\"a\",\"map\":{\"KeyOne\":1},\"state\":\"On\"}")]
        [InlineData("api/beta/items", "{\"Name\":\"b\"}")]
        public async Task SameNamedControllersAreSelectedByRouteWithTheirJsonSettings(string path, string json)
        {
            var response = await Send(HttpMethod.Get, path);
            Assert.Equal(json, await response.Content.ReadAsStringAsync());
        }

        [Theory]
        [InlineData(null)]
        [InlineData("cookie:form")]
        public async Task AntiForgeryFilterRejectsMissingOrForgedTokens(string token)
        {
            // The filter runs with an HttpContext in place. It is cleared again afterwards so
            // later tests do not see it.
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(TextWriter.Null));
            var response = await Send(HttpMethod.Post, "api/alpha/save", token);
            HttpContext.Current = null;
            Assert.Equal(HttpStatusCode.Forbidden, response.StatusCode);
        }
    }
}
