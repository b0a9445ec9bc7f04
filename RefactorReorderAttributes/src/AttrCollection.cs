/*
 * Holds a tag's attributes in order and lets callers find, insert, remove and step through them.
 * Searches by attribute compare references, and searches by name compare Name with ==. GetNext and
 * GetPrior stay at the ends unless cycling is asked for. The indexer returns null for a negative
 * index, so a failed search comes back as null rather than an exception.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_ReorderAttributes
{
	public class AttrCollection : CollectionBase
	{
		public AttrCollection()
			: base()
		{
		}
		public int Add(HtmlAttribute attribute)
		{
			return this.List.Add(attribute);
		}
		public int IndexOf(HtmlAttribute attribute)
		{
			for (int i = 0; i < this.List.Count; i++)
			{
				if (this[i] == attribute)   // use reference equality
				{
					return i;
				}
			}
			return -1;
		}
		public int IndexOf(String attributeName)
		{
			return Find(attributeName);
		}
		public void Insert(int index, HtmlAttribute attribute)
		{
			this.List.Insert(index, attribute);
		}
		public void Remove(HtmlAttribute attribute)
		{
			this.List.Remove(attribute);
		}
		/// <summary>
		/// Unlike IndexOf, a null attribute returns -1 at once without scanning the list.
		/// </summary>
		public int Find(HtmlAttribute attribute)
		{
			if (attribute != null)
				for (int i = 0; i < this.Count; i++)
				{
					if (this[i] == attribute)   // use reference equality
					{
						return i;
					}
				}
			return -1;
		}
		public int Find(string attributeName)
		{
			for (int i = 0; i < this.Count; i++)
			{
				if (this[i].Name == attributeName)   
				{
					return i;
				}
			}
			return -1;
		}
		public bool Contains(string attributeName)
		{
			return Find(attributeName) > -1;
		}
		public bool Contains(HtmlAttribute attribute)
		{
			return Find(attribute) > -1;
		}
		/// <summary>
		/// An attribute not in the list gives index -1, so the step lands on 0 and the first
		/// attribute is returned. Past the end, the index wraps to 0 when cycling and otherwise
		/// stays on the last. With three attributes, the next after index 2 is index 0 when
		/// cycling, or index 2 otherwise.
		/// </summary>
		public HtmlAttribute GetNext(HtmlAttribute attribute, bool useCycle)
		{
			int attributeIndex = IndexOf(attribute);
			attributeIndex = attributeIndex + 1;
			if (attributeIndex > Count - 1)
			{
				if (useCycle && Count > 0)
					attributeIndex = 0;
				else
					attributeIndex = Count - 1;
			}
			return this[attributeIndex];
		}
		/// <summary>
		/// Before the start, the index wraps to the last when cycling. Otherwise Math.Min(0, Count
		/// - 1) picks 0, or -1 for an empty list, which the indexer turns into null.
		/// </summary>
		public HtmlAttribute GetPrior(HtmlAttribute attribute, bool useCycle)
		{
			int attributeIndex = IndexOf(attribute);
			attributeIndex = attributeIndex - 1;
			if (attributeIndex < 0)
			{
				if (useCycle)
					attributeIndex = Count - 1;
				else
					attributeIndex = Math.Min(0, Count - 1);
			}
			return this[attributeIndex];
		}
		public HtmlAttribute this[int index]
		{
			get
			{
				// Negative indexes yield null instead of throwing, while indexes at or beyond
				// Count still reach the list and throw.
				if (index < 0)
					return null;
				return ((HtmlAttribute)(this.List[index]));
			}
			set
			{
				this.List[index] = value;
			}
		}
	}
}
