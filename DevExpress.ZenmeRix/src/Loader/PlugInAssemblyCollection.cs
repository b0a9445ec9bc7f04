/*
 * Holds plug-in assembly entries and counts those that are not loaded, adjusting the count as
 * entries are inserted, removed or report a change of load state. Entries are matched by file name
 * without regard to case. The list is written to and read from a plugins XML element carrying a
 * version attribute. A reload pass refreshes options of entries already present and flags unknown
 * file names; a later pass with adding enabled appends those newcomers.
 */
using System;
using System.Collections;
using System.Xml;
using System.ComponentModel.Design;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.ZenmeRix.Diagnostics.Loader;
using DevExpress.ZenmeRix.Win32;

namespace DevExpress.ZenmeRix.Loader {
	public class PlugInAssemblyCollection : System.Collections.CollectionBase, IPlugInAssemblyCollection {
		LoaderEngine _Loader;
		/// <summary>
		/// Counts entries that are not loaded; PlugInLoaded and PlugInUnloaded move it when an
		/// entry changes state, and HasUnloadedPlugIns is true while it is above zero.
		/// </summary>
		int _UnloadedPlugInCount;
		/// <summary>
		/// Set when a reload pass meets a file name that is not in the list; it gates the adding
		/// pass of ReLoadSomeOptionsFromXml.
		/// </summary>
		bool _ReloadNeeded;
		string _Version = "1.82";
		public PlugInAssemblyCollection(LoaderEngine loader) {
			if (loader == null)
				throw new ArgumentNullException("loader");
			_Loader = loader;
		}
		protected override void OnInsertComplete(int index, Object value) {
			PlugInAssembly plugin = (PlugInAssembly) value;
			plugin.SetCollection(this);
			// Checking Loaded on insert matches the same check on removal, so an entry that is
			// added and removed in the same state leaves the count unchanged.
			if (!plugin.Loaded)
				_UnloadedPlugInCount++;
		}
		protected override void OnRemoveComplete(int index, Object value) {
			PlugInAssembly plugin = (PlugInAssembly) value;
			plugin.SetCollection(null);
			if (!plugin.Loaded)
				_UnloadedPlugInCount--;
		}
		protected override void OnValidate(Object value) {
			if (value == null)
				throw new ArgumentNullException("value");
			// The interface is looked up by full name on the runtime type, so any object
			// implementing IPlugInAssembly passes.
			if (value.GetType().GetInterface(typeof(IPlugInAssembly).FullName) == null)
				throw new ArgumentException(string.Format("value must implement interface, \"{0}\"", typeof(IPlugInAssembly).FullName), "value");
		}
		internal void PlugInLoaded() {
			_UnloadedPlugInCount--;
		}
		internal void PlugInUnloaded() {
			_UnloadedPlugInCount++;
		}
		public int Add(IPlugInAssembly value) {
			return List.Add(value);
		}
		public void AddRange(PlugInAssembly[] array) {
			if (array == null)
				throw new ArgumentNullException("array");
			foreach (PlugInAssembly plugin in array)
				List.Add(plugin);
		}
		public bool Contains(IPlugInAssembly value) {
			return List.Contains(value);
		}
		public bool Contains(string fileName) {
			return IndexOf(fileName) >= 0;
		}
		public void CopyTo(IPlugInAssembly[] array, int index) {
			List.CopyTo(array, index);
		}
		public int IndexOf(IPlugInAssembly value) {
			return List.IndexOf(value);
		}
		/// <summary>
		/// Linear scan that returns the first case-insensitive match, so "A.dll" finds an entry
		/// stored as "a.DLL"; -1 means no entry has that name.
		/// </summary>
		public int IndexOf(string fileName) {
			for (int i = 0; i < Count; i++)
				if (String.Compare(this[i].FileName, fileName, true) == 0)
					return i;
			return -1;
		}
		public void Insert(int index, IPlugInAssembly value) {
			List.Insert(index, value);
		}
		public void Remove(IPlugInAssembly value) {
			List.Remove(value);
		}
		public bool HasUnloadedPlugIns {
			get {
				return _UnloadedPlugInCount > 0;
			}
		}
		IPlugInAssembly IPlugInAssemblyCollection.this[int index] {
			get {
				return this[index];
			}
		}
		public PlugInAssembly this[int index] {
			get {
				return ((PlugInAssembly)(List[index]));
			}
			set {
				List[index] = value;
			}
		}
		public PlugInAssembly this[string fileName] {
			get {
				int index = IndexOf(fileName);
				if (index < 0)
					return null;
				return (PlugInAssembly)List[index];
			}
		}

