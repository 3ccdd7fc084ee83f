/*
 * Holds attribute types for SVG parsing: URL references, enumerated keywords, plain numbers,
 * lengths and paints. UrlAttribute strips url(...) and quotes and resolves the reference against
 * the document location. It then records whether the target exists as a local file and what its
 * extension is. The enumeration attributes map exact keywords to int constants in n28BF, with
 * n28BA writing the default. SVGUnitAttribute parses doubles in a culture-tolerant way and
 * MiterLimitAttribute builds on it. NonNegativeLengthAttribute and PaintAttribute fill a null
 * value from the style returned by the owning SvgContext's n28F4 before parsing it.
 */
using System;

namespace Dalronia.Xml
{
	#region XML
	/// <summary>
	/// URL attribute class.
	/// </summary>
	internal class UrlAttribute : Dalronia.Xml.XmlAttribute
	{
		//********************************************************************
		//	Private declarations
		//********************************************************************
		private System.Uri uri;
		/// <summary>
		/// Holds the resolved reference after Parse. Value returns it and can also overwrite it.
		/// </summary>
		protected string urlValue;
		/// <summary>
		/// This is set false only when the resolved path names an existing file on disk. n28BA
		/// starts it as true.
		/// </summary>
		protected bool isRemote;
		private string extension = "";

		//********************************************************************
		//	Constructors
		//********************************************************************
		public UrlAttribute(Dalronia.Xml.ParseContext owner) : base(owner){}
		public UrlAttribute(Dalronia.Xml.ParseContext owner, string value) : 
			base(owner, value){}
		/// <summary>
		/// The base URI is stored before Parse runs, so Parse combines the resolved text with it.
		/// This overload calls Parse itself instead of passing the value to the base constructor.
		/// </summary>
		public UrlAttribute(Dalronia.Xml.ParseContext owner, string value, System.Uri baseUri) : 
			base(owner)
		{
			this.uri = baseUri;
			this.Parse(value);
		}
		public UrlAttribute(Dalronia.Xml.ParseContext owner, string value, string name) : 
			base(owner, value, name){}


		//********************************************************************
		//	Protected methods
		//********************************************************************
		protected override void Parse(string value)
		{
			// Empty input returns at once, so urlValue, isRemote and extension keep their previous
			// values.
			if(value == null || value.Length == 0)
				return;

			// For "url('#grad')" the trimmed text loses its first four characters and its last
			// one, giving "'#grad'".
			if(value.StartsWith("url("))
			{
				value = value.Trim();
				value = value.Substring(4, value.Length - 5);
			}
			// Single quotes and any remaining parentheses all become double quotes, so every
			// quoting style is then handled by the single check below.
			value = value.Replace('\'', '"');
			value = value.Replace('(', '"');
			value = value.Replace(')', '"');

			//strip enclosing quotes
			if(value.Length > 0 && value[0] == '"')
			{
				// Both the first and the last characters are dropped whenever the value opens with
				// a quote, so "'#grad'" becomes "#grad".
				value = value.Remove(0, 1);
				value = value.Remove(value.Length - 1, 1);
			}

			string resolved = value;
			if(this.n274A != null)
			{
				try
				{
					// The document location is taken from n274A.n46D7. If building that Uri or
					// resolving against it throws, the bare value is used instead.
					System.Uri documentUri = new System.Uri(this.n274A.n46D7, true);
					resolved = this.ResolveUrl(documentUri, value);
				}
				catch(System.Exception)
				{
					resolved = value;
				}
			}

			//local references stay as they are
			if(value.StartsWith("#"))
				resolved = value;

			// Values starting with "#" bypass resolution. When a base URI was given, it is
			// combined with the resolved text and replaced by the result, and its AbsolutePath is
			// what is checked on disk.
			string path = resolved;
			if(this.uri != null)
			{
				this.uri = new System.Uri(this.uri, resolved);
				path = this.uri.AbsolutePath;
			}

			// Only an existing file counts as local. Its extension is taken from FileInfo and
			// lowered, so "A.PNG" gives ".png".
			if(System.IO.File.Exists(path))
			{
				this.isRemote = false;
				this.extension = new System.IO.FileInfo(path).Extension.ToLower();
			}
			else
			{
				this.isRemote = true;
				int nameStart = resolved.LastIndexOfAny(new char[]{'/', ':'}) + 1;
				int dotPos = resolved.LastIndexOf(".", resolved.Length - 1, resolved.Length - nameStart);
				if(dotPos != -1)
					this.extension = resolved.Substring(dotPos).ToLower();
			}
			this.urlValue = resolved;
		}

