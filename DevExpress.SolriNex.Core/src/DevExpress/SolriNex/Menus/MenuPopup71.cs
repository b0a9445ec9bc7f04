/*
 * Wraps an Office CommandBarPopup so it can be used both as a control and as a menu container.
 * Every container member forwards to Bar, the MenuBar wrapper for the popup's child CommandBar,
 * which is resolved afresh through the manager on each access. Deleting the popup removes that
 * child bar before the control itself.
 */
using Microsoft.Office.Core;
using System.ComponentModel;
using DevExpress.SolriNex.VSCore;

namespace DevExpress.SolriNex.Menus
{
    public class MenuPopup71 : MenuControl71, IMenuPopup
    {
        #region Constructors
        internal MenuPopup71(CommandBarPopup popup)
            : base(popup)
        {
        }
        #endregion Constructors

        #region Protected Methods
        /// <summary>
        /// The child bar is deleted first, while Popup can still reach it; the base then deletes
        /// the control with Temporary set to false.
        /// </summary>
        protected override void DeleteControl()
        {
            Bar.Delete();
            base.DeleteControl();
        }
        #endregion

        #region Other Public Members
        internal CommandBarPopup Popup { get { return (CommandBarPopup)Control; } }
        /// <summary>
        /// Returns null when Office reports no child CommandBar. Otherwise it returns the manager's
        /// wrapper, reusing an existing one with the same InstanceId.
        /// </summary>
        public MenuBar Bar
        {
			get
			{
				CommandBar bar = Popup.CommandBar;
				if (bar == null)
					return null;
				return Manager.Menus.GetBar(bar);
			}
        }

		/// <summary>
		/// Hidden from editor completion lists; the value is converted between the library and
		/// Office enums on each access.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public OLEMenuGroup OLEMenuGroup
		{
			get { return EnumConverter.ToOLEMenuGroup(Popup.OLEMenuGroup); }
			set { Popup.OLEMenuGroup = EnumConverter.ToMsoOLEMenuGroup(value); }
		}
        #endregion

        #region IMenuContainer members

        #region IEnumerable members
        /// <summary>
        /// Enumerates the child bar's controls. Each container call below likewise reads Bar again,
        /// so each one costs a GetBar lookup and behaves exactly like the same call on the child
        /// MenuBar.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            return Bar.GetEnumerator();
        }
        #endregion

        #region IMenuBar members
        public IMenuControl Add(ControlType type)
        {
            return Bar.Add(type);
        }
        public IMenuButton AddButton()
        {
            return Bar.AddButton();
        }
        public IMenuComboBox AddComboBox()
        {
            return Bar.AddComboBox();
        }
        public IMenuControl AddDropdown()
        {
            return Bar.AddDropdown();
        }
        public IMenuControl AddEdit()
        {
            return Bar.AddEdit();
        }
        public IMenuPopup AddPopup()
        {
            return Bar.AddPopup();
        }
        public IMenuControl Find(ControlType type, string tag, bool recursive)
        {
            return Bar.Find(type, tag, recursive);
        }
        public IMenuControl Find(ControlType type, string tag)
        {
            return Bar.Find(type, tag);
        }
        public IMenuControl Find(ControlType type, bool recursive)
        {
            return Bar.Find(type, recursive);
        }
        public IMenuControl Find(ControlType type)
        {
            return Bar.Find(type);
        }
        public IMenuControl Find(string tag, bool recursive)
        {
            return Bar.Find(tag, recursive);
        }
        public IMenuControl Find(string tag)
        {
            return Bar.Find(tag);
        }
        public IMenuControl FindByCaption(ControlType type, string caption, bool recursive)
        {
            return Bar.FindByCaption(type, caption, recursive);
        }
        public IMenuControl FindByCaption(ControlType type, string caption)
        {
            return Bar.FindByCaption(type, caption);
        }
        public IMenuControl FindByCaption(string caption, bool recursive)
        {
            return Bar.FindByCaption(caption, recursive);
        }
        public IMenuControl FindByCaption(string caption)
        {
            return Bar.FindByCaption(caption);
        }
        /// <summary>
        /// The index is passed to the child bar's Insert unchanged, so that method's conventions
        /// apply.
        /// </summary>
        public IMenuControl Insert(int index, ControlType type)
        {
            return Bar.Insert(index, type);
        }
        public void Remove(IMenuControl control)
        {
            Bar.Remove(control);
        }
        public void RemoveAt(int index)
        {
            Bar.RemoveAt(index);
        }
        #endregion

        #region Other
        public int Count
        {
            get { return Bar.Count; }
        }
        public bool IsEmpty
        {
            get { return Bar.IsEmpty; }
        }
        /// <summary>
        /// Indexing is passed straight to the child bar, with no shifting here.
        /// </summary>
        public IMenuControl this[int index]
        {
            get { return Bar[index]; }
        }
        #endregion
        #endregion

    }
}
