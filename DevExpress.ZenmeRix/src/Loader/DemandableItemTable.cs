/*
 * Keeps demandable items in lists by type, holding each name at most once per type, and mirrors
 * additions into one global table that is created on first use. A table that belongs to an
 * assembly forwards each Add to the global table when its assembly registers its items. Clear
 * takes the table's own items back out of the global table before emptying itself. LoadFromXml
 * goes through Add, so loaded items are mirrored the same way.
 */
using System;
using System.Collections;
using System.Xml;
using DevExpress.SolriNex.Common;

namespace DevExpress.ZenmeRix.Loader
{
	/// <summary>
	/// The items of one plug-in assembly, by type. An item added to an assembly that registers its
	/// items also goes into <see cref="GlobalItems"/>, the table the loader's Demand looks in; Clear
	/// takes the assembly's items out of it again, ClearList forgets them here only. In the profile
	/// the items are one &lt;demandable_items&gt; element of &lt;item type name [group]/&gt;.
	/// </summary>
	public class DemandableItemTable : IDemandableItemTable
	{
		/// <summary>
		/// Created by the GlobalItems getter with no assembly; Clear reads this field directly, so
		/// Clear never creates the global table.
		/// </summary>
		static DemandableItemTable _GlobalItems;
		PlugInAssembly _Assembly;
		/// <summary>
		/// Maps DemandType to an ArrayList of DemandableItem. A list appears on the first Add of
		/// its type and can stay empty after removals.
		/// </summary>
		Hashtable _Lists = new Hashtable();

		public DemandableItemTable(PlugInAssembly assembly)
		{
			_Assembly = assembly;
		}
		public static DemandableItemTable GlobalItems
		{
			get
			{
				if (_GlobalItems == null)
					_GlobalItems = new DemandableItemTable(null);
				return _GlobalItems;
			}
		}
		/// <summary>
		/// When create is false, a missing type gives null, which IndexOf and the indexers treat as
		/// empty.
		/// </summary>
		ArrayList GetList(DemandType type, bool create)
		{
			ArrayList list = (ArrayList)_Lists[type];
			if (list == null && create)
			{
				list = new ArrayList();
				_Lists[type] = list;
			}
			return list;
		}
		/// <summary>
		/// A linear search with ordinal name comparison; it returns -1 for a null list or a name
		/// that is not there.
		/// </summary>
		int IndexOf(ArrayList list, string name)
		{
			if (list != null)
				for (int i = 0; i < list.Count; i++)
					if (((DemandableItem)list[i]).Name == name)
						return i;
			return -1;
		}
		/// <summary>
		/// True only for the instance held in _GlobalItems; this keeps Add from forwarding to the
		/// global table itself.
		/// </summary>
		bool IsGlobal { get { return this == _GlobalItems; } }

		public IEnumerable this[DemandType type]
		{
			get
			{
				ArrayList list = GetList(type, false);
				// Returns a copy, so callers can enumerate it while the table changes.
				return list == null ? new DemandableItem[0] : list.ToArray(typeof(DemandableItem));
			}
		}
		public DemandableItem this[DemandType type, string name]
		{
			get
			{
				ArrayList list = GetList(type, false);
				int index = IndexOf(list, name);
				return index < 0 ? null : (DemandableItem)list[index];
			}
		}
		public bool Contains(DemandType type, string name)
		{
			return IndexOf(GetList(type, false), name) >= 0;
		}
		public void Add(DemandType type, string name)
		{
			// Event and EventRequest items become DemandableEvent with no group here; LoadFromXml
			// passes the stored group.
			if (type == DemandType.Event || type == DemandType.EventRequest)
				Add(new DemandableEvent(_Assembly, type, name));
			else
				Add(new DemandableItem(_Assembly, type, name));
		}
		/// <summary>Adds the item, replacing one of the same type and name.</summary>
		public void Add(DemandableItem item)
		{
			if (item == null)
				throw new ArgumentNullException("item");
			ArrayList list = GetList(item.Type, true);
			int index = IndexOf(list, item.Name);
			// A replacement keeps the old item's position in the list.
			if (index >= 0)
				list[index] = item;
			else
				list.Add(item);
			// The global table has no assembly and never forwards; an assembly's table forwards
			// only when RegisterDemandableItems is set.
			if (!IsGlobal && _Assembly != null && _Assembly.RegisterDemandableItems)
				GlobalItems.Add(item);
		}
		public void Clear()
		{
			// Each local item is removed from the global list for its type, and only after that
			// are the local lists dropped.
			if (!IsGlobal && _GlobalItems != null)
				foreach (ArrayList list in _Lists.Values)
					foreach (DemandableItem item in list)
						_GlobalItems.Remove(item);
			ClearList();
		}
		public void ClearList()
		{
			_Lists.Clear();
		}
		void Remove(DemandableItem item)
		{
			ArrayList list = GetList(item.Type, false);
			if (list != null)
				list.Remove(item);
		}

		public void StoreToXml(XmlWriter writer, string version)
		{
			writer.WriteStartElement("demandable_items");
			// Items are written in enum order by type, and in list order within a type.
			foreach (DemandType type in Enum.GetValues(typeof(DemandType)))
			{
				ArrayList list = GetList(type, false);
				if (list == null)
					continue;
				foreach (DemandableItem item in list)
				{
					writer.WriteStartElement("item");
					writer.WriteAttributeString("type", item.Type.ToString());
					writer.WriteAttributeString("name", item.Name);
					DemandableEvent demandableEvent = item as DemandableEvent;
					// The group attribute is written only for events that have one; a missing
					// attribute reads back as null.
					if (demandableEvent != null && demandableEvent.EventGroup != null)
						writer.WriteAttributeString("group", demandableEvent.EventGroup);
					writer.WriteEndElement();
				}
			}
			writer.WriteEndElement();
		}
		public void LoadFromXml(XmlReader reader, string version)
		{
			// An empty <demandable_items/> element has no end tag, so ReadStartElement alone
			// consumes it.
			if (reader.IsEmptyElement)
			{
				reader.ReadStartElement("demandable_items");
				return;
			}
			reader.ReadStartElement("demandable_items");
			// Reads item elements one after another and stops at the first node that is not an
			// item, normally the closing tag.
			while (reader.NodeType == XmlNodeType.Element && reader.Name == "item")
			{
				// Parsing ignores case; an unknown or missing type attribute throws.
				DemandType type = (DemandType)Enum.Parse(typeof(DemandType), reader.GetAttribute("type"), true);
				string name = reader.GetAttribute("name");
				if (type == DemandType.Event || type == DemandType.EventRequest)
					Add(new DemandableEvent(_Assembly, type, name, reader.GetAttribute("group")));
				else
					Add(new DemandableItem(_Assembly, type, name));
				// Skip moves past the whole item element, children included, to the next node.
				reader.Skip();
			}
			reader.ReadEndElement();
		}
	}
}
