/*
 * Exception for failed server communication, with the usual constructor set, including the
 * protected serialization constructor that a [Serializable] exception needs to be deserialized.
 */
using System;

namespace WelraTro.ReportDesigner.Shared.Services
{
    [Serializable]
    public class ServerCommunicationException : Exception
    {
        public ServerCommunicationException() { }

        public ServerCommunicationException(string message) : base(message) { }

        public ServerCommunicationException(string message, Exception inner) : base(message, inner) { }

        protected ServerCommunicationException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