		/// <summary>
		/// The reset state is an empty reference that counts as remote.
		/// </summary>
		protected override void n28BA()
		{
			this.urlValue = "";
			this.isRemote = true;
		}


		//********************************************************************
		//	Public methods
		//********************************************************************
		public System.Uri Uri
		{
			get
			{
				return uri;
			}
		}

		public string Extension
		{
			get
			{
				return extension;
			}
		}

		/// <summary>
		/// Empty input and "url()" resolve to the base URI's authority when a base exists. Without
		/// a base, the value comes back unchanged.
		/// </summary>
		public string ResolveUrl(System.Uri baseUri, string value)
		{
			if(value == null || value.Length == 0 || value == "url()")
			{
				if(baseUri != null)
					return baseUri.Authority;
				return value;
			}

			// The length check must pass before Substring(0, 4) is called. The url(...) wrapper is
			// then removed as in Parse.
			if(value.Length > 4 && value.Substring(0, 4).Equals("url("))
			{
				value = value.Trim();
				value = value.Substring(4, value.Length - 5);
			}

			//absolute address
			if(value.IndexOf(":") != -1)
				return value;
			// Any value containing ':' has already been returned as absolute above. Without a base
			// there is nothing to resolve against.
			if(baseUri == null)
				return value;

			string host = baseUri.Host;
			string[] segments = baseUri.Segments;
			// Non-file bases are handled as web addresses, working on the text of AbsoluteUri.
			if(!baseUri.IsFile)
			{
				string result = baseUri.AbsoluteUri;
				// A query string is cut off the end so that it does not end up inside the joined
				// path.
				if(baseUri.Query != null && baseUri.Query.Length != 0)
					result = result.Remove(result.Length - baseUri.Query.Length, baseUri.Query.Length);

				// Relative values are appended to the base's directory, while root-relative values
				// are appended to the host.
				if(value[0] != '/')
				{
					int skip = 0;
					if(segments.Length > 0 && !segments[segments.Length - 1].EndsWith("/"))
					{
						string last = segments[segments.Length - 1];
						result = result.Remove(result.Length - last.Length, last.Length);
						result = result.Remove(result.Length - 1, 1);
						skip = 1;
					}

					string rest = value;
					int levels = 0;
					// Each "../" found removes three characters from the front of rest and adds
					// one level. The count assumes the occurrences all lead the value.
					while(rest.IndexOf("../") != -1)
					{
						rest = rest.Remove(0, 3);
						levels++;
					}
					for(int i = 0; i < levels; i++)
					{
						if(segments.Length > 1)
						{
							string segment = segments[segments.Length - 1 - i - skip];
							result = result.Remove(result.Length - segment.Length, segment.Length);
						}
					}
					value = value.Remove(0, levels * 3);
					value = "/" + value;
					result += value;
				}
				else
					result = host + value;

				if(result.IndexOf("http://") == -1 && result.IndexOf("https://") == -1 && result.IndexOf("http:\\") == -1)
					result = "http://" + result;
				return result;
			}
			else
			{
				// File bases work on AbsolutePath and return paths rather than URIs. Values
				// starting with "//" or "\\" are returned as network paths.
				string path = baseUri.AbsolutePath;

				//network paths
				if(value[0] == '/' && value[1] == '/')
					return value;
				if(value[0] == '\\' && value[1] == '\\')
					return value;

				// Relative values drop the file name and climb one segment per "../", using the
				// same steps as the web branch.
				if(value[0] != '/')
				{
					int skip = 0;
					if(segments.Length > 0 && !segments[segments.Length - 1].EndsWith("/"))
					{
						string last = segments[segments.Length - 1];
						path = path.Remove(path.Length - last.Length, last.Length);
						path = path.Remove(path.Length - 1, 1);
						skip = 1;
					}

					string rest = value;
					int levels = 0;
					while(rest.IndexOf("../") != -1)
					{
						rest = rest.Remove(0, 3);
						levels++;
					}
					for(int i = 0; i < levels; i++)
					{
						if(segments.Length > 1)
						{
							string segment = segments[segments.Length - 1 - i - skip];
							path = path.Remove(path.Length - segment.Length, segment.Length);
						}
					}
					value = value.Remove(0, levels * 3);
					value = "/" + value;
					path += value;
					// A non-empty host turns the result into a "//host/..." network path.
					if(host != null && host.Length != 0)
						path = "//" + host + path;
				}
				else
				{
					// A root-relative value keeps the base's text up to and including the first
					// ":/". If the base path has no ":/", the value is returned unchanged.
					if(path.IndexOf(":/") == -1)
						return value;
					string drive = path.Substring(0, path.IndexOf(":/") + 2);
					if(host != null && host.Length != 0)
						path = "//" + host + drive + value;
					else
						path = drive + value;
				}
				return path;
			}
		}

