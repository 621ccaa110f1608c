/*
 * Sends a MailMessage directly, or asynchronously with a user token that can be cancelled. It can
 * also send from a named template and content template filled with variables.
 */
using System.Collections.Generic;
using System.Net.Mail;

namespace WelraTro.Net
{
	public interface IEmailService
	{
		void Send(MailMessage message);
		void SendAsync(MailMessage message, object userToken);
		void SendAsyncCancel();

		void SendTemplated(string templateName, string contentTemplateName, MailMessage messageBase, IDictionary<string, object> variables);
	}
}
