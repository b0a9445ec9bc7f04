/*
 * Finds plug-in assemblies, keeps a profile of each one in XML files, and loads each plug-in at
 * startup, on idle or on demand. The constructor reads the load options, restores the saved
 * profiles and scans the system and plug-in folders. StartUp then loads what each profile asks
 * for, and it loads restricted assemblies only after ProductManager.Initialize. TriggerIdle,
 * Demand and DemandEvent load the remaining assemblies later, and UnloadAll merges profile changes
 * from disk, saves the profiles and unloads everything. The methods share a reference-counted
 * user-data storage, the _LoadingCollection flag and _ProfilingAssembly, which switches the
 * Register methods on.
 */
#region Using Directives
    using System;
    using System.Reflection;
    using System.Security;
    using System.Security.Permissions;
    using System.Collections;
    using System.IO;
    using System.Xml;

    using Microsoft.Win32;
    using CR = DevExpress.SolriNex.Common;

    using DevExpress.SolriNex.Core;
    using Common = DevExpress.SolriNex.Common;
    using DevExpress.ZenmeRix.Loader;
    using DevExpress.ZenmeRix.Diagnostics;
    using DevExpress.ZenmeRix.Diagnostics.Loader;
    using Log = DevExpress.ZenmeRix.Diagnostics.Loader.Log;
    using DevExpress.SolriNex.Common;
    using DevExpress.ZenmeRix.IO;
    using DevExpress.ZenmeRix.Win32;
#endregion

namespace DevExpress.ZenmeRix.Loader
{
    /// <summary>
    /// Deriving from MarshalByRefObject lets callers in another application domain use this engine
    /// through a proxy instead of a copy.
    /// </summary>
    public class LoaderEngine : MarshalByRefObject, ILoaderEngine, ILoaderService
	{
		#region Constants
		private const string STR_LoadingSystemPlugIns = "Loading system plug-ins";
		private const string STR_LoadingPlugIns = "Loading plugins";
		/// <summary>
		/// Directory.GetFiles with this pattern and no SearchOption searches only the top folder,
		/// so DLLs in subfolders are not found unless they are listed in the user path settings.
		/// </summary>
		private const string STR_AssemblyPattern = "*.dll";
		/// <summary>
		/// The same name is used for the registry value and for the user override key in the loader
		/// options storage.
		/// </summary>
		private const string REG_LoadDXPlugInsOnly = "LoadDXPlugInsOnly";
		private const string CATEGORY_Loader = "Loader";
		private const string PAGENAME_Options = "Options";
		
		/// <summary>
		/// The event name and interval are passed only to the SystemEventThread constructor; the
		/// thread calls OnFileChanged when that event is raised.
		/// </summary>
		private const string STR_SysEventName = "SolriNexSettingsLoaderChangedEvent";
		private const uint UINT_TimeOutInterval = 500;
		#endregion

		#region Fields
		private DevExpress.SolriNex.Common.IFeedback		_Feedback;
		private PlugInAssemblyCollection					_SystemAssemblies;
		private PlugInAssemblyCollection					_PlugInAssemblies;
		/// <summary>
		/// The evaluation, expired and future collections are created empty in the constructor and
		/// exposed through properties; this class never scans or loads them.
		/// </summary>
		private PlugInAssemblyCollection					_EvaluationAssemblies;
		private PlugInAssemblyCollection					_ExpiredAssemblies;
		private PlugInAssemblyCollection					_FutureAssemblies;

		/// <summary>
		/// A non-null value makes Profiling true, which turns the Register methods from no-ops into
		/// recorders of demandable items for this assembly.
		/// </summary>
		private PlugInAssembly								_ProfilingAssembly;

		private bool										_LoadDXPlugInsOnly;
		
		/// <summary>
		/// Shared by nested callers and counted by the next field; GetPlugInUserDataStorage and
		/// ReleasePlugInUserDataStorage must be called in pairs.
		/// </summary>
		private DevExpress.SolriNex.Core.DecoupledStorage	_PlugInUserDataStorage;
		private int											_PlugInUserDataStorageCount;
		/// <summary>
		/// Maps an event name to an ArrayList of the PlugInAssembly objects that listen for it;
		/// DemandEvent removes the entry after its first demand.
		/// </summary>
		private Hashtable									_EventListeners = new Hashtable();
		/// <summary>
		/// True only while LoadCollection walks a collection; the finally block there resets it
		/// even if a load throws.
		/// </summary>
		internal bool										_LoadingCollection = false;

		/// <summary>
		/// Extra assembly paths read from the loader options; Combine adds them after the files
		/// found in the default folders.
		/// </summary>
		private string[]									_UserSystemPlugInPaths;
		private string[]									_UserPlugInPaths;
		
		private SystemEventThread							_SystemEventThread;
		/// <summary>
		/// The test-load domain and its manager are created by the TestLoadAppDomainManager
		/// property while assemblies are scanned, and released by FreeTestLoadAppDomainManager.
		/// </summary>
		private AppDomain									_TestLoadAppDomain;
		private PluginAssemblyAppDomainManager				_TestLoadAppDomainManager;
		#endregion
	    #region Constructor

