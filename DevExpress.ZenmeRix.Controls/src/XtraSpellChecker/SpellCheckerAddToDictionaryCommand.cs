/*
 * Command that passes the checked Word to the operations manager's AddToDictionary and reports
 * itself as the AddToDictionary operation.
 */
using DevExpress.ZenmeRix.Controls.XtraSpellChecker.Strategies;


namespace DevExpress.ZenmeRix.Controls.XtraSpellChecker
{
	public class SpellCheckerAddToDictionaryCommand : SpellCheckerCommand
	{
		public SpellCheckerAddToDictionaryCommand(TextOperationsManager operationsManager) : base(operationsManager)
		{ }


		/// <summary>
		/// Only Word is read here; Start, Finish and Suggestion are not used.
		/// </summary>
		protected override void DoCommandCore()
		{
			OperationsManager.AddToDictionary(Word);
		}
		public override SpellCheckOperation Operation { get { return SpellCheckOperation.AddToDictionary; } }
	}
}
