/*
 * Registers or removes Visual Studio Toolbox items for the components of products named on the
 * command line, and shows progress on a small borderless form. Main checks that the 2005
 * automation ProgID is registered and that no devenv process is running. It then parses switches
 * into fields and calls Execute once per requested Visual Studio version. Execute drives a DTE
 * instance under a COM message filter. It clears matching items from each target tab and, unless
 * /REMOVE was given, adds every component that reflection finds in the products' assemblies. The
 * static platform and product tables decide tab names, paths and which types count as components.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using EnvDTE80;
using EnvDTE;
using System.Reflection;
using System.Web.UI.WebControls;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Diagnostics;

namespace ToolBoxCreator
{
    using Microsoft.Win32;
    using System.Web.UI;
    /// <summary>
    /// The form also holds the program's state: parsed switches live in its fields, and every step
    /// of Main and Execute runs through it.
    /// </summary>
    public class toolBoxForm : System.Windows.Forms.Form
    {
        private const string suffix = ".VS2005";
        private const string aspSuffix = ".VS2005";
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        /// <summary>
        /// Kept from the constructor; the methods that need arguments receive them again as
        /// parameters.
        /// </summary>
        private string[] args;
        private int tick;
        /// <summary>
        /// Current Visual Studio version code (70, 71 or 80). Run overwrites it before each
        /// Execute, and VisualStudioID and the status text read it.
        /// </summary>
        private int vsVersion = 70;
        private string tabName = "";
        private bool removeAction;
        private bool showApps;
        /// <summary>
        /// Folder holding the component assemblies, set by /PATH:. When it is empty, Execute turns
        /// autoDetectPath on, and each product then uses its platform's Path.
        /// </summary>
        private string path = "";
        private bool autoDetectPath;
        /// <summary>
        /// Set by any /PLATFORM: switch. It makes GetComponents skip assembly files missing from
        /// the path, and makes RegisterComponent count an item that did not appear as no error.
        /// </summary>
        private bool processingPlatform;
        /// <summary>
        /// Product names from /APP: and /PLATFORM: switches in argument order; duplicates are kept.
        /// </summary>
        private ArrayList appNames = new ArrayList();
        private int ccc;
        #region platforms
        /// <summary>
        /// Each platform supplies the PlatformName matched by /PLATFORM:, a ToolBoxPageName, a Path
        /// and its ProductNames; GetPlatform, GetPath and GetTabName all search this table.
        /// </summary>
        static Platform[] platforms;
        /// <summary>
        /// Each product lists assembly file names without .dll, each with the full type names
        /// allowed from it; a type absent from its list is never registered.
        /// </summary>
        static ProductItem[] products;
        static toolBoxForm() {
            platforms = new Platform[]{
              new Platform(
                 "SolriNex",
                 "Developer Express: SolriNex",
                 string.Empty,
                 new string[]{
                    "SolriNex"
                 }
              )
           }; 
            products = new ProductItem[]{
              new ProductItem("SolriNex",
                  new ToolBoxComponents[]{
                     new ToolBoxComponents("DevExpress.SolriNex.Core", new string[]{
                            "DevExpress.SolriNex.Core.Action", 
                            "DevExpress.SolriNex.Core.BigFeedback",
                            "DevExpress.SolriNex.Core.TextCommand",
                            "DevExpress.SolriNex.Core.ShortcutsHint"}),
                     new ToolBoxComponents("DevExpress.SolriNex.Extensions",   new string[]{
                            "DevExpress.SolriNex.Extensions.IntellassistExtension", 
                            "DevExpress.SolriNex.Extensions.ContextProvider", 
                            "DevExpress.SolriNex.Extensions.LanguageExtension",
                            "DevExpress.SolriNex.Extensions.SelectionInversionExtension",
                            "DevExpress.SolriNex.Extensions.SmartPasteExtension",
                            "DevExpress.SolriNex.Extensions.StringProvider", 
                            "DevExpress.SolriNex.Extensions.TutorialContentProvider", 
                            "DevExpress.SolriNex.Extensions.TutorialPageProvider",
                            "DevExpress.SolriNex.Extensions.DuplicateLineExtension"}),
                     new ToolBoxComponents("DevExpress.SolriNex.PlugInCore",  new string[]{
                            "DevExpress.SolriNex.PlugInCore.ActionHint",
                            "DevExpress.SolriNex.PlugInCore.AnimatedArrow",
                            "DevExpress.SolriNex.PlugInCore.AnimationFrame",
                            "DevExpress.SolriNex.PlugInCore.SolriNexEvents",
                            "DevExpress.SolriNex.PlugInCore.LocatorBeacon",
                            "DevExpress.SolriNex.PlugInCore.SourceRangeHighlight"}),
                     new ToolBoxComponents("DevExpress.SolriNex.Core", new string[1]{
                            "DevExpress.SolriNex.UserControls.ContextPicker"})
           }) };
        }
        #endregion
        public toolBoxForm(string[] args) {
            this.args = args;
            InitializeComponent();
        }
        protected override void Dispose( bool disposing ) {
            base.Dispose( disposing );
        }
        /// <summary>
        /// Builds the 464x62 borderless, always-on-top form: an image at the left and two labels
        /// that ShowHelp fills with a heading and a detail line.
        /// </summary>
        private void InitializeComponent() {
            System.Resources.ResourceManager resources = 
                new System.Resources.ResourceManager(typeof(toolBoxForm));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ( (System.Drawing.Bitmap)(resources.GetObject("pictureBox1.Image")) );
            this.pictureBox1.Location = new System.Drawing.Point(5, 5);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(61, 52);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
            this.label1.Location = new System.Drawing.Point(79, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(379, 24);
            this.label1.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(79, 37);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(379, 24);
            this.label2.TabIndex = 2;
            // 
            // toolBoxForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(464, 62);
            this.ControlBox = false;
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                      this.label2,
                                      this.label1,
                                      this.pictureBox1});
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "toolBoxForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResumeLayout(false);
        }
        /// <summary>
        /// Order matters here: the VS presence check and the close prompt come first, and ParseArgs
        /// must run before showApps and AppNames are read. Every exception is swallowed, so a
        /// failure ends the program without a message.
        /// </summary>
        [STAThread]
        static void Main(string[] args) {

            try {
                toolBoxForm form = new toolBoxForm(args);
                // Stops when the 2005 ProgID is not registered, even if only /70 or /71 were asked
                // for. It also stops if the user cancels the prompt to close Visual Studio.
                if(form.IsNotExistVS(80) || form.CloseVSQuestion())
                    return;            

                // With /Q, IsSilent moves the form off screen and it is never shown; status text
                // is still written to its labels.
                if (!form.IsSilent(args)) form.Show();
                form.ParseArgs(args);

                if (form.showApps) {
                    form.PrintHelp(2); // show product names
                    return;
                }

                // An empty args always gives an empty AppNames as well, because names come only
                // from arguments.
                if(form.AppNames.Count == 0 || args.Length == 0) {
                    form.PrintHelp(0); // empty argument
                    return;
                }

                // One requested name matching a product is enough to pass; names that match
                // nothing are later skipped by GetAllComponents.
                if (!form.CheckApp(form.AppNames)) {
                    form.PrintHelp(1); // wrong ProductName
                    return;
                }

                int[] versions = form.GetVSVersion(args);
                // Example: /70 /80 runs Execute for 70 and then for 80, and each run creates and
                // quits its own DTE instance.
                for (int i = 0; i < versions.Length; i++) Run(form, args, versions[i]);

                // Waits two seconds so the last status line stays readable before the form closes.
                form.CloseForm();
            }
            catch {}
        }
        /// <summary>
        /// Sets vsVersion first because Execute reads it for the ProgID and the status text.
        /// Exceptions are swallowed so that one version's failure does not stop the next.
        /// </summary>
        static void Run(toolBoxForm form, string[] args, int version) {
            try {
                form.vsVersion = version;
                form.Execute(args);
            }
            catch {}
        }        
        public bool ShowApps {
            get { return showApps; }
        }
        public bool RemoveAction {
            get { return removeAction; }
        }
        public string TabName {
            get { return tabName; }
        }
        public ArrayList AppNames {
            get { return appNames; }
        }
        public string Path {
            get { return path; }
        }
        /// <summary>
        /// Collects /70, /71 and /80 in argument order with exact, case-sensitive matches. Repeats
        /// are kept, so /80 /80 runs twice; with none of these switches the result is 80 alone.
        /// </summary>
        private int[] GetVSVersion (string[] args) {
            ArrayList list = new ArrayList();
            foreach (string s in args) {
                if(s == "/71") list.Add(71);
                if(s == "/70") list.Add(70);
                if(s == "/80") list.Add(80);
            }
            if(list.Count == 0)
                list.Add(80);
            return list.ToArray(typeof (int)) as int[];
        }
        /// <summary>
        /// Prefixes are matched on an upper-cased copy, but values are cut from the original
        /// string, so /TAB: and /APP: keep their case. A later /TAB: or /PATH: overwrites an
        /// earlier one.
        /// </summary>
        private void ParseArgs (string[] args) {
            foreach(string s in args) {
                string s1 = s.ToUpper();
                if(s1.StartsWith("/TAB:")) tabName = s.Substring(5);
                if(s1.StartsWith("/PATH:")) {
                    path = s.Substring(6);
                    // Only the end is trimmed: /PATH:C:\Lib\ becomes C:\Lib, while a leading quote
                    // stays.
                    path = path.TrimEnd(" \"\\".ToCharArray());
                }
                if(s1.StartsWith("/PLATFORM:")) {
                    processingPlatform = true;
                    // A ';' is appended and each platform name is searched for with ';' after it.
                    // So /PLATFORM:a;b selects both listed platforms regardless of case and adds
                    // all their product names.
                    string platformNames = s1.Substring(10) + ";";
                    foreach (Platform platform in platforms)
                        if(platformNames.IndexOf(platform.PlatformName.ToUpper() + ";") != -1)
                            foreach (string productName in platform.ProductNames)
                                appNames.Add(productName);
                }
                if(s1.StartsWith("/APP:")) {
                    string app = s.Substring(5);
                    appNames.Add(app);
                }
                // /SHOWAPPS is a prefix match, while /REMOVE must match the whole argument after
                // upper-casing.
                if(s1.StartsWith("/SHOWAPPS")) showApps = true;
                if(s1 == "/REMOVE") removeAction = true;
            }
        }
        /// <summary>
        /// MakeTransparent with no argument makes the bitmap's lower-left pixel colour transparent.
        /// </summary>
        private void Form1_Load (object sender, System.EventArgs e) {
            ((Bitmap)pictureBox1.Image).MakeTransparent();
        }
        /// <summary>
        /// An empty string leaves that label unchanged, so callers can update one line at a time.
        /// Refresh repaints at once because Main never runs a message loop.
        /// </summary>
        private void ShowHelp (string s1, string s2) {
            if (s1 != "") label1.Text = s1;
            if (s2 != "") label2.Text = s2;
            this.Refresh();
        }
        /// <summary>
        /// Returns the text after the last dot, or the whole string if it has none: "A.B.C" gives
        /// "C".
        /// </summary>
        private string ShortName(string s) {
            int index = s.LastIndexOf(".") + 1;
            if (index > 0) return s.Substring(index, s.Length - index);
            return s;
        }
        private void CloseForm() {
            CloseForm(2000);
        }
        /// <summary>
        /// Spins until i milliseconds have passed, then closes the form. It compares the difference
        /// rather than the raw TickCount values, so the wait still ends when the counter wraps.
        /// </summary>
        private void CloseForm(int i) {
            try {
                tick = Environment.TickCount + i;
                do {} while (tick - Environment.TickCount > 0);
                this.Close();
            } catch {}
        }
        /// <summary>
        /// The check repeats after each OK, so the prompt comes back until no devenv process is
        /// left. A return of true means the user cancelled and Main stops.
        /// </summary>
        bool CloseVSQuestion() {
            while (IsOpenVS())
                if(MessageBox.Show(this,
                        "Setup has found that MS Visual Studio .NET is running.\r\n" +
                        "Please close it and click the OK button to continue the installation process.\r\n" + 
                        "To skip this operation click Cancel." ,
                        "Setup Wizard", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.Cancel)
                    return true;
            return false;
        }
        /// <summary>
        /// Looks for any process named devenv, whatever its version.
        /// </summary>
        bool IsOpenVS() {
            System.Diagnostics.Process[] pl = System.Diagnostics.Process.GetProcesses();
            foreach (System.Diagnostics.Process p in pl)
                // A process that ends while the list is read has no name any more; it is skipped.
                try { if(p.ProcessName == "devenv") return true; } catch (InvalidOperationException) {}
            return false;
        }
        /// <summary>
        /// Any version other than 71 or 80, including the default 70, maps to the 7 ProgID.
        /// </summary>
        string VisualStudioID(int version) {
            switch(version) {
                case 71:
                    return "VisualStudio.DTE.7.1";
                case 80:
                    return "VisualStudio.DTE.8.0";
                default:
                    return "VisualStudio.DTE.7";
            }
        }
        /// <summary>
        /// True when no type is found for that version's ProgID.
        /// </summary>
        bool IsNotExistVS(int version){
            Type type = ComActivation.ProgIDLookup.GetTypeFromProgID(VisualStudioID(version), false);
            return type == null;
        }
        /// <summary>
        /// The first argument starting with /Q, in any case, hides the form: manual position far
        /// off screen and zero size. If setting these throws, the run is still treated as silent.
        /// </summary>
        protected bool IsSilent(string[] args) {
            try {
                foreach(string s in args) {
                    string s1 = s.ToUpper();
                    if (s1.StartsWith("/Q")) {
                        this.StartPosition = FormStartPosition.Manual;
                        this.Left = -10000;
                        this.Top = -10000;
                        this.Width = 0;
                        this.Height = 0;
                        return true;
                    }
                }
                return false;
            } catch {
                return true;
            }
        }
        // helper
        protected virtual void PrintHelp(int code) {
            // Code 0 means no names were given and 1 means no known product. Code 2 lists the
            // products, enlarging the form and label by 150 pixels and keeping them up for seven
            // seconds.
            switch(code) {
                case 0:
                    ShowHelp("Error: ", "Command line arguments is empty...");
                    CloseForm();
                    break;
                case 1:
                    ShowHelp("Error:", "Wrong ProductName!"); 
                    CloseForm();
                    break;
                case 2:
                    this.Height += 150;
                    label2.Height += 150;
                    this.PrintApps();
                    CloseForm(7000);
                    break;
            }
        }
        protected virtual void PrintApps() {
            // Keys a Hashtable on AppName to drop duplicates, then sorts the names and shows them
            // one per line, each indented by three spaces.
            Hashtable list = new Hashtable();
            foreach (ProductItem item in products) list[item.AppName] = 1;
            ArrayList list1 = new ArrayList();
            list1.AddRange(list.Keys);
            list1.Sort();
            string s = "";
            foreach (string name in list1) s += "   " + name + "\r\n";
            ShowHelp("Supported products:", s);
        }
        /// <summary>
        /// Compares each product's AppName with the requested names exactly and case-sensitively;
        /// one hit returns true.
        /// </summary>
        protected virtual bool CheckApp(ArrayList appNames) {
            foreach(ProductItem item in products) { 
                foreach(string s in appNames) {
                    if(item.AppName == s) return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Steps for one version: report status, create the DTE, register the message filter, and
        /// create then delete a temporary project. Then it opens the Toolbox, clears old items from
        /// every tab the components map to, adds them unless removing, and clears one fixed tab
        /// name. The finally block quits Visual Studio and revokes the filter, and the outer catch
        /// hides any error.
        /// </summary>
        public virtual void Execute(string[] args) {
            ArrayList components;
            try {
                // Version 70 shows 2002, 71 shows 2003, and any other value shows 2005.
                ShowHelp((RemoveAction ? "Removing" : "Registering") + " Visual Studio " + 
                    (vsVersion == 70 ? "2002" : 
                    (vsVersion == 71 ? "2003" : "2005") ) + " Toolbox icons...", "");
                Type type = ComActivation.ProgIDLookup.GetTypeFromProgID(this.VisualStudioID(vsVersion), false);
                if (type == null) return;
                DTE dte = Activator.CreateInstance(type) as DTE;
                // Registered before the DTE is driven, so that calls Visual Studio rejects as busy
                // are retried as RetryRejectedCall allows.
                MessageFilter.Register();
                if (dte == null){
                    ShowHelp("*** Error:", "Can't create dte instance : VS.NET version - " + vsVersion.ToString());
                    return;
                }

                try {
                    // Any existing folder is deleted first because AddFromTemplate is given this
                    // exact path. Afterward the solution is closed unsaved and the folder is
                    // deleted again.
                    string tempPath = Environment.CurrentDirectory + @"\tempProj";
                    if(System.IO.Directory.Exists(tempPath)) System.IO.Directory.Delete(tempPath, true);
                    // Tries the WindowsApplication.zip template for CSharp, then VisualBasic, then
                    // lower-case csharp; a null or empty result moves on to the next name.
                    string fullName = ((Solution2) dte.Solution).GetProjectTemplate("WindowsApplication.zip", "CSharp");
                    if(fullName == null || fullName == string.Empty)
                        fullName = ((Solution2) dte.Solution).GetProjectTemplate("WindowsApplication.zip", "VisualBasic");
                    if(fullName == null || fullName == string.Empty)
                        fullName = ((Solution2) dte.Solution).GetProjectTemplate("WindowsApplication.zip", "csharp");
                    dte.Solution.AddFromTemplate(fullName, tempPath, "temp.cproj", false);
                    dte.Solution.Close(false);
                    System.IO.Directory.Delete(tempPath, true);

                    dte.ExecuteCommand("View.PropertiesWindow", "");
                    // The window found by this GUID supplies the Toolbox through its Object
                    // property.
                    EnvDTE.Window win = dte.Windows.Item("{B1E99781-AB81-11D0-B683-00AA00A3EE26}"); 
                    dte.Windows.Item("{EEFA5220-E298-11D0-8F78-00A0C9110057}");
                    win.Activate();
                    EnvDTE.ToolBox toolbox = win.Object as EnvDTE.ToolBox; 
                    ToolBoxTabs tabs = toolbox.ToolBoxTabs;
                    // Must be set before GetAllComponents, which uses it to choose each product's
                    // platform path.
                    if(path == "") autoDetectPath = true;
                
                    // Sorted by tab, preferred component, preferred product, product name and type
                    // name; see ComponentComparer.
                    components = GetAllComponents();

                    string tab = "";
                    dte.ExecuteCommand("View.PropertiesWindow", "");
                    // Clears these components from each tab they map to, without creating tabs. A
                    // tab left holding exactly one item is then deleted.
                    foreach (string it in GetTabNames(components)) {
                        ToolBoxTab tgt = FindOrCreateTab(tabs, it, false);
                        try{
                            if(tgt != null) {
                                tgt.Activate();
                                DestroyItems(tgt, components);
                                if(tgt.ToolBoxItems.Count == 1) tgt.Delete();                                                      
                            }
                        }    catch {}
                    }
                    if (!RemoveAction) {
                        foreach (ComponentInfo ci in components) {              
                            // With auto-detection the shared path field is overwritten for each
                            // component, and RegisterComponent builds its reference from it.
                            if (this.autoDetectPath) path = GetPath (ci.AppName);
                            tab = GetTabName(ci.AppName);                    
                            ToolBoxTab ts = FindOrCreateTab(tabs, tab, true);
                            // When a tab cannot be found or created, the whole run ends here; Quit and
                            // Revoke still run.
                            if(ts == null) return;
                            ts.Activate();
                            // Nothing is added when no path is known for this component's
                            // platform.
                            if (!RemoveAction && Path != "") RegisterComponent (ts, ci);
                            try{
                                // Checked after each component, so a tab that still has only one
                                // item, such as a new tab whose add failed, is deleted.
                                if(ts.ToolBoxItems.Count == 1) ts.Delete();                                                 
                            }    catch {}
                        }
                    }
                    // Unless /TAB: named it, the tab with this fixed name is also cleared of these
                    // components and deleted if one item is left.
                    if (TabName != "Developer Express") {
                        ToolBoxTab tgt = FindOrCreateTab(tabs, "Developer Express", false);
                        if(tgt != null) {
                            tgt.Activate();
                            DestroyItems(tgt, components);
                            if(tgt.ToolBoxItems.Count == 1) tgt.Delete(); 
                        }
                    } 
                } finally {
                    // Also runs on the early return taken when a tab cannot be created.
                    dte.Quit();
                    MessageFilter.Revoke();
                }
            }
            catch {}
        }
        void RunWinFormControlsCreator (bool removeAction) {
            // WinForm Controls
            string[] tmp = new string[]{removeAction ? "RemoveDXControls" : ""};
            // Passes "RemoveDXControls" as the only argument when removing, otherwise an empty
            // string, together with the requested names.
            WinFormControlsCreator wcc = new WinFormControlsCreator(tmp, appNames);
        }
        #region debug methods
        private void WriteLine(string s) {
        }
        /// <summary>
        /// Gets the object's IUnknown and calls QueryInterface with every interface ID registered
        /// under HKEY_CLASSES_ROOT\Interface. It releases each pointer obtained and reports the
        /// interface's registered default name, then releases the IUnknown at the end.
        /// </summary>
        private void ExamineObject (object o) {
            if (o == null) return;
            IntPtr p = Marshal.GetIUnknownForObject(o);
            if (p == IntPtr.Zero) return;
            WriteLine("Examining object... ");
            RegistryKey rk = Registry.ClassesRoot.OpenSubKey(@"Interface");
            string[] iids = rk.GetSubKeyNames();
            foreach (string iid in iids) {
                // The Guid constructor throws on a subkey name that is not a GUID.
                Guid iidGuid = new Guid(iid);
                IntPtr tmp = IntPtr.Zero;
                Marshal.QueryInterface(p, ref iidGuid, out tmp);
                if (tmp != IntPtr.Zero) {
                    Marshal.Release(tmp);
                    RegistryKey rk2 = rk.OpenSubKey(iid);
                    object o2 = rk2.GetValue("");
                    rk2.Close();
                    if (o2 != null)
                        WriteLine(string.Format("Supports: {0}", o2.ToString()));
                }
            }
            Marshal.Release(p);
        }
        #endregion
       
        /// <summary>
        /// DTE collections are 1-based, so the loop runs from 1 to Count, and the name match is
        /// exact. With create false a missing tab gives null; otherwise a new tab is added and
        /// returned.
        /// </summary>
        ToolBoxTab FindOrCreateTab (ToolBoxTabs tabs, string name, bool create) {
            if (tabs == null) return null;
            for (int i = 1; i <= tabs.Count; i++) {
                ToolBoxTab tab = tabs.Item(i);
                if (tab.Name == name)
                    return tab;
            }
            if (!create) return null;
            return tabs.Add(name);
        }
        /// <summary>
        /// Distinct tab names in first-seen order. When /TAB: was given, GetTabName returns that
        /// value for every component, so there is only one name.
        /// </summary>
        private string[] GetTabNames (ArrayList components) {
            ArrayList list = new ArrayList();
            foreach (ComponentInfo info in components) {
                string name = GetTabName(info.AppName);
                if (!list.Contains(name)) list.Add(name);
            }
            return list.ToArray(typeof (string)) as string[];
        }
        // components
        private class ComponentInfo {
            public ProductItem Item;
            public Type Component;
            string assembly;
            public ComponentInfo (ProductItem item, string assembly, Type component) {
                this.Item = item;
                this.Component = component;
                this.assembly = assembly;
            }
            public string AppName {
                get { return Item.AppName;  }
            }
            public string Assembly {
              get { return assembly;  }
            }
        }

		/// <summary>
		/// Compares components by tab name, then by position in mustBeFirstComponents, then in
		/// mustBeFirstApps, then by product name and finally by type name.
		/// </summary>
		private class ComponentComparer : IComparer {
			toolBoxForm form;
			public ComponentComparer (toolBoxForm form) {
				this.form = form;
			}
			/// <summary>
			/// Short type names placed ahead of all others in this order; names not listed rank as
			/// 1000 through CheckIndex.
			/// </summary>
			static string[] mustBeFirstComponents = new string[] {
				 "GridControl", 
				 "SimpleButton", 
				 "BarManager", 
				 "DockManager", 
				 "BarAndDockingController", 
				 "DefaultLookAndFeel",
				 "PopupMenu", 
				 "SchedulerControl", 
				 "PivotGridControl", 
				 "TreeList", 
				 "NavBarControl", 
				 "XtraTabControl",
				 "XtraVerticalGrid", 
                 "ASPxGrid", 
                  "ASPxDataController", 
                  "ASPxDataNavigator", 
                  "ASPxLookAndFeelController"
			  };
			static string[] mustBeFirstApps = new string[] {
				"XtraEditors",
				"XtraUtils",	
				"XtraGrid",
                "XtraBars"												
			};
			int IComparer.Compare (object a, object b) {
				ComponentInfo xa=(ComponentInfo)a;
				ComponentInfo xb=(ComponentInfo)b;
				int result = Comparer.Default.Compare(form.GetTabName(xa.AppName), form.GetTabName(xb.AppName));
				if(result != 0) return result;				
				int iindex = Array.IndexOf(mustBeFirstComponents,xa.Component.Name);
				int jindex = Array.IndexOf(mustBeFirstComponents,xb.Component.Name);
				// This branch runs when neither type is listed, or both have the same position.
				// Example: GridControl (0) against an unlisted type (-1, ranked 1000) skips it,
				// and the final compare puts GridControl first.
				if(iindex == -1 && jindex == -1 || iindex == jindex) {
                    iindex = CheckIndex(Array.IndexOf(mustBeFirstApps, xa.AppName));
                    jindex = CheckIndex(Array.IndexOf(mustBeFirstApps, xb.AppName));
                    result = Comparer.Default.Compare(iindex, jindex);
                    if (result == 0)
                        result = Comparer.Default.Compare(xa.AppName, xb.AppName);
                    if(result == 0)
						result = Comparer.Default.Compare(xa.Component.Name,xb.Component.Name);
					return result;
				}
                return Comparer.Default.Compare(CheckIndex(iindex), CheckIndex(jindex));
            }

            /// <summary>
            /// Turns "not found" (-1) into 1000 so that unlisted entries sort after every listed
            /// one.
            /// </summary>
            int CheckIndex (int index) {
                if (index < 0)
                    return 1000;
                return index;
            }
		}
        /// <summary>
        /// Unknown names are skipped; a name given twice adds its components twice.
        /// </summary>
        ArrayList GetAllComponents () {
			ArrayList result = new ArrayList();
			foreach (string name in this.AppNames) {
				ProductItem item = GetProduct(name);
				if (item == null) continue;
				GetComponents (item, result);
			}
			result.Sort(new ComponentComparer(this));
			return result;
		}
	
        /// <summary>
        /// Registers the components of every product with this name into tab, and shows the total
        /// error count if it is not zero.
        /// </summary>
        void AddItems (EnvDTE.ToolBox toolbox, ToolBoxTab tab, string appName) {
            int errors = 0;
            foreach (ProductItem item in products) {
                if (item.AppName == appName)
                    errors += RegisterComponents (tab, item);
            }
            if (errors != 0)
                ShowHelp("", string.Format(" * {0} error(s) during creation", errors));
        }
        /// <summary>
        /// Keeps only types that are public and not abstract and derive from Component or
        /// WebControl. The type must also not be XtraUserControl, be named in the entry's list, and
        /// have a public parameterless constructor.
        /// </summary>
        private void GetComponents(string path, ProductItem item, ToolBoxComponents toolBox, ArrayList list){
            string assembly = "";
            // When a platform was requested and the path field is not empty, a missing assembly
            // file is skipped. Otherwise LoadFrom throws for it and the exception propagates to
            // the caller.
            if(processingPlatform && Path.Length > 0) {
                string assemblyName = string.Format(@"{0}\{1}.dll", path, toolBox.Assembly);
                if(!System.IO.File.Exists(assemblyName))
                    return;
            }
            
            string[] names = toolBox.Names;            
            assembly = string.Format(@"{0}\{1}.dll", path, toolBox.Assembly);
            Assembly asm = Assembly.LoadFrom(assembly);
            Type[] types = asm.GetTypes();
            foreach (Type type in types) {
                if (!type.IsPublic || type.IsAbstract) continue;
                if (!type.IsSubclassOf(typeof(Component)) && !type.IsSubclassOf(typeof (WebControl))) continue;
                if (type.Name == "XtraUserControl") continue;
                if (Array.IndexOf(names, type.FullName) < 0) continue; // Exclude not marked Components
                if (type.GetConstructor (new Type[0]) == null) continue;
                // One entry is added per matching type, so an assembly listed twice in a product,
                // as DevExpress.SolriNex.Core is, is loaded and scanned twice with different name
                // lists.
                list.Add (new ComponentInfo(item, toolBox.Assembly, type));    
            }
        }
        /// <summary>
        /// Uses the platform path when auto-detecting, otherwise the /PATH: value, and scans each
        /// assembly entry of the product in turn.
        /// </summary>
        protected void GetComponents(ProductItem item, ArrayList list) {
            string path = this.Path;
            if (autoDetectPath)
                path = GetPath(item.AppName);
            ToolBoxComponents[] toolBoxes = item.Components;
            foreach (ToolBoxComponents toolBox in toolBoxes)
                GetComponents (path, item, toolBox, list);
        }
        /// <summary>
        /// Builds a reference of the form "Type.FullName, path\assembly.dll": path C:\Lib and
        /// assembly A.B with type A.B.X give "A.B.X, C:\Lib\A.B.dll". Success is judged only by the
        /// tab's item count growing.
        /// </summary>
        private int RegisterComponent(ToolBoxTab tab, ComponentInfo info) {
            int errors = 0;
            Type type = info.Component;
            string componentRef = string.Format("{0}, {1}\\{2}.dll", type.FullName, Path, info.Assembly);
            int initCount = tab.ToolBoxItems.Count;
            string preffiksName = type.Name;
            tab.ToolBoxItems.Add (preffiksName, componentRef, vsToolBoxItemFormat.vsToolBoxItemFormatDotNETComponent);            
            string shortName = type.Name;
          
            if(initCount < tab.ToolBoxItems.Count) ShowHelp("", "created link: " + shortName);
            else {
                // Under /PLATFORM: an item that did not appear is reported neither on screen nor
                // as an error.
                if(this.processingPlatform) return 0;
                ShowHelp("", "error link: " + shortName);
                errors ++;
            }
            return errors;
        }
        /// <summary>
        /// Scans the product's assemblies and registers each component found; the return value is
        /// the total of failed adds.
        /// </summary>
        protected virtual int RegisterComponents(ToolBoxTab tab, ProductItem item) {
            int errors = 0;
            ArrayList list = new ArrayList();
            GetComponents (item, list);            
            foreach (ComponentInfo info in list) {
                errors += RegisterComponent(tab, info);             
            }
            return errors;
        }
        /// <summary>
        /// Rebuilds the product's component list by loading its assemblies, then removes the
        /// matching items from tab.
        /// </summary>
        private void DestroyItem (ToolBoxTab tab, string appName) {
            ArrayList list = new ArrayList();
            ProductItem item = GetProduct(appName);
            
            if (item == null) return;
            GetComponents (item, list);
            DestroyItems(tab, list);
        }
        /// <summary>
        /// Walks items from last to first so that a deletion does not shift items not yet visited.
        /// The index is clamped to the current count because a delete may shrink the collection.
        /// Items match on short type name only. An exception while checking one item moves on to
        /// the next item, and an error in the collection itself ends the walk.
        /// </summary>
        private void DestroyItems (ToolBoxTab tab, ArrayList list) {
            try{
                for(int i = tab.ToolBoxItems.Count; i > 0 ; i--) {
                    i = Math.Min(i, tab.ToolBoxItems.Count);
                    ToolBoxItem item = tab.ToolBoxItems.Item(i);
                    foreach(ComponentInfo info in list) {
                        Type type = info.Component;
                        try{               
                            if(item.Name == type.Name)
                            {
                                item.Delete();
                                ShowHelp("", "deleted link: " + type.Name);
                                break;
                            }
                        }catch {
                            break;
                        }
                    }
                }
            }catch{}
        }
        /// <summary>
        /// Repeats whole passes until one leaves the tab's item count unchanged.
        /// </summary>
        private void DestroyItems (ToolBoxTab tab, string appName) {
            try {
                int count;
                do {
                    count = tab.ToolBoxItems.Count;
                    DestroyItem(tab, appName);
                } while (count != tab.ToolBoxItems.Count);
            } catch {}
        }
        /// <summary>
        /// Gives an empty string when no platform lists the product.
        /// </summary>
        private string GetPath (string appName) {
            Platform platform = GetPlatform (appName);
            if (platform == null) return "";
            return platform.Path;
        }
        /// <summary>
        /// Returns the first platform whose ProductNames holds appName exactly, or null.
        /// </summary>
        private Platform GetPlatform (string appName) {
            foreach(Platform platform in platforms){
                foreach(string name in platform.ProductNames){
                    GetProduct(name);
                    if(name == appName) return platform;
                }
            }
            return null;
        }
		/// <summary>
		/// A /TAB: value takes precedence, then the platform's page name; with neither, the empty
		/// TabName is returned.
		/// </summary>
		internal string GetTabName (string appName) {
			if (TabName != "") return TabName;
			Platform platform = GetPlatform(appName);
			if (platform != null)
				return platform.ToolBoxPageName;
			return TabName;
		}
        /// <summary>
        /// Linear search that returns the first product whose AppName equals name exactly, or null.
        /// </summary>
        protected ProductItem GetProduct (string name) {
            for (int i = 0; i < products.Length; i++) {
                if (products[i].AppName == name)
                    return products[i];
            }
            return null;
        }
    }
    /// <summary>
    /// COM message filter for the calling thread: Register installs a new instance, and Revoke
    /// removes it by passing null. Message filters apply to single-threaded apartments, which is
    /// why Main carries STAThread.
    /// </summary>
    internal class MessageFilter : IOleMessageFilter
	{

		// Class containing the IOleMessageFilter
		// thread error-handling functions.

		// Start the filter.
		public static void Register()
		{
			// The filter that was in place before is returned in oldFilter and is not kept.
			IOleMessageFilter newFilter = new MessageFilter(); 
			IOleMessageFilter oldFilter = null; 
			CoRegisterMessageFilter(newFilter, out oldFilter);
		}

		// Done with the filter, close it.
		public static void Revoke()
		{
			IOleMessageFilter oldFilter = null; 
			CoRegisterMessageFilter(null, out oldFilter);
		}
		
		// IOleMessageFilter functions.
		// Handle incoming thread requests.
		int IOleMessageFilter.HandleInComingCall(int dwCallType, 
			System.IntPtr hTaskCaller, int dwTickCount, System.IntPtr
			lpInterfaceInfo) 
		{
			//Return the flag SERVERCALL_ISHANDLED.
			return 0;
		}

		// Thread call was rejected, so try again.
		int IOleMessageFilter.RetryRejectedCall(System.IntPtr
			hTaskCallee, int dwTickCount, int dwRejectType)
		{
			if (dwRejectType == 2) 
				// flag = SERVERCALL_RETRYLATER.
			{
				// Retry the thread call immediately if return >=0 & 
				// <100.
				return 99;
            } 
			// Too busy; cancel call.
			return -1; 
		} 

		int IOleMessageFilter.MessagePending(System.IntPtr hTaskCallee,
			int dwTickCount, int dwPendingType)
		{
			//Return the flag PENDINGMSG_WAITDEFPROCESS.
			return 2; 
		}

		/// <summary>
		/// Ole32 function that installs a filter for the current thread and returns the one it
		/// replaces.
		/// </summary>
		[DllImport("Ole32.dll")]
		private static extern int	CoRegisterMessageFilter(IOleMessageFilter newFilter, out IOleMessageFilter oldFilter);
	}
}
