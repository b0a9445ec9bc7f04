/*
 * Print option bits for what is printed and how it is laid out. Each is a separate power of two,
 * so the options combine freely.
 */
using System;

namespace DevExpress.ZenmeRix.Controls.XtraTreeList {
	[Flags]
	public enum PrintOptionsFlags {
		None = 0,
		PrintAllNodes = 0x1,
		PrintPageHeader = 0x2,
		PrintReportFooter = 0x4,
		PrintTree = 0x8,
		PrintTreeButtons = 0x10,
		PrintFilledTreeIndent = 0x20,
		PrintImages = 0x40,
		PrintPreview = 0x80,
		PrintRowFooterSummary = 0x100,
		PrintHorzLines = 0x200,
		PrintVertLines = 0x400,
		AutoWidth = 0x800,
		AutoRowHeight = 0x1000,
		UsePrintStyles = 0x2000
	}
}