        /// <summary>
        /// The order matters: options first, then empty collections, then saved profiles, then the
        /// disk scan. The disk scan must follow the profiles so GetPlugInAssemblies finds
        /// assemblies that are already profiled and only re-reads the changed ones. Log.Enter and
        /// Log.Exit are paired through the finally block.
        /// </summary>
        public LoaderEngine(DevExpress.SolriNex.Common.IFeedback feedback)
        {
            Log.BeginUpdate();
            Log.Enter("Initializing loader engine...");
            try
            {
                _Feedback = feedback;
                GetLoadOptions();
                _EvaluationAssemblies = new PlugInAssemblyCollection(this);
                _ExpiredAssemblies = new PlugInAssemblyCollection(this);
                _FutureAssemblies = new PlugInAssemblyCollection(this);
                _SystemAssemblies = new PlugInAssemblyCollection(this);
                _PlugInAssemblies = new PlugInAssemblyCollection(this);

                using (DevExpress.SolriNex.Core.DecoupledStorage storage = GetLoaderOptionsStorage())
                {
                    // Combine returns an empty array when either input is null, so these reads
                    // must return arrays for any assembly in the matching default folder to be
                    // scanned.
                    _UserSystemPlugInPaths = storage.ReadStrings("Paths", "System", true);
                    _UserPlugInPaths = storage.ReadStrings("Paths", "PlugIns", true);
                }

                // A version change discards stored profiles, so every assembly is read again from
                // disk below; NewZenmeRixVersion also writes the new version, so this happens once
                // per version.
                if (!NewZenmeRixVersion())
                {
                    LoadProfiles();
                }
                else
                {
                    Log.SendMsg("ZenmeRix version number has changed -- discarding old plug-in profiles");
                }

                // Reading the property creates and starts the event thread on first use, so
                // file-change notifications begin before the disk scan.
                SystemEventThread.Event += new EventHandler(OnFileChanged);

                // System plug-ins are scanned before ordinary plug-ins, and StartUp loads them in
                // the same order.
                GetSystemPlugIns();
                GetPlugIns();

                // The test-load domain is needed only while load types are read during the scan,
                // so it is unloaded before the constructor returns.
                FreeTestLoadAppDomainManager();
            }
            finally
            {
                Log.Exit();
                Log.EndUpdate();
            }
        }

        #endregion
        #region Utilities

