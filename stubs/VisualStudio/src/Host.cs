// Stands in for the IDE (Visual Studio): devenv.exe's run. It loads the add-ins named by the
// .Addin files of the MSEnvShared\Addins folders (the user's and the all-users one) for its
// version, creates each one's class and calls OnConnection; opens the solution or files named on
// its command line; runs each /command "Name args" through DTE.ExecuteCommand and each /click
// "Menu|Item" as a click on that menu item; then disconnects the add-ins and quits. The IDE is a
// real WinForms window with a message loop, so the add-ins see the IDE go idle between steps.
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using EnvDTE;
using Extensibility;

namespace VisualStudio
{
	/// <summary>An add-in the IDE loaded (EnvDTE.AddIn).</summary>
	public class HostedAddIn
	{
		readonly Dte dte;
		internal string progId, name, description, assembly, className;
		internal string guid;
		internal object instance;
		object proxy;

		internal HostedAddIn(Dte dte)
		{
			this.dte = dte;
		}
		internal AddIn Proxy
		{
			get
			{
				if (proxy == null)
					proxy = ComProxy.Create(this, typeof(AddIn));
				return (AddIn)proxy;
			}
		}
		public string ProgID { get { return progId; } }
		public string Guid { get { return guid; } }
		public string Name { get { return name; } set { name = value; } }
		public string Description { get { return description; } set { description = value; } }
		public bool Connected { get { return instance != null; } set { } }
		public object Object { get { return instance; } set { instance = value; } }
		public string SatelliteDllPath { get { return Path.GetDirectoryName(assembly); } }
		public DTE DTE { get { return dte; } }
	}

	public class Host
	{
		const string AddinNamespace = "http://schemas.microsoft.com/AutomationExtensibility";
		readonly Dte dte;
		readonly ArrayList steps = new ArrayList();
		int exitCode;
		Form mainWindow;
		Timer timer;

		public Host(Dte dte)
		{
			this.dte = dte;
		}

		public void AddOpen(string path) { steps.Add(new object[] { "open", path }); }
		public void AddCommand(string text) { steps.Add(new object[] { "command", text }); }
		public void AddClick(string path) { steps.Add(new object[] { "click", path }); }

