/*
 * SQL text from a storage job, with a flag marking truncation.
 */
namespace WelraTro.ReportDesigner.Shared.ViewModels.Api
{
    public class StoreDataSqlResponse
    {
        public string Sql { get; set; }
        public bool IsTruncated { get; set; }
    }
}
