/*
 * Parses a space-separated list of lengths into Length2 entries and returns their values by index,
 * reusing the last entry past the end; an absent or empty value gives one default entry of 1.0ex.
 */
using System;
using System.Collections;

using Dalronia.Xml;

using Dalronia.Core;

namespace Dalronia.MathML
{
	internal class LengthListAttribute : XmlAttribute
	{
		internal bool isDefault = false;
		internal ArrayList lengths = new ArrayList();

		public LengthListAttribute(MathMlParser context) : base((XmlLoader)context)
		{
		}

		public LengthListAttribute(MathMlParser context, string value) : base((XmlLoader)context, value)
		{
		}

		public LengthListAttribute(MathMlParser context, string value, string name 
			  ) : base((XmlLoader)context, value, name)
		{
		}

		protected override void Parse(string value)
		{
			if (value == null || value.Length == 0)
			{
				InitDefaults();
				return;
			}
			isDefault = false;

			// The added trailing space lets the loop cut off the last token too; doubled spaces
			// yield empty tokens, and each of those still becomes a Length2.
			value = value.Trim()
				+ " ";

			int spaceIndex;
			while ((spaceIndex = value.IndexOf(' ')) != -1)
			{
				string columnAlign = value.Substring(0, spaceIndex);
				value = value.Remove(0, spaceIndex + 1);
				lengths.Add(new Length2((object)this.context as MathMlParser, columnAlign));
			}

			// With two or more entries the one at index 0 is removed, so "1em 2em" keeps only 2em.
			if (lengths.Count > 1)
			{
				lengths.RemoveAt(0);
			}
		}
		public ArrayList Values
		{
			get
			{
				return lengths;
			}
		}

		public bool IsDefault
		{
			get
			{
				return isDefault;
			}
		}

		protected override void InitDefaults()
		{
			isDefault = true;
			lengths.Add(new Length2((object)this.context as MathMlParser, "1.0ex"));
		}

		/// <summary>
		/// An index past the end falls back to the last entry, so index 5 on a two-entry list reads
		/// entry 1.
		/// </summary>
		public double ToDouble(int index, double fontSize, double relativeTo)
		{

			if (index < lengths.Count)
			{
				return (lengths[index] as Length2).ToDouble(fontSize, relativeTo, 0.0);
			}
			return (lengths[lengths.Count-1] as Length2).ToDouble(fontSize, relativeTo, 0.0);
		}
	}
}
