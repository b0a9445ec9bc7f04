using System;
using System.IO;
using System.Runtime.InteropServices;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// What was known of a library file when its model was cached: path, size and write time (and
	/// the cache entry's GUID in the cache table).
	/// </summary>
	public class AssemblyReferenceInfo
	{
		public string Path;
		public string Guid;
		public DateTime LastWriteTime;
		public long LastFileSize;

		public AssemblyReferenceInfo()
		{
		}
		public AssemblyReferenceInfo(string path, string guid, DateTime lastWriteTime, long lastFileSize)
		{
			Path = path;
			Guid = guid;
			LastWriteTime = lastWriteTime;
			LastFileSize = lastFileSize;
		}

		/// <summary>
		/// True when the file is gone, is another file, or has another size or write time. Times
		/// are compared as the text they are kept in, so a time read back from a cache matches.
		/// </summary>
		public bool WasChanged(string path)
		{
			if (String.IsNullOrEmpty(path) || !File.Exists(path))
				return true;
			if (!String.Equals(System.IO.Path.GetFullPath(path), Path == null ? null : System.IO.Path.GetFullPath(Path), StringComparison.OrdinalIgnoreCase))
				return true;
			FileInfo info = new FileInfo(path);
			return info.Length != LastFileSize || info.LastWriteTime.ToString() != LastWriteTime.ToString();
		}

		/// <summary>Whether the library is one of the framework's own (it lies in the runtime folder).</summary>
		public static bool IsSystemAssembly(string assemblyPath)
		{
			if (String.IsNullOrEmpty(assemblyPath))
				return false;
			string folder = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(assemblyPath));
			string runtime = System.IO.Path.GetFullPath(RuntimeEnvironment.GetRuntimeDirectory()).TrimEnd(System.IO.Path.DirectorySeparatorChar);
			return String.Compare(folder.TrimEnd(System.IO.Path.DirectorySeparatorChar), runtime, StringComparison.OrdinalIgnoreCase) == 0;
		}
	}
}
