/*
 * Tests RestClientProxy with an ASP.NET session authenticator against a short-lived HttpListener.
 * The sign-in path sets a session cookie, and file downloads succeed only when that cookie is sent
 * back. A refused sign-in reaches the caller as AuthenticationException.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Text;
using System.Threading.Tasks;
using Toolkit.Web;
using Xunit;

namespace WelraTro.Tests.Web
{
    public class RestClientProxyTests
    {
        /// <summary>
        /// Answers exactly `requests` requests one after another on a background task, then stops
        /// the listener, and returns the URL prefix.
        /// </summary>
        private static string Serve(int requests)
        {
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            var prefix = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port + "/";
            port.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Task.Run(() =>
            {
                for (var i = 0; i < requests; i++)
                {
                    var context = listener.GetContext();
                    var path = context.Request.Url.AbsolutePath;
                    // Only the ".../good" sign-in path sets the cookie, and the file is served
                    // only when the request sends that cookie back. Every other request, including
                    // the ".../bad" sign-in, gets 401.
                    if (path == "/api/reportdesigner/authenticate/good")
                    {
                        context.Response.AppendHeader("Set-Cookie", ".AspNet.Cookies=secret; path=/");
                    }
                    else if (path == "/reports/a.xlsx" && context.Request.Cookies[".AspNet.Cookies"]?.Value == "secret")
                    {
                        context.Response.AppendHeader("Content-Disposition", "attachment; filename=a.xlsx");
                        context.Response.ContentLength64 = 4;
                        context.Response.OutputStream.Write(Encoding.UTF8.GetBytes("data"), 0, 4);
                    }
                    else
                    {
                        context.Response.StatusCode = 401;
                    }
                    context.Response.Close();
                }
                listener.Stop();
            });
            return prefix;
        }

        [Fact]
        public void ProxySignsInOnceAndDownloadsWithTheCookie()
        {
            // The server answers only three requests: one sign-in and two downloads. If the proxy
            // signed in again before the second download, that download would never be answered.
            var client = new RestClientProxy(Serve(3)) { Authenticator = new ASPNETSessionAuthenticator("/api/reportdesigner/authenticate/good") };

            var first = client.Execute(client.CreateRequest("/reports/a.xlsx"));
            var second = client.Execute(client.CreateRequest("/reports/a.xlsx"));

            Assert.Equal(HttpStatusCode.OK, second.StatusCode);
            Assert.Equal("data", first.Content);
            Assert.Contains(first.Headers, h => h.Name == "Content-Disposition");
        }

        [Fact]
        public void FailedSignInReachesTheCaller()
        {
            // The only answered request is the sign-in, which gets 401, so the download is never
            // attempted.
            var client = new RestClientProxy(Serve(1)) { Authenticator = new ASPNETSessionAuthenticator("/api/reportdesigner/authenticate/bad") };

            Assert.Throws<AuthenticationException>(() => client.Execute(client.CreateRequest("/reports/a.xlsx")));
        }
    }
}
