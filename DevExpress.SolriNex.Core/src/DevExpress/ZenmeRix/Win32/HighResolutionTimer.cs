/*
 * Times an interval with a Stopwatch; Stop stores the elapsed seconds, which Duration and ToString
 * report until the next Stop.
 */
using System.Diagnostics;
using System.Globalization;

namespace DevExpress.ZenmeRix.Win32
{
	/// <summary>Measures elapsed time in seconds.</summary>
	public partial class HighResolutionTimer
	{
		Stopwatch _Watch = new Stopwatch();
		double _Duration;

		public HighResolutionTimer()
		{
		}
		public HighResolutionTimer(bool start)
		{
			if (start)
				Start();
		}
		public void Start()
		{
			// Reset first, so each Start measures from zero instead of adding to an earlier run.
			_Watch.Reset();
			_Watch.Start();
		}
		/// <summary>Stops the timer and returns the seconds since Start.</summary>
		public double Stop()
		{
			_Watch.Stop();
			_Duration = _Watch.Elapsed.TotalSeconds;
			return _Duration;
		}
		public double Duration { get { return _Duration; } }
		public override string ToString()
		{
			return _Duration.ToString("0.######", CultureInfo.InvariantCulture) + " s";
		}
	}
}
