/*
 * Reads the history-item blob retention period from settings with a default of "180", which
 * TimeSpan parsing reads as 180 days; a stored value that fails TimeSpan.TryParse also yields 180
 * days.
 */
using System;
using WelraTro.Configuration;

namespace WelraTro.IO
{
    public static class BlobRetentionSettingsServiceExtensions
    {
        const string BlobRetentionKey = "HistoryItemData.ContentBlobRetentionTimeSpan";

        public static TimeSpan GetHistoryItemDataBlobRetentionTimeSetting(this ISettingsService service)
        {
            var value = service.GetValue(BlobRetentionKey, "180");

            return TimeSpan.TryParse(value, out var retention) ? retention : TimeSpan.Parse("180");
        }
    }
}
