using System;
using System.Diagnostics;

namespace WelraTro.Toolkit.Diagnostics
{
	public class LapTimer
	{
		private readonly Stopwatch _stopwatch = new Stopwatch();
		private TimeSpan _totalElapsed = TimeSpan.Zero;

		public TimeSpan TotalElapsed
		{
			get
			{
				// Reading this closes the current lap, so the next Lap() counts only from this
				// read.
				Lap();
				return _totalElapsed;
			}
		}

		public static LapTimer StartNew()
		{
			var t = new LapTimer();
			t.Start();
			return t;
		}

		public void Start()
		{
			_stopwatch.Start();
		}

		public void Stop()
		{
			_stopwatch.Stop();
		}

		/// <summary>
		/// Restart leaves the stopwatch running, so a Lap after Stop() resumes timing.
		/// </summary>
		public TimeSpan Lap()
		{
			// Return elapsed since last timer reset
			TimeSpan lapElapsed = _stopwatch.Elapsed;

			// Reset Stopwatch for next lap
			_stopwatch.Restart();

			// Add this lap's Elapsed time to our TotalElapsed
			_totalElapsed = _totalElapsed.Add(lapElapsed);

			return lapElapsed;
		}
	}
}
