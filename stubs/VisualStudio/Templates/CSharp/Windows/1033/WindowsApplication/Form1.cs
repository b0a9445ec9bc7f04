/*
 * An empty form whose only setting is its title, Form1.
 */
using System.Windows.Forms;

namespace $safeprojectname$
{
	public class Form1 : Form
	{
		public Form1()
		{
			Text = "Form1";
		}
	}
}
