using System;
using System.Runtime.InteropServices;
using DevExpress.SolriNex.Core;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

namespace DevExpress.SolriNex.Shell
{
	/// <summary>The product's own ids of its marker types, registered with the IDE's text manager.</summary>
	public sealed class Constants
	{
		private Constants() { }

		public static readonly Guid IID_DeadCodeMarkerId = new Guid("5e2f6c8a-3b61-4d2e-9a0b-1c7d3e4f5a01");
		public static readonly Guid IID_CodeSmellLightMarkerId = new Guid("5e2f6c8a-3b61-4d2e-9a0b-1c7d3e4f5a02");
		public static readonly Guid IID_CodeSmellModerateMarkerId = new Guid("5e2f6c8a-3b61-4d2e-9a0b-1c7d3e4f5a03");
		public static readonly Guid IID_CodeSmellSevereMarkerId = new Guid("5e2f6c8a-3b61-4d2e-9a0b-1c7d3e4f5a04");
		public static readonly Guid IID_OnTheFlyErrorMarkerId = new Guid("5e2f6c8a-3b61-4d2e-9a0b-1c7d3e4f5a05");
		public static readonly Guid IID_OnTheFlyWarningMarkerId = new Guid("5e2f6c8a-3b61-4d2e-9a0b-1c7d3e4f5a06");
	}

	public sealed class VsUtils
	{
		private VsUtils() { }

		const uint RDT_NoLock = 0;

		/// <summary>The text buffer of the document open with that full path, from the IDE's running
		/// document table; null when it is not open.</summary>
		public static IVsTextBuffer FindTextBuffer(string fileName)
		{
			IVsRunningDocumentTable table = Services.GetService<SVsRunningDocumentTable, IVsRunningDocumentTable>() as IVsRunningDocumentTable;
			if (table == null)
				return null;
			IVsHierarchy hierarchy;
			uint itemId, cookie;
			IntPtr docData;
			if (DevExpress.ZenmeRix.Win32.HResult.Failed(table.FindAndLockDocument(RDT_NoLock, fileName, out hierarchy, out itemId, out docData, out cookie)))
				return null;
			if (docData == IntPtr.Zero)
				return null;
			try
			{
				return Marshal.GetObjectForIUnknown(docData) as IVsTextBuffer;
			}
			finally
			{
				Marshal.Release(docData);
			}
		}
	}
}