		/// <summary>
		/// Setting Value replaces only urlValue, so Uri, Extension and IsRemote keep the results of
		/// the last Parse.
		/// </summary>
		public string Value
		{
			get
			{
				return urlValue;
			}
			set
			{
				urlValue = value;
			}
		}

		public bool IsRemote
		{
			get
			{
				return isRemote;
			}
		}


		//********************************************************************
		//	Misc methods
		//********************************************************************
		public override string ToString()
		{
			// This returns the resolved text, which is null if neither Parse nor n28BA has run.
			return urlValue;
		}
	}//class
	#endregion
}
namespace Dalronia.SVG
{
	#region SVG

	#region Enumeration

	internal class MarkerUnitsAttribute : Dalronia.Xml.XmlEnumAttribute
	{
		//	MarkerUnits mode values.
		public const int StrokeWidth = 0;
		public const int UserSpaceOnUse = 1;
		
		//********************************************************************
		//	Constructors
		//********************************************************************
		public MarkerUnitsAttribute(Dalronia.Xml.ParseContext owner) : base(owner){}
		public MarkerUnitsAttribute(Dalronia.Xml.ParseContext owner, string value) : 
			base(owner, value){}


		//********************************************************************
		//	Protected methods
		//********************************************************************
		protected override void Parse(string value)
		{
			//default is strokeWidth
			if( value == null || value.Length == 0)
				return;
			// Unlike the other enumerations here, empty or unknown input returns quietly without a
			// call to n1C1C, and n28BF keeps its current value.
			switch(value)
			{
				case "strokeWidth":
					this.n28BF  = StrokeWidth;
					break;
				case "userSpaceOnUse":
					this.n28BF  = UserSpaceOnUse;
					break;
				default: 
					return;
			}
		}

		protected override void n28BA()
		{
			// StrokeWidth is 0, the first constant.
			this.n28BF = StrokeWidth;     //strokeWidth is the default value
		}


		//********************************************************************
		//	Misc methods
		//********************************************************************
		public override string ToString()
		{
			string s = "";
			s+="\n    markerUnits : ";
			switch(Value)
			{
				case UserSpaceOnUse:
					s+="userSpaceOnUse";
					break;
				case StrokeWidth:
					s+="strokeWidth";
					break;
			}
			return s;
		}
	}


