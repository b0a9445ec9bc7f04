/*
 * Lists the recognized Visual Studio releases; Unknown is first, so it is the default value.
 */
namespace DevExpress.SolriNex.Wizards.Base 
{

	public enum VisualStudioVersion	{ Unknown, VS2002, VS2003, VS2005 }
}
