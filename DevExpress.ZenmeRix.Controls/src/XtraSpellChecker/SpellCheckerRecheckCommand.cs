/*
 * Command that asks the operations manager to recheck and reports itself as the Recheck operation,
 * without reading the word fields.
 */
using DevExpress.ZenmeRix.Controls.XtraSpellChecker.Strategies;


namespace DevExpress.ZenmeRix.Controls.XtraSpellChecker
{
	public class SpellCheckerRecheckCommand : SpellCheckerCommand
	{
		public SpellCheckerRecheckCommand(TextOperationsManager operationsManager) : base(operationsManager)
		{
		}
		protected override void DoCommandCore()
		{
			OperationsManager.Recheck();
		}
		public override SpellCheckOperation Operation { get { return SpellCheckOperation.Recheck; } }
	}
}
