/*
 * Command that hands the Start–Finish span and the Suggestion to the manager's ChangeAll and
 * reports itself as the ChangeAll operation.
 */
using DevExpress.ZenmeRix.Controls.XtraSpellChecker.Strategies;

namespace DevExpress.ZenmeRix.Controls.XtraSpellChecker
{
	public class SpellCheckerChangeAllCommand : SpellCheckerCommand
	{
		public SpellCheckerChangeAllCommand(TextOperationsManager operationsManager) : base(operationsManager)
		{}

		protected override void DoCommandCore()
		{
			OperationsManager.ChangeAll( Start, Finish, Suggestion );
		}

		public override SpellCheckOperation Operation { get { return SpellCheckOperation.ChangeAll; } }
	}
}
