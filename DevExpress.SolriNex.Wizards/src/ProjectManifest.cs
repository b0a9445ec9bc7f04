/*
 * Collects the named item wizards chosen in the project dialog, together with their target
 * language, in a Hashtable keyed by name. Enumerating the manifest yields the stored WizardInfo
 * values rather than the keys, in hash order rather than the order they were added.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace DevExpress.SolriNex.Wizards
{
	[ComVisible(false)]
	public class ProjectManifest : System.Collections.IEnumerable
	{
		#region Internal Class
		/// <summary>
		/// Wraps the dictionary enumerator so that foreach sees only the values.
		/// </summary>
		private class HashtableEnumerator : System.Collections.IEnumerator
		{
			private IDictionaryEnumerator _Enum;
			
			public HashtableEnumerator(Hashtable aHashtable)
			{
				_Enum = aHashtable.GetEnumerator();
			}
			public void Reset()
			{
				_Enum.Reset();
			}
			public object Current
			{
				get { return _Enum.Value; }
			}
			public bool MoveNext()
			{
				return _Enum.MoveNext();
			}
		}
		#endregion

		internal string _Language;
		
		private Hashtable _Infos = new Hashtable();
		public ProjectManifest(string language)
		{
			_Language = language;
		}

		/// <summary>
		/// Hashtable.Add throws ArgumentException if the name is already present.
		/// </summary>
		public void Add(string aName, Type aWizardType, params object[] aCustomParams)
		{
			_Infos.Add(aName, new WizardInfo(aName, aWizardType, aCustomParams));
		}
		/// <summary>
		/// Stores null custom parameters, unlike the two-argument WizardInfo constructor.
		/// </summary>
		public void Add(string aName, Type aWizardType)
		{
			_Infos.Add(aName, new WizardInfo(aName, aWizardType, null));
		}

		public void Remove(string aName)
		{
			_Infos.Remove(aName);
		}

		#region Properties
		public string Language
		{
			get {return _Language;}
		}
		#endregion

		#region Indexers
		public WizardInfo this[string aName] 
		{
			get{ return (WizardInfo)_Infos[aName]; }
		}
		#endregion

		#region Public functions
		public System.Collections.IEnumerator GetEnumerator()
		{
			return new HashtableEnumerator(_Infos);
		}
		#endregion
	}
}
