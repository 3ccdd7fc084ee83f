#region Using directives

using System;
using System.Collections;
using Dalronia.MathML;
using Dalronia.Xml;

#endregion

namespace Dalronia.MathML
{
	/// <summary>
	/// Represents an attribute holding a space-separated list of lengths
	/// </summary>
	internal class SpaceSeparatedAttribute : XmlAttribute
	{
		internal bool HasEmptyValue;
		internal ArrayList ValueItems = new ArrayList();

		/// <summary>
		/// Constructor
		/// </summary>
		public SpaceSeparatedAttribute(MathMlParser context) : base(context)
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="value"></param>
		public SpaceSeparatedAttribute (MathMlParser context,string value) : base(context,value)
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="value"></param>
		public SpaceSeparatedAttribute(MathMlParser context, string value, string name) : base(context, value, name)
		{
		}

		/// <summary>
		/// Overridden. Parses the attribute value
		/// </summary>
		/// <param name="value">The attribute value</param>
		protected override void Parse(string value)
		{
			//checks for null
			if (value == null || value.Length == 0)
			{
				// Null or empty input skips splitting; the attribute is flagged empty and gets one
				// automatic entry.
				InitDefaults();
				return;
			}
			HasEmptyValue = false;
			// The appended space terminates the last token, so "1em 2em" splits into "1em" and
			// "2em"; inner runs of spaces are not collapsed and yield empty tokens.
			value = value.Trim() + " ";
			int index;
			// Each pass cuts one token plus its trailing space from the front, so the loop ends
			// once the final space is consumed.
			while ((index = value.IndexOf(' ')) != -1)
			{
				string str = value.Substring(0, index);
				value = value.Remove(0, index + 1);
				ValueItems.Add(new AutoFitLength(context as MathMlParser,str));
			}
			if (ValueItems.Count > 1)
			{
				ValueItems.RemoveAt(0);
			}
		}
		
		/// <summary>
		/// Gets the parsed values of the attribute.
		/// </summary>
		public ArrayList Values
		{
			get
			{
				// Returns the live list; changes made by callers alter this attribute.
				return ValueItems;
			}
		}

		/// <summary>
		/// Gets whether the attribute value was empty.
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				return HasEmptyValue;
			}
		}
		/// <summary>
		/// Overridden. Marks the value as empty and adds a default entry.
		/// </summary>
		protected override void InitDefaults()
		{
			HasEmptyValue = true;
			// Appends without clearing, so any entries already in ValueItems remain.
			ValueItems.Add(new AutoFitLength(context as MathMlParser));
		}
	}
}