	internal class MediaTypeAttribute : Dalronia.Xml.XmlEnumAttribute
	{
		public const int All = 0;
		public const int Aural = 1;
		public const int Braille = 2;
		public const int Embossed = 3;
		public const int Handheld = 4;
		public const int Print = 5;
		public const int Projection = 6;
		public const int Screen = 7;
		public const int Tty = 8;
		public const int Tv = 9;

		//********************************************************************
		//	Constructors
		//********************************************************************
		public MediaTypeAttribute(Dalronia.Xml.ParseContext owner) : base(owner){}
		public MediaTypeAttribute(Dalronia.Xml.ParseContext owner, string value) : 
			base(owner, value){}


		//********************************************************************
		//	Protected methods
		//********************************************************************
		protected override void Parse(string value)
		{
			// A null value takes All (0) through n28BA, and an unknown keyword is handed to
			// n274A.n1C1C.
			if( value != null )
			{
				string temp = value;
				switch(temp)
				{
					case "all":
						this.n28BF  = All;
						break;
					case "aural":
						this.n28BF  = Aural;
						break;
					case "braille":
						this.n28BF  = Braille;
						break;
					case "embossed":
						this.n28BF  = Embossed;
						break;
					case "handheld":
						this.n28BF  = Handheld;
						break;
					case "print":
						this.n28BF  = Print;
						break;
					case "projection":
						this.n28BF  = Projection;
						break;
					case "screen":
						this.n28BF  = Screen;
						break;
					case "tty":
						this.n28BF  = Tty;
						break;
					case "tv":
						this.n28BF  = Tv;
						break;
					default:
						n274A.n1C1C("Unknown media value", value);
						break;
				}
			}
			else
				this.n28BA();
		}

		protected override void n28BA()
		{
			this.n28BF = All;     //all is default
		}


		//********************************************************************
		//	Misc methods
		//********************************************************************
		public override string ToString()
		{
			string s = "";
			// Unlike the other ToString methods in this document, this one returns the bare
			// keyword with no label or leading newline.
			switch(Value)
			{
				case All:
					s+="all";
					break;
				case Aural:
					s+="aural";
					break;
				case Braille:
					s+="braille";
					break;
				case Embossed:
					s+="embossed";
					break;
				case Handheld:
					s+="handheld";
					break;
				case Print:
					s+="print";
					break;
				case Projection:
					s+="projection";
					break;
				case Screen:
					s+="screen";
					break;
				case Tty:
					s+="tty";
					break;
				case Tv:
					s+="tv";
					break;
			}
			return s;
		}
	}//class
	#endregion
	#endregion
}

namespace Dalronia.Xml
{
	#region XML
	/// <summary>
	/// Double attribute class.
	/// </summary>
	internal class SVGUnitAttribute : Dalronia.Xml.XmlAttribute
	{
		//********************************************************************
		//	Private declarations
		//********************************************************************
		protected double number;
		//********************************************************************
		//	Constructors
		//********************************************************************
		public SVGUnitAttribute(Dalronia.Xml.ParseContext owner) : base(owner){}
		public SVGUnitAttribute(Dalronia.Xml.ParseContext owner, string value) : 
			base(owner, value){}
		public SVGUnitAttribute(Dalronia.Xml.ParseContext owner, string value, string name) : 
			base(owner, value, name){}
		public SVGUnitAttribute(Dalronia.Xml.ParseContext owner, string value, bool flag) : 
			base(owner, value, flag){}


		//********************************************************************
		//	Protected methods
		//********************************************************************
		protected override void Parse(string value)
		{
			// Empty input returns without touching number, so it keeps the default or an earlier
			// result.
			if(value == null || value.Length == 0)
				return;
			
			// Both '.' and ',' are turned into the current culture's decimal separator, and
			// Double.Parse also uses that culture. As a result, "1.5" and "1,5" both give 1.5
			// under any culture.
			System.Globalization.NumberFormatInfo format = System.Globalization.NumberFormatInfo.CurrentInfo;
			value = value.Replace(".",format.NumberDecimalSeparator);
			value = value.Replace(",",format.NumberDecimalSeparator);
			try
			{
				this.number = Double.Parse(value);
			}
			catch(System.Exception)
			{
                // Text that cannot be parsed adds a warning through n274A.n0067.Warnings and
                // yields 0 instead of throwing.
                n274A.n0067.Warnings.Add(new Dalronia.n0001.Warning("Invalid number attribute value", "Dalronia.Xml", ErrorLocation.Create(n274A, value)));
				this.number = 0;
			}
		}

