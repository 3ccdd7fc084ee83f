/*
 * Parses a space-separated list of column alignments into Left, Center or Right codes. Unknown
 * words are stored as Center and reported as warnings. GetValueAt repeats the last code for
 * columns beyond the list.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections;

namespace Dalronia.MathML
{
	internal class ColumnAlignAttribute : Dalronia.Xml.XmlAttribute
	{
		public const int Left = 0;
		public const int Center = 1;
		public const int Right = 2;
		internal bool isInvalid = false;
		protected bool ExplicitValue = false;

		internal ArrayList valueList = new ArrayList();

		public ColumnAlignAttribute(MathRoot context) : base(context)
		{
		}

		public ColumnAlignAttribute(MathRoot context, String w) : base(context, w)
		{
		}

		public ColumnAlignAttribute(MathRoot context, String w, String name) : base(context, w, name)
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
			// The trailing space lets the loop take every word, the last included, by cutting at
			// each single space. Two adjacent spaces yield an empty word, which is reported as
			// unknown.
			text = text.Trim() + " ";

			int pos;
			while ((pos = text.IndexOf(' ')) != -1)
			{
				String item = text.Substring(0, pos);
				text = text.Remove(0, pos + 1);
				// ExplicitValue ends up describing only the last word: true if that word was
				// known, false if not.
				ExplicitValue = true;
				switch (item)
				{
					case "left":
						valueList.Add(Left);
						continue;
					case "center":
						valueList.Add(Center);
						continue;
					case "right":
						valueList.Add(Right);
						continue;
				}

				n274A.n0067.Warnings.Add(new Dalronia.n0001.Warning("Unknown columalign value", "Dalronia.Xml", Dalronia.Xml.ErrorLocation.Create(n274A, item)));
				ExplicitValue = false;
				valueList.Add(Center);
			}

			// When more than one code was collected, the first entry is removed.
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
			valueList.Add(Center);
		}

		/// <summary>
		/// An index past the end reuses the last code, so with [Left, Right] index 4 gets Right.
		/// </summary>
		public int GetValueAt(int index)
		{
			if (index < valueList.Count)
			{
				return (int)valueList[index];
			}
			else
			{
				return (int)valueList[valueList.Count - 1];
			}
		}
		public bool IsExplicit
		{
			get
			{
				return ExplicitValue;
			}
			set
			{
				ExplicitValue = value;
			}
		}
	}
}
