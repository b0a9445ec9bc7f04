/*
 * Base wrapper around a single Office CommandBarControl, mapping the library's MenuControl members
 * onto the COM control with zero-based indexes and converted enums. The button, combo box and
 * popup wrappers derive from it, and the MenuManager71 factory falls back to it for all other
 * control types. Liveness is tested by touching the COM object, and identity is the wrapped COM
 * reference. The DTE command behind a control is looked up through the add-in's menu manager.
 */
using System;
using DevExpress.SolriNex.Win32;
using DevExpress.SolriNex.VSCore;
using Microsoft.Office.Core;

namespace DevExpress.SolriNex.Menus
{
    public class MenuControl71 : MenuControl
    {
        #region Member Variables
        /// <summary>
        /// Set once by the constructor and read through the Control property.
        /// </summary>
        private CommandBarControl _Control;
        #endregion Member Variables
        #region Constructors

        /// <summary>
        /// The control is stored before Initialize runs, so anything Initialize does through
        /// Control already sees it.
        /// </summary>
        internal MenuControl71(CommandBarControl control)
        {
            if (control == null)
                throw new ArgumentNullException("control");
            _Control = control;
            Initialize();
        }
        #endregion Constructors

        #region Properties
        protected override void DeleteControl()
        {
            // Passes false for the Temporary argument of the Office Delete method.
            Control.Delete(false);
        }
        /// <summary>
        /// Reads InstanceId only to probe the COM object; any exception, such as one from a control
        /// Office has already removed, reports false.
        /// </summary>
        protected override bool IsAlive
        {
            get
            {
                try
                {
                    object o = Control.InstanceId;
                    return true;
                }
                catch
                {
                    return false;
                }
            }
        }
        internal CommandBarControl Control
        {
            get
            {
                if (_Control == null)
                    throw new ObjectDisposedException("Control");

                return _Control;
            }
        }
        #endregion Properties
        
        #region Overrides
        /// <summary>
        /// Two wrappers are equal only when they have the same runtime type and wrap the same COM
        /// reference, so a MenuButton71 and a MenuControl71 over one control are not equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (obj.GetType() != GetType())
                return false;

            return (_Control == ((MenuControl71) obj)._Control);
        }

        /// <summary>
        /// Hashes by the Office InstanceId, reading it through Control, which throws
        /// ObjectDisposedException if the field is null.
        /// </summary>
        public override int GetHashCode()
        {
            return Control.InstanceId;
        }

