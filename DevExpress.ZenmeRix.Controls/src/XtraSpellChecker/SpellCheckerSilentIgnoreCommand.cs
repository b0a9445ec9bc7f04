/*
 * Maps the SilentIgnore operation to the text operations manager's IgnoreSilent call. The command
 * passes only its Word, so Word must be set before the command runs, while the range values can
 * stay unset.
 */
using DevExpress.ZenmeRix.Controls.XtraSpellChecker.Strategies;

namespace DevExpress.ZenmeRix.Controls.XtraSpellChecker
{
	public class SpellCheckerSilentIgnoreCommand : SpellCheckerCommand
	{
		public SpellCheckerSilentIgnoreCommand(TextOperationsManager operationsManager) : base(operationsManager)
		{ }

		protected override void DoCommandCore()
		{
			// Needs only Word. Start and Finish are not passed.
			OperationsManager.IgnoreSilent(Word);
		}

		public override SpellCheckOperation Operation { get { return SpellCheckOperation.SilentIgnore; } }
	}
}
