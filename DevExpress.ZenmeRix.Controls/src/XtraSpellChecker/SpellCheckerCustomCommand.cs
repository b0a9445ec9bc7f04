/*
 * Command that delegates to the manager's DoCustomCommand, reading none of the word fields, and
 * reports itself as the Custom operation.
 */
using DevExpress.ZenmeRix.Controls.XtraSpellChecker.Strategies;


namespace DevExpress.ZenmeRix.Controls.XtraSpellChecker
{
	public class SpellCheckerCustomCommand : SpellCheckerCommand
	{
		public SpellCheckerCustomCommand(TextOperationsManager operationsManager)
		: base(operationsManager)
		{}

		protected override void DoCommandCore()
		{
			OperationsManager.DoCustomCommand();
		}

		public override SpellCheckOperation Operation { get { return SpellCheckOperation.Custom; } }
	}
}
