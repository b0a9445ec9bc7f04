using System.ComponentModel;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;

namespace DX_SourceTreeResolver
{
	/// <summary>
	/// SolriNex plug-in entry point. This is the first class SolriNex instantiates when loading this plug-in.
	/// </summary>
	/// <remarks>
	/// To configure this plug-in, use this topic: http://go.devexpress.com/SolriNex_TemplateRef_Configure_Plug-in.aspx.
	/// For more information on plug-ins, click the following link: http://go.devexpress.com/SolriNex_TemplateRef_Plugin_Concepts.aspx.
	/// </remarks>
	public partial class SourceTreeResolverPlugIn : StandardPlugIn
	{
		public SourceTreeResolverPlugIn()
		{
			//
			// Required to support the Visual Studio .NET Designer.
			//
			components = null;
			InitializeComponent();
		}
		#region InitializePlugIn/FinalizePlugIn
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
			// Call RegisterSourceTreeResolver method of ParserServices static class.
			ParserServices.RegisterSourceTreeResolver(SourceTreeResolver);
		}

		public override void FinalizePlugIn()
		{
			// Unregister before base.FinalizePlugIn so the parser stops using the resolver while
			// the plug-in is still intact; this mirrors the register-after-base order in
			// InitializePlugIn.
			ParserServices.UnregisterSourceTreeResolver();
			base.FinalizePlugIn();
		}

		#endregion
		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion

		private SourceTreeResolverOptions LoadOptions()
		{
			SourceTreeResolverOptions options = new SourceTreeResolverOptions();
			// Each read of Storage asks SolriNex for a fresh storage object, and the using block
			// disposes it once the options are loaded.
			using (DecoupledStorage storage = Storage)
			{
				options.Load(storage);
			}
			return options;
		}

		#region Private Peroperties
		
		#region SourceTreeResolver
		/// <summary>
		/// Created once on first read and cached, so registration and any later use share one
		/// resolver instance. CreateSourceTreeResolver runs only while the field is null.
		/// </summary>
		private ISourceTreeResolver SourceTreeResolver { get { if (_SourceTreeResolver == null) { _SourceTreeResolver = CreateSourceTreeResolver(); } return _SourceTreeResolver; } }
		#endregion // SourceTreeResolver

		#region Options
		/// <summary>
		/// Options are read from storage only on first access and then kept; later changes in
		/// storage are not picked up.
		/// </summary>
		private SourceTreeResolverOptions Options { get { if (_Options == null)  { _Options = LoadOptions(); } return _Options; } }
		#endregion // Options

		#region Storage
		private DecoupledStorage Storage { get { return SolriNex.Options.GetStorage(STR_Category, STR_PageName); } }
		#endregion // Storage
		
		#endregion // Private Peroperties
	}
}
