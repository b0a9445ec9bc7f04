/*
 * Static helpers that copy text and binary data from resources embedded in an assembly to files on
 * disk.
 */
using System.IO;
using System.Reflection;

namespace DevExpress.ZenmeRix.Installer {
	public sealed class ResourceUtils {
		private ResourceUtils() {}
		/// <summary>
		/// WriteLine adds a line break after the text.
		/// </summary>
		public static void SaveStringToFile(string text, string fileName) {
			using(StreamWriter writer = new StreamWriter(fileName)) {
				writer.WriteLine(text);
			}
		}
		/// <summary>
		/// Reads the whole named resource of this assembly with one Read call and decodes the bytes
		/// as ASCII.
		/// </summary>
		public static string GetResourceFileAsString(string resource) {
			Assembly asm = Assembly.GetExecutingAssembly();

			Stream stream = asm.GetManifestResourceStream(resource);
			try {
				byte[] data = new byte[stream.Length];
				stream.Read(data, 0, data.Length);
				return new string(System.Text.Encoding.ASCII.GetChars(data));
			} finally {
				stream.Close();
			}
		}
		/// <summary>
		/// Copies the resource to path in 1 KB chunks until Read returns 0, creating the folder and
		/// overwriting any existing file.
		/// </summary>
		public static void ExtractResourceStream(Assembly assembly, string name, string path) {
			using(Stream stream = assembly.GetManifestResourceStream(name)) {
				string dir = Path.GetDirectoryName(path);
				if(!Directory.Exists(dir))
					Directory.CreateDirectory(dir);
				using(FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.Write)) {
					int bytesRead = 0;
					byte[] bytes = new byte[1024];
					do {
						bytesRead = stream.Read(bytes, 0, bytes.Length);
						if(bytesRead < 0) {
							break;
						}
						fileStream.Write(bytes, 0, bytesRead);
					} while(bytesRead > 0);
				}
			}
		}
	}
}