		protected override void n28BA()
		{
			this.number = 0;     //0 is the default value
		}


		//********************************************************************
		//	Public methods
		//********************************************************************
		public double Value
		{
			get
			{
				return number;
			}
		}


		//********************************************************************
		//	Misc methods
		//********************************************************************
		public override string ToString()
		{
			return this.number.ToString();
		}
	}//class
	#endregion
}

namespace Dalronia.SVG
{
	#region SVG
	/// <summary>
	/// This is a number attribute whose default is 4 and whose parsed values must be at least 1.
	/// </summary>
	internal class MiterLimitAttribute : Dalronia.Xml.SVGUnitAttribute
	{
		//********************************************************************
		//	Constructors
		//********************************************************************
		public MiterLimitAttribute(Dalronia.Xml.ParseContext owner) : base(owner){}
		public MiterLimitAttribute(Dalronia.Xml.ParseContext owner, string value) : 
			base(owner, value){}
		public MiterLimitAttribute(Dalronia.Xml.ParseContext owner, string value, string name) : 
			base(owner, value, name){}


		//********************************************************************
		//	Protected methods
		//********************************************************************
		protected override void Parse(string value)
		{
			// The range check runs on whatever number holds after base parsing. An unparsable
			// value becomes 0 there and then fails this check with an exception.
			base.Parse(value);
			if(this.number<1F)
				throw new Dalronia.Xml.AttributeParseException("The value of miterlimit is not a number greater than or equal to 1");
		}

		protected override void n28BA()
		{
			this.number = 4;     //4 is the default value
		}


		//********************************************************************
		//	Misc methods
		//********************************************************************
		public override string ToString()
		{
			return this.number.ToString();
		}
	}


	/// <summary>
	/// This is a length that must not be negative. When the attribute is absent, its value is taken
	/// from the current style.
	/// </summary>
	internal class NonNegativeLengthAttribute : n2CCEAttribute
	{
		//********************************************************************
		//	Constructors
		//********************************************************************
		public NonNegativeLengthAttribute(Dalronia.Xml.ParseContext owner) : base(owner){}
		public NonNegativeLengthAttribute(Dalronia.Xml.ParseContext owner, string value) : 
			base(owner, value){}
		public NonNegativeLengthAttribute(Dalronia.Xml.ParseContext owner, string value, string name) : 
			base(owner, value, name){}


		//********************************************************************
		//	Protected methods
		//********************************************************************
		protected override void Parse(string value)
		{
			// A null value is replaced by the style entry under n2A75 from the context's n28F4. If
			// no entry exists, the value falls back to "1".
			if(value == null)
			{
				this.ji = false;
				StyleDeclaration style = (this.n274A as SvgContext).n28F4();
				value = style.Get(this.n2A75);
				if( value == null || value.Length == 0)
					value = "1";
			}

			//no percentage
			base.Parse(value);
			// NumericValue comes from the base n2CCEAttribute parse. Zero is accepted and only
			// values below zero throw.
			if( this.NumericValue < 0 )
				throw new Dalronia.Xml.AttributeParseException("A negative ANoneNegativeLength value");
		}
	}//class


	/// <summary>
	/// Holds either the keyword auto or a value parsed by AngleAttribute.
	/// </summary>
	internal class AutoLengthAttribute2 : Dalronia.Xml.XmlAttribute
	{
		//********************************************************************
		//	Private declarations
		//********************************************************************
		private bool m_auto;
		private AngleAttribute m_length;