        /// <summary>
        /// Later sources override earlier ones: false by default, then the local machine registry,
        /// then the current user registry, then the stored user override. For example, a machine
        /// value of 1 and a user value of 0 give false, unless the stored override says true.
        /// </summary>
        private void GetLoadOptions()
        {
            _LoadDXPlugInsOnly = false;
            string registryRoot = DevExpress.SolriNex.Common.ZenmeRixPaths.GetInstance().RegistryRoot;
            ReadLocalMachineValues(registryRoot);
            ReadCurrentUserValues(registryRoot);
            ReadUserOverrides();
        }
        private void ReadCurrentUserValues(string registryRoot)
        {
            RegistryKey root = Registry.CurrentUser;
            RegistryKey key = root.OpenSubKey(registryRoot);
            ReadRegistryValues(key);
        }
        private void ReadLocalMachineValues(string registryRoot)
        {
            RegistryKey root = Registry.LocalMachine;
            RegistryKey key = root.OpenSubKey(registryRoot);
            ReadRegistryValues(key);
        }
        /// <summary>
        /// Only an integer value changes the flag: 1 sets it and any other integer clears it. A
        /// missing key, a missing value or a value of another type leaves the result of the
        /// previous source in place.
        /// </summary>
        private void ReadRegistryValues(RegistryKey key)
        {
            if (key == null)
                return;
            object val = key.GetValue(REG_LoadDXPlugInsOnly);
            if (val != null && val.GetType() == typeof(int))
            {
                if (((int)val) == 1)
                    _LoadDXPlugInsOnly = true;
                else
                    _LoadDXPlugInsOnly = false;
            }
        }
        private void ReadUserOverrides()
        {
            using (DevExpress.SolriNex.Core.DecoupledStorage storage = GetLoaderOptionsStorage())
            {
                // Passing the current value as the default keeps the registry result when no
                // override is stored.
                _LoadDXPlugInsOnly = storage.ReadBoolean("Overrides", REG_LoadDXPlugInsOnly, _LoadDXPlugInsOnly);
            }
        }
        private DevExpress.SolriNex.Core.DecoupledStorage GetLoaderOptionsStorage()
        {
            return new DevExpress.SolriNex.Core.DecoupledStorage(CATEGORY_Loader, PAGENAME_Options);
        }
        /// <summary>
        /// Returns true when the stored version string differs from the current one, and writes the
        /// current one at the same time, so a second call in the same version returns false.
        /// </summary>
        private bool NewZenmeRixVersion()
        {
            using (DevExpress.SolriNex.Core.DecoupledStorage options = GetLoaderOptionsStorage())
            {
                string lastVersionUsed = options.ReadString("General", "LastZenmeRixVersion");
                CR.Version currentVersion = new CR.Version(3, 2, 3, 0);
                bool versionNumberDifferent = (lastVersionUsed != currentVersion.ToString());
                if (versionNumberDifferent)
                    options.WriteString("General", "LastZenmeRixVersion", currentVersion.ToString());

                return versionNumberDifferent;
            }
        }
        /// <summary>
        /// Defaults come first. For example, 3 folder files and 2 user paths give a 5-element array
        /// with the folder files at indexes 0 to 2. A null input yields an empty array rather than
        /// the other array.
        /// </summary>
        private string[] Combine(string[] array1, string[] array2)
        {
            if (array1 == null || array2 == null)
                return new string[0];

            string[] result = new string[array1.Length + array2.Length];
            Array.Copy(array1, result, array1.Length);
            Array.Copy(array2, 0, result, array1.Length, array2.Length);
            return result;
        }
        /// <summary>
        /// A file already in the collection, for example from loaded profiles, is re-read only when
        /// AssemblyChanged reports a change. A new file gets a fresh PlugInAssembly whose options
        /// are read and which is then added. A file name listed twice takes the Contains branch on
        /// its second occurrence.
        /// </summary>
        private void GetPlugInAssemblies(string[] fileNames, PlugInAssemblyCollection collection)
        {
            if (fileNames.Length == 0)
                return;

            for (int i = 0; i < fileNames.Length; i++)
            {
                if (collection.Contains(fileNames[i]))
                {
                    PlugInAssembly plugInAssembly = collection[fileNames[i]];
                    if (plugInAssembly.AssemblyChanged)
                        plugInAssembly.ReadLoadTypeFromAssembly(TestLoadAppDomainManager);
                }
                else
                {
                    PlugInAssembly plugInAssembly = new PlugInAssembly(this, fileNames[i]);
                    plugInAssembly.TryToReadOptionsFromAssembly(TestLoadAppDomainManager);
                    collection.Add(plugInAssembly);
                }
            }
        }
        private void GetSystemPlugIns()
        {
            // Directory.GetFiles throws if the folder is missing, and nothing here catches it, so
            // the exception reaches the constructor's caller.
            string[] defaultPlugInPaths = Directory.GetFiles(DevExpress.SolriNex.Common.ZenmeRixPaths.GetInstance().SystemPlugInsPath, STR_AssemblyPattern);
            string[] fileNames = Combine(defaultPlugInPaths, _UserSystemPlugInPaths);
            GetPlugInAssemblies(fileNames, _SystemAssemblies);
        }
        private void GetPlugIns()
        {
            string[] defaultPlugInPaths = Directory.GetFiles(DevExpress.SolriNex.Common.ZenmeRixPaths.GetInstance().PlugInsPath, STR_AssemblyPattern);
            string[] fileNames = Combine(defaultPlugInPaths, _UserPlugInPaths);
            GetPlugInAssemblies(fileNames, _PlugInAssemblies);
        }
        /// <summary>
        /// Loads the first assembly in list order that is unloaded, marked Idle and present on
        /// disk, and returns it only if it ends up loaded. The index advances only when the same
        /// object is still at position i, because loading can change the collection. If the entry
        /// at i was removed, the next entry slides into i and is checked without skipping it.
        /// </summary>
        private PlugInAssembly IdleLoadPlugIn(PlugInAssemblyCollection collection)
        {
            if (collection.HasUnloadedPlugIns)
            {
                for (int i = 0; i < collection.Count; )
                {
                    PlugInAssembly plugInAssembly = collection[i];
                    if (!plugInAssembly.Loaded && plugInAssembly.ActiveLoadType == PlugInLoadType.Idle && plugInAssembly.ExistsOnDisk)
                    {
                        Log.BeginUpdate();
                        Log.Enter(ImageType.Blue, "Loading {0} on idle.", Path.GetFileNameWithoutExtension(plugInAssembly.FileName));
                        try
                        {
                            plugInAssembly.Load();
                        }
                        finally
                        {
                            Log.Exit();
                            Log.EndUpdate();
                        }
                        // At most one assembly is loaded per call, so each idle tick does a
                        // bounded amount of work; null means nothing in this collection was
                        // loaded. One left unloaded (refused or failed) is passed over.
                        if (plugInAssembly.Loaded)
                            return plugInAssembly;
                    }
                    // The Count check keeps the indexer in range when loading removed the last
                    // entries.
                    if ((i < collection.Count) && (plugInAssembly == collection[i]))
                        i++;
                }
            }
            return null;
        }
        /// <summary>
        /// Both path helpers put the file in the loader category folder and let ZenmeRixPaths
        /// choose the read or write settings location.
        /// </summary>
        private string GetStorageReadPath(string fileName)
        {
            return DevExpress.SolriNex.Common.ZenmeRixPaths.GetInstance().GetSettingsReadPath(
                Path.Combine(CATEGORY_Loader, fileName)
                );
        }
        private string GetStorageWritePath(string fileName)
        {
            return DevExpress.SolriNex.Common.ZenmeRixPaths.GetInstance().GetSettingsWritePath(
                Path.Combine(CATEGORY_Loader, fileName)
                );
        }
        private void CreateDirectoryIfNeeded(string fileName)
        {
            string directory = Path.GetDirectoryName(fileName);
            // Demand throws a SecurityException if the caller lacks read and write access to the
            // folder, before any folder is created.
            new FileIOPermission(FileIOPermissionAccess.Read | FileIOPermissionAccess.Write, directory).Demand();
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
        }
        /// <summary>
        /// Any failure, such as a missing file or malformed XML, is logged and turned into an empty
        /// string, so the callers' comparison with "1.82" fails and the file is treated as
        /// unusable.
        /// </summary>
        private string ReadVersion(string fileName)
        {
            try
            {
                using (FileStream reader = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    XmlTextReader xr = new XmlTextReader(reader);
                    try
                    {
                        // A null XmlResolver keeps the reader from fetching external resources
                        // that the profile XML refers to.
                        xr.XmlResolver = null;
                        xr.WhitespaceHandling = WhitespaceHandling.None;
                        xr.MoveToContent();
                        return PlugInAssemblyCollection.ReadVersion(xr);           
                    }
                    finally
                    {
                        xr.Close();
                    }
                }
            }
            catch (Exception x)
            {
                Log.SendException(string.Format("Error reading from: {0}", fileName), x);
                return string.Empty;
            }
        }
        /// <summary>
        /// Returns true only when the file exists, its version is exactly "1.82" and LoadFromXml
        /// finishes without throwing. The file is copied to a temporary file and parsed from there,
        /// and the finally block deletes the copy on every path, including the early
        /// version-mismatch return.
        /// </summary>
        private bool LoadProfilesFromFile(string fileName, PlugInAssemblyCollection collection)
        {
            try
            {
                new FileIOPermission(FileIOPermissionAccess.Read, fileName).Demand();
                if (!File.Exists(fileName))
                    return false;
                // Parsing a private copy means that changes made to the original during the read
                // do not affect this parse.
                string tempFileName = Path.GetTempFileName();
                new FileIOPermission(FileIOPermissionAccess.Write, tempFileName).Demand();
                File.Copy(fileName, tempFileName, true);
                try
                {
                    if (ReadVersion(tempFileName) != "1.82")
                        return false;
                    using (MemoryStream reader = new MemoryStream(FileUtilities.ReadFile(tempFileName)))
                    {
                        XmlTextReader xr = new XmlTextReader(reader);
                        try
                        {
                            xr.XmlResolver = null;
                            xr.WhitespaceHandling = WhitespaceHandling.None;
                            xr.MoveToContent();
                            collection.LoadFromXml(xr);
                        }
                        finally
                        {
                            xr.Close();
                        }
                        return true;
                    }
                }
                finally
                {
                    File.Delete(tempFileName);
                }
            }
            catch (Exception x)
            {
                Log.SendException(string.Format("An exception occurred while loading plug-in profiles from {0}. Plug-ins will be re-profiled...", fileName), x);
                // Clearing drops any partly loaded entries, so the following disk scan profiles
                // every assembly in this collection again.
                collection.Clear();
                return false;
            }
        }
        /// <summary>
        /// Tries the preferred settings folder first and the install folder second. If both fail,
        /// only a warning is logged, and the collection is either empty or cleared, so the disk
        /// scan profiles everything again.
        /// </summary>
        private void LoadProfiles(string fileName, PlugInAssemblyCollection collection)
        {
            DevExpress.SolriNex.Common.ZenmeRixPaths paths = DevExpress.SolriNex.Common.ZenmeRixPaths.GetInstance();
            string relativeFileName = Path.Combine(CATEGORY_Loader, fileName);
            string fullFileName = Path.Combine(paths.SettingsPreferredPath, relativeFileName);
            if (LoadProfilesFromFile(fullFileName, collection))
                return;
            fullFileName = Path.Combine(paths.SettingsInstallPath, relativeFileName);
            if (LoadProfilesFromFile(fullFileName, collection))
                return;
            Log.SendWarning("Could not find valid version of {0}. Creating new file...", fileName);
        }
        /// <summary>
        /// Builds the same category-relative path as LoadProfiles, but under a caller-supplied
        /// settings root.
        /// </summary>
        private string GenerateProfilesFileName(string fileName, string SettingsPath)
        {
            DevExpress.SolriNex.Common.ZenmeRixPaths paths = DevExpress.SolriNex.Common.ZenmeRixPaths.GetInstance();
            string relativeFileName = Path.Combine(CATEGORY_Loader, fileName);
            string fullFileName = Path.Combine(SettingsPath, relativeFileName);
            return fullFileName;
        }

