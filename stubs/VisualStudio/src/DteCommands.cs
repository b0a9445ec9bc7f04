// Stands in for the IDE (Visual Studio): its command table (EnvDTE.Commands and EnvDTE.Command).
// The table is kept in Commands.txt in the IDE's state folder, one command a line: name, group
// GUID, ID, button text and tooltip, separated by tabs. With no file the table holds the IDE's
// built-in commands.
using System;
using System.Collections;
using System.IO;
using System.Text;
using EnvDTE;

namespace VisualStudio
{
	public partial class DteCommands : Commands
	{
		const string StandardCommandSet = "{5EFC7975-14BC-11CF-9B2B-00AA00573819}";
		static readonly string[] BuiltIn = { "File.OpenFile", "File.SaveAll", "Edit.GoTo" };

		readonly Dte dte;
		readonly ArrayList list = new ArrayList();

		internal DteCommands(Dte dte)
		{
			this.dte = dte;
			string file = FileName;
			if (File.Exists(file))
			{
				foreach (string line in File.ReadAllLines(file))
				{
					if (line.Trim().Length == 0)
						continue;
					string[] fields = line.Split('\t');
					DteCommand command = new DteCommand(this, fields[0]);
					command.guid = fields.Length > 1 ? fields[1] : string.Empty;
					command.id = fields.Length > 2 ? int.Parse(fields[2]) : 0;
					command.buttonText = fields.Length > 3 ? fields[3] : string.Empty;
					command.tooltip = fields.Length > 4 ? fields[4] : string.Empty;
					list.Add(command);
				}
			}
			else
			{
				for (int i = 0; i < BuiltIn.Length; i++)
				{
					DteCommand command = new DteCommand(this, BuiltIn[i]);
					command.guid = StandardCommandSet;
					command.id = i + 1;
					list.Add(command);
				}
			}
		}

		string FileName { get { return Path.Combine(dte.StateFolder, "Commands.txt"); } }

		internal void Save()
		{
			Directory.CreateDirectory(dte.StateFolder);
			StringBuilder text = new StringBuilder();
			foreach (DteCommand command in list)
				text.Append(command.name).Append('\t').Append(command.guid).Append('\t').Append(command.id)
					.Append('\t').Append(command.buttonText).Append('\t').Append(command.tooltip).Append('\n');
			File.WriteAllText(FileName, text.ToString());
		}

		internal void Remove(DteCommand command)
		{
			list.Remove(command);
		}

		/// <summary>Enumerates a copy, so that a command can be deleted while the table is enumerated.</summary>
		public IEnumerator GetEnumerator()
		{
			return ((ArrayList)list.Clone()).GetEnumerator();
		}

		/// <summary>Adds the command AddInProgID.Name; the IDE refuses a name it already has.</summary>
		public Command AddNamedCommand(AddIn AddInInstance, string Name, string ButtonText, string Tooltip, bool MSOButton, int Bitmap, ref object[] ContextUIGUIDs, int vsCommandDisabledFlagsValue)
		{
			string fullName = AddInInstance.ProgID + "." + Name;
			int id = 1;
			foreach (DteCommand existing in list)
			{
				if (string.Equals(existing.name, fullName, StringComparison.OrdinalIgnoreCase))
					throw new ArgumentException("A command with the name " + fullName + " already exists.");
				if (existing.guid == AddInInstance.Guid && existing.id >= id)
					id = existing.id + 1;
			}
			DteCommand command = new DteCommand(this, fullName);
			command.guid = AddInInstance.Guid;
			command.id = id;
			command.buttonText = ButtonText;
			command.tooltip = Tooltip;
			list.Add(command);
			return command;
		}
	}

	public partial class DteCommand : Command
	{
		readonly DteCommands owner;
		internal readonly string name;
		internal string guid, buttonText, tooltip;
		internal int id;

		internal DteCommand(DteCommands owner, string name)
		{
			this.owner = owner;
			this.name = name;
		}

		public string Name { get { return name; } }

		public void Delete()
		{
			owner.Remove(this);
		}
	}
}
