/*
 * Reports a sharding key, whether one is set, and whether several exist.
 */
namespace WelraTro.Jobs
{
	public interface IJobSharding
	{
		string GetShardingKey();
		bool ShardingKeyIsSet();
		bool HasMultipleShardingKeys();
    }
}