        /// <summary>
        /// Taking the user-data storage around both loads lets nested GetPlugInUserDataStorage
        /// calls reuse one instance instead of creating one per assembly. The finally block
        /// releases it and logs the time with up to six decimal places.
        /// </summary>
        private void LoadProfiles()
        {
            HighResolutionTimer timer = new HighResolutionTimer(true);
            GetPlugInUserDataStorage();
            try
            {
                LoadProfiles("system-plugin-profiles.xml", _SystemAssemblies);
                LoadProfiles("plugin-profiles.xml", _PlugInAssemblies);
            }
            finally
            {
                ReleasePlugInUserDataStorage();
                timer.Stop();
                Log.SendMsg(ImageType.SpecialEvent, "Profiles loaded: {0} seconds.", timer.Duration.ToString("0.######"));
            }
        }
        /// <summary>
        /// The whole document is written into a MemoryStream before FileUtilities.WriteFile is
        /// called, so an exception in StoreToXml never reaches the target file. Errors are logged
        /// and swallowed, so one failed file does not stop the other from being stored.
        /// </summary>
        private void StoreProfiles(string fileName, PlugInAssemblyCollection collection)
        {
            try
            {
                string fullFileName = GetStorageWritePath(fileName);
                CreateDirectoryIfNeeded(fullFileName);
                new FileIOPermission(FileIOPermissionAccess.Write, fullFileName).Demand();

                // Encoding.Unicode makes the profile files UTF-16 encoded.
                using (XmlTextWriter xw = new XmlTextWriter(new MemoryStream(), System.Text.Encoding.Unicode))
                {
                    xw.Formatting = Formatting.Indented;
                    xw.WriteStartDocument();
                    collection.StoreToXml(xw);
                    xw.WriteEndDocument();
                    xw.Flush();
                    FileUtilities.WriteFile(fullFileName, xw.BaseStream);
                }
            }
            catch (Exception x)
            {
                Log.SendException(string.Format("An exception occurred while storing plug-in profiles to {0}.", fileName), x);
            }
        }
        private void StoreProfiles()
        {
            HighResolutionTimer timer = new HighResolutionTimer(true);
            GetPlugInUserDataStorage();
            try
            {
                StoreProfiles("system-plugin-profiles.xml", _SystemAssemblies);
                StoreProfiles("plugin-profiles.xml", _PlugInAssemblies);
            }
            finally
            {
                ReleasePlugInUserDataStorage();
                timer.Stop();
                Log.SendMsg(ImageType.SpecialEvent, "Profiles stored: {0}", timer.Duration);
            }
        }
        /// <summary>
        /// Load returns flags, so Restricted is tested with a bitwise AND. A restricted assembly is
        /// added to the caller's list, which StartUp passes on to LoadRestrictedPlugIns.
        /// </summary>
        private void LoadPlugInAssembly(ArrayList restrictedPlugIns, PlugInAssembly plugInAssembly, string fileName, ImageType imageType, string msg)
        {
            try
            {
                Log.BeginUpdate();
                Log.Enter(imageType, msg, fileName);
                if ((PlugInLoadResult.Restricted & plugInAssembly.Load()) == PlugInLoadResult.Restricted)
                {
                    restrictedPlugIns.Add(plugInAssembly);
                    Log.SendMsg(ImageType.FileVer, "{0} has restrictions. Postponing load...", fileName);
                }
            }
            finally
            {
                Log.Exit();
                Log.EndUpdate();
            }
        }
        /// <summary>
        /// Wraps the loop with the feedback subtitle, log nesting and a timer; the finally block
        /// clears the subtitle even when a load throws.
        /// </summary>
        private PlugInAssembly[] LoadCollection(string message, PlugInAssemblyCollection collection)
        {
            HighResolutionTimer timer = new HighResolutionTimer(true);
            _Feedback.SubTitle = message;
            Log.BeginUpdate();
            Log.Enter(message);
            try
            {
                return LoadCollection(collection);
            }
            finally
            {
                timer.Stop();
                Log.Exit("{0} - {1}", message, timer);
                Log.EndUpdate();
                _Feedback.ClearSubTitle();
            }
        }
        /// <summary>
        /// Checks are made in this order. An already loaded assembly only gets a warning. One that
        /// needs profiling or has changed is loaded at once, whatever its load type, so that its
        /// profile is rebuilt. One with restrictions is postponed. Otherwise only Startup
        /// assemblies load here; Idle ones wait for TriggerIdle and Demand ones wait for a Demand
        /// call. Returns the postponed assemblies.
        /// </summary>
        private PlugInAssembly[] LoadCollection(PlugInAssemblyCollection collection)
        {
            _LoadingCollection = true;
            try
            {
                ArrayList restrictedPlugIns = new ArrayList();
                for (int i = 0; i < collection.Count; )
                {
                    // Progress is reported as item i + 1 of the current Count, for example 1 of 10
                    // for the first entry; Count can change while plug-ins load.
                    _Feedback.UpdateProgress(i + 1, collection.Count);
                    PlugInAssembly plugInAssembly = collection[i];
                    string fileName = Path.GetFileNameWithoutExtension(plugInAssembly.FileName);
                    _Feedback.Message = fileName + "...";
                    if (plugInAssembly.Loaded)
                    {
                        Log.SendMsg(ImageType.Warning, "{0} is already loaded.", fileName);
                        // The same guarded advance as in IdleLoadPlugIn, so an entry removed
                        // during loading does not cause the next one to be skipped.
                        if ((i < collection.Count) && (plugInAssembly == collection[i]))
                            i++;
                        continue;
                    }
                    if (plugInAssembly.NeedsProfiling || plugInAssembly.AssemblyChanged)
                    {
                        LoadPlugInAssembly(restrictedPlugIns, plugInAssembly, fileName, ImageType.Blue, "{0} has changed on disk. Loading and profiling...");
                        if ((i < collection.Count) && (plugInAssembly == collection[i]))
                            i++;
                        continue;
                    }
                    if (plugInAssembly.HasRestrictions)
                    {
                        Log.SendMsg(ImageType.FileVer, "{0} has restrictions. Postponing load...", fileName);
                        restrictedPlugIns.Add(plugInAssembly);
                    }
                    else switch (plugInAssembly.ActiveLoadType)
                        {
                            case PlugInLoadType.Startup:
                                LoadPlugInAssembly(restrictedPlugIns, plugInAssembly, fileName, ImageType.Green, "{0} loads at start up. Loading...");
                                break;

                            case PlugInLoadType.Idle:
                                Log.SendMsg(ImageType.CloudVer, "{0} loads on idle. Waiting for idle...", fileName);
                                break;

                            case PlugInLoadType.Demand:
                                Log.SendMsg(ImageType.CloudVer, "{0} loads on demand. Waiting for demand...", fileName);
                                break;
                        }
                    if ((i < collection.Count) && (plugInAssembly == collection[i]))
                        i++;
                }
                _Feedback.ClearMessage();
                _Feedback.ClearProgress();
                return (PlugInAssembly[])restrictedPlugIns.ToArray(typeof(PlugInAssembly));
            }
            finally
            {
                _LoadingCollection = false;
            }
        }

