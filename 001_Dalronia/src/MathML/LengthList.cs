using Dalronia.Xml;
using System;
using System.Collections;
namespace Dalronia.MathML{
	/// <summary>
	/// attribute with double value sequence
	/// </summary>
	internal class LengthList : Dalronia.Xml.XmlAttribute
	{
		/// <summary>
		/// true if attribute value is empty
		/// </summary>
		/// <remarks>Do not use this field outside this class. It's protected.</remarks>
		internal bool DefaultUsed;
		internal ArrayList Items = new ArrayList();

		#region constructors
		public LengthList(MathMlParser parser) : base(parser)
		{
		}
		public LengthList(MathMlParser parser, string value) : base(parser, value)
		{
		}
		public LengthList(MathMlParser parser, string value, string name) : base(parser, value, name)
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
			while((i = value.IndexOf(' ')) != -1)
			{
				string str = value.Substring(0, i);
				value = value.Remove(0, i + 1);
				// Each token becomes its own Length2 built with the same parser, so units are read
				// by Length2 and not checked here.
				Items.Add(new Length2(context as MathMlParser, str));
			}
			if (Items.Count > 1) Items.RemoveAt(0);
		}
		public ArrayList Values
		{
			get{return Items;}
		}
		
		public bool IsDefaulted
		{
			get{return DefaultUsed;}
		}
		#endregion
		
		#region more methods
		/// <summary>
		/// set flags to default value
		/// </summary>
		protected override void InitDefaults()
		{
			DefaultUsed = true;
			Items.Add(new Length2(context as MathMlParser, "0.8em"));
		}
		/// <summary>
		/// With items [1em, 2em], index 3 uses 2em; fontSize is passed through and the base font
		/// size is always 0.
		/// </summary>
		public double ToDouble(int index, double relativeSize, double fontSize)
		{
			if (index < Items.Count) return (Items[index] as Length2).ToDouble(relativeSize, fontSize, 0);
			return (Items[Items.Count - 1] as Length2).ToDouble(relativeSize, fontSize, 0);
		}
		#endregion
	}
}
