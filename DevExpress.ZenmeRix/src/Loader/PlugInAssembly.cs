using System;
using System.IO;
using System.Xml;
using System.Reflection;
using System.Collections;
using System.Globalization;
using DevExpress.ZenmeRix.Win32;
using DevExpress.ZenmeRix.Diagnostics.Loader;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Common;

namespace DevExpress.ZenmeRix.Loader
{
	/// <summary>Represent a plug-in assembly and provides managed access to all information that can be retrieved from a plug-in assembly using reflection.</summary>
	public class PlugInAssembly:
		MarshalByRefObject,
		IPlugInAssembly,
		IXmlStorable
	{
		/// <summary>
		/// The results that are not Success are all odd values, and both restriction results carry
		/// 0x0200. Callers compare results with these exact values.
		/// </summary>
		const PlugInLoadResult ALREADY_LOADED = PlugInLoadResult.AlreadyLoaded; // 0x0011
		const PlugInLoadResult ALREADY_LOADING = PlugInLoadResult.AlreadyLoading; // 0x0021
		const PlugInLoadResult DOES_NOT_EXIST = PlugInLoadResult.DoesNotExist; // 0x0041
		const PlugInLoadResult INVALID_PLUGIN = PlugInLoadResult.InvalidPlugIn; // 0x0101
		const PlugInLoadResult FAILURE = PlugInLoadResult.Failure; // 0x0001
		const PlugInLoadResult SUCCESS = PlugInLoadResult.Success; // 0x0000
		const PlugInLoadResult UNAUTHORIZED = PlugInLoadResult.Unauthorized; // 0x0081
		const PlugInLoadResult SUCCESS_HAS_RESTRICTIONS = PlugInLoadResult.SuccessHasRestrictions; // 0x0200
		const PlugInLoadResult FAILURE_HAS_RESTRICTIONS = PlugInLoadResult.FailureHasRestrictions; // 0x0201
		LoaderEngine _Loader;
		PlugInAssemblyCollection _Collection;
		PlugInLoadType _LoadType = PlugInLoadType.OnDemand;
		bool _LoadTypeValid;
		bool _ProfileOnLoad;
		PlugInState _State;
		PlugInLoadType _DefaultLoadType = PlugInLoadType.OnDemand;
		EvaluationStatus _EvaluationStatus;
		LoadAbilityType _LoadAbility = LoadAbilityType.Full;
		LoadAbilityType _LoadAbilityAfterRestart = LoadAbilityType.Full;
		DemandableItemTable _DemandableItems;
		Assembly _Assembly;
		string _FileName;
		DateTime _FileLastWriteTime;
		long _FileSize;
		double _LoadTime;
		string _Name;
		string _UpdateLinkText;
		string _UpdateLinkURL;
		ZenmeRixAssemblyType _AssemblyType;
		DateTime _StartDate;
		DateTime _ExpirationDate;
		bool _RegisterDemandableItems = true;
		Type[] _PlugInTypes = new Type[0];
		Type[] _OptionsPageTypes = new Type[0];
		Type[] _ToolWindowTypes = new Type[0];
		IPlugIn[] _PlugIns = new IPlugIn[0];
		Type[] _ViewPaneTypes = new Type[0];
		string _AssemblyName;
		string _AssemblyTitle;
		string _AssemblyDescription;
		string _AssemblyProduct;
		string _AssemblyCompany;
		string _AssemblyCopyright;
		string _AssemblyTrademark;
		string _AssemblyCulture;
		string _AssemblyVersion;
		bool _EvaluationStatusValid;
		bool _ZenmeRixAssemblyFieldsValid;
		bool _AssemblyFieldsValid;
		VisualStudioVersionRestrictionAttribute _VersionRestriction;
		ZenmeRixProductRestrictionAttribute[] _ProductRestrictions;
		bool _HasRestrictions;

		/// <summary>Initializes an instance of the <see cref="PlugInAssembly"/> class with the specified assembly loader.</summary>
		/// <param name="loader">A <see cref="LoaderEngine"/> that is responsible for loading plug-in assemblies.</param>
		public PlugInAssembly(LoaderEngine loader)
		{
			if (loader == null)
				throw new ArgumentNullException("loader");
			_Loader = loader;
		}
		/// <summary>Initializes an instance of the <see cref="PlugInAssembly"/> class with the specified path to a plug-in assembly to load.</summary>
		/// <param name="fileName">A value that specifies the path to a plug-in assembly file. This can be a relative or full path.</param>
		public PlugInAssembly(string fileName)
		{
			if (fileName == null)
				throw new ArgumentNullException("fileName");
			if (fileName.Length == 0)
				throw new ArgumentException("fileName cannot be empty.", "fileName");
			_FileName = fileName;
			// A file given only by name has no cached profile, so its first load must profile it.
			_ProfileOnLoad = true; // force profiling on fresh load situations
		}
		/// <summary>Initializes an instance of the <see cref="PlugInAssembly"/> class with the specified arguments.</summary>
		/// <param name="loader">A <see cref="LoaderEngine"/> that is responsible for loading plug-in assemblies.</param>
		/// <param name="reader">A <see cref="XmlReader"/> that provides forward-only access to the plug-in profile.</param>
		/// <param name="version">A string that specifies the profile version.</param>
		/// <param name="ownerCollection">A <see cref="PlugInAssemblyCollection"/> that contains this plug-in assembly.</param>
		public PlugInAssembly(
			LoaderEngine loader,
			XmlReader reader,
			string version,
			PlugInAssemblyCollection ownerCollection): this(loader)
		{
			LoadFromXml(reader, version, ownerCollection);
		}
		/// <summary>Initializes an instance of the <see cref="PlugInAssembly"/> class with the specified arguments.</summary>
		/// <param name="loader">A <see cref="LoaderEngine"/> that is responsible for loading plug-in assemblies.</param>
		/// <param name="fileName">A value that specifies the path to a plug-in assembly file. This can be a relative or full path.</param>
		public PlugInAssembly(LoaderEngine loader, string fileName)
			: this(loader)
		{
			if (fileName == null)
				throw new ArgumentNullException("fileName");
			if (fileName.Length == 0)
				throw new ArgumentException("fileName cannot be empty.", "fileName");
			_FileName = fileName;
			_ProfileOnLoad = true; // force profiling on fresh load situations
		}
		#region Private Methods
		private bool ImplementsInterface(Type type, Type interfaceType)
		{
			if (type == null)
				throw new ArgumentNullException("type");
			if (interfaceType == null)
				throw new ArgumentNullException("interfaceType");
			// The interface is looked up by full name, ignoring case, so it matches even when the
			// type was bound against a different load of the interface's assembly.
			Type typeInterface = type.GetInterface(interfaceType.FullName, true);
			return typeInterface != null;
		}
		private bool HasPublicStaticMethod(Type type, string methodName)
		{
			// The method must be public, static and declared on the type itself, not inherited
			// from OptionsPage. Case is ignored.
			MemberInfo mi =
				type.GetMethod(
				methodName,
				BindingFlags.IgnoreCase |
				BindingFlags.DeclaredOnly |
				BindingFlags.Static |
				BindingFlags.Public);
			return mi != null;
		}
		private object GetCustomAttribute(Type attributeType)
		{
			return GetCustomAttribute(_Assembly, attributeType);
		}
		private object GetCustomAttribute(Assembly assembly, Type attributeType)
		{
			if (assembly == null)
				return null;
			if (attributeType == null)
				return null;
			object[] attributes =
						assembly.GetCustomAttributes(attributeType, false);
			if (attributes == null)
				return null;
			if (attributes.Length == 0)
				return null;

			return attributes[0];
		}
		private object[] GetCustomAttributes(Type attributeType)
		{
			return GetCustomAttributes(_Assembly, attributeType);
		}
		private object[] GetCustomAttributes(Assembly assembly, Type attributeType)
		{
			if (assembly == null)
				return new object[0];
			if (attributeType == null)
				return new object[0];
			object[] attributes = assembly.GetCustomAttributes(attributeType, false);
			if (attributes == null)
				return new object[0];
			if (attributes.Length == 0)
				return new object[0];
			return attributes;
		}
		private bool IsViewPane(Type type)
		{
			if (type == null)
				throw new ArgumentNullException("type");
			if (type.IsAbstract)
				return false;
			if (!type.IsSubclassOf(typeof(ViewPaneBase)))
				return false;
			return true;
		}
		private bool IsOptionsPage(Type type)
		{
			if (type == null)
				throw new ArgumentNullException("type");
			if (type.IsAbstract)
				return false;
			if (!type.IsSubclassOf(typeof(OptionsPage)))
				return false;
			// An options page is accepted only if it supplies both static methods used to place it
			// in the options tree.
			if (!HasPublicStaticMethod(type, "GetCategory"))
				return false;
			if (!HasPublicStaticMethod(type, "GetPageName"))
				return false;
			return true;
		}
		private bool IsStandardPlugIn(Type type)
		{
			if (type == null)
				throw new ArgumentNullException("type");
			if (type.IsAbstract)
				return false;
			if (!ImplementsInterface(type, typeof(IPlugIn)))
				return false;
			return true;
		}
		private bool IsToolWindowPlugIn(Type type)
		{
			if (type == null)
				throw new ArgumentNullException("type");
			if (type.IsAbstract)
				return false;
			if (!ImplementsInterface(type, typeof(IToolWindowPlugIn)))
				return false;
			return true;
		}
		private Type[] ArrayListToTypeArray(ArrayList list)
		{
			if (list == null)
				throw new ArgumentNullException("list");
			Type[] array = new Type[list.Count];
			list.CopyTo(array);
			return array;
		}
		private void CalculateZenmeRixAssemblyFields()
		{
			// Reset every field first, so that a missing assembly or attribute leaves empty values
			// rather than stale ones.
			_Name = String.Empty;
			_UpdateLinkText = string.Empty;
			_UpdateLinkURL = string.Empty;
			_AssemblyType = ZenmeRixAssemblyType.Unknown;
			_StartDate = DateTime.MinValue;
			_ExpirationDate = DateTime.MinValue;
			_DefaultLoadType = PlugInLoadType.OnDemand;
			if (_Assembly == null)
				return;
			if (_Assembly.IsDefined(typeof(ZenmeRixAssemblyAttribute), false))
			{
				ZenmeRixAssemblyAttribute attribute =
					GetCustomAttribute(typeof(ZenmeRixAssemblyAttribute)) as
					ZenmeRixAssemblyAttribute;
				if (attribute == null)
					return;
				_Name = attribute.Name;
				_UpdateLinkText = attribute.UpdateLinkText;
				_UpdateLinkURL = attribute.UpdateURL;
				_AssemblyType = attribute.Type;
				_StartDate = attribute.StartDate;
				_ExpirationDate = attribute.ExpirationDate;
				_DefaultLoadType = attribute.DefaultLoadType;
				// A load type left as Unknown in the attribute falls back to OnDemand, so
				// DefaultLoadType is never Unknown after this point.
				if (_DefaultLoadType == PlugInLoadType.Unknown)
					_DefaultLoadType = PlugInLoadType.OnDemand;
				_LoadAbility = attribute.LoadAbility;
				// After a fresh read, the ability that applies after a restart is the same as the
				// current ability.
				_LoadAbilityAfterRestart = _LoadAbility;
			}
			else if (_Assembly.IsDefined(typeof(SolriNexAssemblyAttribute), false))
			{
				SolriNexAssemblyAttribute attribute = GetCustomAttribute(typeof(SolriNexAssemblyAttribute)) as SolriNexAssemblyAttribute;
				if (attribute == null)
					return;
				_Name = attribute.Name;
				_UpdateLinkText = attribute.UpdateLinkText;
				_UpdateLinkURL = attribute.UpdateURL;
				_AssemblyType = attribute.AssemblyType;
				_StartDate = attribute.StartDate;
				_ExpirationDate = attribute.ExpirationDate;
			}
			// The fields are marked valid only when the assembly is loaded and its attribute could
			// be read. If the assembly is missing, or the attribute lookup returns null, they stay
			// invalid and are computed again on the next access.
			_ZenmeRixAssemblyFieldsValid = true;
		}
		private void CalculateAssemblyFields()
		{
			_AssemblyName = string.Empty;
			_AssemblyTitle = string.Empty;
			_AssemblyDescription = string.Empty;
			_AssemblyProduct = string.Empty;
			_AssemblyCompany = string.Empty;
			_AssemblyCopyright = string.Empty;
			_AssemblyTrademark = string.Empty;
			_AssemblyCulture = string.Empty;
			_AssemblyVersion = string.Empty;
			
			if (_Assembly == null)
				return;
			_AssemblyName = _Assembly.GetName().Name;
			AssemblyTitleAttribute titleAttribute =
				GetCustomAttribute(typeof(AssemblyTitleAttribute)) as
				AssemblyTitleAttribute;
			if (titleAttribute != null)
				_AssemblyTitle = titleAttribute.Title;
			AssemblyDescriptionAttribute descriptionAttribute =
				GetCustomAttribute(typeof(AssemblyDescriptionAttribute)) as
				AssemblyDescriptionAttribute;
			if (descriptionAttribute != null)
				_AssemblyDescription = descriptionAttribute.Description;
			AssemblyProductAttribute productAttribute =
				GetCustomAttribute(typeof(AssemblyProductAttribute)) as
				AssemblyProductAttribute;
			if (productAttribute != null)
				_AssemblyProduct = productAttribute.Product;
			AssemblyCompanyAttribute companyAttribute =
				GetCustomAttribute(typeof(AssemblyCompanyAttribute)) as
				AssemblyCompanyAttribute;
			if (companyAttribute != null)
				_AssemblyCompany = companyAttribute.Company;
			AssemblyCopyrightAttribute copyrightAttribute =
				GetCustomAttribute(typeof(AssemblyCopyrightAttribute)) as
				AssemblyCopyrightAttribute;
			if (copyrightAttribute != null)
				_AssemblyCopyright = copyrightAttribute.Copyright;
			AssemblyTrademarkAttribute trademarkAttribute =
				GetCustomAttribute(typeof(AssemblyTrademarkAttribute)) as
				AssemblyTrademarkAttribute;
			if (trademarkAttribute != null)
				_AssemblyTrademark = trademarkAttribute.Trademark;
			// Culture and version are part of the assembly's name, not attributes that reflection
			// returns.
			_AssemblyCulture = _Assembly.GetName().CultureInfo.Name;
			_AssemblyVersion = _Assembly.GetName().Version.ToString();
			
			// As with the ZenmeRix fields, a missing assembly leaves the cache invalid, so the
			// values are computed again once the assembly is loaded.
			_AssemblyFieldsValid = true;
		}
		private bool HasZenmeRixAssemblyAttribute(Assembly assembly)
		{
			if (assembly == null)
				throw new ArgumentNullException("assembly");
			if (assembly.IsDefined(typeof(ZenmeRixAssemblyAttribute), false))
				return true;
			if (assembly.IsDefined(typeof(SolriNexAssemblyAttribute), false))
				return true;
			return false;
		}
		private string[] GetAssemblyInfo()
		{
			return new string[] {
									"Name: " + AssemblyName,
									"Title: " + AssemblyTitle,
									"Description: " + AssemblyDescription,
									"Product: " + AssemblyProduct,
									"Company: " + AssemblyCompany,
									"Copyright: " + AssemblyCopyright,
									"Trademark: " + AssemblyTrademark,
									"Culture: " + AssemblyCulture,
									"Version: " + AssemblyVersion};
		}
		private void RegisterOptionsPages()
		{
			for (int i = 0; i < _OptionsPageTypes.Length; i++)
			{
				Type type = _OptionsPageTypes[i];
				try
				{
					DevExpress.SolriNex.Core.SolriNex.Options.Register(type);
				}
				catch (Exception e)
				{
					Log.SendException(
						String.Format(
						"Exception raised while registering options page: {0}",
						type.Name),
						e);
				}
				Log.SendMsg(ImageType.OptionsPage, "Options page registered: {0}", type.Name);
			}
		}
		private void RegisterToolWindows()
		{
			for (int i = 0; i < _ToolWindowTypes.Length; i++)
			{
				Type type = _ToolWindowTypes[i];
				try
				{
					DevExpress.SolriNex.Core.SolriNex.ToolWindows.Register(type);
				}
				catch (Exception e)
				{
					Log.SendException(
						String.Format(
						"Exception raised while registering tool window: {0}",
						type.Name),
						e);
				}
				Log.SendMsg(ImageType.ToolWindow, "Tool window registered: {0}", type.Name);
			}
		}
		private void RegisterPlugIns()
		{
			ArrayList plugInInstances = new ArrayList();
			for (int i = 0; i < _PlugInTypes.Length; i++)
			{
				Type type = _PlugInTypes[i];
				try
				{
					// A plug-in whose constructor throws is logged and left out of PlugIns. The
					// message after the catch is still sent for it.
					plugInInstances.Add((IPlugIn)Activator.CreateInstance(type));
				}
				catch (Exception e)
				{
					Log.SendException(
						String.Format(
						"Exception raised while registering plug-in: {0}",
						type.Name),
						e);
				}
				Log.SendMsg(ImageType.PlugIn, "Plug-in registered: {0}", type.Name);
			}
			_PlugIns = new IPlugIn[plugInInstances.Count];
			plugInInstances.CopyTo(_PlugIns);
			// Each created plug-in is initialized, as Unload finalizes each one.
			for (int i = 0; i < _PlugIns.Length; i++)
			{
				try
				{
					_PlugIns[i].InitializePlugIn();
				}
				catch (Exception e)
				{
					Log.SendException(String.Format("Problem initializing plug-in: {0}", _PlugIns[i].GetType().Name), e);
				}
			}
		}
		private void RegisterViewPanes()
		{
			for (int i = 0; i < _ViewPaneTypes.Length; i++)
			{
				Type type = _ViewPaneTypes[i];
				try
				{
					DevExpress.SolriNex.Core.SolriNex.ViewPane.Register(type);
				}
				catch (Exception e)
				{
					Log.SendException(
						String.Format(
						"Exception raised while registering ViewPane: {0}",
						type.Name),
						e);
				}
				Log.SendMsg(ImageType.ViewPane, "ViewPane registered: {0}", type.Name);
			}
		}
		private void RegisterAll()
		{
			// Registration order is view panes, option pages, tool windows and then plug-in
			// instances, so the other kinds are registered before any plug-in is created.
			RegisterViewPanes();
			RegisterOptionsPages();
			RegisterToolWindows();
			RegisterPlugIns();
		}
		private bool IsLoadablePlugIn()
		{
			switch (EvaluationStatus)
			{
				case EvaluationStatus.Expired:
					AddToStatusList(_Loader.ExpiredAssemblies);
					return false;
				case EvaluationStatus.Future:
					AddToStatusList(_Loader.FutureAssemblies);
					return false;
				case EvaluationStatus.Evaluation:
					AddToStatusList(_Loader.EvaluationAssemblies);
					break;
			}
			return true;
		}
		private void AddToStatusList(PlugInAssemblyCollection list)
		{
			// Adding sets the owner collection; the assembly stays owned by its plug-in list.
			PlugInAssemblyCollection owner = _Collection;
			list.Add(this);
			_Collection = owner;
		}
		private bool IsPlugIn()
		{
			if (AssemblyType == ZenmeRixAssemblyType.SolriNexPlugIn)
				return true;
			if (AssemblyType == ZenmeRixAssemblyType.ZenmeRixPlugIn)
				return true;
			return false;
		}
		private EvaluationStatus GetEvaluationStatus()
		{
			// Only assemblies with a ZenmeRix or SolriNex assembly attribute have evaluation dates.
			// Every other assembly is Unspecified and passes IsLoadablePlugIn. An entry read from
			// the profile (not loaded) has only the cached dates.
			if (_Assembly != null && !HasZenmeRixAssemblyAttribute(_Assembly))
				return EvaluationStatus.Unspecified;
			if (ExpirationDate == DateTime.MinValue /* expiration undefined */
				&&
				StartDate == DateTime.MinValue /* start undefined */)
				return EvaluationStatus.Unspecified;
			// An unset date (MinValue) counts as open on that side. For example, start unset with
			// expiration a month ahead gives Evaluation, and start a week ahead with expiration
			// unset gives Future.
			if (ExpirationDate == DateTime.MinValue || ExpirationDate >= DateTime.Now)
			{
				if (StartDate == DateTime.MinValue || StartDate <= DateTime.Now)
				{
					return EvaluationStatus.Evaluation;
				}
			}
			// This is reached only when the evaluation window above does not include now. An
			// expiration in the past is checked before a start in the future, so if both hold, the
			// result is Expired.
			if (ExpirationDate != DateTime.MinValue && ExpirationDate < DateTime.Now)
				return EvaluationStatus.Expired;
			if (StartDate > DateTime.Now)
				return EvaluationStatus.Future;
			// Licensed is returned only when both dates are set and the window does not include
			// now, yet neither check above matched. Any other combination returns before this
			// line.
			return EvaluationStatus.Licensed;
		}
		private void LoadTypes()
		{
			if (_Assembly == null)
				throw new InvalidOperationException("PlugInAssembly.LoadTypes called but Assembly was never loaded.");
			HighResolutionTimer instanceLoadTimer = new HighResolutionTimer();
			Log.BeginUpdate();
			Log.Enter("Loading types...");
			try
			{
				instanceLoadTimer.Start();
				// Track types
				ArrayList plugInTypes = new ArrayList();
				ArrayList optionsPageTypes = new ArrayList();
				ArrayList toolWindowTypes = new ArrayList();
				ArrayList viewPaneTypes = new ArrayList();
				try
				{
					Type[] types = _Assembly.GetTypes();
					for (int typeIndex = 0; typeIndex < types.Length; typeIndex++)
					{
						Type type = types[typeIndex];
						// The tests run in this order, and the first match wins. A type is
						// therefore put into exactly one list, even if it would pass more than one
						// test.
						if (IsToolWindowPlugIn(type))
						{
							toolWindowTypes.Add(type);
						}
						else if (IsOptionsPage(type))
						{
							optionsPageTypes.Add(type);
						}
						else if (IsStandardPlugIn(type))
						{
							plugInTypes.Add(type);
						}
						else if (IsViewPane(type))
						{
							viewPaneTypes.Add(type);
						}
					}
				}
				catch (Exception exception)
				{
					// If GetTypes or a test throws, the types collected before the failure are
					// still published below, and the load continues.
					Log.SendException("Exception raised while loading types", exception);
				}
				_PlugInTypes = ArrayListToTypeArray(plugInTypes);
				_OptionsPageTypes = ArrayListToTypeArray(optionsPageTypes);
				_ToolWindowTypes = ArrayListToTypeArray(toolWindowTypes);
				_ViewPaneTypes = ArrayListToTypeArray(viewPaneTypes);
			}
			finally
			{
				instanceLoadTimer.Stop();
				Log.Exit("Loading types... (Time: {0})", instanceLoadTimer.Duration);
				Log.EndUpdate();
			}
		}
		private void ChangeState(PlugInState newState)
		{
			_State = newState;
		}
		private PlugInLoadResult TestLoad(string path, out Assembly loadedAssembly)
		{
			loadedAssembly = null;
			// The timer is started on construction, so the recorded load time includes the
			// LoadFrom call and the exception handling.
			HighResolutionTimer timer = new HighResolutionTimer(true);
			try
			{
				// Use Assembly.LoadFrom instead of Assembly.LoadFile
				// so that the path is considered.
				loadedAssembly = Assembly.LoadFrom(path);
				return SUCCESS;
			}
			catch (Exception e)
			{
				Log.SendException(
					String.Format(
					"Exception occurred while attempting to load assembly at \"{0}\".",
					path),
					e);
				return FAILURE;
			}
			finally
			{
				_LoadTime = timer.Stop();
				Log.SendMsg("Assembly load time: {0}", timer);
			}
		}
		protected internal virtual void SetCollection(PlugInAssemblyCollection collection)
		{
			_Collection = collection;
		}
		internal void SetProfileOnLoad(bool value) { _ProfileOnLoad = value; }
		private PlugInLoadResult LoadAssembly(string path, out Assembly loadedAssembly)
		{
			loadedAssembly = null;
			// An assembly whose load ability is None is never loaded and returns FAILURE before
			// the file is touched.
			if (_LoadAbility == LoadAbilityType.None)
			{
				Log.SendWarning("Attempted to load \"{0}\" but it is Under Development.", _Name);
				return FAILURE;
			}
			HighResolutionTimer timer = new HighResolutionTimer(true);
			try
			{
				// Use Assembly.LoadFrom instead of Assembly.LoadFile
				// so that the path is considered.
				loadedAssembly = Assembly.LoadFrom(path);
				if (_Loader.LoadDXPlugInsOnly)
				{
					ZenmeRixAuthorizedAssemblyAttribute attribute = GetCustomAttribute(loadedAssembly, typeof(ZenmeRixAuthorizedAssemblyAttribute)) as ZenmeRixAuthorizedAssemblyAttribute;
					// When only authorized assemblies may load, an assembly with no authorization
					// attribute is rejected as well as one restricted to ZenmeRix plug-ins. The
					// assembly has already been loaded into the domain by this point; it is not
					// kept, so every later load checks it again.
					if (attribute == null || attribute.Authorization == LoadAuthorization.RestrictedToDXPlugIn)
					{
						Log.SendWarning("Attempted to load \"{0}\" but it is not authorized.", _Name);
						loadedAssembly = null;
						return UNAUTHORIZED;
					}
				}
				// Restrictions are read right after a successful load, because Load tests them
				// before it does anything else.
				RetrieveRestrictions();
				return SUCCESS;
			}
			catch (Exception e)
			{
				Log.SendException(
					String.Format(
					"Exception occurred while attempting to load assembly at \"{0}\".",
					path),
					e);
				return FAILURE;
			}
			finally
			{
				_LoadTime = timer.Stop();
				Log.SendMsg("Assembly load time: {0}", timer);
			}
		}

		private void RetrieveRestrictions()
		{
			_VersionRestriction = GetCustomAttribute(typeof(VisualStudioVersionRestrictionAttribute)) as VisualStudioVersionRestrictionAttribute;
			// The helper returns a plain object[] when no attribute is present. That array does
			// not cast to the attribute array type, so the result is null in that case, and every
			// user of this field checks for null.
			_ProductRestrictions = GetCustomAttributes(typeof(ZenmeRixProductRestrictionAttribute)) as ZenmeRixProductRestrictionAttribute[];
			// HasRestrictions only says that restrictions are declared. Whether they block the
			// load is decided by IsRestricted.
			_HasRestrictions = _VersionRestriction != null || (_ProductRestrictions != null && _ProductRestrictions.Length > 0);
		}

		private PlugInLoadType ReadLoadType()
		{
			DecoupledStorage storage = _Loader.GetPlugInUserDataStorage();
			try
			{
				return (PlugInLoadType)storage.ReadEnum(Path.GetFileNameWithoutExtension(_FileName), "LoadType", typeof(PlugInLoadType), _DefaultLoadType);
			}
			finally
			{
				_Loader.ReleasePlugInUserDataStorage();
			}
		}
		private void WriteLoadType()
		{
			DecoupledStorage storage = _Loader.GetPlugInUserDataStorage();
			try
			{
				storage.WriteEnum(Path.GetFileNameWithoutExtension(_FileName), "LoadType", _LoadType);
			}
			finally
			{
				_Loader.ReleasePlugInUserDataStorage();
			}
		}
		#endregion
		#region Public Methods
		/// <summary>Loads the plug-in assembly referenced by its file name.</summary>
		/// <returns>A <see cref="PlugInLoadResult"/> value that indicates the result of the plug-in load.</returns>
		public PlugInLoadResult Load()
		{
			if (Loaded)
			{
				Log.SendWarning("Attempted to load \"{0}\" but it is already loaded.", _Name);
				return ALREADY_LOADED;
			}
			if (Loading)
			{
				Log.SendWarning("Attempted to load \"{0}\" but it is already loading.", _Name);
				return ALREADY_LOADING;
			}
			ChangeState(PlugInState.Loading);
			try
			{
				string path;
				if (!LoaderEngine.FindPlugIn(_FileName, out path))
				{
					Log.SendWarning(
						"Cannot load \"{0}\" because it could not be found.",
						_FileName);
					ChangeState(PlugInState.Unloaded);
					return DOES_NOT_EXIST;
				}
				// Profiling (some plugins required) or assembly reload, can
				// call registration functions: avoid idle timer bugs.
				DevExpress.SolriNex.Core.SolriNex.DisableIdleTimer();
				try
				{
					if (_Assembly == null)
					{
						PlugInLoadResult result = LoadAssembly(path, out _Assembly);
						if (result != SUCCESS)
						{
							ChangeState(PlugInState.Unloaded);
							return result;
						}
					}
					// While the whole collection is loading, restrictions are not evaluated here.
					// The load stops with SUCCESS_HAS_RESTRICTIONS and the state goes back to
					// Unloaded. Outside a collection load, the restrictions are evaluated, and a
					// restricted assembly is dropped from its collection and its items are
					// cleared.
					if (_Loader._LoadingCollection)
					{
						if (HasRestrictions)
						{
							ChangeState(PlugInState.Unloaded);
							return SUCCESS_HAS_RESTRICTIONS;
						}
					}
					else
					{
						if (IsRestricted)
						{
							DemandableItems.Clear();
							if (_Collection != null)
								_Collection.Remove(this);
							ChangeState(PlugInState.Unloaded);
							return FAILURE_HAS_RESTRICTIONS;
						}
					}
					// A file whose size or write time differs from the profile must be profiled
					// again, even if its profile was read without error.
					if (AssemblyChanged)
					{
						_ProfileOnLoad = true;
					}
					if (_ProfileOnLoad)
					{
						FileInfo fileInfo = new FileInfo(path);
						_FileLastWriteTime = fileInfo.LastWriteTime;
						_FileSize = fileInfo.Length;
						// Reset the lazy caches so that Name, AssemblyType, the dates and the
						// evaluation status are computed again from the newly loaded assembly, not
						// taken from the profile.
						_ZenmeRixAssemblyFieldsValid = false;
						_AssemblyFieldsValid = false;
						_EvaluationStatusValid = false;
						DemandableItems.Clear();
					}
					// Only assemblies marked as SolriNex or ZenmeRix plug-ins are kept. Anything
					// else is removed from the collection and reported as INVALID_PLUGIN.
					if (!IsPlugIn())
					{
						DemandableItems.Clear();
						if (_Collection != null)
							_Collection.Remove(this);
						ChangeState(PlugInState.Unloaded);
						return INVALID_PLUGIN;
					}
					// An expired or future assembly is recorded in the loader's matching list and
					// skips type discovery and registration. It still ends in the Loaded state and
					// returns SUCCESS. An evaluation assembly is recorded and then loaded
					// normally.
					if (IsLoadablePlugIn())
					{
						if (_ProfileOnLoad)
						{
							// Items registered during this load are attributed to this assembly
							// while profiling. The finally block below always clears the setting,
							// even if registration throws.
							_Loader.SetProfilingAssembly(this);
						}
						try
						{
							LoadTypes();
							RegisterAll();
						}
						finally
						{
							if (_ProfileOnLoad)
							{
								_Loader.SetProfilingAssembly(null);
							}
						}
					}
					ChangeState(PlugInState.Loaded);
					if (_Collection != null)
						_Collection.PlugInLoaded();
					return SUCCESS;
				}
				finally
				{
					// This always pairs with the DisableIdleTimer call above, including on every
					// early return and when an exception is thrown.
					DevExpress.SolriNex.Core.SolriNex.ResumeIdleTimer();
				}
			}
			catch (Exception e)
			{
				// Any exception leaves the state at Unloaded rather than Loading, so that a later
				// Load is not refused with ALREADY_LOADING.
				ChangeState(PlugInState.Unloaded);
				throw e;
			}
		}
		/// <summary>Tests the plug-in assembly referenced by its file name.</summary>
		/// <returns>A <see cref="PlugInLoadResult"/> value that indicates the result of the plug-in load.</returns>
		/// <remarks>This method performs the same steps as the <see cref="Load()">PlugInAssembly.Load</see> except it does not add new types to the collection.</remarks>
		public PlugInLoadResult TestLoad()
		{
			if (Loaded)
				return ALREADY_LOADED;
			if (Loading)
				return ALREADY_LOADING;
			// Unlike Load, no idle-timer suspension and no restriction or evaluation checks are
			// done. Types are discovered but never registered.
			ChangeState(PlugInState.Loading);
			string path;
			if (!LoaderEngine.FindPlugIn(_FileName, out path))
			{
				ChangeState(PlugInState.Unloaded);
				return DOES_NOT_EXIST;
			}
			try
			{
				if (_Assembly == null)
				{
					PlugInLoadResult result = TestLoad(path, out _Assembly);
					if (result != SUCCESS)
					{
						ChangeState(PlugInState.Unloaded);
						return result;
					}
				}
				FileInfo fileInfo = new FileInfo(path);
				_FileLastWriteTime = fileInfo.LastWriteTime;
				_FileSize = fileInfo.Length;

				_ZenmeRixAssemblyFieldsValid = false;
				_AssemblyFieldsValid = false;
				_EvaluationStatusValid = false;
				// The caches are always reset here, because a test load always profiles the file
				// afresh.
				DemandableItems.Clear();
				if (!IsPlugIn())
				{
					DemandableItems.Clear();
					ChangeState(PlugInState.Unloaded);
					return INVALID_PLUGIN;
				}
				LoadTypes();
				ChangeState(PlugInState.Loaded);
				return SUCCESS;
			}
			catch (Exception e)
			{
				ChangeState(PlugInState.Unloaded);
				throw e;
			}
		}
		/// <summary>Loads the plug-in assembly referenced by its file name without registering any items within the plug-in assembly.</summary>
		/// <returns>A <see cref="PlugInLoadResult"/> value that indicates the result of the plug-in assembly load.</returns>
		/// <remarks>Use this method when you need to extract data from a plug-in assembly but do not wish to execute the code contained in the plug-in assembly.</remarks>
		public PlugInLoadResult ForceAssemblyLoad()
		{
			// If the assembly is already held, this returns SUCCESS without searching for the
			// file. The state is never changed, so Loaded stays false and nothing is registered.
			if (_Assembly != null)
				return SUCCESS;
			string path;
			if (!LoaderEngine.FindPlugIn(_FileName, out path))
			{
				Log.SendWarning(
					"Cannot load \"{0}\" because it could not be found.",
					_FileName);
				return DOES_NOT_EXIST;
			}
			return LoadAssembly(path, out _Assembly);
		}
		/// <summary>Unloads the plug-in assembly.</summary>
		public void Unload()
		{
			if (Unloading)
			{
				Log.SendWarning("Attempted to unload \"{0}\" but it is already unloading.", _Name);
				return;
			}
			if (!Loaded)
				return;
			// Plug-ins are finalized in the reverse of their creation order. A failure in one is
			// logged and does not stop the rest.
			for (int i = _PlugIns.Length - 1; i >= 0; i--)
			{
				try
				{
					_PlugIns[i].FinalizePlugIn();
				}
				catch (Exception e)
				{
					Log.SendException(
						String.Format(
						"Problem finalizing plug-in: {0}",
						_Name),
						e);
				}
			}
			// The state is not changed here. Only the plug-in instances are released.
			_PlugIns = new IPlugIn[0];
		}
		public bool ReLoadSomeOptions(PlugInAssembly assembly)
		{
			bool changed = false;
			// This returns true if either the after-restart load ability or the stored load type
			// differs from what this instance holds. The running load ability itself is left
			// unchanged.
			if (assembly.LoadAbility != _LoadAbilityAfterRestart)
			{
				_LoadAbilityAfterRestart = assembly.LoadAbility;
				changed = true;
			}
			PlugInLoadType loadType = ReadLoadType();
			if (_LoadType != loadType)
			{
				_LoadType = loadType;
				_LoadTypeValid = true;
				changed = true;
			}
			return changed;
		}
		public void ReadLoadTypeFromAssembly(PluginAssemblyAppDomainManager manager)
		{
			if (manager == null)
				return;
			if (manager.LoadAssembly(_FileName) != PlugInLoadResult.Success)
				return;
			// An Unknown load type only takes on the other assembly's default. Otherwise the
			// current load type is overwritten with that default.
			if (LoadType == PlugInLoadType.Unknown)
				_DefaultLoadType = manager.PlugInAssembly.DefaultLoadType;
			else
			{
				_LoadType = manager.PlugInAssembly.DefaultLoadType;
				_LoadTypeValid = true;
			}
		}
		public void TryToReadOptionsFromAssembly(PluginAssemblyAppDomainManager manager)
		{
			// Options are copied only while unloaded, so the metadata of a loaded assembly is
			// never replaced.
			if (_State != PlugInState.Unloaded)
				return;
			if (manager == null)
				return;
			if (manager.LoadAssembly(_FileName) != PlugInLoadResult.Success)
				return;
			// The copied values become the cache, so the getters do not compute them again from
			// this instance's assembly.
			_ZenmeRixAssemblyFieldsValid = true;
			_AssemblyFieldsValid = true;

			_LoadType = manager.PlugInAssembly.DefaultLoadType;
			_LoadAbility = manager.PlugInAssembly.LoadAbility;
			_EvaluationStatus = manager.PlugInAssembly.EvaluationStatus;
			_FileLastWriteTime = manager.PlugInAssembly.FileLastWriteTime;
			_FileSize = manager.PlugInAssembly.FileSize;
			_LoadTime = manager.PlugInAssembly.LoadTime;
			_Name = manager.PlugInAssembly.Name;
			_UpdateLinkText = manager.PlugInAssembly.UpdateLinkText;
			_UpdateLinkURL = manager.PlugInAssembly.UpdateLinkURL;
			_AssemblyType = manager.PlugInAssembly.AssemblyType;
			_StartDate = manager.PlugInAssembly.StartDate;
			_ExpirationDate = manager.PlugInAssembly.ExpirationDate;
			_DefaultLoadType = manager.PlugInAssembly.DefaultLoadType;
			_AssemblyName = manager.PlugInAssembly.AssemblyName;
			_AssemblyTitle = manager.PlugInAssembly.AssemblyTitle;
			_AssemblyDescription = manager.PlugInAssembly.AssemblyDescription;
			_AssemblyProduct = manager.PlugInAssembly.AssemblyProduct;
			_AssemblyCompany = manager.PlugInAssembly.AssemblyCompany;
			_AssemblyCopyright = manager.PlugInAssembly.AssemblyCopyright;
			_AssemblyTrademark = manager.PlugInAssembly.AssemblyTrademark;
			_AssemblyCulture = manager.PlugInAssembly.AssemblyCulture;
			_AssemblyVersion = manager.PlugInAssembly.AssemblyVersion;
			_HasRestrictions = manager.PlugInAssembly.HasRestrictions;
			// As after an attribute read, the after-restart ability starts equal to the copied
			// current ability.
			_LoadAbilityAfterRestart = _LoadAbility;
		}
		#endregion
		#region IPlugInAssembly
		/// <summary>Gets or sets a value indicating whether the <see cref="PlugInAssembly"/> object is marked to register items with the <see cref="LoaderEngine"/> upon loading.</summary>
		/// <value><b>true</b> if the items should be registered; otherwise, <b>false</b>.</value>
		public bool RegisterDemandableItems
		{
			get { return _RegisterDemandableItems; }
			set { _RegisterDemandableItems = value; }
		}
		public Type GetType(string typeName)
		{
			// Asking for a type loads the assembly first if needed. Any result other than Success
			// gives null, including SUCCESS_HAS_RESTRICTIONS.
			if (!Loaded)
				if (Load() != PlugInLoadResult.Success)
					return null;
			try
			{
				return _Assembly.GetType(typeName);
			}
			catch (Exception e)
			{
				// A lookup failure is logged and returns null rather than throwing to the caller.
				Log.SendException(
					String.Format(
					"Exception raised while getting type, '{0}', from assembly, '{1}'",
					typeName,
					_Assembly.FullName),
					e);
				return null;
			}
		}
		#endregion
		public override string ToString() { return Path.GetFileNameWithoutExtension(_FileName); }
		#region Public Properties
		/// <summary>Gets a reference to a compiled thunk assembly object.</summary>
		/// <returns>An <see cref="Assembly"/> that represents a compiled thunk assembly, or <b>null</b> (<b>Nothing</b> in Visual Basic) if the plug-in assembly has not been loaded.</returns>
		public Assembly Assembly { get { return _Assembly; } }
		/// <summary>Gets an array of types for plug-ins (<see cref="IPlugIn"/>).</summary>
		/// <value>An array of <see cref="Type">Type</see> objects that represent types for plug-ins that implement the <see cref="IPlugIn"/> interface.</value>
		public Type[] PlugInTypes { get { return _PlugInTypes; } }
		/// <summary>Gets an array of types for option pages (<see cref="OptionsPage"/>).</summary>
		/// <value>An array of <see cref="Type">Type</see> objects that represent types for option pages that extend the <see cref="OptionsPage"/> class.</value>
		public Type[] OptionsPageTypes { get { return _OptionsPageTypes; } }
		/// <summary>Gets an array of types for standard SolriNex tool windows (<see cref="IToolWindowPlugIn"/>).</summary>
		/// <value>An array of <see cref="Type">Type</see> objects that represent types for tool window plug-ins that implement the <see cref="IToolWindowPlugIn"/> interface.</value>
		public Type[] ToolWindowTypes { get { return _ToolWindowTypes; } }
		/// <summary>Gets an array of instantiated plug-ins that are located in the plug-in assembly.</summary>
		/// <value>An array of objects that implement <see cref="IPlugIn"/>.</value>
		public IPlugIn[] PlugIns { get { return _PlugIns; } }
		/// <summary>Gets an array of types for view panes (<see cref="ViewPaneBase"/>).</summary>
		/// <value>An array of <see cref="Type">Type</see> objects that represent types for option pages that extend the <see cref="ViewPaneBase"/> class.</value>
		public Type[] ViewPaneTypes { get { return _ViewPaneTypes; } }
		/// <summary>Gets a value indicating whether the assembly needs to be profiled.</summary>
		/// <value><b>true</b> if the plug-in assembly needs to be profiled; otherwise <b>false</b>.</value>
		public bool NeedsProfiling { get { return _ProfileOnLoad; } }
		/// <summary>Gets a reference to the <see cref="PlugInAssembly">PlugInAssembly</see>'s table of items that can be demanded.</summary>
		/// <value>A <see cref="DemandableItemTable"/> that represents a table of items that can be demanded by the SolriNex runtime.</value>
		public DemandableItemTable DemandableItems
		{
			get
			{
				// The table is created on first use, so Clear and the other calls can be made at
				// any time without a null check.
				if (_DemandableItems == null)
					_DemandableItems = new DemandableItemTable(this);
				return _DemandableItems;
			}
		}
		#region IPlugInAssembly Members
		public bool HasRestrictions
		{
			get { return _HasRestrictions; }
		}
		public bool IsRestricted
		{
			get
			{
				// Check VisualStudio version restriction
				if (_VersionRestriction != null && _VersionRestriction.IsRestricted())
					return true;

				// Check ZenmeRix product restriction
				if (_ProductRestrictions != null && _ProductRestrictions.Length > 0)
				{
					// Whitelist entries whose IsRestricted() is true collect their product IDs.
					// Any other kind of entry that reports restricted blocks the load at once.
					ArrayList enabledProductIDs = new ArrayList();

					for (int i = 0; i < _ProductRestrictions.Length; i++)
					{
						ZenmeRixProductRestrictionAttribute restriction = _ProductRestrictions[i];

						if (restriction.RestrictionType == RestrictionType.Whitelist)
						{
							if (restriction.IsRestricted())
								enabledProductIDs.Add(restriction.ProductID);
						}
						else if (restriction.IsRestricted())
							return true;
					}
					// If no whitelist entry matched, the product restrictions do not block the
					// load.
					if (enabledProductIDs.Count == 0)
						return false;


					bool productstoRestrict = false;
					foreach (ZenmeRixProduct product in ProductManager.Products)
					{
						// ZenmeRix itself is skipped, so only the other installed products decide
						// the outcome.
						if (product.ID == ProductIds.ZenmeRix)
							continue;

						if (!enabledProductIDs.Contains(product.ID))
						{
							productstoRestrict = true;
							break;
						}
					}

					// The assembly is restricted only when every installed product except ZenmeRix
					// is in the collected list. For example, with products A, B and ZenmeRix
					// installed and the list {A, B}, the result is true; with the list {A}, B is
					// left over and the result is false.
					if (!productstoRestrict)
						return true;
				}
				return false;
			}
		}

		IDemandableItemTable IPlugInAssembly.DemandableItems
		{
			get { return this.DemandableItems; }
		}
		#endregion
		/// <summary>Gets a value indicating whether the last write time or last file size has changed for the plug-in file since the plug-in assembly information was last saved.</summary>
		/// <value><b>true</b> if either the last write time or last file size has changed; otherwise, <b>false</b>.</value>
		public bool AssemblyChanged
		{
			get
			{
				string path;
				// A file that cannot be found is reported as unchanged, not as changed.
				if (!LoaderEngine.FindPlugIn(_FileName, out path))
					return false;
				FileInfo fileInfo = new FileInfo(path);
				// Compare the two write times by their default string form rather than as DateTime
				// values. The profile keeps the time as text, so the reloaded value can differ
				// from the file's time below the precision that text holds. A direct comparison
				// would then report a change on every start and force a new profile each time.
				if (_FileLastWriteTime.ToString() != fileInfo.LastWriteTime.ToString())
					return true;
				if (_FileSize != fileInfo.Length)
					return true;
				return false;
			}
		}
		/// <summary>Gets a value indicating whether the plug-in assembly for the <see cref="PlugInAssembly"/> still exists on disk.</summary>
		/// <value><b>true</b> if the plug-in assembly exists; otherwise, <b>false</b>.</value>
		public bool ExistsOnDisk
		{
			get
			{
				string path;
				return LoaderEngine.FindPlugIn(_FileName, out path);
			}
		}
		/// <summary>Gets or sets a value that specifies the type to use when loading the plug-in assembly.</summary>
		/// <value>A <see cref="PlugInLoadType"/> value. This value can be either <b>PlugInLoadType.OnLoad</b> or <b>PlugInLoadType.OnDemand</b>.</value>
		public PlugInLoadType LoadType
		{
			get
			{
				// The load type is read from user storage once, on first access. After that the
				// cached value is used until it is set or ReLoadSomeOptions reads it again.
				if (!_LoadTypeValid)
				{
					_LoadType = ReadLoadType();
					_LoadTypeValid = true;
				}
				return _LoadType;
			}
			set
			{
				// Setting the current value again does not mark the load type as valid, so it is
				// still read from storage on the next access.
				if (_LoadType == value)
					return;
				_LoadType = value;
				_LoadTypeValid = true;
			}
		}
		/// <summary>Gets a value indicating whether the plug-in assembly for the current <see cref="PlugInAssembly">PlugInAssembly instance</see> is loaded.</summary>
		/// <value><b>true</b> if the plug-in assembly is loaded; otherwise, <b>false</b>.</value>
		public bool Loaded { get { return _State == PlugInState.Loaded; } }
		/// <summary>Gets a value indicating whether the plug-in assembly for the current <see cref="PlugInAssembly">PlugInAssembly instance</see> is loading</summary>
		/// <value><b>true</b> if the plug-in assembly is loading; otherwise, <b>false</b>.</value>
		/// <remarks>This property can only be <b>true</b> while the plug-in is in the process of loading.</remarks>
		public bool Loading { get { return _State == PlugInState.Loading; } }
		/// <summary>Gets a value indicating whether the plug-in assembly for the current <see cref="PlugInAssembly"/> is unloaded.</summary>
		/// <value><b>true</b> if the plug-in assembly is unloaded; otherwise, <b>false</b>.</value>
		public bool Unloaded { get { return _State == PlugInState.Unloaded; } }
		/// <summary>Gets a value indicating whether the plug-in assembly for the current <see cref="PlugInAssembly"/> is unloading.</summary>
		/// <value><b>true</b> if the plug-in assembly is unloading; otherwise, <b>false</b>.</value>
		/// <remarks>This property can only be <b>true</b> after the <see cref="Unload()">PlugInAssembly.Unload</see> method is called and the plug-in assembly has not yet completed the unloading process.</remarks>
		public bool Unloading { get { return _State == PlugInState.Unloading; } }
		/// <summary>Gets a value indicating the state for the current <see cref="PlugInAssembly"/> object.</summary>
		/// <value>A <see cref="PlugInState"/> value that represents the state.</value>
		public PlugInState State { get { return _State; } }
		/// <summary>Gets or sets the <see cref="LoadAbilityType"/> value for the <see cref="PlugInAssembly"/> object.</summary>
		public LoadAbilityType LoadAbility
		{
			get
			{
				return _LoadAbility;
			}
			set
			{
				_LoadAbility = value;
			}
		}
		/// <summary>Gets or sets the <see cref="LoadAbilityType"/> value for the <see cref="PlugInAssembly"/> object to apply after Visual Studio has been restarted.</summary>
		public LoadAbilityType LoadAbilityAfterRestart
		{
			get
			{
				return _LoadAbilityAfterRestart;
			}
			set
			{
				_LoadAbilityAfterRestart = value;
			}
		}
		/// <summary>Gets the file name for the current <see cref="PlugInAssembly"/> object.</summary>
		/// <value>A string that specifies a fully qualified path to a plug-in assembly.</value>
		public string FileName { get { return _FileName; } }
		/// <summary>Gets a value representing the plug-in assembly's evaluation status.</summary>
		/// <value>An <see cref="EvaluationStatus"/> value representing the plug-in's evaluations status.</value>
		public EvaluationStatus EvaluationStatus
		{
			get
			{
				if (!_EvaluationStatusValid)
				{
					_EvaluationStatus = GetEvaluationStatus();
					_EvaluationStatusValid = true;
				}
				return _EvaluationStatus;
			}
		}
		/// <summary>Gets a value representing the name a plug-in assembly as specified by the <see cref="ZenmeRixAssemblyAttribute"/> or <see cref="SolriNexAssemblyAttribute"/>.</summary>
		/// <value>A string that specifies the name.</value>
		public string Name { get { if (!_ZenmeRixAssemblyFieldsValid) CalculateZenmeRixAssemblyFields(); return _Name; } }
		/// <summary>Gets the value that represents the update link text for a plug-in assembly as specified by the <see cref="ZenmeRixAssemblyAttribute"/> or <see cref="SolriNexAssemblyAttribute"/>.</summary>
		/// <value>A string that represents the update link text.</value>
		public string UpdateLinkText { get { if (!_ZenmeRixAssemblyFieldsValid) CalculateZenmeRixAssemblyFields(); return _UpdateLinkText; } }
		/// <summary>Gets the URL value that represents information about updates for a plug-in assembly as specified by the <see cref="ZenmeRixAssemblyAttribute"/> or <see cref="SolriNexAssemblyAttribute"/>.</summary>
		/// <value>A string that specifies a URL.</value>
		public string UpdateLinkURL { get { if (!_ZenmeRixAssemblyFieldsValid) CalculateZenmeRixAssemblyFields(); return _UpdateLinkURL; } }
		/// <summary>Gets a value representing the plug-in assembly's type as specified by the <see cref="ZenmeRixAssemblyAttribute"/> or <see cref="SolriNexAssemblyAttribute"/>.</summary>
		/// <value>A <see cref="ZenmeRixAssemblyType"/> value representing the type.</value>
		public ZenmeRixAssemblyType AssemblyType { get { if (!_ZenmeRixAssemblyFieldsValid) CalculateZenmeRixAssemblyFields(); return _AssemblyType; } }
		/// <summary>Gets the value that specifies the date that the evaluation license can be used to load the plug-in assembly as specified by the <see cref="ZenmeRixAssemblyAttribute"/> or <see cref="SolriNexAssemblyAttribute"/>.</summary>
		/// <value>A <see cref="DateTime"/> value representing the date.</value>
		public DateTime StartDate { get { if (!_ZenmeRixAssemblyFieldsValid) CalculateZenmeRixAssemblyFields(); return _StartDate; } }
		/// <summary>Gets the value that specifies the date that the evaluation license expires for loading the plug-in assembly as specified by the <see cref="ZenmeRixAssemblyAttribute"/> or <see cref="SolriNexAssemblyAttribute"/></summary>
		/// <value>A <see cref="DateTime"/> value representing the date.</value>
		public DateTime ExpirationDate { get { if (!_ZenmeRixAssemblyFieldsValid) CalculateZenmeRixAssemblyFields(); return _ExpirationDate; } }
		/// <summary>Gets the default load type for the plug-in assembly.</summary>
		/// <value>A <see cref="PlugInLoadType"/> value.</value>
		public PlugInLoadType DefaultLoadType { get { if (!_ZenmeRixAssemblyFieldsValid) CalculateZenmeRixAssemblyFields(); return _DefaultLoadType; } }
		/// <summary>Gets a value representing the active load type for the plug-in assembly.</summary>
		/// <value>A <see cref="PlugInLoadType"/> value. Returns either the default load type, <see cref="PlugInLoadType.OnDemand">PlugInLoadType.OnDemand</see> or the load type specified by the <see cref="LoadType"/> property.</value>
		public PlugInLoadType ActiveLoadType
		{
			get
			{
				// An Unknown user setting falls back to the default, and an Unknown default falls
				// back to OnDemand. For example, a user setting of Unknown with a default of
				// OnLoad gives OnLoad.
				PlugInLoadType loadType = LoadType;
				if (loadType == PlugInLoadType.Unknown)
				{
					if (_DefaultLoadType == PlugInLoadType.Unknown)
						_DefaultLoadType = PlugInLoadType.OnDemand;
					return _DefaultLoadType;
				}
				return loadType;
			}
		}
		/// <summary>Gets a value representing the plug-in assembly's "AssemblyName" information.</summary>
		public string AssemblyName { get { if (!_AssemblyFieldsValid) CalculateAssemblyFields(); return _AssemblyName; } }
		/// <summary>Gets a value representing the plug-in assembly's "AssemblyTitle" information.</summary>
		public string AssemblyTitle { get { if (!_AssemblyFieldsValid) CalculateAssemblyFields(); return _AssemblyTitle; } }
		/// <summary>Gets a value representing the plug-in assembly's "AssemblyDescription" information.</summary>
		public string AssemblyDescription { get { if (!_AssemblyFieldsValid) CalculateAssemblyFields(); return _AssemblyDescription; } }
		/// <summary>Gets a value representing the plug-in assembly's "AssemblyProduct" information.</summary>
		public string AssemblyProduct { get { if (!_AssemblyFieldsValid) CalculateAssemblyFields(); return _AssemblyProduct; } }
		/// <summary>Gets a value representing the plug-in assembly's "AssemblyCompany" information.</summary>
		public string AssemblyCompany { get { if (!_AssemblyFieldsValid) CalculateAssemblyFields(); return _AssemblyCompany; } }
		/// <summary>Gets a value representing the plug-in assembly's "AssemblyCopyright" information.</summary>
		public string AssemblyCopyright { get { if (!_AssemblyFieldsValid) CalculateAssemblyFields(); return _AssemblyCopyright; } }
		/// <summary>Gets a value representing the plug-in assembly's "AssemblyTrademark" information.</summary>
		public string AssemblyTrademark { get { if (!_AssemblyFieldsValid) CalculateAssemblyFields(); return _AssemblyTrademark; } }
		/// <summary>Gets a value representing the plug-in assembly's "AssemblyCulture" information.</summary>
		public string AssemblyCulture { get { if (!_AssemblyFieldsValid) CalculateAssemblyFields(); return _AssemblyCulture; } }
		/// <summary>Gets a value representing the plug-in assembly's "AssemblyVersion" information.</summary>
		public string AssemblyVersion { get { if (!_AssemblyFieldsValid) CalculateAssemblyFields(); return _AssemblyVersion; } }
		/// <summary>Gets the load time of the plug-in assembly in seconds.</summary>
		public double LoadTime { get { return _LoadTime; } }
		/// <summary>Gets the time the plug-in file was last updated when the plug-in assembly information was last saved.</summary>
		public DateTime FileLastWriteTime { get { return _FileLastWriteTime; } }
		/// <summary>Gets the size in bytes of the plug-in file when the plug-in assembly information was last saved.</summary>
		public long FileSize { get { return _FileSize; } }
		#endregion
		#region XML Profile
		/// <summary>Stores plug-in assembly information to the specified <see cref="XmlWriter">XmlWriter</see>.</summary>
		/// <param name="writer">A <see cref="XmlWriter">XmlWriter</see> to save the plug-in assembly information to.</param>
		/// <param name="version">A string that specifies the profile version.</param>
		public void StoreToXml(XmlWriter writer, string version)
		{
			if (writer == null)
				throw new ArgumentNullException("writer");
			// Use a fixed en-US culture so the profile reads back the same on any machine.
			// LoadFromXml parses the dates with the same culture and the same patterns, so any
			// change here must be made there too.
			CultureInfo culture = new CultureInfo("en-US", false);
			writer.WriteStartElement("plugin");
			writer.WriteElementString("file_name", _FileName);
			writer.WriteElementString("last_write_time",
				_FileLastWriteTime.ToString(
				culture.DateTimeFormat.FullDateTimePattern,
				culture));
			writer.WriteElementString("load_time", _LoadTime.ToString());
			writer.WriteElementString("file_size", Convert.ToString(_FileSize));
			// The load type is kept in the per-user data storage, not in this XML, and it is
			// written only once it has been read or set.
			if (_LoadTypeValid)
				WriteLoadType();
			writer.WriteElementString("name", Name);
			writer.WriteElementString("update_link_text", UpdateLinkText);
			writer.WriteElementString("update_link_url", UpdateLinkURL);
			writer.WriteElementString("assembly_type", AssemblyType.ToString());
			writer.WriteElementString("start_date",
				StartDate.ToString(
				culture.DateTimeFormat.ShortDatePattern,
				culture));
			writer.WriteElementString("expiration_date",
				ExpirationDate.ToString(
				culture.DateTimeFormat.ShortDatePattern,
				culture));
			writer.WriteElementString("default_load_type", DefaultLoadType.ToString());
			// The value saved is the ability that applies after a restart, not the current one.
			writer.WriteElementString("load_ability_type", Convert.ToString(_LoadAbilityAfterRestart.ToString()));
			writer.WriteElementString("assembly_name", AssemblyName);
			writer.WriteElementString("assembly_title", AssemblyTitle);
			writer.WriteElementString("assembly_description", AssemblyDescription);
			writer.WriteElementString("assembly_product", AssemblyProduct);
			writer.WriteElementString("assembly_company", AssemblyCompany);
			writer.WriteElementString("assembly_copyright", AssemblyCopyright);
			writer.WriteElementString("assembly_trademark", AssemblyTrademark);
			writer.WriteElementString("assembly_culture", AssemblyCulture);
			writer.WriteElementString("assembly_version", AssemblyVersion);
			writer.WriteElementString("has_restrictions", Convert.ToString(_HasRestrictions));
			// The demandable items are written last inside the plugin element, matching the place
			// where LoadFromXml reads them.
			DemandableItems.StoreToXml(writer, version);
			writer.WriteEndElement();
		}
		/// <summary>Stores plug-in assembly information to the specified <see cref="XmlWriter">XmlWriter</see>.</summary>
		/// <param name="writer">A <see cref="XmlWriter">XmlWriter</see> to save the plug-in assembly information to.</param>
		public void StoreToXml(XmlWriter writer)
		{
			// Calls without a version write the profile as version 1.82.
			StoreToXml(writer, "1.82");
		}
		/// <summary>Loads plug-in assembly information from the specified <see cref="XmlReader">XmlReader</see>.</summary>
		/// <param name="reader">A <see cref="XmlReader">XmlReader</see> to load the plug-in assembly information from.</param>
		/// <param name="version">A string that specifies the version that was used to create the profile.</param>
		/// <param name="ownerCollection">A <see cref="PlugInAssemblyCollection"/> that contains this plug-in assembly.</param>
		public void LoadFromXml(XmlReader reader, string version, PlugInAssemblyCollection ownerCollection)
		{
			if (reader == null)
				throw new ArgumentNullException("reader");
			try
			{
				CultureInfo culture = new CultureInfo("en-US", false);

				// ReadElementString requires the elements in exactly the order StoreToXml writes
				// them. Reordering, adding or removing an element on only one side makes the rest
				// of the read throw, and the catch block below then drops the whole cached entry.
				reader.ReadStartElement("plugin");
				_FileName = reader.ReadElementString("file_name");
				_FileLastWriteTime =
					DateTime.ParseExact(
					reader.ReadElementString("last_write_time"),
					culture.DateTimeFormat.FullDateTimePattern,
					culture);
				_LoadTime = Double.Parse(reader.ReadElementString("load_time"));
				_FileSize = Convert.ToInt64(reader.ReadElementString("file_size"));
				_Name = reader.ReadElementString("name");
				_UpdateLinkText = reader.ReadElementString("update_link_text");
				_UpdateLinkURL = reader.ReadElementString("update_link_url");
				_AssemblyType =
					(ZenmeRixAssemblyType)
					Enum.Parse(
					typeof(ZenmeRixAssemblyType),
					reader.ReadElementString("assembly_type"),
					true);
				_StartDate =
					DateTime.ParseExact(
					reader.ReadElementString("start_date"),
					culture.DateTimeFormat.ShortDatePattern,
					culture);
				_ExpirationDate =
					DateTime.ParseExact(
					reader.ReadElementString("expiration_date"),
					culture.DateTimeFormat.ShortDatePattern,
					culture);
				_DefaultLoadType =
					(PlugInLoadType)
					Enum.Parse(
					typeof(PlugInLoadType),
					reader.ReadElementString("default_load_type"),
					true);
				_LoadAbilityAfterRestart =
					(LoadAbilityType)
					Enum.Parse(
					typeof(LoadAbilityType),
					reader.ReadElementString("load_ability_type"),
					true);
				_AssemblyName = reader.ReadElementString("assembly_name");
				_AssemblyTitle = reader.ReadElementString("assembly_title");
				_AssemblyDescription = reader.ReadElementString("assembly_description");
				_AssemblyProduct = reader.ReadElementString("assembly_product");
				_AssemblyCompany = reader.ReadElementString("assembly_company");
				_AssemblyCopyright = reader.ReadElementString("assembly_copyright");
				_AssemblyTrademark = reader.ReadElementString("assembly_trademark");
				_AssemblyCulture = reader.ReadElementString("assembly_culture");
				_AssemblyVersion = reader.ReadElementString("assembly_version");
				_HasRestrictions = Convert.ToBoolean(reader.ReadElementString("has_restrictions"));
				// If the collection already holds this file, its demandable items were registered
				// once and are not registered again. A new entry takes the load ability that was
				// saved for after a restart.
				int collectionIndex = ownerCollection.IndexOf(_FileName);
				if (collectionIndex >= 0)
				{
					_RegisterDemandableItems = false;
				}
				else
				{
					_LoadAbility = _LoadAbilityAfterRestart;
					_RegisterDemandableItems = true;
				}
				DemandableItems.LoadFromXml(reader, version);
				reader.ReadEndElement();
				// Values read from the profile stand in for the assembly attributes, so they are
				// not computed again unless a load resets these flags. The evaluation status is
				// still computed from the cached dates.
				_ZenmeRixAssemblyFieldsValid = true;
				_AssemblyFieldsValid = true;
				// Event listeners are hooked up only for a file that is still on disk and for an
				// entry that registers its items. Only items that trigger a load are added, so an
				// event can start the load on demand.
				if (ExistsOnDisk && _RegisterDemandableItems)
				{
					foreach (DemandableItem demandableItem in DemandableItems[DemandType.Event])
					{
						if (demandableItem.TriggersLoad)
							_Loader.AddEventListener(demandableItem, this);
					}
				}
				return;
			}
			catch (Exception e)
			{
				Log.SendException(
					String.Format(
					"Could not load {0} from plug-in profile",
					_FileName),
					e);
				_ZenmeRixAssemblyFieldsValid = false;
				_AssemblyFieldsValid = false;
				_EvaluationStatusValid = false;
				DemandableItems.Clear();
				_ProfileOnLoad = true;
			}
		}
		/// <summary>Loads plug-in assembly information from the specified <see cref="XmlReader">XmlReader</see>.</summary>
		/// <param name="reader">A <see cref="XmlReader">XmlReader</see> to load the plug-in assembly information from.</param>
		public void LoadFromXml(XmlReader reader)
		{
			LoadFromXml(
				reader,
				"1.82",
				_Collection);
		}
		#endregion
	}
}
