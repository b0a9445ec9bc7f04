/*
 * Keeps the process-wide set of assembly references, each mapped to the set of projects that use
 * it, and works out where their parsed metadata is cached on disk. Callers reach the single
 * instance through Instance. AddAssemblyReference returns an existing equal reference or registers
 * the new one, parents it to a solution and queues it on ParseWorkerThread for parsing.
 * RemoveAssemblyReference drops a project, and drops the reference too once no project is left, if
 * CanClear is set. Most members lock on the instance; the lock is reentrant, so locked methods can
 * call each other. Cache files sit under an AssemblyCache folder, in the user path for system
 * assemblies and in the solution's storage path otherwise, and are named by an MD5 hash of the
 * assembly path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using DevExpress.SolriNex.Common;
using DevExpress.ZenmeRix.IO;
using DevExpress.ZenmeRix.MetaData;

namespace DevExpress.SolriNex.StructuralParser
{
    public class AssemblyReferenceManager
    {
		/// <summary>
		/// This is the subfolder under a storage base path that holds the .cache files and the
		/// cache table.
		/// </summary>
		private const string STR_AssemblyCache = "AssemblyCache";
		private const string STR_AssemblyCacheTable = "AssemblyCacheTable";
        private const string STR_Xml = "xml";
        private const string STR_Cache = "cache";        

        private static AssemblyReferenceManager _Instance;
        private static object _InstanceLock = new object();
        /// <summary>
        /// Maps each AssemblyReference to a Hashtable used as a set of ProjectElement objects,
        /// where each project is both key and value. Equivalent references are found by the IsEqual
        /// scan in FindAssemblyReference, not by the Hashtable's own key lookup.
        /// </summary>
        private Hashtable _AssemblyReferences;
        private string _CoreAssemblyPath;
        private GlobalStringStorage _Strings;
        /// <summary>
        /// This is the default parent given to a newly registered reference, before any project
        /// supplies its own solution.
        /// </summary>
        private SolutionElement _Solution;
        /// <summary>
        /// When this is false, RemoveProject keeps references that have no projects left, and Clear
        /// does nothing.
        /// </summary>
        private bool _CanClear = true;

		private AssemblyReferenceManager()
		{
            _AssemblyReferences = new Hashtable();
            _Strings = new GlobalStringStorage();

            // Registration runs once, when the single instance is constructed.
            LiteMetaDataElementRegistry.RegisterLiteMetaDataElements();
		}
        
        #region Projects

        private void AddProject(Hashtable projects, ProjectElement project)
        {
            if (projects == null || project == null)
                return;

            // Projects form a set, so adding the same project twice does nothing.
            if (projects.ContainsKey(project))
                return;

            projects.Add(project, project);
        }

        private void AddProject(AssemblyReference assembly, ProjectElement project)
        {
            if (assembly == null || project == null)
                return;

            // The indexer gives null for a reference that is not a key, and the overload above
            // then ignores the call.
            Hashtable projects = _AssemblyReferences[assembly] as Hashtable;
            this.AddProject(projects, project);
        }

        private void RemoveProject(AssemblyReference assembly, ProjectElement project)
        {
            if (assembly == null || project == null)
                return;

            Hashtable projects = _AssemblyReferences[assembly] as Hashtable;
            projects.Remove(project);

            // A reference leaves the table only when its last project is removed and clearing is
            // allowed. References added without a project, as GetAssemblyReference does, start
            // with an empty set and stay until Clear.
            if (projects.Count == 0 && _CanClear)
                _AssemblyReferences.Remove(assembly);
        }


        #endregion

        #region Assemblies

        private AssemblyReferenceCollection GetAssemblies()
        {
            // Returns a new collection, so a caller can iterate it after the lock is released even
            // while the table changes.
            AssemblyReferenceCollection result = new AssemblyReferenceCollection();

            IDictionaryEnumerator enumerator = _AssemblyReferences.GetEnumerator();
            while (enumerator.MoveNext())
            {
                AssemblyReference key = enumerator.Key as AssemblyReference;
                if (key != null)
                    result.Add(key);
            }

            return result;
        }

        /// <summary>
        /// The keys stay in the table; each reference is only asked to drop its loaded assembly
        /// data.
        /// </summary>
        private void InvalidateAssemblies()
        {
            IDictionaryEnumerator enumerator = _AssemblyReferences.GetEnumerator();
            while (enumerator.MoveNext())
            {
                AssemblyReference key = enumerator.Key as AssemblyReference;
                if (key != null)
                    key.InvalidateAssembly();
            }
        }

        #endregion

        #region AssemblyCacheManager

        private string GetSystemCacheFolder()
        {
            // The system cache location is the user path itself; callers that build file paths
            // append the AssemblyCache subfolder.
            return ZenmeRixPaths.GetInstance().UserPath;
        }

        private string GetSolutionCacheFolder(SolutionElement solution)
        {
            if (solution == null)
                return string.Empty;

            string basePath = solution.GetStorageBasePath();

            if (string.IsNullOrEmpty(basePath))
                return string.Empty;

            return Path.Combine(basePath, STR_AssemblyCache);
        }

        /// <summary>
        /// Example: folder "D:\Store" gives "D:\Store\AssemblyCache\AssemblyCacheTable.xml".
        /// </summary>
        private static string GetCacheTablePath(string folder)
        {
			string cacheFolder = Path.Combine(folder, STR_AssemblyCache);
			string tableName = Path.Combine(cacheFolder, STR_AssemblyCacheTable);
            return Path.ChangeExtension(tableName, STR_Xml);            
        }

        private string GetAssemblyCacheTablePath(SolutionElement solution)
        {
            string basePath = solution.GetStorageBasePath();

            if (string.IsNullOrEmpty(basePath))
                return string.Empty;

            return GetCacheTablePath(basePath);
        }

        private string GetSystemAssemblyCacheTablePath()
        {
            string folder = this.GetSystemCacheFolder();

            if (string.IsNullOrEmpty(folder))
                return string.Empty;

            return GetCacheTablePath(folder);
        }

        private void ClearSystemCache()
        {
            string folder = this.GetSystemCacheFolder();
            DeleteFolder(folder);
        }

        private void ClearSolutionCache(SolutionElement solution)
        {
            string folder = this.GetSolutionCacheFolder(solution);
            DeleteFolder(folder);
        }

        private void DeleteFolder(string folder)
        {
            if (string.IsNullOrEmpty(folder))
                return;

            if (!Directory.Exists(folder))
                return;

            try
            {
                // The delete is not recursive, so it fails on a folder that still holds files; any
                // failure is ignored.
                Directory.Delete(folder);
            }
            catch { }
        }


        private String GetFileNameByHash(String[] hashedFileNames, String fileNameToSearch)
        {
            if (hashedFileNames == null || hashedFileNames.Length == 0 ||
                string.IsNullOrEmpty(fileNameToSearch))
            {
                return string.Empty;
            }

            // The name's hash is compared to each entry while ignoring case, and the entry's
            // stored spelling is returned.
            String hashedFileNameToSearch = CacheUtils.GetHashedFileName(fileNameToSearch);

            for (int i = 0; i < hashedFileNames.Length; i++)
            {
                if (string.Compare(hashedFileNames[i], hashedFileNameToSearch, true) == 0)
                    return hashedFileNames[i];
            }

            return string.Empty;
        }

        private String[] EnumerateFileNames(String folderName)
        {
            if (string.IsNullOrEmpty(folderName))
                return null;

            // Directory.GetFiles throws if the folder does not exist.
            String[] files = Directory.GetFiles(folderName);
            String[] result = new String[files.Length];

            for (int i = 0; i < files.Length; i++)
            {
               result[i] = Path.GetFileNameWithoutExtension(files[i]);
            }

            return result;
        }

        private String FindFileInFolder(String folderName, String fileName)
        {
            String[] paths = EnumerateFileNames(folderName);

            if (paths == null)
                return string.Empty;

            // When no hash matches, the result is empty, so the path built below ends in just
            // ".cache" inside the folder.
            String hashedFileName = this.GetFileNameByHash(paths, fileName);
            String fileNameWithExt = hashedFileName + ".cache";
            return Path.Combine(folderName, fileNameWithExt);
        }

        #endregion

        #region Public Members

        public AssemblyModelBase CreateAssemblyModel(AssemblyReference reference)
        {
            if (reference == null)
                return null;

            return new MetaDataAssemblyModel(reference);
        }

        public string GetCoreAssemblyPath()
        {
            // The path is resolved once and cached under the instance lock. A null result is not
            // cached, so the lookup runs again on the next call.
            lock (this)
            {
                if (_CoreAssemblyPath != null)
                    return _CoreAssemblyPath;

                _CoreAssemblyPath = FrameworkHelper.GetActiveMSCorLibPath();
                return _CoreAssemblyPath;
            }
        }

        public string GetAssemblyPath(string assemblyName)
        {
            if (assemblyName == null || assemblyName.Length == 0)
                return null;

            return FrameworkHelper.GetAssemblyPath(assemblyName);        
        }

        public string GetAssemblyCachePath(SolutionElement solution, string assemblyPath)
        {
            string cacheFolder = null;

            // System assemblies share the user-level cache; any other assembly needs a solution
            // with a storage path, or no cache path is returned.
            if (AssemblyReferenceInfo.IsSystemAssembly(assemblyPath))
                cacheFolder = GetSystemCacheFolder();

            else if (solution != null)
                cacheFolder = solution.GetStorageBasePath();

            if (string.IsNullOrEmpty(cacheFolder))
                return null;

			// Example: cacheFolder "C:\S" with hash h gives "C:\S\AssemblyCache\h.cache". The hex
			// hash has no dot, so ChangeExtension just appends the extension.
			String dir = Path.Combine(cacheFolder, STR_AssemblyCache);
			String hashedFileName = CacheUtils.GetHashedFileName(assemblyPath);
			String cachePath = Path.Combine(dir, hashedFileName);
            cachePath = Path.ChangeExtension(cachePath, STR_Cache);

            return cachePath;
        }

        public AssemblyReference FindAssemblyReference(AssemblyReference assembly)
        {
            lock (this)
            {
                // A linear scan that uses IsEqual, so the cost grows with the number of registered
                // references.
                IDictionaryEnumerator enumerator = _AssemblyReferences.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    AssemblyReference key = enumerator.Key as AssemblyReference;
                    if (key != null && key.IsEqual(assembly))
                        return key;
                }
                return null;
            }
        }

        public AssemblyReference FindAssemblyReference(string path)
        {
            lock (this)
            {
                foreach (AssemblyReference key in _AssemblyReferences.Keys)
                {
                    try
                    {
                        // Each key's FilePath is converted to a local path and compared to path,
                        // ignoring case. A key whose conversion throws is logged and skipped, and
                        // the search goes on.
                        string localPath = PathUtils.GetLocalPath(key.FilePath);
                        if (string.Compare(localPath, path, true) == 0)
                            return key;
                    }
                    catch (Exception exc)
                    {
                        Diagnostics.Parser.Log.SendException(exc);
                    }
                }
                return null;
            }
        }

        public AssemblyReference AddAssemblyReference(ProjectElement project, AssemblyReference assembly)
        {
            return AddAssemblyReference(project, assembly, ScopeOptions.None);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public AssemblyReference AddAssemblyReference(ProjectElement project, AssemblyReference assembly, ScopeOptions options)
        {
            lock (this)
            {
                AssemblyReference newAssembly;

                if (assembly == null)
                    return null;

                // FindAssemblyReference takes the same lock again; Monitor allows this on the
                // thread that already holds it.
                newAssembly = this.FindAssemblyReference(assembly);

                if (newAssembly == null)
                {
                    // The passed instance becomes the stored one only when no equal reference
                    // exists. Otherwise the existing reference is used and returned, so callers
                    // should keep the return value.
                    newAssembly = assembly;
                    _AssemblyReferences.Add(newAssembly, new Hashtable());

                    newAssembly.SetParent(_Solution);

                    // Start parsing
                    ParseWorkerThread.Instance.AddReference(newAssembly, options);
                }

                if (project != null && project.Solution != null)
                {
                    SolutionElement solution = project.Solution;
                    // A project's solution replaces the default parent, for new and existing
                    // references alike.
                    newAssembly.SetParent(solution);
                }

                this.AddProject(newAssembly, project);
                
                return newAssembly;
            }
        }

        public void RemoveAssemblyReference(ProjectElement project, AssemblyReference assembly)
        {
            lock (this)
            {
                AssemblyReference reference = this.FindAssemblyReference(assembly);
                // RemoveProject ignores a null reference, so removing an assembly that was never
                // registered does nothing.
                this.RemoveProject(reference, project);
            }
        }

        public AssemblyReference GetAssemblyReference(string path)
        {
            lock (this)
            {
                AssemblyReference reference = this.FindAssemblyReference(path);
                if (reference != null)
                    return reference;

                // When nothing matches the path, a new reference is registered with no owning
                // project, which also queues it for parsing.
                reference = new AssemblyReference(path);
                this.AddAssemblyReference(null, reference);
                return reference;
            }
        }

        public void Rebuild()
        {
            lock (this)
            {
                // Rebuild keeps every reference and its projects; only the loaded assembly data
                // and the shared strings are dropped.
                this.InvalidateAssemblies();
                this._Strings.ClearStrings();
            }
        }

        public void Clear()
        {
            lock (this)
            {
                if (!this._CanClear)
                    return;

                // Scopes are closed before the table is emptied.
                ScopeManager.CloseAll();
                _AssemblyReferences.Clear();
                _Strings.ClearStrings();
            }
        }

        public void SaveAssembly(SolutionElement solution, AssemblyReference reference)
        {
            if (reference == null)
                return;

            string assemblyPath = GetAssemblyPath(reference);
            string assemblyCachePath = GetAssemblyCachePath(solution, assemblyPath);
            
            // Nothing is written when no cache path can be formed, such as for a non-system
            // assembly with no solution storage path.
            if (string.IsNullOrEmpty(assemblyCachePath))
                return;

            FileUtilities.CreateDirectoryIfNecessary(assemblyCachePath, FileAttributes.Hidden);          

            // Only a MetaDataAssemblyModel is written; a reference with any other model, or none,
            // is skipped.
            MetaDataAssemblyModel model = reference.AssemblyModel as MetaDataAssemblyModel;

            if (model == null)
                return;
                
            model.Write(assemblyCachePath);            
        }

        public string GetAssemblyPath(AssemblyReference reference)
        {
            if (reference == null)
                return string.Empty;

            // A full name is resolved through ScopeManager. A reference with no full name, or an
            // empty one, falls back to the local form of its FilePath.
            if (reference.HasFullName)
            {
                string assemblyFullName = reference.FullName;                

                if (!string.IsNullOrEmpty(assemblyFullName))
                {
                    return ScopeManager.GetAssemblyPath(assemblyFullName);
                }
            }

            return PathUtils.GetLocalPath(reference.FilePath);
        }
       
        public void SetParentSolution(SolutionElement solution)
        {
            this._Solution = solution;
        }

        public void LoadAllAssemblies()
        {
            // Assemblies returns a copy made under the lock, so this loop runs without holding the
            // manager's lock.
            AssemblyReferenceCollection assemblies = this.Assemblies;

            if (assemblies != null && assemblies.Count > 0)
            {
                foreach (AssemblyReference ar in assemblies)
                {
                    AssemblyModelBase model = ar.AssemblyModel;
                    if (model != null)
                        model.LoadIfNeeded();
                }
            }
        }


        [EditorBrowsable(EditorBrowsableState.Never)]
        public void LoadAllAssemblies(ScopeOptions options)
        {
            AssemblyReferenceCollection assemblies = this.Assemblies;

            if (assemblies != null && assemblies.Count > 0)
            {
                foreach (AssemblyReference ar in assemblies)
                {
                    AssemblyModelBase model = ar.AssemblyModel;
                    if (model != null)
                        model.LoadIfNeeded(options);
                }
            }
        }

        #endregion

        #region Properties

        public AssemblyReferenceCollection Assemblies
        {
            get
            {
                lock (this)
                {
                    return GetAssemblies();
                }
            }
        }

        /// <summary>
        /// Returns the shared string storage that Rebuild and Clear empty.
        /// </summary>
        public GlobalStringStorage Stings
        {
            get { return this._Strings; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool CanClear
        {
            get { return this._CanClear; }
            set { _CanClear = value; }
        }

        #endregion

        #region Static Members

        public static AssemblyReferenceManager Instance
        {
            get
            {
                // Double-checked creation: the unlocked check skips the lock once the instance
                // exists, and the locked check stops two threads from both constructing it.
                if (_Instance == null)
                {
                    lock (_InstanceLock)
                    {
                        if (_Instance == null)
                            _Instance = new AssemblyReferenceManager();

                        return _Instance;
                    }
                }
                
                return _Instance;
            }
        }

        #endregion
    }
}
