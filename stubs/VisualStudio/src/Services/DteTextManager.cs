// Stands in for the IDE (Visual Studio): the text manager (IVsTextManager), the running document
// table (IVsRunningDocumentTable) and the markers of an open document's text buffer (IVsTextLines,
// IVsTextLineMarker), plus the document's text object (EnvDTE.TextDocument). Marker types are the
// editor's own (ids below 100) and the external ones registered under the IDE's registry key
// "Text Editor\External Markers\{guid}", numbered from 100 in the keys' order.
using System;
using System.Collections;
using System.Runtime.InteropServices;
using EnvDTE;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.Win32;

namespace VisualStudio
{
	public class DteTextManager
	{
		const int E_FAIL = unchecked((int)0x80004005);
		const int FirstExternalMarkerType = 100;
		readonly Dte dte;

		internal DteTextManager(Dte dte)
		{
			this.dte = dte;
		}

		public int GetRegisteredMarkerTypeID(ref Guid pguidMarker, out int piMarkerTypeID)
		{
			piMarkerTypeID = 0;
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(dte.RegistryKey + @"\Text Editor\External Markers"))
			{
				if (key == null)
					return E_FAIL;
				string[] names = key.GetSubKeyNames();
				Array.Sort(names, StringComparer.OrdinalIgnoreCase);
				for (int i = 0; i < names.Length; i++)
				{
					Guid id;
					if (Guid.TryParse(names[i], out id) && id == pguidMarker)
					{
						piMarkerTypeID = FirstExternalMarkerType + i;
						return 0;
					}
				}
			}
			return E_FAIL;
		}
	}

	public class DteRunningDocumentTable
	{
		const int S_FALSE = 1;
		readonly Dte dte;

		internal DteRunningDocumentTable(Dte dte)
		{
			this.dte = dte;
		}

		/// <summary>The open document whose file is pszMkDocument: its text buffer as the document data
		/// (a COM pointer the caller releases); S_FALSE when no such document is open.</summary>
		public int FindAndLockDocument(uint dwRDTLockType, string pszMkDocument, out IVsHierarchy ppHier, out uint pitemid, out IntPtr ppunkDocData, out uint pdwCookie)
		{
			ppHier = null;
			pitemid = 0;
			ppunkDocData = IntPtr.Zero;
			pdwCookie = 0;
			for (int i = 0; i < dte.documents.Count; i++)
			{
				DteDocument document = (DteDocument)dte.documents[i];
				if (string.Equals(document.fullName, pszMkDocument, StringComparison.OrdinalIgnoreCase))
				{
					pdwCookie = (uint)i + 1;
					ppunkDocData = Marshal.GetIUnknownForObject(document.buffer.Proxy);
					return 0;
				}
			}
			return S_FALSE;
		}
	}

	public partial class DteTextBuffer
	{
		const int E_INVALIDARG = unchecked((int)0x80070057);
		internal readonly ArrayList markers = new ArrayList();
		object proxy;

		internal object Proxy
		{
			get
			{
				if (proxy == null)
					proxy = ComProxy.Create(this, typeof(IVsTextLines), typeof(IVsTextBuffer));
				return proxy;
			}
		}

		public int GetLineCount(out int piLineCount)
		{
			piLineCount = LineCount;
			return 0;
		}

		/// <summary>Whether the 0-based position lies in the text.</summary>
		internal bool Holds(int line, int index)
		{
			return line >= 0 && line < LineCount && index >= 0 && index <= ((string)lines[line]).Length;
		}

		/// <summary>A marker of that type over the span (0-based lines and indexes); its client
		/// hears when it goes.</summary>
		public int CreateLineMarker(int iMarkerType, int iStartLine, int iStartIndex, int iEndLine, int iEndIndex, IVsTextMarkerClient pClient, IVsTextLineMarker[] ppMarker)
		{
			if (!Holds(iStartLine, iStartIndex) || !Holds(iEndLine, iEndIndex) || iEndLine < iStartLine || (iEndLine == iStartLine && iEndIndex < iStartIndex))
				return E_INVALIDARG;
			DteLineMarker marker = new DteLineMarker(this, iMarkerType, pClient);
			marker.ResetSpan(iStartLine, iStartIndex, iEndLine, iEndIndex);
			markers.Add(marker);
			if (ppMarker != null && ppMarker.Length > 0)
				ppMarker[0] = marker.Proxy;
			return 0;
		}

		/// <summary>The markers of that type that overlap the span; EM_ENTIREBUFFER (1) takes the
		/// whole text, EM_ALLTYPES (2) every type.</summary>
		public int EnumMarkers(int iStartLine, int iStartIndex, int iEndLine, int iEndIndex, int iMarkerType, uint dwFlags, out IVsEnumLineMarkers ppEnum)
		{
			ArrayList found = new ArrayList();
			foreach (DteLineMarker marker in markers)
				if (((dwFlags & 2) != 0 || marker.type == iMarkerType) && ((dwFlags & 1) != 0 || marker.Overlaps(iStartLine, iStartIndex, iEndLine, iEndIndex)))
					found.Add(marker.Proxy);
			ppEnum = (IVsEnumLineMarkers)ComProxy.Create(new DteLineMarkerEnum(found), typeof(IVsEnumLineMarkers));
			return 0;
		}
	}

	public class DteLineMarker
	{
		const int E_FAIL = unchecked((int)0x80004005);
		DteTextBuffer buffer;
		internal readonly int type;
		readonly IVsTextMarkerClient client;
		int startLine, startIndex, endLine, endIndex;
		object proxy;

		internal DteLineMarker(DteTextBuffer buffer, int type, IVsTextMarkerClient client)
		{
			this.buffer = buffer;
			this.type = type;
			this.client = client;
		}
		internal IVsTextLineMarker Proxy
		{
			get
			{
				if (proxy == null)
					proxy = ComProxy.Create(this, typeof(IVsTextLineMarker), typeof(IVsTextMarker));
				return (IVsTextLineMarker)proxy;
			}
		}
		internal bool Overlaps(int line1, int index1, int line2, int index2)
		{
			return Compare(startLine, startIndex, line2, index2) <= 0 && Compare(line1, index1, endLine, endIndex) <= 0;
		}
		static int Compare(int line1, int index1, int line2, int index2)
		{
			return line1 != line2 ? line1.CompareTo(line2) : index1.CompareTo(index2);
		}

		public int GetType(out int piMarkerType)
		{
			piMarkerType = type;
			return buffer == null ? E_FAIL : 0;
		}
		public int GetCurrentSpan(TextSpan[] pSpan)
		{
			if (buffer == null)
				return E_FAIL;
			pSpan[0].iStartLine = startLine;
			pSpan[0].iStartIndex = startIndex;
			pSpan[0].iEndLine = endLine;
			pSpan[0].iEndIndex = endIndex;
			return 0;
		}
		public int ResetSpan(int iStartLine, int iStartIndex, int iEndLine, int iEndIndex)
		{
			if (buffer == null || !buffer.Holds(iStartLine, iStartIndex) || !buffer.Holds(iEndLine, iEndIndex))
				return E_FAIL;
			startLine = iStartLine;
			startIndex = iStartIndex;
			endLine = iEndLine;
			endIndex = iEndIndex;
			return 0;
		}
		/// <summary>The tip text, as the marker's client gives it.</summary>
		public int GetTipText(string[] pbstrText)
		{
			if (client == null)
				return E_FAIL;
			return client.GetTipText(Proxy, pbstrText);
		}
		public int GetLineBuffer(out IVsTextLines ppBuffer)
		{
			ppBuffer = buffer == null ? null : (IVsTextLines)buffer.Proxy;
			return buffer == null ? E_FAIL : 0;
		}
		/// <summary>Takes the marker out of its buffer; the client hears of it.</summary>
		public int Invalidate()
		{
			if (buffer == null)
				return 0;
			buffer.markers.Remove(this);
			buffer = null;
			if (client != null)
				client.MarkerInvalidated();
			return 0;
		}
	}

	public class DteLineMarkerEnum
	{
		readonly ArrayList markers;
		int next;

		internal DteLineMarkerEnum(ArrayList markers)
		{
			this.markers = markers;
		}
		public int GetCount(out int pcMarkers)
		{
			pcMarkers = markers.Count;
			return 0;
		}
		public int Next(out IVsTextLineMarker ppRetval)
		{
			ppRetval = next < markers.Count ? (IVsTextLineMarker)markers[next++] : null;
			return ppRetval == null ? 1 : 0;
		}
		public int Reset()
		{
			next = 0;
			return 0;
		}
	}
}
