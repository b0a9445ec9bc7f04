/*
 * Command that replaces the text between Start and Finish with Suggestion through the operations
 * manager and reports itself as the Change operation.
 */
using System;
using DevExpress.ZenmeRix.Controls.XtraSpellChecker.Strategies;


namespace DevExpress.ZenmeRix.Controls.XtraSpellChecker
{
	public class SpellCheckerChangeCommand : SpellCheckerCommand
	{
		public SpellCheckerChangeCommand(TextOperationsManager operationsManager) : base(operationsManager)
		{}

		protected override void DoCommandCore()
		{
			OperationsManager.Replace(Start, Finish, Suggestion);
		}

		/// <summary>
		/// This empty override keeps DoCommand going straight to Replace, whatever the base hook
		/// does.
		/// </summary>
		protected override void InitializeOperationsManagerByCommand()
		{
		}
		public override SpellCheckOperation Operation { get { return SpellCheckOperation.Change; } }
	}
}
