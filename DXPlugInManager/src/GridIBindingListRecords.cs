using System;
using System.Collections;
using DevExpress.SolriNex.Common;

namespace DX_PlugInManager
{
	/// <summary>
	/// A row of the plug-in manager's grids: the values of a plug-in assembly as the grid shows and
	/// edits them. Edits stay in the record until Save writes them to the assembly: a load disable
	/// check is the load ability None (unchecked it gives back the ability the assembly had, or Full).
	/// </summary>
	public class GridIBindingListRecord
	{
		public IPlugInAssembly lPlugInAssembly;
		PlugInLoadType _LoadType;
		bool _LoadDisable;
		bool _LoadDisableAfterRestart;

		public GridIBindingListRecord(IPlugInAssembly assembly)
		{
			lPlugInAssembly = assembly;
			_LoadType = assembly.LoadType;
			_LoadDisable = assembly.LoadAbility == LoadAbilityType.None;
			_LoadDisableAfterRestart = assembly.LoadAbilityAfterRestart == LoadAbilityType.None;
		}

		public string Name { get { return lPlugInAssembly.Name; } }
		public ZenmeRixAssemblyType AssemblyType { get { return lPlugInAssembly.AssemblyType; } }
		public PlugInLoadType LoadType { get { return _LoadType; } set { _LoadType = value; } }
		public PlugInState State { get { return lPlugInAssembly.State; } }
		public double LoadTime { get { return lPlugInAssembly.LoadTime; } }
		public bool LoadDisable { get { return _LoadDisable; } set { _LoadDisable = value; } }
		public bool LoadDisableAfterRestart { get { return _LoadDisableAfterRestart; } set { _LoadDisableAfterRestart = value; } }
		public EvaluationStatus EvalStatus { get { return lPlugInAssembly.EvaluationStatus; } }

		static LoadAbilityType Ability(bool disable, LoadAbilityType current)
		{
			if (disable)
				return LoadAbilityType.None;
			return current == LoadAbilityType.None ? LoadAbilityType.Full : current;
		}
		/// <summary>Writes the edited values to the assembly.</summary>
		public void Save()
		{
			if (lPlugInAssembly.LoadType != _LoadType)
				lPlugInAssembly.LoadType = _LoadType;
			lPlugInAssembly.LoadAbility = Ability(_LoadDisable, lPlugInAssembly.LoadAbility);
			lPlugInAssembly.LoadAbilityAfterRestart = Ability(_LoadDisableAfterRestart, lPlugInAssembly.LoadAbilityAfterRestart);
		}
	}

	/// <summary>The rows of a plug-in manager grid.</summary>
	public class GridIBindingListRecords : CollectionBase
	{
		public GridIBindingListRecord this[int index] { get { return (GridIBindingListRecord)List[index]; } }
		public int Add(GridIBindingListRecord record)
		{
			return List.Add(record);
		}
		/// <summary>Writes every row's edits to its assembly.</summary>
		public void SaveChanges()
		{
			foreach (GridIBindingListRecord record in List)
				record.Save();
		}
	}
}
