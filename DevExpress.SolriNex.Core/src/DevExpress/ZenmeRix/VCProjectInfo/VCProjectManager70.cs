/*
 * Reads Visual C++ project settings through the VC project engine and relays its file events.
 * VCProjectInfo70 resolves the project's active configuration into a VCConfiguration. It then
 * reads compiler, linker and platform settings from that configuration on every property read,
 * splitting lists on ';' and ',' and expanding macros through evaluator classes that wrap a
 * platform, configuration or file configuration. VCProjectManager70 creates these info objects and
 * holds at most one VCProjectEventsTracker at a time. The tracker filters engine item events down
 * to VCFile items, maps each to a DTE project item by full path and forwards it to a listener.
 */
using System;
using System.Reflection;
using System.Collections;
using EnvDTE;
using Microsoft.VisualStudio.VCProjectEngine;
namespace DevExpress.ZenmeRix.VCProjectInfo {
    public partial class VCProjectEventsTracker {
        /// <summary>
        /// Supplies both the engine events and the solution used to map VC files back to DTE
        /// project items.
        /// </summary>
        DTE _Dte;
        /// <summary>
        /// Receives forwarded events. It is null before Start and after Stop, and then the
        /// forwarding methods do nothing.
        /// </summary>
        IVCProjectEngineEventsListener _Listener;
        VCProjectEngineEvents _Events;
        public VCProjectEventsTracker(DTE dte) {
            _Dte = dte;
        }
        /// <summary>
        /// Walks from the DTE's "VCProjects" object to its "VCProjectEngine" property and then to
        /// the engine's Events. It returns null as soon as any link is missing or has the wrong
        /// type, so callers must handle a null result.
        /// </summary>
        VCProjectEngineEvents GetVCProjectEngineEvents() {
            if(_Dte == null)
                return null;
            EnvDTE.Projects prjs = _Dte.GetObject("VCProjects") as EnvDTE.Projects;
            if(prjs == null)
                return null;
            Property engineProperty = prjs.Properties.Item("VCProjectEngine");
            if(engineProperty == null)
                return null;
            VCProjectEngine engine = engineProperty.Object as VCProjectEngine;
            if(engine == null)
                return null;
            return engine.Events as VCProjectEngineEvents;
        }
        void ProjectItemAdded(ProjectItem projectItem) {
            if(_Listener != null)
                _Listener.ProjectItemAdded(projectItem);
        }
        void ProjectItemRemoved(ProjectItem projectItem) {
            if(_Listener != null)
                _Listener.ProjectItemRemoved(projectItem);
        }
        void ProjectItemMoved(ProjectItem projectItem) {
            if(_Listener != null)
                _Listener.ProjectItemMoved(projectItem);
        }
        void ProjectItemRenamed(ProjectItem projectItem, string oldName) {
            if(_Listener != null)
                _Listener.ProjectItemRenamed(projectItem, oldName);
        }
        /// <summary>
        /// Only VCFile items have a path to look up; folders and other item kinds yield null. The
        /// callers drop null results, so those items never reach the listener.
        /// </summary>
        ProjectItem GetVCFileProjectItem(VCProjectItem item) {
            if(!(item is VCFile))
                return null;
            VCFile file = (VCFile)item;
            // Searches the whole solution by the file's full path rather than only the owning
            // project.
            return _Dte.Solution.FindProjectItem(file.FullPath);
        }
        void CheckVCFileAdded(VCProjectItem item) {
            ProjectItem projectItem = GetVCFileProjectItem(item);
            if(projectItem != null)
                ProjectItemAdded(projectItem);
        }
        void CheckVCFileRemoved(VCProjectItem item) {
            ProjectItem projectItem = GetVCFileProjectItem(item);
            if(projectItem != null)
                ProjectItemRemoved(projectItem);
        }
        void CheckVCFileRenamed(VCProjectItem item, string oldName) {
            ProjectItem projectItem = GetVCFileProjectItem(item);
            if(projectItem != null)
                ProjectItemRenamed(projectItem, oldName);
        }
        void CheckVCFileMoved(VCProjectItem item) {
            ProjectItem projectItem = GetVCFileProjectItem(item);
            if(projectItem != null)
                ProjectItemMoved(projectItem);
        }
        /// <summary>
        /// The listener is stored before hooking. Events raised right after hooking therefore
        /// already have a target instead of being dropped.
        /// </summary>
        public void Start(IVCProjectEngineEventsListener listener) {
            _Listener = listener;
            HookVCEvents();
        }
        /// <summary>
        /// Unhooks first and clears the listener afterwards; the same tracker can be started again
        /// with Start.
        /// </summary>
        public void Stop() {
            UnhookVCEvents();
            _Listener = null;
        }
        /// <summary>
        /// Engine handlers receive untyped arguments. Anything that is not a VCProjectItem is
        /// ignored, and the parent argument is not used.
        /// </summary>
        void ehItemAdded(object Item, object ItemParent) {
            if(!(Item is VCProjectItem))
                return;
            VCProjectItem item = (VCProjectItem)Item;
            CheckVCFileAdded(item);
        }
        void ehItemRemoved(object Item, object ItemParent) {
            if(!(Item is VCProjectItem))
                return;
            VCProjectItem item = (VCProjectItem)Item;
            CheckVCFileRemoved(item);
        }
        void ehItemRenamed(object Item, object ItemParent, string OldName) {
            if(!(Item is VCProjectItem))
                return;
            VCProjectItem item = (VCProjectItem)Item;
            CheckVCFileRenamed(item, OldName);
        }
        /// <summary>
        /// Only the moved item is forwarded; the new and old parents are discarded.
        /// </summary>
        void ehItemMoved(object Item, object NewParent, object OldParent) {
            if(!(Item is VCProjectItem))
                return;
            VCProjectItem item = (VCProjectItem)Item;
            CheckVCFileMoved(item);
        }
    }
    /// <summary>
    /// Nothing is cached: each property read re-resolves the active configuration and queries the
    /// engine again, so results follow configuration changes.
    /// </summary>
    public class VCProjectInfo70 : VCProjectInfo {
        /// <summary>
        /// Shared by every list split below, so "WIN32;_DEBUG,_CONSOLE" yields three entries.
        /// </summary>
        char[] Separator = new char[] { ';', ',' };
        public VCProjectInfo70(EnvDTE.Project project): base(project) {
        }
        /// <summary>
        /// Returns null when the project, its configuration manager or its active configuration is
        /// missing.
        /// </summary>
        Configuration GetConfigurtion(EnvDTE.Project project) {
            if(project == null)
                return null;
            ConfigurationManager confManager = project.ConfigurationManager;
            if(confManager == null)
                return null;
            Configuration configuration = confManager.ActiveConfiguration;
            if(configuration == null)
                return null;
            return configuration;
        }
        VCConfiguration GetVCConfiguration(EnvDTE.Project project) {
            Configuration configuration = GetConfigurtion(project);
            if(configuration == null)
                return null;
            // For example, the configuration "Debug" on platform "Win32" becomes "Debug|Win32",
            // which is matched against VCConfiguration.Name.
            string name = configuration.ConfigurationName + "|" + configuration.PlatformName;
            return GetVCConfiguration(project, name);
        }
        /// <summary>
        /// Linear search by exact, case-sensitive name; returns null when no configuration matches.
        /// </summary>
        VCConfiguration GetVCConfiguration(EnvDTE.Project project, string name) {
            if(project == null)
                return null;
            VCProject vcProject = project.Object as VCProject;
            IVCCollection configurations = (IVCCollection)vcProject.Configurations;
            foreach(VCConfiguration vcConfiguration in configurations) {
                if(vcConfiguration.Name == name)
                    return vcConfiguration;
            }
            return null;
        }
        VCCLCompilerTool GetVCCLCompilerTool() {
            VCConfiguration configuration = GetVCConfiguration(Project);
            return GetVCCLCompilerTool(configuration);
        }
        VCCLCompilerTool GetVCCLCompilerTool(VCConfiguration configuration) {
            return GetVCFileTool(configuration, typeof(VCCLCompilerTool)) as VCCLCompilerTool;
        }
        /// <summary>
        /// Returns the first entry in FileTools that is an instance of toolType, or null. GetVCTool
        /// below does the same over Tools.
        /// </summary>
        object GetVCFileTool(VCConfiguration configuration, Type toolType) {
            if(configuration == null)
                return null;
            IVCCollection tools = configuration.FileTools;
            foreach(object tool in tools) {
                if(toolType.IsInstanceOfType(tool))
                    return tool;
            }
            return null;
        }
        /// <summary>
        /// A missing or empty platform include path gives an empty array, whereas the other list
        /// getters return null.
        /// </summary>
        string[] GetIncludeDirectories(VCPlatform platform) {
            string pathsStr = platform.IncludeDirectories;
            if(pathsStr == null || pathsStr.Length == 0)
                return new string[] { }; ;
            return GetIncludeDirectories(new VSPlatformMacrosEvaluator70(platform), pathsStr);
        }
        /// <summary>
        /// Split keeps empty entries, so "a;;b" gives three entries with an empty middle one, and
        /// each is passed to the evaluator. The split array is overwritten in place and returned.
        /// </summary>
        string[] GetIncludeDirectories(VSMacrosEvaluator evaluator, string pathsStr) {
            string[] paths = pathsStr.Split(Separator);
            for(int i = 0, l = paths.Length; i < l; i++) {
                paths[i] = ExpandMacros(evaluator, paths[i]);
            }
            return paths;
        }
        string ExpandMacros(VSMacrosEvaluator evaluator, string s) {
            return evaluator.EvaluateAll(s);
        }
        /// <summary>
        /// Returns null for a null collection or an empty name; otherwise it returns the first
        /// configuration whose name matches exactly.
        /// </summary>
        VCFileConfiguration GetFileConfiguration(IVCCollection fileConfigurations, string name) {
            if(fileConfigurations == null || name == null || name.Length == 0)
                return null;
            foreach(VCFileConfiguration fileConfiguration in fileConfigurations) {
                if(fileConfiguration.Name == name)
                    return fileConfiguration;
            }
            return null;
        }
        /// <summary>
        /// Returns null when there is no compiler tool or the definitions string is empty. Entries
        /// are neither macro-expanded nor trimmed, so "WIN32; _DEBUG" keeps the leading space on
        /// its second entry.
        /// </summary>
        string[] GetPreprocessorDefinitions(VCConfiguration vcConfiguration) {
            VCCLCompilerTool compilerTool = GetVCCLCompilerTool(vcConfiguration);
            if(compilerTool == null)
                return null;
            string definitionsStr = compilerTool.PreprocessorDefinitions;
            if(definitionsStr == null || definitionsStr.Length == 0)
                return null;
            string[] definitions = definitionsStr.Split(Separator);
            return definitions;
        }
        string[] GetPreprocessorDefinitions() {
            VCConfiguration vcConfiguration = GetVCConfiguration(Project);
            return GetPreprocessorDefinitions(vcConfiguration);
        }
        /// <summary>
        /// Reads the platform's own include directories, not the compiler's additional ones.
        /// </summary>
        string[] GetIncludeDirectories(VCConfiguration vcConfiguration) {
            VCPlatform platform = vcConfiguration.Platform as VCPlatform;
            if(platform == null)
                return null;
            return GetIncludeDirectories(platform);
        }
        string[] GetIncludeDirectories() {
            VCConfiguration vcConfiguration = GetVCConfiguration(Project);
            return GetIncludeDirectories(vcConfiguration);
        }
        /// <summary>
        /// Builds one file's entry from the tool's definitions and additional include directories.
        /// Either list stays null when the tool reports null for it. Include paths are expanded
        /// against the file configuration, so file-level macros apply.
        /// </summary>
        VCFileInfo GetVCFileInfo(VCFile file, VCCLCompilerTool compilerTool, VCFileConfiguration fileConfiguration) {
            if(file == null || compilerTool == null || fileConfiguration == null)
                return null;
            string filefullpath = file.FullPath;
            string[] preprocessorDefinitionsList = null;
            string[] informationDirectoriesList = null;
            string preprocessorDefinitions = compilerTool.PreprocessorDefinitions;
            if(preprocessorDefinitions != null) {
                preprocessorDefinitionsList = preprocessorDefinitions.Split(Separator);
            }
            string includeDirectories = compilerTool.AdditionalIncludeDirectories;
            if(includeDirectories != null) {
                informationDirectoriesList = GetIncludeDirectories(new VSFileMacrosEvaluator70(fileConfiguration), includeDirectories);
            }
            return new VCFileInfo(filefullpath, preprocessorDefinitionsList, informationDirectoriesList);
        }
        /// <summary>
        /// Reads the project's file collection by reflection, trying a property named "files"
        /// before "Files".
        /// </summary>
        IVCCollection GetFiles(VCProject project) {
            if(project == null)
                return null;
            System.Type type = typeof(VCProject);
            PropertyInfo p = type.GetProperty("files");
            if(p == null)
                p = type.GetProperty("Files");
            Object obj = p.GetValue(project, null);
            return (IVCCollection)obj;
        }
        /// <summary>
        /// Collects files whose configuration matching the active one is built by the C/C++
        /// compiler tool. If any file has configurations but none named like the active
        /// configuration, the whole result is null rather than a partial list.
        /// </summary>
        VCFileInfo[] GetFiles(EnvDTE.Project project, VCConfiguration vcConfiguration) {
            VCProject vcProject = project.Object as VCProject;
            IVCCollection files = GetFiles(vcProject);
            if(files == null)
                return null;
            System.Collections.ArrayList outputList = new ArrayList();
            foreach(VCFile file in files) {
                IVCCollection fileconfigs = file.FileConfigurations as IVCCollection;
                if(fileconfigs != null) {
                    VCFileConfiguration fileConfig = GetFileConfiguration(fileconfigs, vcConfiguration.Name);
                    if(fileConfig == null)
                        return null;
                    // Files excluded from the build, or whose tool is not a VCCLCompilerTool, are
                    // skipped without affecting the result.
                    if(!fileConfig.ExcludedFromBuild) {
						VCCLCompilerTool vcCompilerTool = fileConfig.Tool as VCCLCompilerTool;
						if(vcCompilerTool != null) {
							VCFileInfo o = GetVCFileInfo(file, vcCompilerTool, fileConfig);
							if(o != null)
								outputList.Add(o);
						}
                    }
                }
            }
            // Typed copy of the collected entries; it is empty when no file qualified.
            return (VCFileInfo[])outputList.ToArray(typeof(VCFileInfo));
        }
        VCFileInfo[] GetFiles() {
            VCConfiguration vcConfiguration = GetVCConfiguration(Project);
            return GetFiles(Project, vcConfiguration);
        }
        /// <summary>
        /// Every table starts with _WIN32, and __cplusplus and _M_IX86 may be added from compiler
        /// and linker settings. All entries are stored with a null value.
        /// </summary>
        Hashtable GetPredefinedMacros() {
            Hashtable predefinedMacros = new Hashtable();
            VCConfiguration vcConfiguration = GetVCConfiguration(Project);
            AddDefinitionToHashtable(predefinedMacros, "_WIN32", null);
            LoadMacrosFromCompiler(predefinedMacros, GetVCCLCompilerTool(vcConfiguration));
            LoadMacrosFromLinker(predefinedMacros, GetVCLinkerTool(vcConfiguration));
            return predefinedMacros;
        }
        /// <summary>
        /// Searches the configuration's Tools collection, where the linker is found, rather than
        /// FileTools.
        /// </summary>
        object GetVCTool(VCConfiguration configuration, Type toolType) {
            if(configuration == null)
                return null;
            IVCCollection tools = (IVCCollection)configuration.Tools;
            foreach(object tool in tools) {
                if(toolType.IsInstanceOfType(tool))
                    return tool;
            }
            return null;
        }
        VCLinkerTool GetVCLinkerTool(VCConfiguration configuration) {
            return GetVCTool(configuration, typeof(VCLinkerTool)) as VCLinkerTool;
        }
        void LoadMacrosFromCompiler(Hashtable predefinedMacros, VCCLCompilerTool compiler) {
            if(predefinedMacros == null || compiler == null)
                return;
            GetCompileLanguage(predefinedMacros, compiler);
        }
        void GetCompileLanguage(Hashtable table, VCCLCompilerTool compiler) {
            if(table == null || compiler == null)
                return;
            // Only an explicit compile-as-C setting omits __cplusplus. The default and every other
            // option add it.
            switch(compiler.CompileAs) {
                case CompileAsOptions.compileAsC:
                    break;
                default:
                    AddDefinitionToHashtable(table, "__cplusplus", null);
                    break;
            }
        }
        /// <summary>
        /// Overwrites an existing key instead of calling Add, because Hashtable.Add throws on a
        /// duplicate key.
        /// </summary>
        void AddDefinitionToHashtable(Hashtable table, string name, string value) {
            if(table == null || name == null)
                return;
            if(table.Contains(name))
                table[name] = value;
            else
                table.Add(name, value);
        }
        void LoadMacrosFromLinker(Hashtable predefinedMacros, VCLinkerTool linker) {
            if(predefinedMacros == null || linker == null)
                return;
            GetTargetPlatform(predefinedMacros, linker);
        }
        void GetTargetPlatform(Hashtable table, VCLinkerTool linker) {
            if(table == null || linker == null)
                return;
            // An unset target machine counts as x86, so _M_IX86 is defined; any other machine type
            // adds nothing.
            switch(linker.TargetMachine) {
                case machineTypeOption.machineNotSet:
                case machineTypeOption.machineX86:
                    AddDefinitionToHashtable(table, "_M_IX86", null);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Returns an empty string, not null, when there is no active VC configuration or linker
        /// tool. Otherwise it expands the linker's output file with configuration-level macros.
        /// </summary>
        string GetOutputFilePath() {
            VCConfiguration configuration = GetVCConfiguration(Project);
            if(configuration == null)
                return string.Empty;
            VCLinkerTool linker = GetVCLinkerTool(configuration);
            if(linker == null)
                return string.Empty;
            string fileName = linker.OutputFile;
            VSMacrosEvaluator evaluator = new VSConfigurationMacrosEvaluator70(configuration);
            return ExpandMacros(evaluator, fileName);
        }
        /// <summary>
        /// True when no compiler tool is found or managed compilation is not set; any managed
        /// option gives false.
        /// </summary>
        bool GetCompileAsNativeFlag() {
            VCCLCompilerTool compilerTool = GetVCCLCompilerTool();
            if(compilerTool == null)
                return true;
            compileAsManagedOptions compileAsManagedOption = compilerTool.CompileAsManaged;
            return compileAsManagedOption == compileAsManagedOptions.managedNotSet;
        }
        string[] GetAdditionalIncludeDirectories() {
            VCConfiguration vcConfiguration = GetVCConfiguration(Project);
            if( vcConfiguration == null )
                return null;
            VCPlatform platform = vcConfiguration.Platform as VCPlatform;
            VCCLCompilerTool compilerTool = GetVCCLCompilerTool(vcConfiguration);
            return GetAdditionalIncludeDirectories(compilerTool, platform);
        }
        /// <summary>
        /// Expands the compiler's additional include directories with platform macros, then strips
        /// double quotes from both ends of each entry. For example, "C:\My Inc" in quotes becomes
        /// C:\My Inc.
        /// </summary>
        string[] GetAdditionalIncludeDirectories(VCCLCompilerTool compilerTool, VCPlatform platform) {
            if(compilerTool == null || platform == null)
                return null;
            string pathsStr = compilerTool.AdditionalIncludeDirectories;
            if(pathsStr == null || pathsStr.Length == 0)
                return null;
            string[] values = GetIncludeDirectories(new VSPlatformMacrosEvaluator70(platform), pathsStr);
            if(values != null) {
                for(int i = 0; i < values.Length; i++)
                    values[i] = values[i].Trim("\"".ToCharArray());
            }
            return values;
        }
        /// <summary>
        /// Each override below delegates to a getter that re-reads the active configuration on
        /// every access.
        /// </summary>
        public override string[] PreprocessorDefinitions {
            get {
                return GetPreprocessorDefinitions();
            }
        }
        public override string[] AdditionalIncludeDirectories {
            get {
                return GetAdditionalIncludeDirectories();
            }
        }

        public override string[] IncludeDirectories {
            get {
                return GetIncludeDirectories();
            }
        }
        public override VCFileInfo[] Files {
            get {
                return GetFiles();
            }
        }
        public override Hashtable PredefinedMacros {
            get {
                return GetPredefinedMacros();
            }
        }
        public override string OutputFilePath {
            get {
                return GetOutputFilePath();
            }
        }
        public override bool CompileAsNative {
            get {
                return GetCompileAsNativeFlag();
            }
        }
    }
    public class VCProjectManager70 : VCProjectManager {
        /// <summary>
        /// Non-null only between HookEvents and UnhookEvents.
        /// </summary>
        VCProjectEventsTracker _Events;
        public override VCProjectInfo CreateProjectInfo(EnvDTE.Project project) {
            return new VCProjectInfo70(project);
        }
        public override bool IsVCProject(EnvDTE.Project project) {
            return project.Object is VCProject;
        }
        public override void HookEvents(IVCProjectEngineEventsListener listener) {
            // Calls made while already hooked are ignored, even with a different listener;
            // UnhookEvents must run first to switch listeners.
            if(_Events != null)
                return;
            _Events = new VCProjectEventsTracker(DTE);
            _Events.Start(listener);
        }
        public override void UnhookEvents() {
            if(_Events == null)
                return;
            // Clearing the field after stopping lets a later HookEvents create a fresh tracker.
            _Events.Stop();
            _Events = null;
        }
    }
}
namespace DevExpress.ZenmeRix.VCProjectInfo {
    /// <summary>
    /// Each evaluator passes Evaluate to a different engine object, so the same macro text resolves
    /// against platform, configuration or single-file settings.
    /// </summary>
    public class VSPlatformMacrosEvaluator70 : VSMacrosEvaluator {
        VCPlatform _Platform;
        public VSPlatformMacrosEvaluator70(VCPlatform platform) {
            _Platform = platform;
        }
        public override string Evaluate(string s) {
            return _Platform.Evaluate(s);
        }
    }
    public class VSConfigurationMacrosEvaluator70 : VSMacrosEvaluator {
        VCConfiguration _Configuration;
        public VSConfigurationMacrosEvaluator70(VCConfiguration configuration) {
            _Configuration = configuration;
        }
        public override string Evaluate(string s) {
            return _Configuration.Evaluate(s);
        }
    }
    public class VSFileMacrosEvaluator70 : VSMacrosEvaluator {
        VCFileConfiguration _FileConfiguration;
        public VSFileMacrosEvaluator70(VCFileConfiguration conf) {
            _FileConfiguration = conf;
        }
        public override string Evaluate(string s) {
            return _FileConfiguration.Evaluate(s);
        }
    }
}
