/*
 * Finds authentication methods by flattening what every injected source returns. Nothing is
 * cached, so each call asks the sources again.
 */
using System.Collections.Generic;
using System.Linq;

namespace WelraTro.Security
{
    public class AuthenticationMethodFactory : IAuthenticationMethodFactory
    {
        private readonly IEnumerable<IAuthenticationMethodSource> _sources;

        public AuthenticationMethodFactory(IEnumerable<IAuthenticationMethodSource> sources)
        {
            _sources = sources;
        }

        public IAuthenticationMethod Get(string id)
        {
            // If several methods share an id, the first one from the earliest source wins. No
            // match returns null.
            return _sources.SelectMany(source => source.GetMethods()).FirstOrDefault(method => method.Id == id);
        }

        public IEnumerable<IAuthenticationMethod> GetAll()
        {
            return _sources.SelectMany(x => x.GetMethods());
        }
    }
}
