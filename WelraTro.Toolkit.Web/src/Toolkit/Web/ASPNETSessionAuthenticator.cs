/*
 * Logs a RestSharp client in once against an ASP.NET endpoint that issues an authentication
 * cookie, then reuses that cookie on later requests. On first use it fetches the authentication
 * URL and takes the OWIN or Forms cookie from the response. It stores that cookie on the client,
 * and after success every call returns at once.
 */
using System;
using System.Linq;
using System.Net;
using System.Web.Security;
using RestSharp;
using RestSharp.Authenticators;
using WelraTro.Toolkit.Web;

namespace Toolkit.Web
{
    public class ASPNETSessionAuthenticator : IAuthenticator
    {
        private readonly string _authenticationUrl;
        private readonly object _syncObj = new object();
        private bool _isAuthenticated;

        public ASPNETSessionAuthenticator(string authenticationUrl)
        {
            _authenticationUrl = authenticationUrl;
        }

        public void Authenticate(IRestClient client, IRestRequest request)
        {
            if (_isAuthenticated)
            {
                return;
            }

            lock (_syncObj)
            {
                // Detached during the login GET so that request does not call back into this
                // method; the finally block reattaches it even when login throws.
                client.Authenticator = null;
                try
                {
                var response = client.Get(new RestRequest(_authenticationUrl));
                var authCookie = response.Cookies.FirstOrDefault(x => x.Name == ".AspNet.Cookies" || x.Name == FormsAuthentication.FormsCookieName);

                // On failure the flag stays false, so the next request tries to log in again.
                if (authCookie == null)
                {
                    var cookies = string.Join(", ", response.Cookies?.Select(x => x.Name));
                    throw new System.Security.Authentication.AuthenticationException($@"Authentication failed. Please try again.

Base URL: {client.BaseUrl}
Request URL: {_authenticationUrl}
HTTP Code: {response.StatusCode}
Cookies: {cookies}
Error Message: {response.ErrorMessage ?? "None"}
Response Exception: {response.ErrorException?.ToString() ?? "None"}

");
                }

                // A new container replaces any earlier cookies, leaving only the authentication
                // cookie.
                client.CookieContainer = new CookieContainer();
                client.CookieContainer.Add(new Cookie(authCookie.Name, authCookie.Value, authCookie.Path, authCookie.Domain));

                _isAuthenticated = true;
                }
                finally
                {
                    client.Authenticator = this;
                }
            }
        }
    }
}
