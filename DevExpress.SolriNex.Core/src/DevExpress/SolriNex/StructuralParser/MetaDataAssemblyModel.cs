/*
 * Builds the element tree for one referenced assembly, either from a binary cache file whose path
 * the solution supplies or by opening the assembly's metadata from its file path or from a byte
 * array. Each Load overload clears the model and tries the cache first, falling back to metadata.
 * A successful metadata load records the assembly file's path, size and write time, then asks
 * AssemblyReferenceManager to save the assembly. The cache holds a version number and that file
 * info, then element data followed by a string table. Locking on the instance guards _IsLoaded,
 * and Invalidate clears it and queues the model for reparsing when the assembly file has changed.
 */
using System;
using System.IO;

using EnvDTE;
using VSLangProj;

using DevExpress.ZenmeRix.IO;
using DevExpress.ZenmeRix.MetaData;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
    public class MetaDataAssemblyModel : AssemblyModelBase
    {
        /// <summary>
        /// Written first in every cache file; CanLoadFromCache rejects any cache whose stored
        /// version differs, so a change to the Read/Write layout without a new value would let old
        /// caches be read with the new reader.
        /// </summary>
        private const Int32 INT_CurrentCacheVersion = 2;
        private Boolean _IsLoaded;
        /// <summary>
        /// Path, size and write time of the assembly file, taken from the last metadata load or
        /// read back from a cache; compared against the file to detect changes.
        /// </summary>
        private AssemblyReferenceInfo _Info;
        /// <summary>
        /// Starts at the current version; ReadInfo overwrites it with the version stored in a cache
        /// and WriteInfo writes it back out.
        /// </summary>
        private Int32 _CacheVersion;
        public MetaDataAssemblyModel(AssemblyReference assembly)
            : base(assembly)
        {
            _Info = new AssemblyReferenceInfo();
            _CacheVersion = INT_CurrentCacheVersion;
        }

        private String GetAssemblyPath()
        {
            return AssemblyReferenceManager.Instance.GetAssemblyPath(Assembly);
        }

        /// <summary>
        /// Returns null both when the reference has no path and when opening throws (the exception
        /// is logged), so callers only check for null; LoadFromMetaDataBaseWithoutOpen treats null
        /// as a failed load.
        /// </summary>
        private IMetaDataScope OpenMetaDataScope(ScopeOptions options)
        {
            try
            {
                String path = GetAssemblyPath();
                if (String.IsNullOrEmpty(path))
                    return null;
                return ScopeManager.FromFile(path, options);
            }
            catch (Exception ex)
            {
                Diagnostics.General.Log.SendException(ex);
            }
            return null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private IMetaDataScope OpenMetaDataScopeFromBytes(byte[] bytes, ScopeOptions options)
        {
            try
            {
                return ScopeManager.FromBytes(bytes, options, null, false);
            }
            catch (Exception ex)
            {
                Diagnostics.General.Log.SendException(ex);
            }
            return null;
        }

        /// <summary>
        /// Reads an Int32 count, then that many elements; elements that read as null are skipped,
        /// so the collection can end up shorter than the count.
        /// </summary>
        private void ReadRootElements(LiteMetaDataReader reader)
        {
            Int32 count = reader.ReadInt32();
            for (Int32 i = 0; i < count; i++)
            {
                IElement element = LiteMetaDataElement.Read(reader);
                if (element != null)
                    RootElements.Add(element);
            }
        }

        /// <summary>
        /// Writes the count ahead of the elements, the layout ReadRootElements expects; each
        /// element writes itself through LiteMetaDataElement.Write.
        /// </summary>
        private void WriteRootElements(BinaryWriter writer)
        {
            IElementCollection elements = RootElements;
            int count = elements.Count;
            writer.Write(count);
            foreach (IElement element in elements)
            {
                var liteElement = element as LiteMetaDataElement;
                liteElement.Write(writer);
            }
        }

        /// <summary>
        /// The string table sits beside the cache file with the same name and a "str" extension,
        /// e.g. "x.cache" becomes "x.str".
        /// </summary>
        private String GetStringTablePath(String cachePath)
        {
            return Path.ChangeExtension(cachePath, "str");
        }

        /// <summary>
        /// Returns false without reading when there is no solution, no assembly path, no cache file
        /// or a failed header check. A cache that passes the check but then fails to read is logged
        /// and deleted together with its string table, so the next load goes to metadata; Read has
        /// already cleared any partly read elements.
        /// </summary>
        private Boolean LoadFromCache()
        {
            SolutionElement solution = Solution;
            if (solution == null)
                return false;
            String path = GetAssemblyPath();
            if (String.IsNullOrEmpty(path))
                return false;
            String cachePath = solution.GetAssemblyCachePath(path);
            if (!File.Exists(cachePath))
                return false;
            try
            {
                if (!CanLoadFromCache(cachePath, path))
                    return false;
                Read(cachePath);
                return true;
            }
            catch (Exception ex)
            {
                Diagnostics.General.Log.SendException(ex);
                DeleteCache(cachePath);
                return false;
            }
        }

        private void DeleteCache(String path)
        {
            try
            {
                if (File.Exists(path))
                    File.Delete(path);
                String strPath = GetStringTablePath(path);
                if (File.Exists(strPath))
                    File.Delete(strPath);
            }
            catch (Exception ex)
            {
                Diagnostics.General.Log.SendException(ex);
            }
        }

        private Boolean LoadFromMetaData()
        {
            ScopeOptions options = ScopeOptions.NoNonPublicElementsExceptInInner;
            return LoadFromMetaDataBase(options);
        }

        /// <summary>
        /// The scope is closed in the finally block even when loading throws; a null scope or any
        /// exception during loading (logged) gives false. Loaded root elements are then passed to
        /// AddElementsToNodes.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Boolean LoadFromMetaDataBaseWithoutOpen(IMetaDataScope scope, ScopeOptions options)
        {
            if (scope == null)
                return false;
            try
            {
                try
                {
                    MetaDataAssemblyContext context = new MetaDataAssemblyContext(scope);
                    context.Load(RootElements);
                    AddElementsToNodes(RootElements);
                }
                catch (Exception ex)
                {
                    Diagnostics.General.Log.SendException(ex);
                    return false;
                }
            }
            finally
            {
                scope.Close(true);
            }
            return true;
        }

        /// <summary>
        /// Opens the scope from the assembly's file path.
        /// </summary>
        public Boolean LoadFromMetaDataBase(ScopeOptions options)
        {
            IMetaDataScope scope = OpenMetaDataScope(options);
            return LoadFromMetaDataBaseWithoutOpen(scope, options);
        }


        /// <summary>
        /// Opens the scope from an in-memory image instead of the file path.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Boolean LoadFromMetaDataBase(Byte[] bytes, ScopeOptions options)
        {
            IMetaDataScope scope = OpenMetaDataScopeFromBytes(bytes, options);            
            return LoadFromMetaDataBaseWithoutOpen(scope, options);
        }        

        /// <summary>
        /// With no resolvable path this reports no change, so Invalidate does nothing for such
        /// references.
        /// </summary>
        private Boolean AssemblyWasChanged()
        {
            String path = GetAssemblyPath();
            if (String.IsNullOrEmpty(path))
                return false;
            return _Info.WasChanged(path);
        }

        /// <summary>
        /// Replaces _Info with a fresh snapshot of the file's length and last write time; when
        /// there is no path the previous info is kept.
        /// </summary>
        private void StoreAssemblyInfo()
        {
            String path = GetAssemblyPath();
            if (String.IsNullOrEmpty(path))
                return;
            _Info = new AssemblyReferenceInfo();
            FileInfo fi = new FileInfo(path);
            _Info.Path = path;
            _Info.LastFileSize = fi.Length;
            _Info.LastWriteTime = fi.LastWriteTime;
        }

        /// <summary>
        /// Field order must match WriteInfo: path string, Int64 size, then the write time as the
        /// text WriteInfo produced.
        /// </summary>
        private AssemblyReferenceInfo ReadAssemblyInfo(BinaryReader reader)
        {
            AssemblyReferenceInfo result = new AssemblyReferenceInfo();
            result.Path = reader.ReadString();
            result.LastFileSize = reader.ReadInt64();
            String time = reader.ReadString();
            result.LastWriteTime = DateTime.Parse(time);
            return result;
        }

        private void ReadInfo(BinaryReader reader)
        {
            _CacheVersion = reader.ReadInt32();
            _Info = ReadAssemblyInfo(reader);
        }

        private void ReadData(BinaryReader reader)
        {
            // The table is read before the root elements, while WriteData writes the element bytes
            // before the table bytes, so the two methods must be changed together.
            using (LiteMetaDataReader metaDataReader = new LiteMetaDataReader(reader.BaseStream, reader))
            {
                metaDataReader.ReadTable();
                ReadRootElements(metaDataReader);
            }
        }

        private void WriteInfo(BinaryWriter writer)
        {
            writer.Write(_CacheVersion);
            writer.Write(_Info.Path);
            writer.Write(_Info.LastFileSize);
            writer.Write(_Info.LastWriteTime.ToString());
        }

        /// <summary>
        /// Elements go through elementWriter into their own stream while the table collects in
        /// tableStream; after WriteTable the element bytes and then the table bytes are appended
        /// after the header already in the outer stream.
        /// </summary>
        private void WriteData(BinaryWriter writer)
        {
            MemoryStream elementStream = new MemoryStream();
            BinaryWriter elementWriter = new BinaryWriter(elementStream);
            using (MemoryStream tableStream = new MemoryStream())
            using (LiteMetaDataWriter metaDataWriter = new LiteMetaDataWriter(tableStream, elementWriter))
            {
                WriteRootElements(metaDataWriter);    
                metaDataWriter.WriteTable();
                Stream target = writer.BaseStream;
                elementStream.WriteTo(target);
                tableStream.WriteTo(target);
            }
        }

        /// <summary>
        /// Reads only the header. Any read failure leaves version at -1 and wasChanged true, so the
        /// result is false; a cache stored with version 1 is refused even if the assembly is
        /// unchanged.
        /// </summary>
        private Boolean CanLoadFromCache(String path, String assemblyPath)
        {
            if (String.IsNullOrEmpty(path))
                return false;
            Int32 version = -1;
            Boolean wasChanged = true;
            try
            {
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                using (BinaryReader reader = new BinaryReader(fs))
                {
                    version = reader.ReadInt32();
                    AssemblyReferenceInfo info = ReadAssemblyInfo(reader);
                    wasChanged = info.WasChanged(assemblyPath);
                }
            }
            catch
            {
            }
            return (version == INT_CurrentCacheVersion)
                && !wasChanged;
        }

        /// <summary>
        /// Elements come only from Load, so every element counts as complete.
        /// </summary>
        protected override Boolean CompleteElement(IElement element, String fullName)
        {
            return true;
        }

        /// <summary>
        /// No element is built on demand; lookups get null here.
        /// </summary>
        protected override IElement BuildNewElement(IElementCollection collector, String fullName, Boolean caseSensitive)
        {
            return null;
        }

        /// <summary>
        /// The flag is checked under the lock so concurrent callers load only once; Load takes the
        /// same lock again, which Monitor allows on the owning thread.
        /// </summary>
        public override void LoadIfNeeded()
        {
            lock (this)
            {
                if (_IsLoaded)
                    return;
                Load();
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void LoadIfNeeded(ScopeOptions options)
        {
            // Null bytes make Load(bytes, options) open the assembly from its path.
            LoadIfNeeded(null, options);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void LoadIfNeeded(Byte[] bytes, ScopeOptions options)
        {
            lock (this)
            {
                if (_IsLoaded)
                    return;
                Load(bytes, options);
            }
        }

        /// <summary>
        /// The model is marked loaded even when both cache and metadata fail, so LoadIfNeeded will
        /// not retry until Invalidate clears the flag. Metadata loads here use
        /// NoNonPublicElementsExceptInInner.
        /// </summary>
        public override void Load()
        {
            lock (this)
            {
                Clear();
                Boolean isLoaded = LoadFromCache();
                if (!isLoaded && LoadFromMetaData())
                {
                    StoreAssemblyInfo();
                    SolutionElement solution = Solution;
                    AssemblyReferenceManager.Instance.SaveAssembly(solution, Assembly);
                }
                _IsLoaded = true;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Load(ScopeOptions options)
        {
            Load(null, options);
        }
        
        /// <summary>
        /// The cache is still tried first, so bytes and options only take effect on a cache miss; a
        /// null array means loading from the file path.
        /// </summary>
        public void Load(Byte[] bytes, ScopeOptions options)
        {                       
            lock (this)
            {
                Clear();
                Boolean isLoaded = LoadFromCache();
                if (!isLoaded)
                {
                    if (bytes == null)
                        isLoaded = LoadFromMetaDataBase(options);
                    else
                        isLoaded = LoadFromMetaDataBase(bytes, options);
                    if (isLoaded)
                    {
                        StoreAssemblyInfo();
                        SolutionElement solution = Solution;
                        AssemblyReferenceManager.Instance.SaveAssembly(solution, Assembly);
                    }
                }
                _IsLoaded = true;
            }
        }

        /// <summary>
        /// The change check runs outside the lock; when the file is unchanged nothing happens,
        /// otherwise the flag is cleared and the model is queued on ParseWorkerThread.
        /// </summary>
        public override void Invalidate()
        {
            Boolean wasChanged = AssemblyWasChanged();
            if (!wasChanged)
                return;
            lock (this)
            {
                _IsLoaded = false;
                ParseWorkerThread.Instance.AddReference(this);                
            }
        }

        /// <summary>
        /// The whole file is read into memory, then the header (version and file info) and the
        /// element data are parsed from it.
        /// </summary>
        public void Read(String file)
        {
            lock (this)
            {
                // On a read failure any partly read elements are cleared and the error is passed
                // on to the caller.
                try
                {
                    Byte[] bytes = DevExpress.ZenmeRix.IO.FileUtilities.ReadFile(file);
                    using (MemoryStream memoryStream = new MemoryStream(bytes))
                    using (BinaryReader reader = new BinaryReader(memoryStream))
                    {
                        ReadInfo(reader);
                        ReadData(reader);
                    }
                }
                catch
                {
                    Clear();
                    throw;
                }
            }
        }

        /// <summary>
        /// Header and data are built in memory and written only once both succeed, so an earlier
        /// failure leaves any existing file as it was; failures are not reported to the caller.
        /// </summary>
        public void Write(String file)
        {
            lock (this)
            {
                try
                {
                    using (MemoryStream memoryStream = new MemoryStream())
                    using (BinaryWriter writer = new BinaryWriter(memoryStream))
                    {
                        WriteInfo(writer);
                        WriteData(writer);
                        FileUtilities.WriteFile(file, memoryStream);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// The assembly reference's parent when that is a SolutionElement, otherwise null; null
        /// makes LoadFromCache skip the cache.
        /// </summary>
        public override SolutionElement Solution
        {
            get
            {
                AssemblyReference assembly = Assembly;
                if (assembly != null)
                    return assembly.Parent as SolutionElement;
                return null;
            }
        }

        protected override Boolean IsLoaded
        {
            get { return _IsLoaded; }
        }
    }

   
}
