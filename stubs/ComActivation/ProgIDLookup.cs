// Stands in for the OS's COM activation by ProgID, which Mono lacks (its Type.GetTypeFromProgID
// always throws NotImplementedException). Linked into the programs that start the IDE by ProgID.
// Where Type.GetTypeFromProgID works it is used; otherwise the lookup reads what a COM server's
// registration wrote: HKCR\<ProgID>\CLSID and HKCR\CLSID\{clsid}\InprocServer32 (Class, CodeBase),
// and returns that managed class.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace ComActivation
{
	public static class ProgIDLookup
	{
		public static Type GetTypeFromProgID(string progID)
		{
			return GetTypeFromProgID(progID, false);
		}

		public static Type GetTypeFromProgID(string progID, bool throwOnError)
		{
			try
			{
				return Type.GetTypeFromProgID(progID, throwOnError);
			}
			catch (NotImplementedException)
			{
			}
			string clsid = ReadValue(progID + @"\CLSID", "");
			string className = clsid == null ? null : ReadValue(@"CLSID\" + clsid + @"\InprocServer32", "Class");
			string codeBase = clsid == null ? null : ReadValue(@"CLSID\" + clsid + @"\InprocServer32", "CodeBase");
			if (className == null || codeBase == null)
			{
				if (throwOnError)
					throw new COMException("Class not registered: " + progID, unchecked((int)0x80040154));
				return null;
			}
			return Assembly.LoadFrom(new Uri(codeBase).LocalPath).GetType(className, throwOnError);
		}

		static string ReadValue(string key, string name)
		{
			using (RegistryKey k = Registry.ClassesRoot.OpenSubKey(key))
				return k == null ? null : k.GetValue(name) as string;
		}
	}
}
