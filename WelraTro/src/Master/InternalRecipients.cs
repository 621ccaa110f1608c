/*
 * Complex setting that lists internal recipients, each identified by a user id and a customer id
 * held as strings.
 */
using System.Collections.Generic;
using WelraTro.Configuration;

namespace WelraTro.Master
{
    public class InternalRecipients : IComplexSetting
    {
        public List<InternalRecipient> Recipients { get; set; }
    }

    public class InternalRecipient
    {
        public string UserId { get; set; }
        public string CustomerId { get; set; }
    }

}
