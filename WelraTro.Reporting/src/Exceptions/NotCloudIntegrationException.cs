/*
 * An exception for an integration that is not a cloud integration; the integration's name is
 * written into the message.
 */
using System;

namespace WelraTro.Reporting.Exceptions
{
    public class NotCloudIntegrationException : Exception
    {
        public NotCloudIntegrationException(string integrationName) : base($"The given integration is not a cloud integration. IntegrationName: {integrationName}")
        {
        }
    }
}
