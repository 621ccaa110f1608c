/*
 * Response that maps a Guid key to content data, where each content data maps a content type name
 * to a set of tenant ids. The outer dictionary is set once in the constructor and has no setter.
 */
using System;
using System.Collections.Generic;

namespace WelraTro.Users
{
    public class UserTenantsWithContentResponse
    {
        public UserTenantsWithContentResponse(Dictionary<Guid, UserContentData> userTenantsWithContentDictionary)
        {
            UserTenantsWithContentDictionary = userTenantsWithContentDictionary;
        }

        public Dictionary<Guid, UserContentData> UserTenantsWithContentDictionary { get; }
    }

    public class UserContentData
    {
        public Dictionary<string, IEnumerable<Guid>> ContentTypeToTenantIds { get; set; }
    }
}
