/*
 * Command that deletes the text between Start and Finish through the operations manager and
 * reports itself as the Delete operation.
 */
using DevExpress.ZenmeRix.Controls.XtraSpellChecker.Strategies;
using DevExpress.ZenmeRix.Controls.XtraSpellChecker.Parser;


namespace DevExpress.ZenmeRix.Controls.XtraSpellChecker
{
	public class SpellCheckerDeleteCommand : SpellCheckerCommand
	{
		public SpellCheckerDeleteCommand(TextOperationsManager operationsManager)
		: base(operationsManager)
		{ }


		protected override void DoCommandCore()
		{
			OperationsManager.Delete(Start, Finish);
		}
		public override SpellCheckOperation Operation { get { return SpellCheckOperation.Delete; } }
	}
}
