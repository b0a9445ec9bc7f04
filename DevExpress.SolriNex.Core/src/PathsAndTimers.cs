using System;
using System.Diagnostics;
using System.IO;

namespace DevExpress.SolriNex.Common
{
	public partial class ZenmeRixPaths
	{
		/// <summary>The user's own folder (caches of the system libraries' models): ZenmeRix in the local application data.</summary>
		public string UserPath { get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ZenmeRix"); } }
		/// <summary>The folder the solutions' caches go under.</summary>
		public string CacheStorageRoot { get { return Path.Combine(UserPath, "Cache"); } }
	}
}

namespace DevExpress.ZenmeRix.Win32
{
	public partial class HighResolutionTimer
	{
		/// <summary>A timer started now.</summary>
		public static HighResolutionTimer StartNew()
		{
			return new HighResolutionTimer(true);
		}
	}
}

namespace DevExpress.ZenmeRix.IO
{
	public sealed partial class FileUtilities
	{
		/// <summary>Creates the folder that holds the file (with those attributes) when it does not exist.</summary>
		public static void CreateDirectoryIfNecessary(string path, FileAttributes attributes)
		{
			if (String.IsNullOrEmpty(path))
				return;
			string folder = Path.GetDirectoryName(path);
			if (String.IsNullOrEmpty(folder) || Directory.Exists(folder))
				return;
			DirectoryInfo info = Directory.CreateDirectory(folder);
			info.Attributes |= attributes;
		}
	}

	public static class PathUtils
	{
		/// <summary>The local path of a file name written as a file: URI; other names unchanged.</summary>
		public static string GetLocalPath(string path)
		{
			Uri uri;
			if (!String.IsNullOrEmpty(path) && path.StartsWith("file:", StringComparison.OrdinalIgnoreCase) && Uri.TryCreate(path, UriKind.Absolute, out uri))
				return uri.LocalPath;
			return path;
		}
	}
}

namespace DevExpress.SolriNex.Diagnostics.Parser
{
	public static partial class Log
	{
		public static void SendMsg(string format, object[] args)
		{
			SendMsg(String.Format(format, args));
		}
	}
}
