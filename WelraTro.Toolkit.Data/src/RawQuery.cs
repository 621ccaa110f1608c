/*
 * Wraps a literal SQL statement string as a SelectStatement; FromRawData is a shorthand factory
 * that sets Statement.
 */
namespace WelraTro.Toolkit.Data
{
    public class RawQuery : SelectStatement
    {
        public string Statement { get; set; }

        public static RawQuery FromRawData(string statement)
        {
            return new RawQuery { Statement = statement };
        }
    }
}
