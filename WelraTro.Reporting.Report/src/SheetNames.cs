/*
 * Fixed worksheet names for the comment and drilldown sheets, held as static fields.
 */
namespace WelraTro.Reporting.Report
{
    public static class SheetNames
    {
        public static string CommentSheetName = "solrodorCommentSheet";

        public static string DrilldownSheetName = "solrodorDrilldownSheet";
    }
}
