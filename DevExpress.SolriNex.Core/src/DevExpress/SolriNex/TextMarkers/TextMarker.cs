/*
 * Wraps a line marker of the Visual Studio text buffer. The constructor creates the marker over a
 * range and registers this object as its client, so the buffer can ask it for tip text and tell it
 * when the marker is gone. Range reads and moves the marker's current span, converting between
 * SourceRange's 1-based lines and columns and the buffer's 0-based ones. After Release or
 * invalidation, every use through Marker throws ObjectDisposedException.
 */
using System;
using DevExpress.SolriNex.Diagnostics.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.Win32;
using Microsoft.VisualStudio.TextManager.Interop;

namespace DevExpress.SolriNex.TextMarkers
{
	/// <summary>
	/// A marker of the IDE's text buffer over a range (1-based lines and columns, as SourceRange
	/// gives them; the buffer counts from 0). The buffer moves it as the text is edited; its tip
	/// text is answered through the marker's client.
	/// </summary>
	public class TextMarker : ITextMarker, IVsTextMarkerClient
	{
		IVsTextLineMarker _Marker;
		string _TooltipText;

		public TextMarker(IVsTextBuffer buffer, int markerType, SourceRange range)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");
			if (range == null)
				throw new ArgumentNullException("range");
			IVsTextLines lines = (IVsTextLines)buffer;
			IVsTextLineMarker[] marker = new IVsTextLineMarker[1];
			int hr = lines.CreateLineMarker(markerType, range.Start.Line - 1, range.Start.Offset - 1, range.End.Line - 1, range.End.Offset - 1, this, marker);
			if (HResult.Failed(hr))
				throw new InvalidOperationException(String.Format("Bad HRESULT (0x{0:x8}) returned from IVsTextLines.CreateLineMarker().", hr));
			_Marker = marker[0];
		}

		IVsTextLineMarker Marker
		{
			get
			{
				if (_Marker == null)
					throw new ObjectDisposedException("TextMarker");
				return _Marker;
			}
		}

		/// <summary>Removes the marker from the buffer.</summary>
		public void Release()
		{
			if (_Marker == null)
				return;
			_Marker.Invalidate();
			_Marker = null;
		}
		/// <summary>Where the marker is now, after the edits made since it was set.</summary>
		public SourceRange Range
		{
			get
			{
				TextSpan[] span = new TextSpan[1];
				// A failure here is logged and returns null instead of throwing; the setter below
				// likewise only logs a failure.
				int hr = Marker.GetCurrentSpan(span);
				if (HResult.Failed(hr))
				{
					Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned from IVsTextLineMarker.GetCurrentSpan().", hr);
					return null;
				}
				return new SourceRange(span[0].iStartLine + 1, span[0].iStartIndex + 1, span[0].iEndLine + 1, span[0].iEndIndex + 1);
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");
				int hr = Marker.ResetSpan(value.Start.Line - 1, value.Start.Offset - 1, value.End.Line - 1, value.End.Offset - 1);
				if (HResult.Failed(hr))
					Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned from IVsTextLineMarker.ResetSpan().", hr);
			}
		}
		public string TooltipText
		{
			get { return _TooltipText; }
			set { _TooltipText = value; }
		}

		#region IVsTextMarkerClient
		/// <summary>
		/// The buffer calls this when it drops the marker. Clearing the field keeps Release from
		/// invalidating the marker again and makes later uses of Range throw.
		/// </summary>
		void IVsTextMarkerClient.MarkerInvalidated()
		{
			_Marker = null;
		}
		int IVsTextMarkerClient.GetTipText(IVsTextMarker pMarker, string[] pbstrText)
		{
			if (pbstrText != null && pbstrText.Length > 0)
				pbstrText[0] = _TooltipText;
			// With no tip text set, this returns E_NOTIMPL instead of S_OK.
			return _TooltipText == null ? VSConstants_E_NOTIMPL : 0;
		}
		void IVsTextMarkerClient.OnBufferSave(string pszFileName)
		{
		}
		void IVsTextMarkerClient.OnBeforeBufferClose()
		{
		}
		int IVsTextMarkerClient.GetMarkerCommandInfo(IVsTextMarker pMarker, int iItem, string[] pbstrText, uint[] pcmdf)
		{
			return VSConstants_E_NOTIMPL;
		}
		int IVsTextMarkerClient.ExecMarkerCommand(IVsTextMarker pMarker, int iItem)
		{
			return VSConstants_E_NOTIMPL;
		}
		void IVsTextMarkerClient.OnAfterSpanReload()
		{
		}
		int IVsTextMarkerClient.OnAfterMarkerChange(IVsTextMarker pMarker)
		{
			return 0;
		}
		#endregion

		/// <summary>
		/// The standard COM E_NOTIMPL HRESULT.
		/// </summary>
		const int VSConstants_E_NOTIMPL = unchecked((int)0x80004001);
	}
}
