/*
 * An exception for integration model problems that also records whether the model or the client
 * needs updating; it defaults to None, the enum's first member.
 */
using System;

namespace WelraTro.ReportDesigner.Shared
{
    [Serializable]
    public class IntegrationModelException : Exception
    {
        public enum RequiredUpdateType { None, Model, Client }
        public RequiredUpdateType RequiredUpdate { get; set; }
        public IntegrationModelException() { }
        public IntegrationModelException(string message) : base(message) { }
        public IntegrationModelException(string message, Exception innerException) : base(message, innerException) { }
    }
}
