/*
 * Reads the job sharding key once from an environment setting and normalizes it for the query
 * methods below.
 */
using WelraTro.Configuration;

namespace WelraTro.Jobs
{
    public class JobSharding : IJobSharding
    {
        private readonly string _shardingKey;

        public JobSharding(IEnvironmentSettingsService environmentSettingsService)
        {
            var key = environmentSettingsService.Get<string>("Settings.JobShardingKey");

            key = key?.Trim();

            // A trimmed "_" becomes the empty string, which ShardingKeyIsSet still reports as set;
            // only a missing (null) setting reports as unset.
            if (key == "_")
            {
                key = "";
            }

            if (key != null && key.StartsWith("."))
            {
                // Every dot is replaced, not only the leading one: " .a.b " trims to ".a.b" and
                // becomes "*a*b".
                key = key.Replace(".", "*");
            }

            _shardingKey = key;
        }

        public string GetShardingKey()
        {
            return _shardingKey;
        }

        public bool ShardingKeyIsSet()
        {
            return _shardingKey != null;
        }

        public bool HasMultipleShardingKeys()
        {
            return ShardingKeyIsSet() && _shardingKey.Contains(",");
        }
    }
}
