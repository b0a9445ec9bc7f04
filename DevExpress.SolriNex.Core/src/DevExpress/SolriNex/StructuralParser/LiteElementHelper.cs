/*
 * Static helpers keep an element's parent link in step with its membership in a
 * LiteElementCollection or a NodeList, with one overload per list type. They also test and update
 * single bits in byte and ushort flag fields. Every list method returns quietly on null arguments
 * instead of throwing.
 */
using System;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Diagnostics;
using DevExpress.Xml;
using DevExpress.Xml.Serialization;
using DevExpress.ZenmeRix.MetaData.SolriNex.LanguageElements.CSharp;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	internal sealed class LiteElementHelper
	{
		private LiteElementHelper() { }
		/// <summary>
		/// Sets the parent before adding. There is no duplicate check, so adding the same element
		/// twice puts it in the list twice.
		/// </summary>
		public static void AddElement(LiteElement parent, LiteElementCollection list, LiteElement element)
		{
			if(parent == null || list == null || element == null)
				return;
			element.SetParent(parent);
			list.Add(element);
		}
		public static void AddElement(LiteElement parent, NodeList list, LiteElement element)
		{
			if (parent == null || list == null || element == null)
				return;
			element.SetParent(parent);
			list.Add(element);
		}
		public static void AddElements(LiteElement parent, LiteElementCollection list, LiteElementCollection elements)
		{
			if (parent == null || list == null || elements == null)
				return;
			int count = elements.Count;
			for (int index = 0; index < count; index++)
				AddElement(parent, list, elements[index]);
		}
		public static void AddElements(LiteElement parent, NodeList list, NodeList elements)
		{
			if (parent == null || list == null || elements == null)
				return;
			int count = elements.Count;
			// Items that are not LiteElement become null through the cast, and AddElement then
			// skips them.
			for (int index = 0; index < count; index++)
				AddElement(parent, list, elements[index] as LiteElement);
		}
		public static void RemoveElement(LiteElementCollection list, LiteElement element)
		{
			if (list == null || element == null)
				return;
			// A missing element leaves both the list and its parent untouched.
			int index = list.IndexOf(element);
			if (index < 0)
				return;
			list.RemoveAt(index);
			element.SetParent(null);
		}
		public static void RemoveElement(NodeList list, LiteElement element)
		{
			if (list == null || element == null)
				return;
			int index = list.IndexOf(element);
			if (index < 0)
				return;
			list.RemoveAt(index);
			element.SetParent(null);
		}
		public static bool Contains(LiteElementCollection list, LiteElement element)
		{
			if(list == null || element == null)
				return false;
			return list.IndexOf(element) >= 0;
		}
		public static bool Contains(NodeList list, LiteElement element)
		{
			if (list == null || element == null)
				return false;
			return list.IndexOf(element) >= 0;
		}
		public static void Replace(LiteElementCollection list, LiteElement oldElement, LiteElement newElement)
		{
			if (list == null || oldElement == null)
				return;
			int index = list.IndexOf(oldElement);
			if (index < 0)
				return;
			list.RemoveAt(index);
			// A null newElement turns this into a plain removal of oldElement.
			if (newElement != null)
			{
				list.Insert(index, newElement);
				// The new element takes oldElement's parent while it is still set, before the next
				// line clears it.
				newElement.SetParent(oldElement.Parent);
			}
			oldElement.SetParent(null);
		}
		public static void Replace(NodeList list, LiteElement oldElement, LiteElement newElement)
		{
			if (list == null || oldElement == null)
				return;
			int index = list.IndexOf(oldElement);
			if (index < 0)
				return;
			list.RemoveAt(index);
			if (newElement != null)
			{
				list.Insert(index, newElement);
				newElement.SetParent(oldElement.Parent);
			}
			oldElement.SetParent(null);
		}
		public static bool BitIsSet(ushort flag, byte bit)
		{
			// The bit index counts from zero: flag 0x0008 with bit 3 gives 0x0008 & 0x0008 = 8, so
			// true; with bit 2 it gives 0, so false.
			return (flag & (1 << bit)) > 0;
		}
		public static void ChangeBit(ref ushort flag, byte bit, bool value)
		{
			// Setting ORs the mask in and clearing ANDs with its complement: flag 0b0101 with bit
			// 1 set gives 0b0111, and with bit 0 cleared gives 0b0100.
			if (value)
				flag |= (ushort)(1 << bit);
			else
				flag &= (ushort)~(1 << bit);
		}
		public static bool BitIsSet(byte flag, byte bit)
		{
			return (flag & (1 << bit)) > 0;
		}
		public static void ChangeBit(ref byte flag, byte bit, bool value)
		{
			if (value)
				flag |= (byte)(1 << bit);
			else
				flag &= (byte)~(1 << bit);
		}
	}
}