        public override string ToString()
        {
            return Control.Caption;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// A null bar becomes Type.Missing, and so does a negative index, which leaves the choice
        /// to Office. Otherwise the zero-based index is shifted, so index 2 copies to position 3. A
        /// non-null bar must be a MenuBar71, or the cast throws.
        /// </summary>
        public override void CopyTo(MenuBar bar, int index)
        {
            object barObj = (bar != null) ? ((MenuBar71)bar).Bar : System.Type.Missing;
            object indexObj = (index >= 0) ? (object)(index + 1) : System.Type.Missing;

            Control.Copy(barObj, indexObj);
        }

        public override void Execute()
        {
            Control.Execute();
        }

        /// <summary>
        /// Uses the same argument mapping as CopyTo but moves the control instead of copying it.
        /// </summary>
        public override void MoveTo(MenuBar bar, int index)
        {
            object barObj = (bar != null) ? ((MenuBar71)bar).Bar : System.Type.Missing;
            object indexObj = (index >= 0) ? (object)(index + 1) : System.Type.Missing;

            Control.Move(barObj, indexObj);
        }

        public override void Reset()
        {
            Control.Reset();
        }

        public override void SetFocus()
        {
            Control.SetFocus();
        }
        #endregion Public Methods
        
        #region Other Public Members
        public override bool BeginGroup
        {
            get { return Control.BeginGroup; }
            set { Control.BeginGroup = value; }
        }

        public override bool BuiltIn
        {
            get { return Control.BuiltIn; }
        }

        /// <summary>
        /// Works in two steps: DTE CommandInfo resolves the control to a command group and id, then
        /// Commands.Item fetches the command. A failure in either step is logged and returns null.
        /// Manager.Menus must be a MenuManager71 for the cast to succeed.
        /// </summary>
        public override EnvDTE.Command Command
        {
            get
            {
                EnvDTE.Commands commands = ((MenuManager71)Manager.Menus).DTE.Commands;
                String groupName;
                int id;
                try
                {
                    commands.CommandInfo(Control, out groupName, out id);
                }
                catch (Exception e)
                {
                    Diagnostics.Menus.Log.SendException("Could not retrieve command for MenuControl.", e);
                    return null;
                }
                try
                {
                    return commands.Item(groupName, id);
                }
                catch (Exception e)
                {
                    Diagnostics.Menus.Log.SendException(
                        String.Format("Could not retrieve command for MenuControl (group = {0}, id = {1})",
                                      groupName, ID), e);
                    return null;
                }
            }
        }

        public override string Caption
        {
            get { return Control.Caption; }
            set { Control.Caption = value; }
        }

        public override string DescriptionText
        {
            get { return Control.DescriptionText; }
            set { Control.DescriptionText = value; }
        }

        public override bool Enabled
        {
            get { return Control.Enabled; }
            set { Control.Enabled = value; }
        }

        public override int Height
        {
            get { return Control.Height; }
            set { Control.Height = value; }
        }

        public override int HelpContextID
        {
            get { return Control.HelpContextId; }
            set { Control.HelpContextId = value; }
        }

        public override string HelpFile
        {
            get { return Control.HelpFile; }
            set { Control.HelpFile = value; }
        }

        public override int ID
        {
            get { return Control.Id; }
        }

        /// <summary>
        /// Subtracts one from Office's one-based Index, so the first control reads as 0.
        /// </summary>
        public override int Index
        {
            get { return Control.Index - 1; }
        }

        public override bool IsPriorityDropped
        {
            get { return Control.IsPriorityDropped; }
        }

        public override ControlOLEUsage OLEUsage
        {
            get { return EnumConverter.ToControlOLEUsage(Control.OLEUsage); }
            set { Control.OLEUsage = EnumConverter.ToMsoControlOLEUsage(value); }
        }

        /// <summary>
        /// Reading returns a placeholder string when Office rejects the property, and failed writes
        /// are silently ignored.
        /// </summary>
        public override string OnAction
        {
            get
            {
                try
                {
                    return Control.OnAction;
                }
                catch
                {
                    return "<<property not supported>>";
                }
            }
            set
            {
                try
                {
                    Control.OnAction = value;
                }
                catch
                {
                }
            }
        }

        public override string Parameter
        {
            get { return Control.Parameter; }
            set { Control.Parameter = value; }
        }

        /// <summary>
        /// Resolved through the manager on every read, which reuses an existing wrapper for the
        /// parent bar when one is found.
        /// </summary>
        public override MenuBar Parent
        {
            get { return Manager.Menus.GetBar(Control.Parent); }
        }

        public override int Priority
        {
            get { return Control.Priority; }
            set { Control.Priority = value; }
        }

        public override string Tag
        {
            get { return Control.Tag; }
            set { Control.Tag = value; }
        }

        public override string TooltipText
        {
            get { return Control.TooltipText; }
            set { Control.TooltipText = value; }
        }

        /// <summary>
        /// Read-only; the value is translated from Office's MsoControlType on each read.
        /// </summary>
        public override ControlType Type
        {
            get { return EnumConverter.ToControlType(Control.Type); }
        }

        public override bool Visible
        {
            get { return Control.Visible; }
            set { Control.Visible = value; }
        }

        public override int Width
        {
            get { return Control.Width; }
            set { Control.Width = value; }
        }
        #endregion

    }
}