		public void StoreToXml(XmlWriter writer) {
			if (writer == null)
				throw new ArgumentNullException("writer");
			writer.WriteStartElement("plugins");
			writer.WriteAttributeString("version", _Version);
			foreach (PlugInAssembly plugin in this) {
				// Entries whose file no longer exists on disk are left out of the written list.
				if (System.IO.File.Exists(plugin.FileName))
					plugin.StoreToXml(writer, _Version);
			}
			writer.WriteEndElement(); // plugins
		}
		public void LoadFromXml(XmlReader reader) {
			if (reader == null)
				throw new ArgumentNullException("reader");
			if (reader.IsEmptyElement)
				return;
			reader.ReadStartElement("plugins");
			// Each PlugInAssembly constructor call must read past its plugin element, or this loop
			// would not advance. An entry whose file name is already present is dropped, so the
			// first one read is kept.
			while ((reader.NodeType == XmlNodeType.Element) && (reader.Name == "plugin")) {
				PlugInAssembly plugin = new PlugInAssembly(_Loader, reader, _Version, this);
				if (!this.Contains(plugin.FileName))
					this.Add(plugin);
			}
			reader.ReadEndElement();
		}
		internal static string ReadVersion(XmlReader reader) {
			if (reader == null)
				throw (new ArgumentNullException("reader"));
			if (reader.Name != "plugins")
				return string.Empty;
			if (!reader.MoveToAttribute("version"))
				return string.Empty;
			string version = reader.Value;
			// Moves the reader back from the attribute to the element, so the caller can go on
			// reading plugins.
			reader.MoveToElement();
			return version;
		}
		public bool ReLoadSomeOptionsFromXml(XmlReader reader, bool addAssemblyToCollection) {
			bool change = false;
			// An adding pass does nothing unless an earlier pass without adding has set
			// _ReloadNeeded.
			if (addAssemblyToCollection && !_ReloadNeeded)
				return change;
			if (reader == null)
				throw new ArgumentNullException("reader");
			if (reader.IsEmptyElement)
				return change;
			reader.ReadStartElement("plugins");
			// internal tempAssembly
			PlugInAssembly tempAssembly = new PlugInAssembly(_Loader);
			while ((reader.NodeType == XmlNodeType.Element) && (reader.Name == "plugin")) {
				// One temporary entry is reused for each element, so its demandable items are
				// cleared first to keep the previous element's items out.
				tempAssembly.DemandableItems.ClearList();
				tempAssembly.LoadFromXml(reader, _Version, this);
				int idx = IndexOf(tempAssembly.FileName);
				if (!addAssemblyToCollection) {
					if (idx >= 0) {
						if (this[idx].ReLoadSomeOptions(tempAssembly))
							change = true;
					} else {
						// An unknown file is only flagged here; a later call with
						// addAssemblyToCollection true adds it.
						this._ReloadNeeded = true;
					}
				} else { // addAssemblyToCollection
					if (idx < 0) {
						Add(tempAssembly);
						// The added instance now belongs to the list, so a fresh one is needed
						// before the next element is read into it.
						tempAssembly = new PlugInAssembly(_Loader); // to start without previously loaded DI !
					}
				}
			} // while
			reader.ReadEndElement();
			return change;
		}
		public bool ReloadNeeded {
			get {return _ReloadNeeded;}
		}
	}
}
