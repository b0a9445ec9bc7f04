/*
 * Command that ignores a single occurrence, identified by Start, Finish and Word, and reports
 * itself as the Ignore operation.
 */
using DevExpress.ZenmeRix.Controls.XtraSpellChecker.Strategies;

namespace DevExpress.ZenmeRix.Controls.XtraSpellChecker
{
	public class SpellCheckerIgnoreCommand : SpellCheckerCommand
	{
		public SpellCheckerIgnoreCommand(TextOperationsManager operationsManager) : base(operationsManager)
		{ }

		protected override void DoCommandCore()
		{
			OperationsManager.IgnoreOnce(Start, Finish, Word);
		}

		public override SpellCheckOperation Operation { get { return SpellCheckOperation.Ignore; } }
	}
}
