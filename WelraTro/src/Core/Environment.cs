/*
 * Holds a process-wide environment type in a static property that defaults to Web.
 */
namespace WelraTro.Core
{
    public class Environment
    {
        public static EnvironmentTypes EnvironmentType { get; set; } = EnvironmentTypes.Web;

        public enum EnvironmentTypes
        {
            Windows,
            Web
        }
    }
}
