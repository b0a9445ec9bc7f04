/*
 * Base for spell-check actions run against a TextOperationsManager supplied at construction.
 * Callers set Word, Suggestion, Start and Finish, then call DoCommand, which runs the
 * initialization hook and then the subclass's DoCommandCore. Each subclass reads only the fields
 * its action needs, so those fields must be set before DoCommand. By default the Caption is empty,
 * Enabled is true and Operation is None.
 */
using System;
using DevExpress.ZenmeRix.Controls.XtraSpellChecker.Strategies;
using DevExpress.ZenmeRix.Controls.XtraSpellChecker.Parser;
using System.Windows.Forms;

namespace DevExpress.ZenmeRix.Controls.XtraSpellChecker
{
	public abstract class SpellCheckerCommand
	{
		private string suggestion;
		private string word;
		private TextOperationsManager operationsManager;
		private Position start;
		private Position finish;

		public SpellCheckerCommand(TextOperationsManager operationsManager)
		{
			this.operationsManager = operationsManager;
		}
		
		/// <summary>
		/// The hook runs first so the manager is prepared before the core action uses it.
		/// </summary>
		public virtual void DoCommand()
		{
			InitializeOperationsManagerByCommand();
			DoCommandCore();
		}

		protected abstract void DoCommandCore();

		/// <summary>
		/// Empty by default; subclasses override it to prepare the manager for their action.
		/// </summary>
		protected virtual void InitializeOperationsManagerByCommand()
		{

		}

		[DXDescription("DevExpress.ZenmeRix.Controls.XtraSpellChecker.SpellCheckerCommand,Caption")]
		public virtual string Caption { get { return String.Empty; } }

		[DXDescription("DevExpress.ZenmeRix.Controls.XtraSpellChecker.SpellCheckerCommand,Enabled")]
		public virtual bool Enabled { get { return true; } }

		[DXDescription("DevExpress.ZenmeRix.Controls.XtraSpellChecker.SpellCheckerCommand,Operation")]
		public virtual SpellCheckOperation Operation { get { return SpellCheckOperation.None; } }

		protected TextOperationsManager OperationsManager { get { return operationsManager; } }

		[DXDescription("DevExpress.ZenmeRix.Controls.XtraSpellChecker.SpellCheckerCommand,Finish")]
		public Position Finish
		{
			get { return finish; }
			set { finish = value; }
		}

		[DXDescription("DevExpress.ZenmeRix.Controls.XtraSpellChecker.SpellCheckerCommand,Start")]
		public Position Start
		{
			get { return start; }
			set { start = value; }
		}

		[DXDescription("DevExpress.ZenmeRix.Controls.XtraSpellChecker.SpellCheckerCommand,Suggestion")]
		public string Suggestion 
		{ 
			get { return suggestion; } 
			set { suggestion = value;  } 
		}

		[DXDescription("DevExpress.ZenmeRix.Controls.XtraSpellChecker.SpellCheckerCommand,Word")]
		public string Word 
		{ 
			get { return word; } 
			set { word = value; } 
		}
	}
}
