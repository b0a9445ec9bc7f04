/*
 * Command that asks the operations manager to show its options dialog and reports itself as the
 * Options operation.
 */
using DevExpress.ZenmeRix.Controls.XtraSpellChecker.Strategies;

namespace DevExpress.ZenmeRix.Controls.XtraSpellChecker
{
	public class SpellCheckerOptionsCommand : SpellCheckerCommand
	{
		public SpellCheckerOptionsCommand(TextOperationsManager operationsManager) : base(operationsManager)
		{ }

		protected override void DoCommandCore()
		{
			OperationsManager.ShowOptionsDialog();
		}

		public override SpellCheckOperation Operation { get { return SpellCheckOperation.Options; } }
	}
}