        /// <summary>
        /// Every assembly is unloaded before the collection is cleared, so no loaded assembly is
        /// dropped from the list while still loaded.
        /// </summary>
        public void UnloadCollection(PlugInAssemblyCollection collection)
        {
            HighResolutionTimer timer = new HighResolutionTimer(true);
            try
            {
                for (int i = 0; i < collection.Count; i++)
                {
                    collection[i].Unload();
                }
                collection.Clear();
            }
            finally
            {
                timer.Stop();
            }
        }

        /// <summary>
        /// Runs only after ProductManager.Initialize in StartUp. ForceAssemblyLoad comes before the
        /// IsRestricted check, and assemblies that stay restricted are logged and skipped.
        /// </summary>
        private void LoadRestrictedPlugIns(ArrayList restrictedPlugIns)
        {
            foreach (PlugInAssembly plugInAssembly in restrictedPlugIns)
            {
                string fileName = Path.GetFileNameWithoutExtension(plugInAssembly.FileName);

                plugInAssembly.ForceAssemblyLoad();

                if (plugInAssembly.IsRestricted)
                {
                    Log.SendMsg(ImageType.SecurityError, "{0} is restricted and cannot be registered.", fileName);
                    continue;
                }

                Log.BeginUpdate();
                Log.Enter(ImageType.Green, "Loading {0}...", fileName);
                try
                {
                    plugInAssembly.Load();
                }
                finally
                {
                    Log.Exit();
                    Log.EndUpdate();
                }
            }
        }
        /// <summary>
        /// The options are reloaded when either profile file reports changed options. Because
        /// &amp;&amp; short-circuits, the plug-in profile file is read only when the system profile
        /// file reports no change.
        /// </summary>
        private void OnFileChanged(object Sender, EventArgs arg)
        {
            if (!ReLoadSomeOptionsFromProfiles("system-plugin-profiles.xml", _SystemAssemblies, false) &&
                 !ReLoadSomeOptionsFromProfiles("plugin-profiles.xml", _PlugInAssemblies, false))
                return;
            DevExpress.SolriNex.Core.SolriNex.Options.ReloadAll();
        }
        /// <summary>
        /// The manager reference is cleared first. The domain is unloaded only if a manager
        /// existed, and the finally block clears the domain field even if AppDomain.Unload throws.
        /// </summary>
        private void FreeTestLoadAppDomainManager()
        {
            if (_TestLoadAppDomainManager == null)
                return;
            _TestLoadAppDomainManager = null;
            if (_TestLoadAppDomain == null)
                return;
            try
            {
                AppDomain.Unload(_TestLoadAppDomain);
            }
            finally
            {
                _TestLoadAppDomain = null;
            }
        }
        /// <summary>
        /// With addAssemblyToCollection true, as UnloadAll calls it, the file is read only when the
        /// collection reports ReloadNeeded. With false, as the file-change handler calls it, the
        /// file is always read. Only the preferred settings folder is read, through the same
        /// temporary copy and version check as LoadProfilesFromFile. Returns whether
        /// ReLoadSomeOptionsFromXml reported a change.
        /// </summary>
        private bool ReLoadSomeOptionsFromProfiles(string lFileName, PlugInAssemblyCollection collection, bool addAssemblyToCollection)
        {
            bool changed = false;
            if (addAssemblyToCollection)
            {
                if (!collection.ReloadNeeded)
                    return changed;
            }
            DevExpress.SolriNex.Common.ZenmeRixPaths paths = DevExpress.SolriNex.Common.ZenmeRixPaths.GetInstance();
            string relativeFileName = Path.Combine(CATEGORY_Loader, lFileName);
            string fullFileName = Path.Combine(paths.SettingsPreferredPath, relativeFileName);
            try
            {
                new FileIOPermission(FileIOPermissionAccess.Read, fullFileName).Demand();
                if (!File.Exists(fullFileName))
                    return changed;
                string tempFileName = Path.GetTempFileName();
                new FileIOPermission(FileIOPermissionAccess.Write, tempFileName).Demand();
                File.Copy(fullFileName, tempFileName, true);
                try
                {
                    if (ReadVersion(tempFileName) != "1.82")
                        return changed;
                    using (MemoryStream reader = new MemoryStream(FileUtilities.ReadFile(tempFileName)))
                    {
                        XmlTextReader xr = new XmlTextReader(reader);
                        try
                        {
                            xr.XmlResolver = null;
                            xr.WhitespaceHandling = WhitespaceHandling.None;
                            xr.MoveToContent();
                            changed = collection.ReLoadSomeOptionsFromXml(xr, addAssemblyToCollection);
                        }
                        finally
                        {
                            xr.Close();
                        }
                        return changed;
                    }
                }
                finally
                {
                    File.Delete(tempFileName);
                }
            }
            catch (Exception x)
            {
                Log.SendException(string.Format("An exception occurred while loading plug-in profiles from {0}. Plug-ins will be re-profiled...", lFileName), x);
                // On any failure the collection is emptied and false is returned, as in
                // LoadProfilesFromFile.
                collection.Clear();
                return false;
            }
        }
        /// <summary>
        /// The system plug-ins folder is searched before the plug-ins folder, so a file name found
        /// in both resolves to the system copy. On a miss fullPath is null and the result is false.
        /// </summary>
        internal static bool FindPlugIn(string fileName, out string fullPath)
        {
            DevExpress.SolriNex.Common.ZenmeRixPaths paths = DevExpress.SolriNex.Common.ZenmeRixPaths.GetInstance();

            fullPath = Path.Combine(paths.SystemPlugInsPath, fileName);
            if (File.Exists(fullPath))
                return true;

            fullPath = Path.Combine(paths.PlugInsPath, fileName);
            if (File.Exists(fullPath))
                return true;

            fullPath = null;
            return false;
        }
        #endregion
        #region Properties