		//********************************************************************
		//	Constructors
		//********************************************************************
		public AutoLengthAttribute2(SvgContext owner) : base(owner){}
		public AutoLengthAttribute2(SvgContext owner, string value) : 
			base(owner, value){}


		//********************************************************************
		//	Protected methods
		//********************************************************************
		protected override void Parse(string value)
		{
			// Empty input returns early and leaves both the flag and the stored value as they
			// were.
			if(value == null || value.Length == 0)
				return;

			// The match is a substring search, so any text containing "auto" counts as auto, and
			// m_length is then left untouched.
			this.m_auto = value.IndexOf("auto") != -1;
			if(m_auto)
				return;

			this.m_length = new AngleAttribute(this.n274A, value);
		}

		protected override void n28BA()
		{
			this.m_auto = false;
			this.m_length = new AngleAttribute(this.n274A);
		}


		//********************************************************************
		//	Public methods
		//********************************************************************
		public bool IsAuto
		{
			get
			{
				return m_auto;
			}
		}

		public AngleAttribute LengthValue
		{
			get
			{
				return m_length;
			}
		}
	}//class
	#endregion

	#region Enumeration

	#region IRI reference
	/// <summary>
	/// A paint value resolves to exactly one of none, currentColor, a url reference or a color,
	/// with flags telling which one was chosen.
	/// </summary>
	internal class PaintAttribute : Dalronia.Xml.XmlAttribute
	{
		//********************************************************************
		//	Private declarations
		//********************************************************************
		private bool m_none;
		private bool m_defaultColor;
		private bool m_currentColor;
		private bool m_URIReference;
		private Dalronia.Xml.UrlAttribute uri;
		private bool m_RGBColor;
		private Dalronia.Xml.n1C75Attribute m_color;

		
		//********************************************************************
		//	Constructors
		//********************************************************************
		public PaintAttribute(Dalronia.Xml.ParseContext owner) : base(owner){}
		public PaintAttribute(Dalronia.Xml.ParseContext owner, string value) : base(owner, value){}
		public PaintAttribute(Dalronia.Xml.ParseContext owner, string value, string name) : base(owner, value, name){}


		//********************************************************************
		//	Protected methods
		//********************************************************************
		protected override void Parse(string value)
		{
			//this must be initialized at very first
			this.n28BA();
			// n28BA sets m_none to true, so m_none is cleared again right away. Without this, any
			// early return would leave the paint reading as none.
			this.m_none = false;

			// The values "currentColor" and "inherit" are swapped for the style's "color" entry,
			// or "black" if there is none. Because of this, m_currentColor below is only set when
			// that entry is literally "currentColor".
			if(value != null)
				if(value.Trim() == "currentColor" || value.Trim() == "inherit")
				{
					StyleDeclaration style = (this.n274A as SvgContext).n28F4();
					value = style.Get("color");
					if( value == null || value.Length == 0)
						value = "black"; //default color
				}
			
			// An absent attribute takes the style entry under n2A75. Only when that is also
			// missing does it become black with m_defaultColor set.
			if(value == null)
			{
				this.ji = false;
				StyleDeclaration style = (this.n274A as SvgContext).n28F4();
				value = style.Get(this.n2A75);
				if( value == null || value.Length == 0)
				{
					value = "black";
					this.m_defaultColor = true;
				}
			}

			// These comparisons are exact. The value is not trimmed, so " none" falls through to
			// the color branch.
			this.m_none = value.Equals("none");
			if(m_none)
				return;

			this.m_currentColor = value.Equals("currentColor");
			if(m_currentColor)
				return;

			value.Trim();
			// Text beginning with "url(" becomes a UrlAttribute, which strips the wrapper and
			// resolves the reference itself.
			if(value.Length>4 && value.Substring(0,4).Equals("url("))
			{
				this.m_URIReference = true;
				this.uri = new Dalronia.Xml.UrlAttribute(this.n274A, value);
				return;
			}

			// Anything else is parsed as a color by n1C75Attribute.
			this.m_RGBColor = true;
			this.m_color = new Dalronia.Xml.n1C75Attribute(this.n274A, value);			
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

		public bool IsDefaultColor
		{
			get
			{
				return m_defaultColor;
			}
		}

		public bool IsCurrentColor
		{
			get
			{
				return m_currentColor;
			}
		}

		public bool IsUrl
		{
			get
			{
				return m_URIReference;
			}
		}

		public Dalronia.Xml.UrlAttribute GetUri()
		{
			return uri;
		}
		
		public bool IsColor
		{
			get
			{
				return m_RGBColor;
			}
		}

		public Dalronia.Xml.n1C75Attribute GetColorValue()
		{
			return this.m_color;
		}

		
		//********************************************************************
		//	Misc methods
		//********************************************************************
		protected override void n28BA()
		{
			// The reset state reads as none with every other flag cleared and both references
			// null.
			this.m_none = true;
			this.m_currentColor = false;
			this.m_URIReference = false;
			this.m_RGBColor = false;
			this.uri = null;
			this.m_color = null;
			this.m_defaultColor = false;
		}

		public override string ToString()
		{
			// The flags are checked in order: none, then currentColor, then url. Otherwise the
			// color's text is returned, which requires m_color to have been set.
			string s = "";
			if(m_none)
				return s + "none";
			else if(this.m_currentColor)
				return s + "currentColor";
			else if(this.m_URIReference)
				return s + uri.ToString();
			else 
				return s + this.m_color.ToString();
		}
	}