		/// <summary>The folders of .Addin files, as the add-in installer (019) computes them.</summary>
		static string[] AddinFolders()
		{
			string part = Path.Combine("Microsoft", Path.Combine("MSEnvShared", "Addins"));
			string user = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), part);
			string common = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
			string parent = Path.GetDirectoryName(common);
			string allUsers = Path.Combine(Path.GetDirectoryName(parent) != null ? Path.Combine(parent, "Application Data") : common, part);
			return new string[] { user, allUsers };
		}

		/// <summary>The GUID of an add-in's commands, the same in every run.</summary>
		static string GuidOf(string progId)
		{
			using (MD5 md5 = MD5.Create())
				return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(progId))).ToString("B").ToUpperInvariant();
		}

		void LoadAddIns()
		{
			foreach (string folder in AddinFolders())
			{
				if (!Directory.Exists(folder))
					continue;
				foreach (string file in Directory.GetFiles(folder, "*.Addin"))
				{
					try
					{
						LoadAddIn(file);
					}
					catch (Exception e)
					{
						exitCode = 1;
						Console.Error.WriteLine("The add-in " + file + " failed to load: " + e);
					}
				}
			}
		}

		void LoadAddIn(string file)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(file);
			XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
			ns.AddNamespace("a", AddinNamespace);
			bool forMe = false;
			foreach (XmlElement host in doc.SelectNodes("/a:Extensibility/a:HostApplication", ns))
				if (Text(host, "a:Name", ns) == dte.Name && Text(host, "a:Version", ns) == dte.VersionString)
					forMe = true;
			XmlElement addin = (XmlElement)doc.SelectSingleNode("/a:Extensibility/a:Addin", ns);
			if (!forMe || addin == null)
				return;
			int loadBehavior;
			if (!int.TryParse(Text(addin, "a:LoadBehavior", ns), out loadBehavior) || (loadBehavior & 1) == 0)
				return;
			HostedAddIn hosted = new HostedAddIn(dte);
			hosted.name = Text(addin, "a:FriendlyName", ns);
			hosted.description = Text(addin, "a:Description", ns);
			hosted.assembly = Path.GetFullPath(Text(addin, "a:Assembly", ns));
			hosted.className = Text(addin, "a:FullClassName", ns);
			Type type = Assembly.LoadFrom(hosted.assembly).GetType(hosted.className, true);
			// Like a COM registration, the class's ProgId names the add-in (else its full name).
			ProgIdAttribute progId = (ProgIdAttribute)Attribute.GetCustomAttribute(type, typeof(ProgIdAttribute));
			hosted.progId = progId != null ? progId.Value : hosted.className;
			hosted.guid = GuidOf(hosted.progId);
			IDTExtensibility2 instance = (IDTExtensibility2)Activator.CreateInstance(type);
			hosted.instance = instance;
			dte.addIns.Add(hosted);
			Array custom = new object[0];
			instance.OnConnection(dte, ext_ConnectMode.ext_cm_Startup, hosted.Proxy, ref custom);
			instance.OnAddInsUpdate(ref custom);
			instance.OnStartupComplete(ref custom);
		}

		static string Text(XmlElement parent, string path, XmlNamespaceManager ns)
		{
			XmlNode node = parent.SelectSingleNode(path, ns);
			return node == null ? string.Empty : node.InnerText.Trim();
		}

		void UnloadAddIns()
		{
			Array custom = new object[0];
			foreach (HostedAddIn hosted in dte.addIns)
			{
				try
				{
					IDTExtensibility2 instance = (IDTExtensibility2)hosted.instance;
					instance.OnBeginShutdown(ref custom);
					instance.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
				}
				catch (Exception e)
				{
					exitCode = 1;
					Console.Error.WriteLine("The add-in " + hosted.progId + " failed to disconnect: " + e);
				}
				hosted.instance = null;
			}
			dte.addIns.Clear();
		}

		void RunStep(object[] step)
		{
			string kind = (string)step[0], text = (string)step[1];
			try
			{
				if (kind == "open")
					dte.OpenFromCommandLine(text);
				else if (kind == "click")
					Click(text);
				else
				{
					text = text.Trim();
					int space = text.IndexOf(' ');
					dte.ExecuteCommand(space < 0 ? text : text.Substring(0, space), space < 0 ? string.Empty : text.Substring(space + 1));
				}
			}
			catch (Exception e)
			{
				exitCode = 1;
				Console.Error.WriteLine(kind + " \"" + text + "\" failed: " + (e is TargetInvocationException ? e.InnerException : e));
			}
		}

		/// <summary>Clicks the menu item found by its captions from the main menu down, e.g. "DevExpress|Options".</summary>
		void Click(string path)
		{
			DteCommandBar bar = (DteCommandBar)ComProxy.Unwrap(dte.CommandBarModel.get_Item("MenuBar"));
			DteCommandBarControl found = null;
			foreach (string caption in path.Split('|'))
			{
				found = null;
				if (bar != null)
					foreach (DteCommandBarControl control in bar.controls)
						if (control.Caption.Replace("&", "") == caption)
							found = control;
				if (found == null)
					throw new ArgumentException("No menu item " + path + ".");
				bar = found.popupBar;
			}
			found.Execute();
		}

		/// <summary>Runs the IDE: a window with a message loop, the steps one per tick, then the
		/// shutdown. The exit code is 1 when a step or an add-in failed.</summary>
		public int Run()
		{
			mainWindow = new Form();
			mainWindow.Text = dte.Name + " " + dte.VersionString + " (stand-in)";
			int next = -1;
			timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				timer.Stop();
				if (next < 0)
					LoadAddIns();
				else if (next < steps.Count && !dte.exitRequested)
					RunStep((object[])steps[next]);
				else
				{
					UnloadAddIns();
					dte.Quit();
					mainWindow.Close();
					return;
				}
				next++;
				timer.Start();
			};
			mainWindow.Load += delegate { timer.Start(); };
			Application.Run(mainWindow);
			return exitCode;
		}
	}
}
