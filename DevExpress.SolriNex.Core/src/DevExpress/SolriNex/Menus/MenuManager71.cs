/*
 * Office command-bar implementation of the menu manager, bound to a DTE instance and an add-in
 * during Initialize. It turns raw CommandBar and CommandBarControl objects into library wrappers,
 * first looking for an existing wrapper by InstanceId and creating one only when none is found.
 * The control wrapper class is chosen by the Office control type. Dead wrappers are removed on
 * each editor idle event, and ShutDown detaches that handler and drops its references.
 */
using System;
using DevExpress.SolriNex.Diagnostics.Error;
using DevExpress.SolriNex.Diagnostics.Menus;
using DevExpress.SolriNex.Diagnostics.Native;
using DevExpress.SolriNex.Core;
using Microsoft.Office.Core;
using DevExpress.SolriNex.VSCore;

namespace DevExpress.SolriNex.Menus
{

	public class MenuManager71 : MenuManager
	{
		#region Member Variables
		private EnvDTE.AddIn _AddIn;
		private EnvDTE.DTE _DTE;
		private CommandBars _CommandBars;
		private MenuBars _Bars;
		#endregion
		#region Event Handlers
		/// <summary>
		/// Runs on editor idle, so dead wrappers are pruned regularly rather than on each lookup.
		/// </summary>
		private void ehEditorIdle(EditorIdleEventArgs ea)
		{
			RemoveDeadObjects();
		}
		#endregion
		#region Protected Methods
		protected override void Initialize(EnvDTE.AddIn addInInstance, EnvDTE.DTE applicationObject)
		{
			if (addInInstance == null)
				throw new ArgumentNullException("addInInstance");
			if (applicationObject == null)
				throw new ArgumentNullException("applicationObject");

			_AddIn = addInInstance;
			_DTE = applicationObject;
			// The command bars are taken from the DTE once and shared with Bars and
			// GetMenuBarFinder.
			_CommandBars = applicationObject.CommandBars;

			EventNexus.EditorIdle += new EditorIdleEventHandler(ehEditorIdle);
		}
		protected override void ShutDown()
		{
			// Removing a newly created delegate works because delegates compare equal by target
			// and method, so this detaches the one added in Initialize.
			EventNexus.EditorIdle -= new EditorIdleEventHandler(ehEditorIdle);
			base.ShutDown();

			// References are dropped only after base.ShutDown has run.
			_CommandBars = null;
			_Bars = null;
			_DTE = null;
			_AddIn = null;
		}
		#endregion
		#region Other Public Members
		internal CommandBars CommandBars { get { return _CommandBars; } }
		internal EnvDTE.DTE DTE { get { return _DTE; } }
		/// <summary>
		/// Always creates a new wrapper without checking for an existing one; GetControl is the
		/// cached path. Dropdowns and combo boxes share MenuComboBox71, the five popup kinds share
		/// MenuPopup71, and anything else gets a plain MenuControl71.
		/// </summary>
		public override IMenuControl CreateControl(object ctrl)
		{
			if (ctrl == null)
				throw new ArgumentNullException("ctrl");

			CommandBarControl mc = ctrl as CommandBarControl;
			if (mc == null)
				throw new ArgumentException("ctrl must implement Microsoft.Office.Core.CommandBarControl", "ctrl");

			switch (mc.Type)
			{
				case MsoControlType.msoControlButton:
					return new MenuButton71((CommandBarButton)mc);
				case MsoControlType.msoControlDropdown:
				case MsoControlType.msoControlComboBox:
					return new MenuComboBox71((CommandBarComboBox)mc);
				case MsoControlType.msoControlPopup:
				case MsoControlType.msoControlGraphicPopup:
				case MsoControlType.msoControlButtonPopup:
				case MsoControlType.msoControlSplitButtonPopup:
				case MsoControlType.msoControlSplitButtonMRUPopup:
					return new MenuPopup71((CommandBarPopup)mc);
				default:
					return new MenuControl71(mc);
			}
		}
		/// <summary>
		/// The zero-based index is shifted before DTE adds the control, so index 0 inserts at
		/// Office position 1. The bar must be a MenuBar71, or the cast throws.
		/// </summary>
		public override IMenuControl CreateControlForCommand(EnvDTE.Command command, MenuBar bar, int index)
		{
			index++; // One based instead of zero based
			return GetControl(command.AddControl(((MenuBar71)bar).Bar, index));
		}
		public override MenuBar GetBar(object bar)
		{
			if (bar == null)
				throw new ArgumentNullException("bar");

			CommandBar cbBar = bar as CommandBar;
			if (cbBar == null)
				throw new ArgumentException("bar must implement Microsoft.Office.Core.CommandBar", "bar");

			// Reuses the wrapper registered under this bar's InstanceId when there is one.
			MenuBar result = FindObject(cbBar.InstanceId) as MenuBar;
			if (result == null)
				result = new MenuBar71(cbBar);

			return result;
		}
		public override IMenuControl GetControl(object ctrl)
		{
			if (ctrl == null)
				throw new ArgumentNullException("ctrl");

			CommandBarControl mc = ctrl as CommandBarControl;
			if (mc == null)
				throw new ArgumentException("ctrl must implement Microsoft.Office.Core.CommandBarControl", "ctrl");

			IMenuControl result = FindObject(mc.InstanceId) as MenuControl;
			if (result == null)
				result = CreateControl(mc);

			return result;
		}
		public override MenuBarFinder GetMenuBarFinder()
		{
			return new MenuBarFinder71(CommandBars);
		}

		

		
		#endregion
		#region Other Public Members
		/// <summary>
		/// Created lazily from the stored CommandBars. Once ShutDown clears the fields, a read
		/// builds MenuBars71 with null, and its constructor throws ArgumentNullException.
		/// </summary>
		public override MenuBars Bars
		{
			get
			{
				if (_Bars == null)
					_Bars = new MenuBars71(_CommandBars);
				return _Bars;
			}
		}
		#endregion

	}
}
