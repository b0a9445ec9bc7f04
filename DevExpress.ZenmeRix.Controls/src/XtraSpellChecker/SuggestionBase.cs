/*
 * Pairs a suggested word with its distance. Comparison orders suggestions by ascending distance.
 */
using System;

using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using System.Diagnostics.CodeAnalysis;

namespace DevExpress.ZenmeRix.Controls.XtraSpellChecker
{
	public class SuggestionBase : IComparable
	{
		private string suggestion = String.Empty;
		/// <summary>
		/// The -1 starting value is always overwritten by the constructor. Distance cannot change
		/// after construction, while Suggestion can.
		/// </summary>
		private int distance = -1;

		public SuggestionBase( string suggestion, int distance )
		{
			this.suggestion = suggestion;
			this.distance = distance;
		}

		[DXDescription( "DevExpress.ZenmeRix.Controls.XtraSpellChecker.SuggestionBase,Suggestion" )]public string Suggestion
		{
			get { return suggestion; }
			set { suggestion = value; }
		}

		[DXDescription( "DevExpress.ZenmeRix.Controls.XtraSpellChecker.SuggestionBase,Distance" )]public int Distance
		{
			get { return distance; }
		}

		public int CompareTo( object obj )
		{
			// An argument that is not a SuggestionBase, including null, returns Int32.MinValue, so
			// this instance compares as smaller.
			if( !( obj is SuggestionBase ) )
			{
				return Int32.MinValue;
			}
			return Distance.CompareTo( ( ( SuggestionBase )obj ).Distance );
		}
	}
}
