/*
 * Builds text markers by mapping a marker kind to a GUID and asking the Visual Studio text manager
 * for the registered marker type ID of that GUID. The ID, the text buffer found by the document's
 * full path and the range are then passed to a new TextMarker.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Diagnostics.Core;
using DevExpress.SolriNex.StructuralParser;
using Microsoft.VisualStudio.TextManager.Interop;
using System;
using DevExpress.ZenmeRix.Win32;
using DevExpress.SolriNex.Shell;

namespace DevExpress.SolriNex.TextMarkers
{
	public static class TextMarkerFactory
	{
		private static Guid TextMarkerTypeToGuid(TextMarkerType markerType)
		{
			switch (markerType)
			{
				case TextMarkerType.DeadCode:
					return Constants.IID_DeadCodeMarkerId;

				case TextMarkerType.LightCodeSmell:
					return Constants.IID_CodeSmellLightMarkerId;

				case TextMarkerType.ModerateCodeSmell:
					return Constants.IID_CodeSmellModerateMarkerId;

				case TextMarkerType.SevereCodeSmell:
					return Constants.IID_CodeSmellSevereMarkerId;

				case TextMarkerType.Error:
					return Constants.IID_OnTheFlyErrorMarkerId;

				case TextMarkerType.Warning:
					return Constants.IID_OnTheFlyWarningMarkerId;

				default:
					// Kinds with no mapping get Guid.Empty, which is still passed to the text
					// manager lookup like any other GUID.
					return Guid.Empty;
			}
		}
	   
		private static int GetMarkerType(TextMarkerType markerType)
		{
			IVsTextManager textManager = (IVsTextManager) Services.GetService<SVsTextManager, IVsTextManager>();
			Guid markerTypeGuid = TextMarkerTypeToGuid(markerType);
			int nMarkerType;
			int hr = textManager.GetRegisteredMarkerTypeID(ref markerTypeGuid, out nMarkerType);
			if(HResult.Failed(hr))
			{
				Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned from IVsTextManager.GetRegisteredMarkerTypeID().", hr);
				// A failed lookup is logged and returns 0 as the marker type, so CreateTextMarker
				// still builds a marker.
				return 0;
			}
			return nMarkerType;
		}

		public static ITextMarker CreateTextMarker(TextMarkerType markerType, TextDocument document, SourceRange range)
		{
			var markerId = GetMarkerType(markerType);
			return new TextMarker(VsUtils.FindTextBuffer(document.FullName), markerId, range);
		}
	}
}