	internal class PointerEventsAttribute : Dalronia.Xml.XmlEnumAttribute
	{
		public const int VisiblePainted = 0;
		public const int VisibleFill = 1;
		public const int VisibleStroke = 2;
		public const int Visible = 3;
		public const int Painted = 4;
		public const int Fill = 5;
		public const int Stroke = 6;
		public const int All = 7;
		public const int None = 8;
		
		//********************************************************************
		//	Constructors
		//********************************************************************
		public PointerEventsAttribute(Dalronia.Xml.ParseContext owner) : base(owner){}
		public PointerEventsAttribute(Dalronia.Xml.ParseContext owner, string value) : 
			base(owner, value){}
		public PointerEventsAttribute(Dalronia.Xml.ParseContext owner, string value, string name) : 
			base(owner, value, name){}


		//********************************************************************
		//	Protected methods
		//********************************************************************
		protected override void Parse(string value)
		{
			// A null value takes VisiblePainted (0), and an unknown keyword is handed to
			// n274A.n1C1C with n28BF left unchanged.
			if( value != null )
			{
				switch(value)
				{
					case "visiblePainted":
						this.n28BF  = VisiblePainted;
						break;
					case "visibleFill":
						this.n28BF  = VisibleFill;
						break;
					case "visibleStroke":
						this.n28BF  = VisibleStroke;
						break;
					case "visible":
						this.n28BF  = Visible;
						break;
					case "painted":
						this.n28BF  = Painted;
						break;
					case "fill":
						this.n28BF  = Fill;
						break;
					case "stroke":
						this.n28BF  = Stroke;
						break;
					case "all":
						this.n28BF  = All;
						break;
					case "none":
						this.n28BF  = None;
						break;
					default:
						n274A.n1C1C("Unknown pointer-events value", value);
						break;
				}
			}
			else
				this.n28BA();
		}

		protected override void n28BA()
		{
			this.n28BF = VisiblePainted;     //visiblePainted is the default
		}


