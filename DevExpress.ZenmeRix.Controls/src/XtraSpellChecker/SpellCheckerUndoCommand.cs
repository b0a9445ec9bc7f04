/*
 * Maps the Undo operation to the text operations manager's Undo call. The command passes no word,
 * range or suggestion, so what gets undone is decided inside that manager.
 */
using DevExpress.ZenmeRix.Controls.XtraSpellChecker.Strategies;

namespace DevExpress.ZenmeRix.Controls.XtraSpellChecker
{
	public class SpellCheckerUndoCommand : SpellCheckerCommand
	{
		public SpellCheckerUndoCommand(TextOperationsManager operationsManager) : base(operationsManager)
		{}

		/// <summary>
		/// Uses none of the command's properties.
		/// </summary>
		protected override void DoCommandCore()
		{
			OperationsManager.Undo();
		}

		public override SpellCheckOperation Operation { get { return SpellCheckOperation.Undo; } }
	}
}
