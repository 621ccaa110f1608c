/*
 * Abstract base for exceptions that carry a resource key as their message, alongside a technical
 * text template. The one-argument constructor also uses the template as the message and clears
 * HasFriendlyMessage, while the other constructors leave it true. TechnicalText and Format both
 * pass a template and this exception to StringUtils.Format.
 */
using System;
using WelraTro.Toolkit;

namespace WelraTro.Globalization
{
    public abstract class UserFriendlyException : Exception, IUserFriendlyException
    {
        private readonly string _technicalTextTemplate;
        public bool HasFriendlyMessage { get; protected set; } = true; //By default, this message should be shown to the user

        protected UserFriendlyException(string technicalTextTemplate) : base(technicalTextTemplate)
        {
            _technicalTextTemplate = technicalTextTemplate;
            HasFriendlyMessage = false; // Show the technicaltext only

        }

        protected UserFriendlyException(string stringResource, string technicalTextTemplate) : base(stringResource)
        {
            _technicalTextTemplate = technicalTextTemplate;
        }

        protected UserFriendlyException(string stringResource, string technicalTextTemplate, Exception innerException) : base(stringResource, innerException)
        {
            _technicalTextTemplate = technicalTextTemplate;
        }

        public string ResourceString => this.Message;

        public string TechnicalText => StringUtils.Format(this._technicalTextTemplate, this);

        public virtual string Format(string template)
        {
            return StringUtils.Format(template, this);
        }

        public override string ToString()
        {
            // Joins the resource key and the formatted technical text on separate lines.
            return this.ResourceString + Environment.NewLine + this.TechnicalText;
        }
    }
}
