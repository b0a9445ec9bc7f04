namespace DevExpress.ZenmeRix.Common
{
	/// <summary>
	/// The IDE versions, oldest first, in the order of the framework's VisualStudioVersion.
	/// </summary>
	public enum VisualStudioVersion
	{
		Dotnet,
		Dotnet2003,
		Dotnet2,
		Orcas
	}
}

namespace DevExpress.SolriNex.Common
{
	/// <summary>
	/// The running IDE's version, as the parser asks it.
	/// </summary>
	public static class VisualStudioManager
	{
		public static bool VersionAtLeast(DevExpress.ZenmeRix.Common.VisualStudioVersion version)
		{
			return (int)DevExpress.SolriNex.Core.SolriNex.VSSettings.Version >= (int)version;
		}
	}
}

namespace DevExpress.SolriNex.Diagnostics.UserInterface
{
	/// <summary>
	/// The user interface's log. Messages go to the trace listeners.
	/// </summary>
	public static class Log
	{
		public static void SendError(string format, params object[] args)
		{
			System.Diagnostics.Trace.WriteLine("Error: " + System.String.Format(format, args), "UserInterface");
		}
	}
}
