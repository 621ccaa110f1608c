/*
 * Tracks a named event with its elapsed milliseconds and optional key-value properties.
 */
using System.Collections.Generic;

namespace WelraTro.Logging
{
	public interface IEventTracker
	{
		void TrackEvent(string eventName, double timeElapsedInMs, ICollection<KeyValuePair<string, object>> properties = null);
	}
}
