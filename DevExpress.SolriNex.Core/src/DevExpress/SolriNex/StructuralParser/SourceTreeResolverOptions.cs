/*
 * Holds three resolver switches, for searching assemblies, caching elements from assemblies and
 * resolving aliases, which start as true, true and false. They can be loaded from and saved to a
 * storage under the "General" section using the same keys.
 */
using DevExpress.SolriNex.Common;

namespace DevExpress.SolriNex.StructuralParser {
	public class SourceTreeResolverOptions {
		private const string STR_General = "General";
		private const string STR_SearchInAssemblies = "SearchInAssemblies";
		private const string STR_CacheElementsFromAssemblies = "CacheElementsFromAssemblies";
		private const string STR_ResolveAliases = "ResolveAliases";

		private const bool BOOL_SearchInAssembliesDefault = true;
		private const bool BOOL_CacheElementsFromAssembliesDefault = true;
		private const bool BOOL_ResolveAliases = false;

		/// <summary>
		/// Shared instance; its setters change it for every caller that uses Default.
		/// </summary>
		static public readonly SourceTreeResolverOptions Default = new SourceTreeResolverOptions();

		bool _SearchInAssemblies;
		bool _CacheElementsFromAssemblies;
		bool _ResolveAliases;

		public SourceTreeResolverOptions() {
			ResetToDefaults();
		}
		/// <summary>
		/// A null storage leaves the current values unchanged, and each missing key falls back to
		/// its default rather than to the current value.
		/// </summary>
		public void Load(IDecoupledStorage storage) {
			if (storage == null) return;
			_SearchInAssemblies = storage.ReadBoolean(STR_General, STR_SearchInAssemblies, BOOL_SearchInAssembliesDefault); 
			_CacheElementsFromAssemblies = storage.ReadBoolean(STR_General, STR_CacheElementsFromAssemblies, BOOL_CacheElementsFromAssembliesDefault);
			_ResolveAliases = storage.ReadBoolean(STR_General, STR_ResolveAliases, BOOL_ResolveAliases);
		}
		/// <summary>
		/// Writes all three values, so a later Load from the same storage can read them back.
		/// </summary>
		public void Save(IDecoupledStorage storage) {
			if (storage == null) return;
			storage.WriteBoolean(STR_General, STR_SearchInAssemblies, _SearchInAssemblies);
			storage.WriteBoolean(STR_General, STR_CacheElementsFromAssemblies, _CacheElementsFromAssemblies);
			storage.WriteBoolean(STR_General, STR_ResolveAliases, _ResolveAliases);
		}

		public void ResetToDefaults() {
			_SearchInAssemblies = BOOL_SearchInAssembliesDefault;
			_CacheElementsFromAssemblies = BOOL_CacheElementsFromAssembliesDefault;
			_ResolveAliases = BOOL_ResolveAliases;
		}
		public bool SearchInAssemblies { get { return _SearchInAssemblies; } set { _SearchInAssemblies = value; } }
		public bool CacheElementsFromAssemblies { get { return _CacheElementsFromAssemblies; } set { _CacheElementsFromAssemblies = value; } }
		public bool ResolveAliases { get { return _ResolveAliases; } set { _ResolveAliases = value; } }
	}
}