        /// <summary>
        /// Passing null makes Profiling false again, so later Register calls do nothing.
        /// </summary>
        internal void SetProfilingAssembly(PlugInAssembly assembly)
        {
            _ProfilingAssembly = assembly;
        }

        /// <summary>
        /// The first acquisition creates the storage and nested ones return the same instance. For
        /// example, LoadProfiles raises the count from 0 to 1 and creates the storage, a nested
        /// call raises it to 2 and reuses it, and two releases bring it back to 0 and dispose it.
        /// </summary>
        internal DevExpress.SolriNex.Core.DecoupledStorage GetPlugInUserDataStorage()
        {
            _PlugInUserDataStorageCount += 1;
            if (_PlugInUserDataStorageCount == 1)
            {
                _PlugInUserDataStorage = new DevExpress.SolriNex.Core.DecoupledStorage(CATEGORY_Loader, "PlugIn User Data");
            }
            return _PlugInUserDataStorage;
        }
        internal void ReleasePlugInUserDataStorage()
        {
            _PlugInUserDataStorageCount -= 1;
            if (_PlugInUserDataStorageCount == 0)
            {
                _PlugInUserDataStorage.Dispose();
                _PlugInUserDataStorage = null;
            }
        }

        /// <summary>
        /// The first listener for a name creates its list. If that item's exact type is
        /// DemandableEvent, its event group is also ensured. Type equality means a subclass of
        /// DemandableEvent does not trigger this. The same assembly added twice appears twice in
        /// the list.
        /// </summary>
        internal void AddEventListener(DemandableItem demandableItem, PlugInAssembly assembly)
        {
            string name = demandableItem.Name;
            ArrayList listeners = _EventListeners[name] as ArrayList;
            if (listeners == null)
            {
                listeners = new ArrayList();
                _EventListeners.Add(name, listeners);
                if (demandableItem.GetType() == typeof(DemandableEvent))
                    EventNexus.EnsureVSEventGroup(((DemandableEvent)demandableItem).EventGroup);
            }
            listeners.Add(assembly);
        }
        /// <summary>
        /// Created and started on first access; the constructor's subscription is that first
        /// access.
        /// </summary>
        private SystemEventThread SystemEventThread
        {
            get
            {
                if (_SystemEventThread == null)
                {
                    _SystemEventThread = new SystemEventThread(STR_SysEventName, UINT_TimeOutInterval);
                    _SystemEventThread.SynchronizingObject = DevExpress.SolriNex.Core.SolriNex.Synchronization;
                    _SystemEventThread.EnableRaisingEvents = true;
                    _SystemEventThread.Start();
                }
                return _SystemEventThread;
            }
        }
        /// <summary>
        /// On first use, creates an isolated domain whose base and private bin paths are the folder
        /// of this assembly. It loads this assembly there and creates the manager with
        /// CreateInstanceAndUnwrap, so calls reach the other domain through a proxy. Returns null
        /// when this assembly's Location is not an existing file, when the manager cannot be
        /// created, or after a logged exception.
        /// </summary>
        private PluginAssemblyAppDomainManager TestLoadAppDomainManager
        {
            get
            {
                try
                {
                    if (_TestLoadAppDomainManager == null)
                    {
                        Assembly thisAssembly = typeof(PluginAssemblyAppDomainManager).Assembly;
                        if (!System.IO.File.Exists(thisAssembly.Location))
                            return null;
                        if (_TestLoadAppDomain == null)
                        {
                            AppDomainSetup setup = new AppDomainSetup();
                            setup.DisallowApplicationBaseProbing = false;
                            setup.DisallowBindingRedirects = false;
                            setup.ApplicationBase = System.IO.Path.GetDirectoryName(thisAssembly.Location);
                            setup.PrivateBinPath = System.IO.Path.GetDirectoryName(thisAssembly.Location);
                            _TestLoadAppDomain = AppDomain.CreateDomain("AssemblyTestLoadDomain", null, setup);
                        }
                        Assembly procAssembly = _TestLoadAppDomain.Load(thisAssembly.FullName);
                        string className = typeof(PluginAssemblyAppDomainManager).FullName;
                        _TestLoadAppDomainManager = (PluginAssemblyAppDomainManager)_TestLoadAppDomain.CreateInstanceAndUnwrap(procAssembly.GetName().Name, className);
                        if (_TestLoadAppDomainManager == null)
                        {
                            // A domain without a usable manager is unloaded at once, so the next
                            // access starts over with a fresh domain.
                            AppDomain.Unload(_TestLoadAppDomain);
                            _TestLoadAppDomain = null;
                            return null;
                        }
                    }
                }
                catch (Exception x)
                {
                    _TestLoadAppDomainManager = null;
                    Log.SendException(string.Format("Error, while create instance of PluginAssemblyAppDomainManager"), x);
                }
                return _TestLoadAppDomainManager;
            }
        }
        internal PlugInAssemblyCollection EvaluationAssemblies
        {
            get { return _EvaluationAssemblies; }
        }
        internal PlugInAssemblyCollection ExpiredAssemblies
        {
            get { return _ExpiredAssemblies; }
        }
        internal PlugInAssemblyCollection FutureAssemblies
        {
            get { return _FutureAssemblies; }
        }

