/*
 * Holds one item wizard to launch: its file name, its wizard type and optional parameters handed
 * to that wizard. ToString lists the name, the type's short name and each parameter.
 */
using System;
using System.Runtime.InteropServices;

namespace DevExpress.SolriNex.Wizards
{
	[ComVisible(false)]
	public struct WizardInfo
	{
		private string _Name;
		private Type _WizardType;
		private object[] _CustomParams;

		/// <summary>
		/// Stores the array reference as given; ProjectManifest's two-argument Add passes null
		/// here.
		/// </summary>
		public WizardInfo(string aName, Type aWizardType, object[] aCustomParams)
		{
			_Name = aName;
			_WizardType = aWizardType;
			_CustomParams = aCustomParams;
		}
		public WizardInfo(string aName, Type aWizardType)
		{
			_Name = aName;
			_WizardType = aWizardType;
			// Uses an empty array rather than null, so the loop in ToString runs zero times.
			_CustomParams = new object[] {};
		}

		public override string ToString()
		{
			string result = 
				string.Format(
					"Name={0}, WizardType={1}",
					_Name,
					_WizardType.Name);
			foreach (object param in _CustomParams)
				result += ", Param=" + param.ToString();
			return result;
		}

		#region Properties
		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}

		public Type WizardType
		{
			get { return _WizardType; }
			set { _WizardType = value; }
		}

		public object[] CustomParams
		{
			get { return _CustomParams; }
			set { _CustomParams = value; }
		}
		#endregion
 }
}
