/*
 * Placeholder command that is always disabled and reports the Change operation.
 */
using DevExpress.ZenmeRix.Controls.XtraSpellChecker.Strategies;


namespace DevExpress.ZenmeRix.Controls.XtraSpellChecker
{
	public class SpellCheckerNoSuggestionsCommand : SpellCheckerCommand
	{
		public SpellCheckerNoSuggestionsCommand(TextOperationsManager operationsManager) : base(operationsManager)
		{ }

		/// <summary>
		/// Does nothing when run; together with Enabled returning false, it stands in for an entry
		/// that offers no suggestion.
		/// </summary>
		protected override void DoCommandCore()
		{
		}

		public override SpellCheckOperation Operation { get { return SpellCheckOperation.Change; } }
		public override bool Enabled { get { return false; } }
	}
}
