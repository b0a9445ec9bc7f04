// Stands in for MetaDataAssemblyModel until the converter from library metadata to lite elements
// (LiteMetaDataConverter, and MetaDataItem), which MetaDataAssemblyContext.cs calls and no file holds,
// is written; then MetaDataAssemblyModel.cs, MetaDataAssemblyContext.cs and MetaDataUtils.cs are
// compiled instead over the library-metadata reader (DevExpress.ZenmeRix.MetaData). Until then a
// library reference is kept (path, name) but its types are not read: its model loads nothing.
using System;
using DevExpress.SolriNex.StructuralParser;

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
