/*
 * Declares the contracts between the plug-in loader and the code around it. ILoaderEngine exposes
 * the known plug-in assemblies in five collections and can force one of them to load. Each
 * IPlugInAssembly reports its state, load type and load time, and carries a table of demandable
 * items keyed by DemandType. ILoaderService is the side that callers use: Register methods that
 * record what an assembly offers, and Demand methods that answer with a DemandResult.
 */
using System;
using System.Collections;

namespace DevExpress.SolriNex.Common
{
	/// <summary>Marks a class that stores itself to and loads itself from XML.</summary>
	public interface IXmlStorable
	{
	}

	public interface IDemandableItem
	{
		string Name { get; }
		DemandType Type { get; }
	}

	public interface IDemandableItemTable
	{
		/// <summary>
		/// One type maps to a sequence of items rather than to a single one.
		/// </summary>
		IEnumerable this[DemandType type] { get; }
	}

	public interface IPlugInAssembly
	{
		string FileName { get; }
		string Name { get; }
		bool Loaded { get; }
		PlugInState State { get; }
		PlugInLoadType LoadType { get; set; }
		ZenmeRixAssemblyType AssemblyType { get; }
		EvaluationStatus EvaluationStatus { get; }
		double LoadTime { get; }
		LoadAbilityType LoadAbility { get; set; }
		LoadAbilityType LoadAbilityAfterRestart { get; set; }
		IDemandableItemTable DemandableItems { get; }
		PlugInLoadResult Load();
	}

	public interface IPlugInAssemblyCollection : IEnumerable
	{
		int Count { get; }
		/// <summary>
		/// Indexed by position; Count bounds the index.
		/// </summary>
		IPlugInAssembly this[int index] { get; }
	}

	public interface ILoaderEngine
	{
		IPlugInAssemblyCollection SystemPlugIns { get; }
		IPlugInAssemblyCollection PlugIns { get; }
		IPlugInAssemblyCollection EvaluationAssemblies { get; }
		IPlugInAssemblyCollection ExpiredAssemblies { get; }
		IPlugInAssemblyCollection FutureAssemblies { get; }
		/// <summary>
		/// Takes an assembly object from one of the collections above, not a file name.
		/// </summary>
		void ForcedAssemblyLoad(IPlugInAssembly assembly);
	}

	/// <summary>What plug-ins and the framework call on the loader: registration while a plug-in
	/// assembly is profiled, and demands that load plug-ins.</summary>
	public interface ILoaderService
	{
		bool Profiling { get; }
		void RegisterDemandableItem(DemandType type, string name);
		void RegisterAction(DevExpress.SolriNex.Core.Action action);
		void RegisterEvent(string name);
		void RegisterEvent(string eventName, string eventGroup);
		void RegisterOptionsPage(DevExpress.SolriNex.Core.OptionsPageType pageType);
		void RegisterViewPane(DevExpress.SolriNex.Core.ViewPaneType paneType);
		void RegisterPlugInExtension(DevExpress.SolriNex.Core.PlugInExtension extension);
		void RegisterTextCommand(DevExpress.SolriNex.Core.TextCommand textCommand);
		void RegisterToolWindow(DevExpress.SolriNex.Core.ToolWindow window);
		DemandResult Demand(DemandType type, string name);
		DemandResult DemandEvent(string name);
		DemandResult DemandService(string name);
		DemandResult DemandTextCommand(string name);
		void TriggerIdle();
	}
}
