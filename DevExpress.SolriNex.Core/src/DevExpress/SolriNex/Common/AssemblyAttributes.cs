using System;
using System.Globalization;

namespace DevExpress.SolriNex.Common
{
	/// <summary>Marks a plug-in assembly of the add-in: its name, type, default load type and load
	/// ability, and an optional evaluation window. A date is no legal attribute argument, so the
	/// dates are given as strings (invariant culture, e.g. "2008-01-31"; empty for none).</summary>
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
	public sealed class ZenmeRixAssemblyAttribute : Attribute
	{
		string _Name;
		ZenmeRixAssemblyType _Type;
		PlugInLoadType _DefaultLoadType;
		LoadAbilityType _LoadAbility = LoadAbilityType.Full;
		DateTime _StartDate = DateTime.MinValue;
		DateTime _ExpirationDate = DateTime.MinValue;
		string _UpdateLinkText = string.Empty;
		string _UpdateURL = string.Empty;

		public ZenmeRixAssemblyAttribute(string name, ZenmeRixAssemblyType type, PlugInLoadType defaultLoadType)
		{
			_Name = name;
			_Type = type;
			_DefaultLoadType = defaultLoadType;
		}
		public ZenmeRixAssemblyAttribute(string name, ZenmeRixAssemblyType type, PlugInLoadType defaultLoadType, LoadAbilityType loadAbility)
			: this(name, type, defaultLoadType)
		{
			_LoadAbility = loadAbility;
		}
		public ZenmeRixAssemblyAttribute(string name, ZenmeRixAssemblyType type, PlugInLoadType defaultLoadType, LoadAbilityType loadAbility, string startDate, string expirationDate)
			: this(name, type, defaultLoadType, loadAbility)
		{
			_StartDate = AttributeDates.Parse(startDate);
			_ExpirationDate = AttributeDates.Parse(expirationDate);
		}
		public string Name { get { return _Name; } }
		public ZenmeRixAssemblyType Type { get { return _Type; } }
		public PlugInLoadType DefaultLoadType { get { return _DefaultLoadType; } }
		public LoadAbilityType LoadAbility { get { return _LoadAbility; } }
		public DateTime StartDate { get { return _StartDate; } }
		public DateTime ExpirationDate { get { return _ExpirationDate; } }
		public string UpdateLinkText { get { return _UpdateLinkText; } set { _UpdateLinkText = value; } }
		public string UpdateURL { get { return _UpdateURL; } set { _UpdateURL = value; } }
	}

	/// <summary>The older form of <see cref="ZenmeRixAssemblyAttribute"/>: name, type and evaluation window.</summary>
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
	public sealed class SolriNexAssemblyAttribute : Attribute
	{
		string _Name;
		ZenmeRixAssemblyType _AssemblyType;
		DateTime _StartDate = DateTime.MinValue;
		DateTime _ExpirationDate = DateTime.MinValue;
		string _UpdateLinkText = string.Empty;
		string _UpdateURL = string.Empty;

		public SolriNexAssemblyAttribute(string name, ZenmeRixAssemblyType assemblyType)
		{
			_Name = name;
			_AssemblyType = assemblyType;
		}
		public SolriNexAssemblyAttribute(string name, ZenmeRixAssemblyType assemblyType, string startDate, string expirationDate)
			: this(name, assemblyType)
		{
			_StartDate = AttributeDates.Parse(startDate);
			_ExpirationDate = AttributeDates.Parse(expirationDate);
		}
		public string Name { get { return _Name; } }
		public ZenmeRixAssemblyType AssemblyType { get { return _AssemblyType; } }
		public DateTime StartDate { get { return _StartDate; } }
		public DateTime ExpirationDate { get { return _ExpirationDate; } }
		public string UpdateLinkText { get { return _UpdateLinkText; } set { _UpdateLinkText = value; } }
		public string UpdateURL { get { return _UpdateURL; } set { _UpdateURL = value; } }
	}

	/// <summary>Says whether an assembly may load while the loader loads authorized plug-ins only.</summary>
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
	public sealed class ZenmeRixAuthorizedAssemblyAttribute : Attribute
	{
		LoadAuthorization _Authorization;

		public ZenmeRixAuthorizedAssemblyAttribute(LoadAuthorization authorization)
		{
			_Authorization = authorization;
		}
		public LoadAuthorization Authorization { get { return _Authorization; } }
	}

	/// <summary>Limits a plug-in assembly to the IDE versions named (e.g. "8.0", "9.0"). The running IDE's
	/// version is set by the add-in's start; while it is unknown the restriction holds.</summary>
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
	public sealed class VisualStudioVersionRestrictionAttribute : Attribute
	{
		static string _HostVersion;
		string[] _Versions;

		public VisualStudioVersionRestrictionAttribute(params string[] versions)
		{
			_Versions = versions == null ? new string[0] : versions;
		}
		/// <summary>The version of the running IDE (DTE.Version), set by the add-in's start.</summary>
		public static string HostVersion { get { return _HostVersion; } set { _HostVersion = value; } }
		public string[] Versions { get { return _Versions; } }
		public bool IsRestricted()
		{
			if (_HostVersion == null || _HostVersion.Length == 0)
				return true;
			foreach (string version in _Versions)
				if (string.Compare(version, _HostVersion, true, CultureInfo.InvariantCulture) == 0)
					return false;
			return true;
		}
	}

	/// <summary>Ties a plug-in assembly to a product of the family: the entry counts as restricting
	/// when that product is installed (see <see cref="ProductManager"/>).</summary>
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class ZenmeRixProductRestrictionAttribute : Attribute
	{
		int _ProductID;
		RestrictionType _RestrictionType;

		public ZenmeRixProductRestrictionAttribute(int productID, RestrictionType restrictionType)
		{
			_ProductID = productID;
			_RestrictionType = restrictionType;
		}
		public int ProductID { get { return _ProductID; } }
		public RestrictionType RestrictionType { get { return _RestrictionType; } }
		public bool IsRestricted()
		{
			return ProductManager.IsInstalled(_ProductID);
		}
	}

	internal static class AttributeDates
	{
		internal static DateTime Parse(string text)
		{
			if (text == null || text.Trim().Length == 0)
				return DateTime.MinValue;
			return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.None).Date;
		}
	}
}