        /// <summary>
        /// Holds the result of GetLoadOptions, read once in the constructor.
        /// </summary>
        public bool LoadDXPlugInsOnly
        {
            get { return _LoadDXPlugInsOnly; }
        }

        #endregion
        #region Public Methods

		/// <summary>
		/// System plug-ins load before ordinary ones, and restricted assemblies from both lists
		/// load only after ProductManager.Initialize. The user-data storage stays acquired for the
		/// whole sequence, and the finally block releases it and logs the total time.
		/// </summary>
		public void StartUp()
		{
            HighResolutionTimer timer = new HighResolutionTimer(true);
            GetPlugInUserDataStorage();
            try
            {
                ArrayList restrictedPlugIns = new ArrayList();
                restrictedPlugIns.AddRange(LoadCollection(STR_LoadingSystemPlugIns, _SystemAssemblies));
                restrictedPlugIns.AddRange(LoadCollection(STR_LoadingPlugIns, _PlugInAssemblies));

                ProductManager.Initialize();

                LoadRestrictedPlugIns(restrictedPlugIns);
            }
            finally
            {
                ReleasePlugInUserDataStorage();
                timer.Stop();
                Log.SendMsg(ImageType.SpecialEvent, "Total plug-in load time: {0}", timer.Duration);
            }
		}

        /// <summary>
        /// Option changes written to the profile files are merged into collections that need a
        /// reload before the profiles are stored, so those changes are kept. Then the event thread
        /// is stopped, both collections are unloaded, user demandable item data is stored and the
        /// global demandable item table is cleared.
        /// </summary>
        public void UnloadAll()
        {
            HighResolutionTimer timer = new HighResolutionTimer(true);
            ReLoadSomeOptionsFromProfiles("system-plugin-profiles.xml", _SystemAssemblies, true);
            ReLoadSomeOptionsFromProfiles("plugin-profiles.xml", _PlugInAssemblies, true);
            GetPlugInUserDataStorage();
            try
            {
                StoreProfiles();
                SystemEventThread.Stop();
                SystemEventThread.PulseEvent();
                UnloadCollection(_SystemAssemblies);
                UnloadCollection(_PlugInAssemblies);
                UserDemandableItemData.StoreTable();
                DemandableItemTable.GlobalItems.Clear();
            }
            finally
            {
                ReleasePlugInUserDataStorage();
                timer.Stop();
            }
        }

