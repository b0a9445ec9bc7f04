using System;
using System.IO;

namespace DevExpress.ZenmeRix.IO
{
	public sealed partial class FileUtilities
	{
		private FileUtilities() { }

		public static byte[] ReadFile(string fileName)
		{
			return File.ReadAllBytes(fileName);
		}
		/// <summary>Writes the whole stream to the file, from its start whatever its position.</summary>
		public static void WriteFile(string fileName, Stream stream)
		{
			stream.Seek(0, SeekOrigin.Begin);
			using (FileStream file = new FileStream(fileName, FileMode.Create, FileAccess.Write))
				stream.CopyTo(file);
		}
	}
}
