/*
 * Storage strategy choices: Auto is zero and so the default, then Insert, Delete and Update.
 */
namespace WelraTro.Reporting.Report.Instance
{
    public enum StorageStrategy
    {
        Auto,
        Insert,
        Delete,
        Update
    }
}
