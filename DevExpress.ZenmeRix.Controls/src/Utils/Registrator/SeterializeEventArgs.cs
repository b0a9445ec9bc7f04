/*
 * Declares a callback that receives a System.Type to check.
 */
using System;
namespace DevExpress.ZenmeRix.Controls.Utils.Registrator {
	public delegate void CheckTypeHandler(System.Type type);
}
