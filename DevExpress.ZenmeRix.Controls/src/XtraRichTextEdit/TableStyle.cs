/*
 * Defines one conditional style class per table region or banding pattern, each bound to a
 * TableStyle owner and reporting its TableCondition. TableStyleConditions builds the full set for
 * a table style. It creates the set eagerly in its constructor through
 * TableConditionalStyle.CreateStyle and looks styles up by condition, so a table style gets a
 * conditional style object for every condition value from 0 to 11.
 */
using DevExpress.ZenmeRix.Controls.XtraRichTextEdit.Utils;

namespace DevExpress.ZenmeRix.Controls.XtraRichTextEdit {
	#region FirstRowConditionalStyle
	public class FirstRowConditionalStyle : TableConditionalStyle {
		#region Constructor
		public FirstRowConditionalStyle(TableStyle owner)
			: base(owner) {
		}
		#endregion
		/// <summary>
		/// The lookup in TableStyleConditions finds a style by the integer value of the condition
		/// it was created for, not by reading this property.
		/// </summary>
		protected internal override TableCondition Condition { get { return TableCondition.FirstRow; } }
		public override bool EvaluateCondition() {
			return false;
		}
	}
	#endregion
	#region LastRowConditionalStyle
	public class LastRowConditionalStyle : TableConditionalStyle {
		#region Constructor
		public LastRowConditionalStyle(TableStyle owner)
			: base(owner) {
		}
		#endregion
		protected internal override TableCondition Condition { get { return TableCondition.LastRow; } }
		public override bool EvaluateCondition() {
			return false;
		}
	}
	#endregion
	#region FirstColumnConditionalStyle
	public class FirstColumnConditionalStyle : TableConditionalStyle {
		#region Constructor
		public FirstColumnConditionalStyle(TableStyle owner)
			: base(owner) {
		}
		#endregion
		protected internal override TableCondition Condition { get { return TableCondition.FirstColumn; } }
		public override bool EvaluateCondition() {
			return false;
		}
	}
	#endregion
	#region LastColumnConditionalStyle
	public class LastColumnConditionalStyle : TableConditionalStyle {
		#region Constructor
		public LastColumnConditionalStyle(TableStyle owner)
			: base(owner) {
		}
		#endregion
		protected internal override TableCondition Condition { get { return TableCondition.LastColumn; } }
		public override bool EvaluateCondition() {
			return false;
		}
	}
	#endregion
	#region OddColumnBandingConditionalStyle
	public class OddColumnBandingConditionalStyle : TableConditionalStyle {
		#region Constructor
		public OddColumnBandingConditionalStyle(TableStyle owner)
			: base(owner) {
		}
		#endregion
		protected internal override TableCondition Condition { get { return TableCondition.OddColumnBanding; } }
		public override bool EvaluateCondition() {
			return false;
		}
	}
	#endregion
	#region EvenColumnBandingConditionalStyle
	public class EvenColumnBandingConditionalStyle : TableConditionalStyle {
		#region Constructor
		public EvenColumnBandingConditionalStyle(TableStyle owner)
			: base(owner) {
		}
		#endregion
		protected internal override TableCondition Condition { get { return TableCondition.EvenColumnBanding; } }
		public override bool EvaluateCondition() {
			return false;
		}
	}
	#endregion
	#region OddRowBandingConditionalStyle
	public class OddRowBandingConditionalStyle : TableConditionalStyle {
		#region Constructor
		public OddRowBandingConditionalStyle(TableStyle owner)
			: base(owner) {
		}
		#endregion
		protected internal override TableCondition Condition { get { return TableCondition.OddRowBanding; } }
		public override bool EvaluateCondition() {
			return false;
		}
	}
	#endregion
	#region EvenRowBandingConditionalStyle
	public class EvenRowBandingConditionalStyle : TableConditionalStyle {
		#region Constructor
		public EvenRowBandingConditionalStyle(TableStyle owner)
			: base(owner) {
		}
		#endregion
		protected internal override TableCondition Condition { get { return TableCondition.EvenRowBanding; } }
		public override bool EvaluateCondition() {
			return false;
		}
	}
	#endregion
	#region TopLeftCellConditionalStyle
	public class TopLeftCellConditionalStyle : TableConditionalStyle {
		#region Constructor
		public TopLeftCellConditionalStyle(TableStyle owner)
			: base(owner) {
		}
		#endregion
		protected internal override TableCondition Condition { get { return TableCondition.TopLeftCell; } }
		public override bool EvaluateCondition() {
			return false;
		}
	}
	#endregion
	#region TopRightCellConditionalStyle
	public class TopRightCellConditionalStyle : TableConditionalStyle {
		#region Constructor
		public TopRightCellConditionalStyle(TableStyle owner)
			: base(owner) {
		}
		#endregion
		protected internal override TableCondition Condition { get { return TableCondition.TopRightCell; } }
		public override bool EvaluateCondition() {
			return false;
		}
	}
	#endregion
	#region BottomLeftCellConditionalStyle
	public class BottomLeftCellConditionalStyle : TableConditionalStyle {
		#region Constructor
		public BottomLeftCellConditionalStyle(TableStyle owner)
			: base(owner) {
		}
		#endregion
		protected internal override TableCondition Condition { get { return TableCondition.BottomLeftCell; } }
		public override bool EvaluateCondition() {
			return false;
		}
	}
	#endregion
	#region BottomRightCellConditionalStyle
	public class BottomRightCellConditionalStyle : TableConditionalStyle {
		#region Constructor
		public BottomRightCellConditionalStyle(TableStyle owner)
			: base(owner) {
		}
		#endregion
		protected internal override TableCondition Condition { get { return TableCondition.BottomRightCell; } }
		public override bool EvaluateCondition() {
			return false;
		}
	}
	#endregion
	#region TableStyleConditions
	public class TableStyleConditions {
		/// <summary>
		/// Holds twelve entries; slot i holds the style created for condition i.
		/// </summary>
		TableConditionalStyle[] conditions;
		public TableStyleConditions(TableStyle owner) {
			CreateConditions(owner);
		}
		/// <summary>
		/// The condition is cast to int and used as the array index, so a value outside 0 to 11
		/// throws IndexOutOfRangeException.
		/// </summary>
		public TableConditionalStyle this[TableCondition condition] { get { return conditions[(int)condition]; } }
		void CreateConditions(TableStyle owner) {
			// The count is fixed at 12, which bounds the condition values the indexer can serve; a
			// condition beyond that has no slot.
			this.conditions = new TableConditionalStyle[12];
			for (int i = 0; i < 12; i++)
				this.conditions[i] = TableConditionalStyle.CreateStyle(owner, (TableCondition)i);
		}
	}
	#endregion
}
