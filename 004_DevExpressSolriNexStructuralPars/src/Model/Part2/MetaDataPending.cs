// Stands in for the library-metadata reader layer (DevExpress.ZenmeRix.MetaData: ScopeOptions,
// ScopeManager) and for MetaDataAssemblyModel, which reads libraries through it, until that layer
// lands in DevExpress.SolriNex.Core/src/DevExpress/ZenmeRix/MetaData/. The project file compiles
// this file only while that folder does not exist; then MetaDataAssemblyModel.cs,
// MetaDataAssemblyContext.cs and MetaDataUtils.cs are compiled instead. Until then a library
// reference is kept (path, name) but its types are not read: its model loads nothing.
using System;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.ZenmeRix.MetaData
{
	public enum ScopeOptions
	{
		None = 0,
		NoNonPublicElementsExceptInInner = 1
	}

	public static class ScopeManager
	{
		/// <summary>No scope is ever opened here, so there is none to drop.</summary>
		public static void ClearAll()
		{
		}
		public static void CloseAll()
		{
		}
		/// <summary>Without the reader no assembly name can be looked up.</summary>
		public static string GetAssemblyPath(string assemblyFullName)
		{
			return null;
		}
	}
}

namespace DevExpress.SolriNex.StructuralParser
{
	public class MetaDataAssemblyModel : AssemblyModelBase
	{
		bool _IsLoaded;

		public MetaDataAssemblyModel(AssemblyReference assembly)
			: base(assembly)
		{
		}
		protected override bool CompleteElement(IElement element, string fullName)
		{
			return false;
		}
		protected override IElement BuildNewElement(IElementCollection collector, string fullName, bool caseSensitive)
		{
			return null;
		}
		public override void LoadIfNeeded()
		{
			if (!_IsLoaded)
				Load();
		}
		public override void LoadIfNeeded(DevExpress.ZenmeRix.MetaData.ScopeOptions options)
		{
			LoadIfNeeded();
		}
		public override void Load()
		{
			_IsLoaded = true;
		}
		protected override bool IsLoaded
		{
			get { return _IsLoaded; }
		}
		public void Write(string file)
		{
		}
	}
}
