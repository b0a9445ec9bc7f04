/*
 * Declares the contracts that version-specific code fills in for the IDE's C++ projects: a
 * listener for project item changes, per-file and per-project build settings, a manager that
 * creates project info and hooks engine events, and a macro expander. The event tracker part
 * subscribes its four item handlers to the project engine's events and later removes them.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using EnvDTE;
using Microsoft.VisualStudio.VCProjectEngine;

namespace DevExpress.ZenmeRix.VCProjectInfo
{
	/// <summary>Receives the items added to, removed from, moved or renamed in VC projects.</summary>
	public interface IVCProjectEngineEventsListener
	{
		void ProjectItemAdded(ProjectItem projectItem);
		void ProjectItemRemoved(ProjectItem projectItem);
		void ProjectItemMoved(ProjectItem projectItem);
		void ProjectItemRenamed(ProjectItem projectItem, string oldName);
	}

	/// <summary>One file of a VC project with its defines and include folders.</summary>
	public class VCFileInfo
	{
		/// <summary>
		/// Holds the three values exactly as given; the getters return the same arrays, not copies.
		/// </summary>
		string _FullPath;
		string[] _PreprocessorDefinitions;
		string[] _IncludeDirectories;
		public VCFileInfo(string fullPath, string[] preprocessorDefinitions, string[] includeDirectories)
		{
			_FullPath = fullPath;
			_PreprocessorDefinitions = preprocessorDefinitions;
			_IncludeDirectories = includeDirectories;
		}
		public string FullPath { get { return _FullPath; } }
		public string[] PreprocessorDefinitions { get { return _PreprocessorDefinitions; } }
		public string[] IncludeDirectories { get { return _IncludeDirectories; } }
	}

	/// <summary>What a VC project builds with.</summary>
	public abstract class VCProjectInfo
	{
		EnvDTE.Project _Project;
		protected VCProjectInfo(EnvDTE.Project project)
		{
			_Project = project;
		}
		public EnvDTE.Project Project { get { return _Project; } }
		public abstract string[] PreprocessorDefinitions { get; }
		public abstract string[] AdditionalIncludeDirectories { get; }
		public abstract string[] IncludeDirectories { get; }
		public abstract VCFileInfo[] Files { get; }
		public abstract Hashtable PredefinedMacros { get; }
		public abstract string OutputFilePath { get; }
		public abstract bool CompileAsNative { get; }
	}

	/// <summary>VC project services for one IDE version.</summary>
	public abstract class VCProjectManager
	{
		DTE _DTE;
		internal void Start(DTE dte)
		{
			// Stores the automation object without checks; DTE is null until Start runs.
			_DTE = dte;
		}
		protected DTE DTE { get { return _DTE; } }
		public abstract VCProjectInfo CreateProjectInfo(EnvDTE.Project project);
		public abstract bool IsVCProject(EnvDTE.Project project);
		public abstract void HookEvents(IVCProjectEngineEventsListener listener);
		public abstract void UnhookEvents();
	}

	/// <summary>Expands the $(Name) macros of a setting, one at a time, through Evaluate.</summary>
	public abstract class VSMacrosEvaluator
	{
		static readonly Regex Macro = new Regex(@"\$\([^)]*\)");

		public abstract string Evaluate(string s);
		/// <summary>
		/// Each $( ... ) span, up to the first closing parenthesis, is passed whole to Evaluate and
		/// replaced by its result, so $(OutDir)bin\$(Platform) calls Evaluate with "$(OutDir)" and
		/// then "$(Platform)". Null, or text without "$(", is returned unchanged without running
		/// the regex.
		/// </summary>
		public string EvaluateAll(string s)
		{
			if (s == null || s.IndexOf("$(") < 0)
				return s;
			return Macro.Replace(s, delegate(Match m) { return Evaluate(m.Value); });
		}
	}

	public partial class VCProjectEventsTracker
	{
		void HookVCEvents()
		{
			_Events = GetVCProjectEngineEvents();
			// Without engine events nothing is subscribed and _Events stays null, which
			// UnhookVCEvents also checks.
			if (_Events == null)
				return;
			_Events.ItemAdded += new _dispVCProjectEngineEvents_ItemAddedEventHandler(ehItemAdded);
			_Events.ItemRemoved += new _dispVCProjectEngineEvents_ItemRemovedEventHandler(ehItemRemoved);
			_Events.ItemRenamed += new _dispVCProjectEngineEvents_ItemRenamedEventHandler(ehItemRenamed);
			_Events.ItemMoved += new _dispVCProjectEngineEvents_ItemMovedEventHandler(ehItemMoved);
		}
		void UnhookVCEvents()
		{
			if (_Events == null)
				return;
			// New delegates over the same handler methods compare equal to the ones added in
			// HookVCEvents, so these remove them.
			_Events.ItemAdded -= new _dispVCProjectEngineEvents_ItemAddedEventHandler(ehItemAdded);
			_Events.ItemRemoved -= new _dispVCProjectEngineEvents_ItemRemovedEventHandler(ehItemRemoved);
			_Events.ItemRenamed -= new _dispVCProjectEngineEvents_ItemRenamedEventHandler(ehItemRenamed);
			_Events.ItemMoved -= new _dispVCProjectEngineEvents_ItemMovedEventHandler(ehItemMoved);
			// Cleared so that a second unhook does nothing.
			_Events = null;
		}
	}
}
