/*
 * Command that passes Word to the manager's IgnoreAll and reports itself as the IgnoreAll
 * operation.
 */
namespace DevExpress.ZenmeRix.Controls.XtraSpellChecker
{
	using Strategies;

	public class SpellCheckerIgnoreAllCommand : SpellCheckerCommand
	{
		public SpellCheckerIgnoreAllCommand(TextOperationsManager operationsManager) : base(operationsManager)
		{}


		protected override void DoCommandCore()
		{
			OperationsManager.IgnoreAll(Word);
		}
		public override SpellCheckOperation Operation { get { return SpellCheckOperation.IgnoreAll; } }
	}
}
