/*
 * Option bits for tree list behavior. Each member is a distinct power of two, so settings combine
 * with bitwise OR and are tested with AND; None is the empty set.
 */
using System;

namespace DevExpress.ZenmeRix.Controls.XtraTreeList {
	[Flags]
	public enum BehaviorOptionsFlags {
		None = 0,
		Editable = 1,
		MultiSelect = 2,
		MoveOnEdit = 4,
		PopulateServiceColumns = 8,
		DragNodes = 0x10,
		ExpandNodeOnDrag = 0x20,
		ShowToolTips = 0x40,
		ResizeNodes = 0x80,
		AutoSelectAllInEditor = 0x100,
		MouseUpEditorActivation = 0x200,
		AutoNodeHeight = 0x400,
		CanCloneNodesOnDrop = 0x800,
		AutoChangeParent = 0x1000,
		UseTabKey = 0x2000,
		EnterMovesNextColumn = 0x4000,
		AutoMoveRowFocus = 0x8000,
		CloseEditorOnLostFocus = 0x10000,
		KeepSelectedOnClick = 0x20000,
		SmartMouseHover = 0x40000
	}
}
