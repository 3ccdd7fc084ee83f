using Dalronia.Xml;
using System;
using System.Collections;
namespace Dalronia.MathML{
	/// <summary>
	/// attribute with string value squence. defaults to 'none'.
	/// </summary>
	internal class TokenList : Dalronia.Xml.XmlAttribute
	{
		/// <summary>
		/// true if attribute value is empty
		/// </summary>
		/// <remarks>Do not use this field outside this class. It's protected.</remarks>
		internal bool DefaultUsed;
		
		/// <summary>
		/// arraylist with values
		/// </summary>
		internal ArrayList Items = new ArrayList();

		#region constructors
		public TokenList(MathMlParser parser) : base(parser)
		{
		}
		
		public TokenList(MathMlParser parser, string value) : base(parser, value)
		{
		}
		
		public TokenList(MathMlParser parser, string value, string name) : base(parser, value, name)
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
				Items.Add(new FrameStyleValue(context as MathMlParser, str));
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
		/// sets flags to default values
		/// </summary>
		protected override void InitDefaults()
		{
			DefaultUsed = true;
			Items.Add(new FrameStyleValue(context as MathMlParser, "none"));
		}
		public FrameStyleValue GetItem(int index)
		{
			if (index < Items.Count) return Items[index] as FrameStyleValue;
			return Items[Items.Count - 1] as FrameStyleValue;
		}
		#endregion
	}
}
