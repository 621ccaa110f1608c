/*
 * Carries one string, set by the internal constructor and publicly settable afterwards.
 */
namespace WelraTro.Controls.Report
{
    public class LookupDrillToContext
    {
        public string UniqueName { get; set; }

        internal LookupDrillToContext(string uniqueName)
        {
            UniqueName = uniqueName;
        }
    }
}
