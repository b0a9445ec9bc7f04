/*
 * Keeps an in-memory table, keyed by assembly path, of each assembly's GUID, last write time and
 * file size, and saves it to or loads it from XML. Save writes a Root element that holds a
 * VersionInfo element with the current format version and a References element with one Reference
 * per entry. Load clears the table, rejects a file whose version differs, and then reads the
 * Reference elements back. UpdateReference records a file's present size and time, and
 * AssemblyChanged checks a path against what was recorded, treating an unknown path as changed.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using DevExpress.ZenmeRix.IO;

namespace DevExpress.SolriNex.StructuralParser
{
    internal class AssemblyCacheTable
    {
        private const string STR_PathAttr = "Path";
        private const string STR_GUIDAttr = "GUID";
        private const string STR_LastWriteTimeAttr = "LastWriteTime";
        private const string STR_LastFileSizeAttr = "LastFileSize";
        private const string STR_VersionInfo = "VersionInfo";
        private const string STR_Version = "Version";

        /// <summary>
        /// Save writes this number, and Load requires it; a file with any other version, or with
        /// none, is rejected.
        /// </summary>
        private const int INT_CurrentCacheVersion = 2;

        /// <summary>
        /// Keyed by the path string as given, using the default case-sensitive comparison, so two
        /// paths that differ only in case are separate entries.
        /// </summary>
        private Dictionary<string, AssemblyReferenceInfo> _References;
        /// <summary>
        /// Only LoadVersionInfo sets this. It stays 0 on a new table, so CacheVersionIsValid is
        /// false until a valid file has been loaded.
        /// </summary>
        private int _CacheVersion;

        public AssemblyCacheTable()
        {
            this._References = new Dictionary<string, AssemblyReferenceInfo>();
        }
        
        private void AddAttribute(XmlDocument doc, XmlElement parent, string name, string value)
        {
            XmlAttribute attr = doc.CreateAttribute(name);
            attr.Value = value;
            parent.Attributes.Append(attr);
        }

        private string GetAttributeValue(XmlElement element, string name)
        {
            // A missing attribute yields an empty string rather than null, so a caller that parses
            // the value fails with a format error and not a null argument.
            XmlAttribute attr = element.Attributes[name];
            if (attr == null)
                return string.Empty;

            return attr.Value;
        }

        private void AddReferenceInfo(XmlElement element)
        {
            if (element == null)
                return;

            string path = GetAttributeValue(element, STR_PathAttr);
            string guid = GetAttributeValue(element, STR_GUIDAttr);
            // DateTime.Parse uses the current culture, which matches the DateTime.ToString format
            // that AddChildNodes writes. A missing or unreadable attribute throws and stops Load
            // part way, keeping the entries read up to that point.
            DateTime lastWriteTime = DateTime.Parse(GetAttributeValue(element, STR_LastWriteTimeAttr));
            long lastFileSize = long.Parse(GetAttributeValue(element, STR_LastFileSizeAttr));
            // Dictionary.Add throws on a repeated Path, so a file that lists the same path twice
            // fails to load.
            this._References.Add(path, new AssemblyReferenceInfo(path, guid, lastWriteTime, lastFileSize));
        }

        private void AddReferences(System.Xml.XmlNode root)
        {
            // This XPath is relative to Root, so only Reference elements directly under a
            // References child are read.
            XmlNodeList referenceElements = root.SelectNodes("References/Reference");
            if (referenceElements == null)
                return;

            foreach (XmlElement referenceElement in referenceElements)
            {
                this.AddReferenceInfo(referenceElement);
            }
        }

        private void AddChildNodes(XmlDocument doc, XmlElement xmlRoot)
        {
            XmlElement referencesElement = doc.CreateElement("References");

            foreach (AssemblyReferenceInfo info in _References.Values)
            {
                XmlElement referenceElement = doc.CreateElement("Reference");
                AddAttribute(doc, referenceElement, STR_PathAttr, info.Path);
                AddAttribute(doc, referenceElement, STR_GUIDAttr, info.Guid);
                AddAttribute(doc, referenceElement, STR_LastWriteTimeAttr, info.LastWriteTime.ToString());
                AddAttribute(doc, referenceElement, STR_LastFileSizeAttr, info.LastFileSize.ToString());

                referencesElement.AppendChild(referenceElement);
            }
            xmlRoot.AppendChild(referencesElement);
        }

        private void SaveVersionInfo(XmlDocument doc, XmlElement xmlRoot)
        {
            XmlElement versionInfoElement = doc.CreateElement(STR_VersionInfo);
            AddAttribute(doc, versionInfoElement, STR_Version, INT_CurrentCacheVersion.ToString());
            
            xmlRoot.AppendChild(versionInfoElement);
        }

        private void LoadVersionInfo(System.Xml.XmlNode root)
        {            
            // The default of -1 makes a file without VersionInfo, or without a Version value, fail
            // CacheVersionIsValid.
            this._CacheVersion = -1;
            System.Xml.XmlNode versionInfoNode = root.SelectSingleNode(STR_VersionInfo);

            if (versionInfoNode == null)
                return;

            string versionString = GetAttributeValue(versionInfoNode as XmlElement, STR_Version);

            if (string.IsNullOrEmpty(versionString))
                return;

            this._CacheVersion = int.Parse(versionString);

        }

        public void Load(string path)
        {
            // The table is cleared before any check, so a missing or invalid file leaves it empty.
            this.Clear();

            if (!File.Exists(path))
                throw new InvalidOperationException("Cache table file doesn't exist.");

            XmlDocument doc = new XmlDocument();
            byte[] data = FileUtilities.ReadFile(path);

            using (MemoryStream stream = new MemoryStream(data))
            {
                doc.Load(stream);
            }

            System.Xml.XmlNode root = doc.SelectSingleNode("Root");

            // The version is checked before any references are read, so a file in an older format
            // adds no entries.
            this.LoadVersionInfo(root);

            if (!this.CacheVersionIsValid())
                throw new InvalidOperationException("Cache table version is not valid.");
            
            this.AddReferences(root);
        }

        public void Save(string path)
        {
            // An empty path writes nothing and raises no error.
            if (string.IsNullOrEmpty(path))
                return;

            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("Root");
            // VersionInfo goes in before References, so Root holds both children in the order Load
            // reads them.
            this.SaveVersionInfo(doc, root);
            this.AddChildNodes(doc, root);
            doc.AppendChild(root);

            using (MemoryStream stream = new MemoryStream())
            {
                doc.Save(stream);
                FileUtilities.WriteFile(path, stream);
            }
        }

        public bool CacheVersionIsValid()
        {
            return this._CacheVersion == INT_CurrentCacheVersion;
        }

        public bool AssemblyChanged(string path)
        {
            // An empty path, or a path that was never recorded, counts as changed, so the caller
            // processes it again.
            if (string.IsNullOrEmpty(path))
                return true;

            AssemblyReferenceInfo info = this.GetAssemblyReferenceInfo(path);

            if (info == null)
                return true;

            return info.WasChanged(path);
        }

        public AssemblyReferenceInfo GetAssemblyReferenceInfo(string path)
        {
            AssemblyReferenceInfo info;
            if (!this._References.TryGetValue(path, out info))
                return null;

            return info;
        }

        public bool Contains(string path)
        {
            return this.GetAssemblyReferenceInfo(path) != null;
        }

        public void UpdateReference(string path)
        {
            AssemblyReferenceInfo info = this.GetAssemblyReferenceInfo(path);

            if (info == null)
            {
                // A new entry gets a fresh GUID. An existing entry keeps its GUID and only has its
                // size and time refreshed.
                info = new AssemblyReferenceInfo();
                info.Guid = Guid.NewGuid().ToString();
                this._References.Add(path, info);
            }

            // FileInfo reads the file as it is now; Length throws FileNotFoundException if the
            // file is absent.
            FileInfo fileInfo = new FileInfo(path);
            info.Path = path;
            info.LastFileSize = fileInfo.Length;
            info.LastWriteTime = fileInfo.LastWriteTime;
        }

        public void Clear()
        {
            this._References.Clear();
        }

    }
}
