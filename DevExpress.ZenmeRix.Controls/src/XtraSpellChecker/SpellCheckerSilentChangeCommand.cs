/*
 * Command that passes the Start–Finish span and the Suggestion to the manager's ChangeSilent and
 * reports itself as the SilentChange operation.
 */
using DevExpress.ZenmeRix.Controls.XtraSpellChecker.Strategies;


namespace DevExpress.ZenmeRix.Controls.XtraSpellChecker
{
	public class SpellCheckerSilentChangeCommand : SpellCheckerCommand
	{
		public SpellCheckerSilentChangeCommand(TextOperationsManager operationsManager) : base(operationsManager)
		{ }

		protected override void DoCommandCore()
		{
			OperationsManager.ChangeSilent(Start, Finish, Suggestion);
		}

		public override SpellCheckOperation Operation { get { return SpellCheckOperation.SilentChange; } }
	}
}
