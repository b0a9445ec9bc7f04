/*
 * Caches per-item flags for whether an item triggers a load, in a lazily built table of sections
 * that each map item names to booleans. The table is read from and written back to a
 * DecoupledStorage opened as "Loader" / "User DemandableItem Data". A lookup for an unknown
 * section or name returns true and records that value, so StoreTable writes it too. Load and store
 * times are sent to the log.
 */
using System.Collections;
using DevExpress.SolriNex.Core;
using DevExpress.ZenmeRix.Win32;
using DevExpress.ZenmeRix.Diagnostics.Loader;
using DevExpress.ZenmeRix.Loader;

namespace DevExpress.ZenmeRix.Loader {
	//========================================================================================================
	// это вспомогательный класс для работы с массивом проиндексированных значений рапределения 
	// загрузки функциональных элментов
	//========================================================================================================

	// значения для опций запуска берутся из ini-файла, см. код этого класса
	//  chapter "User DemandableItem Data"

	internal sealed class UserDemandableItemData {

		static Hashtable _Table;
		
		private UserDemandableItemData() {}
		
		private static Hashtable Table {
			get{
				// _Table is assigned before LoadTable runs because LoadTable goes back through
				// this property; assigning it first stops the getter from calling itself without
				// end.
				if(_Table == null){
					_Table = new Hashtable();
					LoadTable();
				}
				return _Table;
			}
		}
		
		private static void AddTriggersLoadValue(string sectionName, string keyName, bool value){
			Hashtable ht = (Hashtable) Table[sectionName];
			if(ht == null){
				ht = new Hashtable();
				Table.Add(sectionName, ht);
			}
			ht[keyName] = value;
		}
		
		private static void LoadTable(){
			HighResolutionTimer timer = new HighResolutionTimer(true);
			try{
				Table.Clear();
				using(DecoupledStorage ini = new DecoupledStorage("Loader", "User DemandableItem Data")){
					foreach(string sectionName in ini.Sections){
						Hashtable ht = new Hashtable();
						foreach(string keyName in ini.GetKeys(sectionName))
							ht.Add(keyName, ini.ReadBoolean(sectionName, keyName, true));
						Table.Add(sectionName, ht);
					}
				}
			}
			finally{
				timer.Stop();
				Log.SendMsg("User DemandableItem Data load time: {0}", timer);
			}
		}
		
		internal static void StoreTable(){
			HighResolutionTimer timer = new HighResolutionTimer(true);
			try{
				using(DecoupledStorage ini = new DecoupledStorage("Loader", "User DemandableItem Data")){
					// Clearing the store first means that sections and keys no longer in the table
					// are not left behind.
					ini.Clear();
					foreach(string sectionName in Table.Keys){
						Hashtable ht = (Hashtable) Table[sectionName];
						foreach(string keyName in ht.Keys)
							ini.WriteBoolean(sectionName, keyName, (bool) ht[keyName]);
					}
				}
			}
			finally{
				timer.Stop();
				Log.SendMsg("User DemandableItem Data store time: {0}", timer);
			}
		}	
		
		internal static bool GetTriggersLoadValue(DemandableItem item){

			string sectionName = item.SectionName;
			string keyName = item.Name;
			
			Hashtable ht = (Hashtable) Table[sectionName];
			if(ht == null){
				AddTriggersLoadValue(sectionName, keyName, true);
				return true;
			}
			if(!ht.ContainsKey(keyName)){
				AddTriggersLoadValue(sectionName, keyName, true);
				return true;
			}
			
			return (bool) ht[keyName];
		}
		
		internal static void SetTriggersLoadValue(DemandableItem item){
			
			string sectionName = item.SectionName;
			string keyName = item.Name;
			bool value = item.TriggersLoad;
			
			Hashtable ht = (Hashtable) Table[sectionName];
			// A missing section is created holding just this key; an existing section has the key
			// set or replaced.
			if(ht == null){
				AddTriggersLoadValue(sectionName, keyName, value);
				return;
			}
			
			ht[keyName] = value;
		}
		
		
	}

}
