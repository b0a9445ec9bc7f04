using DevExpress.SolriNex.StructuralParser;

namespace DX_SourceTreeResolver
{
	/// <summary>
	/// The plug-in's fields and the resolver it makes, with the options read from its options storage.
	/// </summary>
	public partial class SourceTreeResolverPlugIn
	{
		private const string STR_Category = "Core";
		private const string STR_PageName = "Source Tree Resolver";

		private System.ComponentModel.IContainer components;
		private ISourceTreeResolver _SourceTreeResolver;
		private SourceTreeResolverOptions _Options;

		private ISourceTreeResolver CreateSourceTreeResolver()
		{
			return new SourceTreeResolver(Options);
		}
	}
}