		//********************************************************************
		//	Misc methods
		//********************************************************************
		public override string ToString()
		{
			string s = "";
			s+="\n     pointer-events  : ";
			switch(Value)
			{
				case VisiblePainted:
					s+="visiblePainted";
					break;
				case VisibleFill:
					s+="visibleFill";
					break;
				case VisibleStroke:
					s+="visibleStroke";
					break;
				case Visible:
					s+="visible";
					break;
				case Painted:
					s+="painted";
					break;
				case Fill:
					s+="fill";
					break;
				case Stroke:
					s+="stroke";
					break;
				case All:
					s+="all";
					break;
				case None:
					s+="none";
					break;
			}
			return s;
		}
	}//class

	internal class PreserveAspectRatioAttribute : Dalronia.Xml.XmlEnumAttribute
	{
		public const int None = 0;
		public const int XMinYMin = 1;
		public const int XMidYMin = 2;
		public const int XMaxYMin = 3;
		public const int XMinYMid = 4;
		public const int XMidYMid = 5;
		public const int XMaxYMid = 6;
		public const int XMinYMax = 7;
		public const int XMidYMax = 8;
		public const int XMaxYMax = 9;

		/// <summary>
		/// Shared by every Create call that receives an empty value. It is built with the context
		/// of the first such call, and later contexts are not applied to it.
		/// </summary>
		private static PreserveAspectRatioAttribute m_instance;
		private bool m_slice;
		//********************************************************************
		//	Constructors
		//********************************************************************
		protected PreserveAspectRatioAttribute(SvgContext owner) : base(owner){}
		protected PreserveAspectRatioAttribute(SvgContext owner, string value) : 
			base(owner, value){}

		private static PreserveAspectRatioAttribute GetSharedInstance(SvgContext context)
		{
			if(m_instance == null)
				m_instance = new PreserveAspectRatioAttribute(context);
			return m_instance;
		}

		public static PreserveAspectRatioAttribute Create(SvgContext context)
		{
			return GetSharedInstance(context);
		}

		/// <summary>
		/// Only non-empty values get a new instance of their own. Empty and null values both return
		/// the shared instance.
		/// </summary>
		public static PreserveAspectRatioAttribute Create(SvgContext context, string value)
		{
			if(value == null || value.Length == 0)
			{
				return GetSharedInstance(context);
			}
			else
			{
				return new PreserveAspectRatioAttribute(context, value);
			}
		}

		protected override void Parse(string value)
		{
			// The tokens are found by substring search and "none" is tested first. For "xMidYMid
			// slice" the result is XMidYMid with m_slice set, and if no token matches, n28BF keeps
			// its earlier value.
			if(value.IndexOf("none") != -1)
				this.n28BF = None;

			else if(value.IndexOf("xMaxYMax") != -1)
				this.n28BF = XMaxYMax;
			
			else if(value.IndexOf("xMaxYMid") != -1)
				this.n28BF = XMaxYMid;
			
			else if(value.IndexOf("xMaxYMin") != -1)
				this.n28BF = XMaxYMin;
			
			else if(value.IndexOf("xMidYMax") != -1)
				this.n28BF = XMidYMax;
			
			else if(value.IndexOf("xMidYMid") != -1)
				this.n28BF = XMidYMid;
			
			else if(value.IndexOf("xMidYMin") != -1)
				this.n28BF = XMidYMin;
			
			else if(value.IndexOf("xMinYMax") != -1)
				this.n28BF = XMinYMax;
			
			else if(value.IndexOf("xMinYMid") != -1)
				this.n28BF = XMinYMid;
			
			else if(value.IndexOf("xMinYMin") != -1)
				this.n28BF = XMinYMin;

			// This only ever sets the flag to true. Clearing it is left to n28BA.
			if(value.IndexOf("slice") != -1)
				this.m_slice = true;
		}


		//********************************************************************
		//	Public methods
		//********************************************************************
		public bool IsSlice
		{
			get
			{
				return this.m_slice;
			}
		}

		
		//********************************************************************
		//	Misc methods
		//********************************************************************
		protected override void n28BA()
		{
			// The reset state is None, which is 0, without slice.
			this.n28BF  = None;
			this.m_slice = false;
		}
	}//class
	#endregion
	#endregion
}
