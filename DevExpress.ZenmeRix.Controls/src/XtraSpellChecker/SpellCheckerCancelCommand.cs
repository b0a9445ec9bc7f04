/*
 * Command that asks the operations manager to cancel, without reading the word, span or
 * suggestion, and reports itself as the Cancel operation.
 */
using DevExpress.ZenmeRix.Controls.XtraSpellChecker.Strategies;


namespace DevExpress.ZenmeRix.Controls.XtraSpellChecker
{
	public class SpellCheckerCancelCommand : SpellCheckerCommand
	{
		public SpellCheckerCancelCommand(TextOperationsManager operationsManager) : base(operationsManager)
		{ }

		protected override void DoCommandCore()
		{
			OperationsManager.Cancel();
		}

		public override SpellCheckOperation Operation { get { return SpellCheckOperation.Cancel; } }
	}
}
