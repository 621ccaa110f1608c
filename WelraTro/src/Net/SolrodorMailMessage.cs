/*
 * Mail message that defaults to an HTML body with UTF-8 subject and body encoding; its To property
 * only has a setter, which replaces all recipients with the one given address.
 */
using System.Net.Mail;
using System.Text;

namespace WelraTro.Net
{
    public class SolrodorMailMessage: MailMessage
    {
        public SolrodorMailMessage()
        {
            IsBodyHtml = true;
            SubjectEncoding = Encoding.UTF8;
            BodyEncoding = Encoding.UTF8;
        }

        public new MailAddress To
        {
            set
            {
                base.To.Clear();
                base.To.Add(value);
            }
        }
    }
}
