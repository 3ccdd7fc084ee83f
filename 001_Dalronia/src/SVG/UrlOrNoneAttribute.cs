/*
 * A URL attribute that also accepts the keyword none. Parse records whether the value is exactly
 * none and hands any other value to the URL parsing of the base class. InitDefaults sets the flag,
 * so the attribute reads as none until a URL value is parsed, and ToString then writes the keyword
 * back.
 */
using System;

namespace Dalronia.SVG
{
	internal class UrlOrNoneAttribute : Dalronia.Xml.UrlAttribute
	{
		//********************************************************************
		//	Private declarations
		//********************************************************************
		private bool m_none;

		//********************************************************************
		//	Constructors
		//********************************************************************
		public UrlOrNoneAttribute(Dalronia.Xml.XmlLoader owner) : base(owner){}
		public UrlOrNoneAttribute(Dalronia.Xml.XmlLoader owner, string value) : 
			base(owner, value){}


		//********************************************************************
		//	Protected methods
		//********************************************************************
		protected override void Parse(string value)
		{
			// The match is exact and case-sensitive: "None" or " none " goes to the URL parser.
			m_none=value.Equals("none");
			if(m_none)
				return;
			base.Parse(value);
		}


		//********************************************************************
		//	Public methods
		//********************************************************************
		public bool IsNone
		{
			get
			{
				return m_none;
			}
		}


		//********************************************************************
		//	Misc methods
		//********************************************************************
		protected override void InitDefaults()
		{
			this.m_none = true; 
		}
		public override string ToString()
		{
            // Checked first, so a none value prints as the keyword instead of going through the
            // base URL formatting.
            if (IsNone)
				return "none";
			return base.ToString();
		}
	}//class
}
