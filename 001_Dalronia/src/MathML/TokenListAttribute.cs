/*
 * Splits a space-separated value into LineStyleAttribute items, one per word, for the MathRoot
 * context. Empty text marks the list invalid and stores a single 'none' item. GetItemAt lets
 * callers index past the end and get the last item.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections;

namespace Dalronia.MathML
{
	internal class TokenListAttribute : Dalronia.Xml.XmlAttribute
	{
		internal bool isInvalid = false;

		internal ArrayList valueList = new ArrayList();

		public TokenListAttribute(MathRoot context) : base(context)
		{
		}

		public TokenListAttribute(MathRoot context, String w) : base(context, w)
		{
		}

		public TokenListAttribute(MathRoot context, String w, String name) : base(context, w, name)
		{
		}

		protected override void Parse(String text)
		{
			if (text == null || text.Length == 0)
			{
				n28BA();
				return;
			}

			isInvalid = false;
			// The added trailing space makes the final word end at a space, so the loop takes it
			// too.
			text = text.Trim() + " ";

			int pos;
			while ((pos = text.IndexOf(' ')) != -1)
			{
				String item = text.Substring(0, pos);
				text = text.Remove(0, pos + 1);
				valueList.Add(new LineStyleAttribute(n274A as MathRoot, item));
			}

			// When more than one item was collected, the first one is removed.
			if (valueList.Count > 1)
			{
				valueList.RemoveAt(0);
			}
		}

		public ArrayList Values
		{
			get
			{
				return valueList;
			}
		}

		public bool IsInvalid
		{
			get
			{
				return isInvalid;
			}
		}
		protected override void n28BA()
		{
			isInvalid = true;
			valueList.Add(new LineStyleAttribute(n274A as MathRoot, "none"));
		}

		/// <summary>
		/// An index beyond the list returns the last item, so with three items index 7 gives the
		/// third.
		/// </summary>
		public LineStyleAttribute GetItemAt(int index)
		{
			if (index < valueList.Count)
			{
				return valueList[index] as LineStyleAttribute;
			}
			else
			{
				return valueList[valueList.Count - 1] as LineStyleAttribute;
			}
		}
	}
}
