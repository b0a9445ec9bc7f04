/*
 * Wraps an Office CommandBars collection as the add-in's MenuBars set, with zero-based indexing,
 * creation, lookup by name and recursive lookup by id. Each Office CommandBar returned goes
 * through Manager.Menus.GetBar, so callers get the manager's MenuBar wrapper for it rather than
 * the raw COM object. When Office fails during creation or an indexed lookup, the failure is
 * logged to the menus log and the result is null instead of an exception. Only a null name passed
 * to Add throws.
 */
using System;
using Microsoft.Office.Core;
using DevExpress.SolriNex.VSCore;

namespace DevExpress.SolriNex.Menus
{
    public class MenuBars71 : MenuBars
    {
        #region Member Variables
        /// <summary>
        /// Set from the constructor argument; every read of it goes through the CommandBars
        /// property guard.
        /// </summary>
        private CommandBars _CommandBars;
        #endregion Member Variables
        #region Constructors

        internal MenuBars71(CommandBars bars)
        {
            if (bars == null)
                throw new ArgumentNullException("bars");

            _CommandBars = bars;
        }
        #endregion Constructors

        #region Properties
        /// <summary>
        /// Every member reads the collection through here, so a null field surfaces as
        /// ObjectDisposedException rather than as a NullReferenceException.
        /// </summary>
        private CommandBars CommandBars
        {
            get
            {
                if (_CommandBars == null)
                    throw new ObjectDisposedException("CommandBars");

                return _CommandBars;
            }
        }
        #endregion Properties

        #region Private Methods

        /// <summary>
        /// Depth-first search that tests the bar itself first, then searches each popup control's
        /// child bar in turn and returns the first match. Controls that are not popups, or that do
        /// not cast to CommandBarControl, are skipped. Returns null when nothing in this subtree
        /// has the id.
        /// </summary>
        private CommandBar SearchBarForID(CommandBar bar, int id)
        {
            if (bar.Id == id)
                return bar;

            // Office collections are one-based, so the loop runs from 1 through Count inclusive.
            for (int i = 1; i <= bar.Controls.Count; i++)
            {
                CommandBarControl ctrl = bar.Controls[i] as CommandBarControl;
                if (ctrl == null)
                    continue;

                if (ctrl is CommandBarPopup)
                {
                    CommandBar childBar = SearchBarForID(((CommandBarPopup) ctrl).CommandBar, id);
                    if (childBar != null)
                        return childBar;
                }
            }

            return null;
        }

        #endregion Private Methods

        #region Public Methods

        public override MenuBar Add(string name, BarPosition position)
        {
            if (name == null)
                throw new ArgumentNullException("name");
            object nameObj = name;
            object typeObj = System.Type.Missing;
            // Converts the library's BarPosition to the Office enum, while the bar type is left as
            // Type.Missing so Office applies its default.
            object positionObj = EnumConverter.ToMsoBarPosition(position);
            // Passed as the MenuBar argument of CommandBars.Add.
            object menuBarObj = true;
            CommandBar bar = null;

            try
            {
                bar = CommandBars.Add(nameObj, typeObj, positionObj, menuBarObj);
            }
            catch (Exception e)
            {
                Diagnostics.Menus.Log.SendException("There was a problem creating a MenuBar with the name, " + 
                    name, e);
            }

            // The bar is null here both when Add threw (already logged) and when it returned null.
            if (bar == null)
                return null;

            return Manager.Menus.GetBar(bar);
        }

        public override MenuBar Add(string name)
        {
            if (name == null)
                throw new ArgumentNullException("name");
            object nameObj = name;
            object typeObj = System.Type.Missing;
            // Same as the other overload, except that the position is also left to Office.
            object positionObj = System.Type.Missing;
            object menuBarObj = true;
            CommandBar bar = null;

            try
            {
                bar = CommandBars.Add(nameObj, typeObj, positionObj, menuBarObj);
            }
            catch (Exception e)
            {
                Diagnostics.Menus.Log.SendException("There was a problem creating a MenuBar with the name, " +
                    name, e);
            }

            if (bar == null)
                return null;

            return Manager.Menus.GetBar(bar);
        }

        /// <summary>
        /// Any exception from the name lookup counts as absent, so the result is false rather than
        /// an error; nothing is logged here.
        /// </summary>
        public override bool Exists(string name)
        {
            CommandBar bar;
            try
            {
                bar = CommandBars[name];
            }
            catch
            {
                bar = null;
            }

            return bar != null;
        }

        /// <summary>
        /// Walks every top-level bar and searches its popup tree, and the first bar in collection
        /// order with a matching Id wins. Example: if bar 2 and a submenu of bar 5 both carry the
        /// id, bar 2's match is returned.
        /// </summary>
        public override MenuBar FindByID(int id)
        {
            for (int i = 1; i <= CommandBars.Count; i++)
            {
                CommandBar bar = SearchBarForID(CommandBars[i], id);
                if (bar != null)
                    return Manager.Menus.GetBar(bar);
            }

            return null;
        }

        public override void ReleaseFocus()
        {
            CommandBars.ReleaseFocus();
        }

        #endregion Public Methods

        #region Other Public Members

        public override int Count
        {
            get { return CommandBars.Count; }
        }

        /// <summary>
        /// Callers use zero-based indexes, which are shifted to Office's one-based index, so
        /// this[0] reads CommandBars[1]. Failing reads are logged with the shifted value and return
        /// null.
        /// </summary>
        public override MenuBar this[int index]
        {
            get
            {
                index++;
                CommandBar bar;
                try
                {
                    bar = CommandBars[index];
                }
                catch (Exception e)
                {
                    Diagnostics.Menus.Log.SendException(String.Format(

                        "There was a problem getting the CommandBar at index {0}", index), e);
                    bar = null;
                }

                if (bar == null)
                    return null;

                return Manager.Menus.GetBar(bar);
            }
        }

        public override MenuBar this[string name]
        {
            get
            {
                CommandBar bar;
                try
                {
                    bar = CommandBars[name];
                }
                catch (Exception e)
                {
                    Diagnostics.Menus.Log.SendException(String.Format(
                        "There was a problem getting the CommandBar with the name, \"{0}\"", name), e);
                    bar = null;
                }

                if (bar == null)
                    return null;

                return Manager.Menus.GetBar(bar);
            }
        }

        #endregion
    }
}
