using System;

namespace DevExpress.SolriNex.Common
{
	/// <summary>The kinds of items a plug-in assembly registers and that can be demanded.</summary>
	public enum DemandType
	{
		Event,
		EventRequest,
		Feature,
		Service,
		TextCommand,
		Action,
		OptionsPage,
		ViewPane,
		PlugInExtension,
		ToolWindow
	}

	[Flags]
	public enum DemandResult
	{
		Granted = 0,
		NotFound = 1,
		ParentPlugInNotLoaded = 2,
		NotDemanded = 4
	}

	/// <summary>None: never loaded (under development). CanLoad (also named Full): loads by its load type
	/// and on events. Always: loads and is listed for forced loads.</summary>
	public enum LoadAbilityType
	{
		None = 0,
		CanLoad = 1,
		Full = CanLoad,
		Always = 2
	}

	/// <summary>Results that are not Success are odd; both restriction results carry 0x200.</summary>
	[Flags]
	public enum PlugInLoadResult
	{
		Success = 0x0000,
		Failure = 0x0001,
		AlreadyLoaded = 0x0011,
		AlreadyLoading = 0x0021,
		DoesNotExist = 0x0041,
		Unauthorized = 0x0081,
		InvalidPlugIn = 0x0101,
		SuccessHasRestrictions = 0x0200,
		FailureHasRestrictions = 0x0201,
		NotPlugIn = 0x0401,
		Restricted = 0x0200
	}

	public enum PlugInLoadType
	{
		Unknown = 0,
		OnDemand = 1,
		Demand = OnDemand,
		Startup = 2,
		Idle = 3
	}

	public enum PlugInState
	{
		Unloaded,
		Loading,
		Loaded,
		Unloading
	}

	public enum EvaluationStatus
	{
		Unspecified,
		Evaluation,
		Expired,
		Future,
		Licensed
	}

	public enum ZenmeRixAssemblyType
	{
		Unknown,
		SolriNexPlugIn,
		ZenmeRixPlugIn
	}

	/// <summary>What a <see cref="ZenmeRixAuthorizedAssemblyAttribute"/> allows.</summary>
	public enum LoadAuthorization
	{
		Authorized,
		RestrictedToDXPlugIn
	}

	public enum RestrictionType
	{
		Whitelist,
		Blacklist
	}
}
