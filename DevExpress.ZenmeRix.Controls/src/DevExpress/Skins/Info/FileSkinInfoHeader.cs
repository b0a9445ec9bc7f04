/*
 * Two-field header holding an int Signature and a short Version.
 */
using System;

using DevExpress.Skins;

namespace DevExpress.Skins.Info {
	public struct FileSkinInfoHeader {
		public int Signature;
		public short Version;
	}
}
