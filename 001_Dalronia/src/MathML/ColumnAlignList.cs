/*
 * Parses a space-separated columnalign list into the integer codes LeftAlign, CenterAlign and
 * RightAlign. An empty or null value gives a single center entry and marks the list as defaulted.
 * An unknown word adds a warning to the parser log and is stored as center. GetAlignAt repeats the
 * last code for any column past the end of the list, so fewer values than columns are allowed.
 */
namespace Dalronia.MathML
{
	using System;
	using System.Collections;
	/// <summary>
	/// attribute with string value sequence with column align values
	/// </summary>
	internal class ColumnAlignList : Dalronia.Xml.XmlAttribute
	{
		public const int LeftAlign = 0;
		public const int CenterAlign = 1;
		public const int RightAlign = 2;
		/// <summary>
		/// true if attribute value is empty or has default value
		/// </summary>
		/// <remarks>Do not use this field outside this class. It's protected.</remarks>
		internal bool DefaultUsed;
		protected bool IsValueParsed = false;
		internal ArrayList AlignValues = new ArrayList();

		#region constructors

		public ColumnAlignList(MathMlParser parser) : base(parser)
		{
		}
		
		public ColumnAlignList(MathMlParser parser, string value) : base(parser, value)
		{
		}
		
		public ColumnAlignList(MathMlParser parser, string value, string name) : base(parser, value, name)
		{
		}
		#endregion
		
		#region overriden Parse() method
		protected override void Parse(string value)
		{
			if (value == null || value.Length == 0)
			{
				InitDefaults();
				return;
			}
			DefaultUsed = false;
			value = value.Trim() + " ";
			int i;
			// The space added after trimming ends the last token; two spaces in a row give an
			// empty token, which goes to the default branch and so logs a warning and adds center.
			while((i = value.IndexOf(' ')) != -1)
			{
				string str = value.Substring(0, i);
				value = value.Remove(0, i + 1);
				// Enabled reflects only the last token parsed, since each token sets it again:
				// "left foo" ends up false and "foo left" ends up true.
				IsValueParsed = true;
				switch(str)
				{
					case "left" : AlignValues.Add(LeftAlign); break;
					case "center" : AlignValues.Add(CenterAlign); break;
					case "right" : AlignValues.Add(RightAlign); break;
					default :
						context.Log.Warnings.Add(new Dalronia.Core.Warning("Unknown columalign value", "Dalronia.Xml", Dalronia.Xml.XmlErrorLocation.Create(context, str)));
						IsValueParsed = false;
						AlignValues.Add(CenterAlign);
						break;
				}
			}
			if (AlignValues.Count > 1) AlignValues.RemoveAt(0);
		}
		public ArrayList Values
		{
			get{return AlignValues;}
		}
		
		public bool IsDefaulted
		{
			get{return DefaultUsed;}
		}
		#endregion
		
		#region more methods
		/// <summary>
		/// marks the value as default and adds center alignment
		/// </summary>
		protected override void InitDefaults()
		{
			DefaultUsed = true;
			AlignValues.Add(CenterAlign);
		}
		/// <summary>
		/// For codes [Left, Right], index 0 gives LeftAlign and index 5 gives RightAlign, the last
		/// entry.
		/// </summary>
		public int GetAlignAt(int index)
		{
			if (index < AlignValues.Count) return (int)AlignValues[index];
			return (int)AlignValues[AlignValues.Count - 1];
		}
		public bool Enabled
		{
			get{return IsValueParsed;}
			set{IsValueParsed = value;}
		}
		#endregion
	}
}
