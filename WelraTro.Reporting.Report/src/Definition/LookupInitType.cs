/*
 * Enumerates lookup initialisation choices: none, first or last, and first or last leaf.
 */
namespace WelraTro.Reporting.Report.Definition
{
    public enum LookupInitType
    {
        None,
        First,
        Last,
        FirstLeaf,
        LastLeaf
    }
}
