using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace DevExpress.ZenmeRix.MetaData
{
	/// <summary>
	/// Opens libraries as metadata scopes (read with System.Reflection.Metadata, the image held in
	/// memory so no file stays locked) and keeps the open ones, so a second open of an unchanged file
	/// with the same options gets the same scope.
	/// </summary>
	public static class ScopeManager
	{
		static readonly object _Lock = new object();
		static readonly List<MetaDataScope> _Scopes = new List<MetaDataScope>();
		static readonly Dictionary<string, string> _AssemblyPaths = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		public static IMetaDataScope FromFile(string path, ScopeOptions options)
		{
			if (string.IsNullOrEmpty(path))
				throw new ArgumentNullException("path");
			string fullPath = Path.GetFullPath(path);
			FileInfo file = new FileInfo(fullPath);
			if (!file.Exists)
				throw new FileNotFoundException("No such library.", fullPath);
			lock (_Lock)
			{
				foreach (MetaDataScope open in _Scopes)
					if (open.Options == options && string.Equals(open.Location, fullPath, StringComparison.OrdinalIgnoreCase)
						&& open.FileSize == file.Length && open.FileTime == file.LastWriteTimeUtc)
						return open;
				MetaDataScope scope = new MetaDataScope(File.ReadAllBytes(fullPath), options, fullPath);
				scope.FileSize = file.Length;
				scope.FileTime = file.LastWriteTimeUtc;
				_Scopes.Add(scope);
				return scope;
			}
		}

		/// <summary>A scope over an image in memory; location names it (may be null), and register keeps
		/// it among the open scopes that GetAssemblyPath and CloseAll see.</summary>
		public static IMetaDataScope FromBytes(byte[] bytes, ScopeOptions options, string location, bool register)
		{
			if (bytes == null)
				throw new ArgumentNullException("bytes");
			MetaDataScope scope = new MetaDataScope((byte[])bytes.Clone(), options, location);
			if (register)
				lock (_Lock)
					_Scopes.Add(scope);
			return scope;
		}

		internal static void Unregister(MetaDataScope scope)
		{
			lock (_Lock)
				_Scopes.Remove(scope);
		}

		/// <summary>Closes every open scope and drops what each had read.</summary>
		public static void CloseAll()
		{
			MetaDataScope[] scopes;
			lock (_Lock)
				scopes = _Scopes.ToArray();
			foreach (MetaDataScope scope in scopes)
				scope.Close(true);
		}

		/// <summary>Closes every open scope and forgets the assembly paths found so far.</summary>
		public static void ClearAll()
		{
			CloseAll();
			lock (_Lock)
				_AssemblyPaths.Clear();
		}

		/// <summary>
		/// The file of an assembly given by its full name: an open scope of that assembly, else the
		/// runtime's own folder (and its Facades), else the global assembly cache (Mono's, or the
		/// Windows one under WINDIR). Empty when none is found.
		/// </summary>
		public static string GetAssemblyPath(string assemblyFullName)
		{
			if (string.IsNullOrEmpty(assemblyFullName))
				return string.Empty;
			System.Reflection.AssemblyName name;
			try
			{
				name = new System.Reflection.AssemblyName(assemblyFullName);
			}
			catch (Exception)
			{
				return string.Empty;
			}
			lock (_Lock)
			{
				string found;
				if (_AssemblyPaths.TryGetValue(assemblyFullName, out found))
					return found;
				foreach (MetaDataScope scope in _Scopes)
				{
					IAssemblyInfo assembly = scope.IsClosed ? null : scope.Assembly;
					if (assembly != null && scope.Location != null && string.Equals(assembly.Name, name.Name, StringComparison.OrdinalIgnoreCase)
						&& (name.Version == null || name.Version.Equals(assembly.Version)))
						return scope.Location;
				}
				found = FindAssemblyFile(name);
				_AssemblyPaths[assemblyFullName] = found;
				return found;
			}
		}

		static string FindAssemblyFile(System.Reflection.AssemblyName name)
		{
			string fileName = name.Name + ".dll";
			string runtime = RuntimeEnvironment.GetRuntimeDirectory();
			List<string> candidates = new List<string>();
			candidates.Add(Path.Combine(runtime, fileName));
			candidates.Add(Path.Combine(Path.Combine(runtime, "Facades"), fileName));

			string version = name.Version != null ? name.Version.ToString() : null;
			byte[] tokenBytes = name.GetPublicKeyToken();
			string token = tokenBytes != null ? BitConverter.ToString(tokenBytes).Replace("-", string.Empty).ToLowerInvariant() : string.Empty;
			string culture = string.IsNullOrEmpty(name.CultureName) ? string.Empty : name.CultureName;
			List<string> caches = new List<string>();
			// Mono: lib/mono/gac/Name/Version_Culture_Token/Name.dll beside lib/mono/4.5.
			caches.Add(Path.Combine(Path.GetDirectoryName(runtime.TrimEnd(Path.DirectorySeparatorChar)), "gac"));
			string windows = Environment.GetEnvironmentVariable("WINDIR");
			if (!string.IsNullOrEmpty(windows))
			{
				foreach (string kind in new string[] { "GAC_MSIL", "GAC_32", "GAC_64", "GAC" })
				{
					caches.Add(Path.Combine(Path.Combine(windows, @"Microsoft.NET\assembly"), kind));
					caches.Add(Path.Combine(Path.Combine(windows, "assembly"), kind));
				}
			}
			foreach (string cache in caches)
			{
				string folder = Path.Combine(cache, name.Name);
				if (!Directory.Exists(folder))
					continue;
				foreach (string sub in Directory.GetDirectories(folder))
				{
					// "4.0.0.0__b77a5c561934e089" or "v4.0_4.0.0.0__b77a5c561934e089"
					string[] parts = Path.GetFileName(sub).Split('_');
					if (parts.Length < 3)
						continue;
					string subVersion = parts[parts.Length - 3];
					if (version != null && subVersion != version)
						continue;
					if (parts[parts.Length - 2] != culture || (token.Length > 0 && parts[parts.Length - 1] != token))
						continue;
					candidates.Add(Path.Combine(sub, fileName));
				}
			}
			foreach (string candidate in candidates)
				if (File.Exists(candidate))
					return candidate;
			return string.Empty;
		}
	}
}
