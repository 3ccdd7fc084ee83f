using System;
using Dalronia.Xml;

namespace Dalronia.SVG
{
	/// <summary>
	/// A clip value that is either the keyword auto or a rect(...) form parsed by the base class.
	/// </summary>
	internal class ClipAttribute:ClipRectAttribute
	{
		private bool isAuto;
		
		public ClipAttribute(XmlLoader context):base(context)
		{
		}
		
		public ClipAttribute(XmlLoader context, System.String value):base(context, value)
		{
		}
		/// <value>  initialize the animatedClip
		/// </value>
		/// <parameter>  the String representation of the animatedClip
		/// </parameter>
		/// <parameter>  could not parse the string to value
		/// </parameter>
		protected override void  Parse(System.String value)
		{
			// This is an exact match, so " auto" or "AUTO" goes on to rect parsing and fails
			// there.
			isAuto = value.Equals("auto");
			if (isAuto)
				return ;
			base.Parse(value);
		}
		public bool IsAuto {
			get {
				return isAuto;
			}
			
		}
		
		protected override void  InitDefaults()
		{
			// When no value is given, auto is the default.
			isAuto = true;
		}
		
		public override System.String ToString()
		{
			System.String s = "";
			
			s += "\n    clip : ";
            if(IsAuto)
                return s + "auto";
			return s + base.ToString();
		}
	}
}
