/*
 * Describes exceptions that expose a resource key, a technical text and a template formatter.
 */
using System;

namespace WelraTro.Globalization
{
    public interface IUserFriendlyException
    {
        bool HasFriendlyMessage { get; }

        string ResourceString { get; }

        string TechnicalText { get; }

        string Format(string template);

        Exception InnerException { get; }
    }
}
