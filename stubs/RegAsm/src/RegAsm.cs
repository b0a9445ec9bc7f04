// Stands in for the .NET Framework's assembly registration tool (RegAsm) with /codebase, which
// Mono lacks (RegistrationServices.RegisterAssembly throws NotImplementedException).
// "RegAsm [/u] [/codebase] assembly": for each creatable COM-visible class it writes, into the (emulated)
// registry, HKCR\<ProgID>\CLSID and HKCR\CLSID\{clsid} with InprocServer32 (Class, Assembly,
// RuntimeVersion, CodeBase) and ProgId, then calls the class's [ComRegisterFunction] methods.
// /u calls the [ComUnregisterFunction] methods, then removes those keys.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace RegAsm
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			bool unregister = false;
			string file = null;
			foreach (string arg in args)
			{
				if (string.Equals(arg, "/u", StringComparison.OrdinalIgnoreCase) || string.Equals(arg, "/unregister", StringComparison.OrdinalIgnoreCase))
					unregister = true;
				else if (!string.Equals(arg, "/codebase", StringComparison.OrdinalIgnoreCase))
					file = arg;
			}
			if (file == null)
			{
				Console.Error.WriteLine("usage: RegAsm [/u] [/codebase] assembly");
				return 1;
			}
			Assembly assembly = Assembly.LoadFrom(file);
			foreach (Type type in assembly.GetExportedTypes())
			{
				if (!IsComClass(type))
					continue;
				if (unregister)
				{
					CallRegistrationFunction(type, typeof(ComUnregisterFunctionAttribute));
					Unregister(type);
				}
				else
				{
					Register(type);
					CallRegistrationFunction(type, typeof(ComRegisterFunctionAttribute));
				}
			}
			Console.WriteLine("Types " + (unregister ? "un" : "") + "registered successfully");
			return 0;
		}

		static bool IsComClass(Type type)
		{
			return type.IsClass && !type.IsAbstract && !type.IsGenericTypeDefinition && !type.IsImport
				&& type.GetConstructor(Type.EmptyTypes) != null && IsComVisible(type);
		}

		/// <summary>[ComVisible] of the class, else of its assembly, else visible.</summary>
		static bool IsComVisible(Type type)
		{
			ComVisibleAttribute visible = (ComVisibleAttribute)Attribute.GetCustomAttribute(type, typeof(ComVisibleAttribute), false)
				?? (ComVisibleAttribute)Attribute.GetCustomAttribute(type.Assembly, typeof(ComVisibleAttribute));
			return visible == null || visible.Value;
		}

		static string ProgID(Type type)
		{
			ProgIdAttribute progID = (ProgIdAttribute)Attribute.GetCustomAttribute(type, typeof(ProgIdAttribute));
			return progID == null ? type.FullName : progID.Value;
		}

		static string Clsid(Type type)
		{
			return type.GUID.ToString("B").ToUpperInvariant();
		}

		static void Register(Type type)
		{
			string progID = ProgID(type), clsid = Clsid(type);
			using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(progID))
			{
				key.SetValue("", type.FullName);
				using (RegistryKey sub = key.CreateSubKey("CLSID"))
					sub.SetValue("", clsid);
			}
			using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(@"CLSID\" + clsid))
			{
				key.SetValue("", type.FullName);
				using (RegistryKey sub = key.CreateSubKey("ProgId"))
					sub.SetValue("", progID);
				using (RegistryKey server = key.CreateSubKey("InprocServer32"))
				{
					server.SetValue("", "mscoree.dll");
					server.SetValue("ThreadingModel", "Both");
					server.SetValue("Class", type.FullName);
					server.SetValue("Assembly", type.Assembly.FullName);
					server.SetValue("RuntimeVersion", type.Assembly.ImageRuntimeVersion);
					server.SetValue("CodeBase", new Uri(type.Assembly.Location).AbsoluteUri);
				}
			}
		}

		static void Unregister(Type type)
		{
			Registry.ClassesRoot.DeleteSubKeyTree(ProgID(type), false);
			Registry.ClassesRoot.DeleteSubKeyTree(@"CLSID\" + Clsid(type), false);
		}

		/// <summary>Calls the static methods marked with the attribute that the class or its bases declare, with the class.</summary>
		static void CallRegistrationFunction(Type type, Type attribute)
		{
			for (Type declaring = type; declaring != null; declaring = declaring.BaseType)
				foreach (MethodInfo method in declaring.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (method.IsDefined(attribute, false))
						method.Invoke(null, new object[] { type });
		}
	}
}