        #endregion
		#region Dynamic Registration
		#region Profiling
		/// <summary>
		/// Each Register method does nothing unless an assembly is being profiled. Otherwise it
		/// adds a demandable item that belongs to that assembly and logs it.
		/// </summary>
		public void RegisterDemandableItem(CR.DemandType type, string name)
		{
			if (!Profiling) return;
			_ProfilingAssembly.DemandableItems.Add(type, name);
			Log.SendMsg("{0} registered: {1}", type, name);
		}
		public void RegisterAction(DevExpress.SolriNex.Core.Action action)
		{
			if (!Profiling) return;
			_ProfilingAssembly.DemandableItems.Add(new DemandableAction(_ProfilingAssembly, action));
			Log.SendMsg("Action registered: {0}", action.ActionName);
		}
		/// <summary>
		/// Records an event with no group; the overload below also records the group name.
		/// </summary>
		public void RegisterEvent(string name)
		{
			if (!Profiling) return;
			_ProfilingAssembly.DemandableItems.Add(new DemandableEvent(_ProfilingAssembly, CR.DemandType.Event, name));
			Log.SendMsg("Event registered: {0}", name);
		}
		public void RegisterEvent(string eventName, string eventGroup)
		{
			if (!Profiling) return;
			_ProfilingAssembly.DemandableItems.Add(new DemandableEvent(_ProfilingAssembly, CR.DemandType.Event, eventName, eventGroup));
			Log.SendMsg("Event registered: {0}, Event Group is: {1}", eventName, eventGroup);
		}
		public void RegisterOptionsPage(OptionsPageType pageType)
		{
			if (!Profiling) return;
			_ProfilingAssembly.DemandableItems.Add(new DemandableOptionsPage(_ProfilingAssembly, pageType));
			Log.SendMsg("OptionsPage registered: {0}", pageType.FullName);
		}
		public void RegisterViewPane(ViewPaneType paneType)
		{
			if (!Profiling) return;
			_ProfilingAssembly.DemandableItems.Add(new DemandableViewPane(_ProfilingAssembly, paneType));
			Log.SendMsg("ViewPane registered: {0}", paneType.PaneID);
		}
		public void RegisterPlugInExtension(DevExpress.SolriNex.Core.PlugInExtension extension)
		{
			if (!Profiling) return;
			_ProfilingAssembly.DemandableItems.Add(new DemandablePlugInExtension(_ProfilingAssembly, extension));
			Log.SendMsg("PlugInExtension registered: {0}", extension.FullName);
		}
		public void RegisterTextCommand(TextCommand textCommand)
		{
			if (!Profiling) return;
			_ProfilingAssembly.DemandableItems.Add(new DemandableTextCommand(_ProfilingAssembly, textCommand));
			Log.SendMsg("TextCommand registered: {0}", textCommand.CommandName);
		}
		public void RegisterToolWindow(ToolWindow window)
        {
            if (!Profiling)
                return;
            _ProfilingAssembly.DemandableItems.Add(new DemandableToolWindow(_ProfilingAssembly, window));
            Log.SendMsg("ToolWindow registered: {0}", window.Guid.ToString("B"));
        }
        #endregion
        #region Non-Profiling
        /// <summary>
        /// An unknown item returns NotFound together with ParentPlugInNotLoaded. An item whose
        /// assembly is unloaded and whose TriggersLoad is false returns ParentPlugInNotLoaded
        /// together with NotDemanded. Otherwise the owning assembly is loaded if needed and Granted
        /// is returned; the result of Load is not checked.
        /// </summary>
        public CR.DemandResult Demand(CR.DemandType type, string name)
		{
			if (!DemandableItemTable.GlobalItems.Contains(type, name))
				return CR.DemandResult.NotFound | CR.DemandResult.ParentPlugInNotLoaded;
			DemandableItem demandableItem = DemandableItemTable.GlobalItems[type, name];
			PlugInAssembly plugInAssembly = demandableItem.Assembly;
			if (!plugInAssembly.Loaded)
			{
				if (!demandableItem.TriggersLoad)
					return CR.DemandResult.ParentPlugInNotLoaded | CR.DemandResult.NotDemanded;
				Log.BeginUpdate();
				Log.Enter(ImageType.RedArrowUp, "Demand loading {0}...", Path.GetFileNameWithoutExtension(plugInAssembly.FileName));
				try
				{
					Log.SendStackTrace("Stack trace that led to load");
					plugInAssembly.Load();
				}
				finally
				{
					Log.Exit();
					Log.EndUpdate();
				}
			}
			return CR.DemandResult.Granted;
		}
		/// <summary>
		/// The assembly's LoadAbility is set to CanLoad just for this Load call and then set back
		/// to its previous value.
		/// </summary>
		public void ForcedAssemblyLoad(CR.IPlugInAssembly lPlugInAssembly)
		{
			if (null == lPlugInAssembly)
				return;
			if (!lPlugInAssembly.Loaded)
			{
				Log.BeginUpdate();
				Log.Enter(ImageType.RedArrowUp, "forced assembly loading {0}...", Path.GetFileNameWithoutExtension(lPlugInAssembly.FileName));
				try
				{
					Log.SendStackTrace("Stack trace that led to load");
					CR.LoadAbilityType prevAbilityType = lPlugInAssembly.LoadAbility;
					lPlugInAssembly.LoadAbility = CR.LoadAbilityType.CanLoad;
					lPlugInAssembly.Load();
					lPlugInAssembly.LoadAbility = prevAbilityType;
				}
				finally
				{
					Log.Exit();
					Log.EndUpdate();
				}
			}
		}
		/// <summary>
		/// An empty listener table gives NotDemanded. Otherwise each unloaded listener whose
		/// LoadAbility is CanLoad is loaded, and the name is removed. For example, the first demand
		/// for an event name loads its listeners, and a second demand finds no list and returns
		/// Granted without loading anything. An unknown name also returns Granted.
		/// </summary>
		public CR.DemandResult DemandEvent(string name)
		{
			if (_EventListeners.Count == 0)
				return CR.DemandResult.ParentPlugInNotLoaded | CR.DemandResult.NotDemanded;
			ArrayList listeners = _EventListeners[name] as ArrayList;
			if (listeners != null)
			{
				foreach (PlugInAssembly plugInAssembly in listeners)
				{
					if (!plugInAssembly.Loaded && (plugInAssembly.LoadAbility == CR.LoadAbilityType.CanLoad))
					{
						Log.BeginUpdate();
						Log.Enter(ImageType.RedArrowUp, "Demand loading {0} due \"{1}\" event...", Path.GetFileNameWithoutExtension(plugInAssembly.FileName), name);
						try
						{
							plugInAssembly.Load();
						}
						finally
						{
							Log.Exit();
							Log.EndUpdate();
						}
					}
				}
			}
			_EventListeners.Remove(name);
			return CR.DemandResult.Granted;
		}

        public CR.DemandResult DemandService(string name)
		{
			return Demand(CR.DemandType.Service, name);
		}

		public CR.DemandResult DemandTextCommand(string name)
		{
			return Demand(CR.DemandType.TextCommand, name);
		}

		/// <summary>
		/// At most one assembly loads per call: ordinary plug-ins are tried only when no system
		/// plug-in was loaded on idle.
		/// </summary>
		public void TriggerIdle()
		{
			PlugInAssembly plugInAssembly = IdleLoadPlugIn(_SystemAssemblies);
			if (plugInAssembly == null)
				plugInAssembly = IdleLoadPlugIn(_PlugInAssemblies);
        }
        public bool Profiling
        {
            get { return _ProfilingAssembly != null; }
        }

        /// <summary>
        /// These explicit interface members expose the internal collections through the interface
        /// type.
        /// </summary>
        CR.IPlugInAssemblyCollection ILoaderEngine.EvaluationAssemblies
        {
            get { return this.EvaluationAssemblies; }
        }

        CR.IPlugInAssemblyCollection ILoaderEngine.ExpiredAssemblies
        {
            get { return this.ExpiredAssemblies; }
        }

        CR.IPlugInAssemblyCollection ILoaderEngine.FutureAssemblies
        {
            get { return this.FutureAssemblies; }
        }

        CR.IPlugInAssemblyCollection ILoaderEngine.SystemPlugIns
        {
            get { return this._SystemAssemblies; }
        }
        CR.IPlugInAssemblyCollection ILoaderEngine.PlugIns
        {
            get { return this._PlugInAssemblies; }
        }
    }
}
#endregion
#endregion
