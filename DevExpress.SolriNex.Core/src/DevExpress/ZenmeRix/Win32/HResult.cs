/*
 * Classifies COM-style result codes by sign: zero or above succeeds, below zero fails.
 */
namespace DevExpress.ZenmeRix.Win32
{
	public sealed class HResult
	{
		private HResult() { }

		public const int S_OK = 0;

		public static bool Succeeded(int hr)
		{
			return hr >= 0;
		}
		public static bool Failed(int hr)
		{
			return hr < 0;
		}
	}
}
