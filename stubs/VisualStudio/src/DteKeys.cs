// Stands in for the IDE (Visual Studio) and the person at it: the host command "Keys <keys>" types
// keys into the window that has the keyboard (an add-in's window open over the IDE, such as a
// selector). Keys are written as for SendKeys: {LEFT} {RIGHT} {UP} {DOWN} {TAB} {ENTER} {ESC},
// "+" before a key holds Shift. Each key press reaches the window as the message loop hands it on:
// a WM_KEYDOWN message through the window's key preprocessing (ProcessCmdKey, ProcessDialogKey).
using System;
using System.Windows.Forms;

namespace VisualStudio
{
	public partial class Dte
	{
		const int WM_KEYDOWN = 0x100;

		/// <summary>The window the keys go to: the active one, else the last opened that is shown
		/// (the IDE's own main window, opened first, takes none).</summary>
		static Form KeyboardWindow()
		{
			if (Form.ActiveForm != null && Form.ActiveForm != System.Windows.Forms.Application.OpenForms[0])
				return Form.ActiveForm;
			for (int i = System.Windows.Forms.Application.OpenForms.Count - 1; i > 0; i--)
				if (System.Windows.Forms.Application.OpenForms[i].Visible)
					return System.Windows.Forms.Application.OpenForms[i];
			return null;
		}

		void KeysCommand(string args)
		{
			int i = 0;
			while (i < args.Length)
			{
				Keys key = Keys.None;
				if (args[i] == '+')
				{
					key = Keys.Shift;
					i++;
				}
				if (i >= args.Length)
					throw new ArgumentException("No key after \"+\" in " + args + ".");
				if (args[i] == '{')
				{
					int end = args.IndexOf('}', i);
					if (end < 0)
						throw new ArgumentException("No \"}\" in " + args + ".");
					string name = args.Substring(i + 1, end - i - 1).ToUpperInvariant();
					key |= name == "ESC" ? Keys.Escape : (Keys)Enum.Parse(typeof(Keys), name, true);
					i = end + 1;
				}
				else
				{
					key |= (Keys)Char.ToUpperInvariant(args[i]);
					i++;
				}
				Form window = KeyboardWindow();
				if (window == null)
					throw new InvalidOperationException("No window takes keys.");
				Message message = Message.Create(window.Handle, WM_KEYDOWN, (IntPtr)(int)key, IntPtr.Zero);
				window.PreProcessMessage(ref message);
			}
		}
	}
}
