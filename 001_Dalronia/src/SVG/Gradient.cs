/*
 * Turns SVG attribute strings into typed values and holds the shared base for parsed SVG elements.
 * The enumeration attributes match exact keywords in Parse and store an int constant in n28BF. For
 * null input they fall back to n28BA, which writes the default, and an unknown keyword is passed
 * to n274A.n1C1C. KeyTimesAttribute splits a semicolon list into numbers held as SVGUnitAttribute.
 * PairListAttribute groups comma- or space-separated tokens two at a time into
 * CoordinateListAttribute items. SvgElementBase keeps the owning context and element type, and its
 * constructors run Initialize before ReadContent.
 */
using System;
using System.Xml;
using System.Collections;
using System.Drawing.Text;
using System.Drawing.Drawing2D;

namespace Dalronia.SVG
{
	#region SVGstructure

	internal class GradientUnitsAttribute : Dalronia.Xml.XmlEnumAttribute
	{					
		//	Units values.
		public const int UserSpaceOnUse = 0;
		public const int ObjectBoundingBox = 1;		
	
		//********************************************************************
		//	Constructors
		//********************************************************************
		public GradientUnitsAttribute(Dalronia.Xml.ParseContext owner) : base(owner){}
		public GradientUnitsAttribute(Dalronia.Xml.ParseContext owner, string value) : 
			base(owner, value){}


		//********************************************************************
		//	Protected methods
		//********************************************************************
		protected override void Parse(string value)
		{
			// A null value takes the default through n28BA. An unknown keyword is handed to
			// n274A.n1C1C and nothing is assigned, so n28BF keeps whatever it held before.
			if( value != null )
			{
				switch(value)
				{
					case "userSpaceOnUse":
						this.n28BF  = UserSpaceOnUse;
						break;
					case "objectBoundingBox":
						this.n28BF  = ObjectBoundingBox;
						break;
					default:
						n274A.n1C1C("Unknown gradientUnits value", value);
						break;
				}
			}
			else
				this.n28BA();
		}

		protected override void n28BA()
		{
			// Because Parse calls this for null input, an absent gradientUnits reads as
			// ObjectBoundingBox, that is 1.
			this.n28BF = ObjectBoundingBox;     //objectBoundingBox is the default value
		}


		//********************************************************************
		//	Misc methods
		//********************************************************************
		public override string ToString()
		{
			string s = "";
			s+="\n    gradientUnits : ";
			// Only the two known constants add text, so any other Value returns just the label.
			switch(Value)
			{
				case UserSpaceOnUse:
					s+="userSpaceOnUse";
					break;
				case ObjectBoundingBox:
					s+="objectBoundingBox";
					break;
			}
			return s;
		}
	}


	internal class ImageRenderingAttribute : Dalronia.Xml.XmlEnumAttribute
	{
		public const int Auto = 0;
		public const int OptimizeSpeed = 1;
		public const int OptimizeQuality = 2;
		
		//********************************************************************
		//	Constructors
		//********************************************************************
		public ImageRenderingAttribute(Dalronia.Xml.ParseContext owner) : base(owner){}
		public ImageRenderingAttribute(Dalronia.Xml.ParseContext owner, string value) : 
			base(owner, value){}
		public ImageRenderingAttribute(Dalronia.Xml.ParseContext owner, string value, string name) : 
			base(owner, value, name){}


		//********************************************************************
		//	Protected methods
		//********************************************************************
		protected override void Parse(string value)
		{
			// This works like the gradientUnits parser. Matching is exact and case-sensitive, so
			// "Auto" is reported as unknown rather than mapped to 0.
			if( value != null )
			{
				switch(value)
				{
					case "auto":
						this.n28BF  = Auto;
						break;
					case "optimizeSpeed":
						this.n28BF  = OptimizeSpeed;
						break;
					case "optimizeQuality":
						this.n28BF  = OptimizeQuality;
						break;
					default:
						n274A.n1C1C("Unknown image-rendering value", value);
						break;
				}
			}
			else
				this.n28BA();
		}

		protected override void n28BA()
		{
			this.n28BF = Auto;     //auto is the default
		}


		//********************************************************************
		//	Misc methods
		//********************************************************************
		public override string ToString()
		{
			string s = "";
			s+="\n    image-rendering : ";
			switch(Value)
			{
				case Auto:
					s+="auto";
					break;
				case OptimizeSpeed:
					s+="optimizeSpeed";
					break;
				case OptimizeQuality:
					s+="optimizeQuality";
					break;
			}
			return s;
		}
	}


	//	<animate>
	//	attribute definitions

	/// <summary>
	/// KeyTimesAttribute class.
	/// 
	/// KeyTimesAttribute value consists of a semicolon separate list of time
	/// the values must all be in the range 0 to 1
	/// </summary>
	/// 
	internal class KeyTimesAttribute : Dalronia.Xml.XmlAttribute
	{
		//********************************************************************
		//	Private declarations
		//********************************************************************
		private ArrayList	m_keyTimes;
		

		//********************************************************************
		//	Constructors
		//********************************************************************
		public KeyTimesAttribute(Dalronia.Xml.ParseContext owner) : base(owner){}
		public KeyTimesAttribute(Dalronia.Xml.ParseContext owner, string value) : 
			base(owner, value){}


		//********************************************************************
		//	Protected methods
		//********************************************************************
		protected override void Parse(string value)
		{
			// The list is recreated before anything else, so a second Parse replaces the earlier
			// times instead of appending to them. Empty or null input ends with a valid list of
			// zero times.
			this.n28BA();
			//Divides the string into substrings having ;-characters
			
			int delimeterPos=0;
			if( value == null || value.Length == 0)
			{
				value = "";
				return;
			}

			if( value != null && value.Length > 0)
			{
				// For "0; 0.5; 1" the first pass finds ';' at 1, takes "0" and leaves " 0.5; 1".
				// The next pass trims and takes "0.5". The last pass finds no ';', takes "1" and
				// sets delimeterPos to -1, which ends the loop.
				while(delimeterPos>=0)
				{
					value = value.Trim();
					delimeterPos=value.IndexOf(";");
				
					string semiString="";

					//No found
					if(delimeterPos==-1)
						//if only one substring
						semiString=value;
					//Make new substring and trimm it from the string
					else
					{
						// The piece before the semicolon is taken, and it and the semicolon are
						// then cut from the front of the remaining text.
						semiString=value.Substring(0,delimeterPos);
						value = value.Remove(0,delimeterPos+1);
					}
				
				
					// Each piece is parsed with the same owner context, so its number format and
					// warning handling match other numeric attributes.
					Dalronia.Xml.SVGUnitAttribute nameId = 
						new Dalronia.Xml.SVGUnitAttribute(this.n274A, semiString);

					// Both ends are inclusive: 0 and 1 are accepted, and 1.01 throws.
					if(nameId.Value < 0 || nameId.Value > 1)
						throw new Dalronia.Xml.AttributeParseException("The values must all be in the range 0 to 1 in the AKeyTimes");
				
					this.m_keyTimes.Add(nameId);

					//Continue in loop until all substrings are parsed
					//Finish with ;

					if(value.Length <= 0)
						break;
				}
			}
			else
				throw new Dalronia.Xml.AttributeParseException("Bad string for parsing");
		}

		protected override void n28BA()
		{
			m_keyTimes = new ArrayList();
		}


		//********************************************************************
		//	Public methods
		//********************************************************************
		public bool HasKeyTimes()
		{
			// This returns false both before n28BA has created the list and when the list is
			// empty.
			if (m_keyTimes== null || (0 == KeyTimeCount()))
				return false;
			else
				return true;
		}
		public IEnumerator EnumerateKeyTimes()
		{
			return m_keyTimes.GetEnumerator();
		}
		public int KeyTimeCount()
		{
			return m_keyTimes.Count;
		}
		public Dalronia.Xml.SVGUnitAttribute GetKeyTime(int position)
		{
			return (Dalronia.Xml.SVGUnitAttribute)m_keyTimes[position];
		}


		//********************************************************************
		//	Misc methods
		//********************************************************************
		public override string ToString()
		{
			string s = "\n    keyTimes: ";
			if( this.HasKeyTimes() )
			{
				for(int i=0; i<this.KeyTimeCount(); i++ )
				{
					s+="\n\t" + this.GetKeyTime(i).ToString();
				}
			}
			return s;
		}
	}


	/// <summary>
	/// PairListAttribute class.
	/// </summary>
	internal class PairListAttribute : Dalronia.Xml.XmlAttribute
	{
		//********************************************************************
		//	Private declarations
		//********************************************************************
		private ArrayList	m_values;
		private ArrayList	m_Keys;
		private ArrayList	m_pairs;

		//********************************************************************
		//	Constructors
		//********************************************************************
		public PairListAttribute(Dalronia.Xml.ParseContext owner) : base(owner){}
		public PairListAttribute(Dalronia.Xml.ParseContext owner, string value) : 
			base(owner, value){}


		//********************************************************************
		//	Protected methods
		//********************************************************************
		protected override void Parse(string value)
		{
			if(value == null)
			{
				this.n274A.n1C1C("");
				return;
			}

			// Commas become spaces, so "10,20 30,40" splits into "10","20","30","40" and yields
			// the pairs "10,20" and "30,40". Only "\r\n" is turned into a space, so other
			// whitespace stays inside the tokens.
			value =	value.Replace(',',' ');
			value = value.Replace("\r\n", " ");
			string xCoords_string = value;

			//split to list of "x y" type strings
			string[] temp1 = 
				xCoords_string.Split(new char []{' '});

			int c = 0;

			while(c<temp1.Length)
			{
				//find first number
				while(c<temp1.Length && temp1[c].Length==0)
					c++;

				// If nothing but empties remains, n274A.n1C1C is called and parsing stops. Pairs
				// added before that point stay in m_pairs.
				if( c>=temp1.Length)
				{
					this.n274A.n1C1C("");
					return;
				}

				string first = temp1[c];
				c++;	//move to next item

				while(c<temp1.Length && temp1[c].Length==0)
					c++;

				// An odd token count ends here: the lone last token is dropped after n274A.n1C1C
				// is called.
				if( c>=temp1.Length)
				{
					this.n274A.n1C1C("");
					return;
				}

				// The two tokens are joined with a comma so that CoordinateListAttribute receives
				// them as one "x,y" string.
				string second = temp1[c];
				//Add new pair

				this.m_pairs.Add(
					new CoordinateListAttribute(this.n274A, first+","+second));
				c++;
			}
		}

		protected override void n28BA()
		{
			m_values = new ArrayList();
			m_Keys = new ArrayList();
			m_pairs = new ArrayList();
		}


		//********************************************************************
		//	Public methods
		//********************************************************************
		public bool HasFirstValues()
		{
			if (m_values== null || (0 == FirstValueCount()))
				return false;
			else
				return true;
		}
		public IEnumerator EnumerateFirstValues()
		{
			return m_values.GetEnumerator();
		}
		public int FirstValueCount()
		{
			return m_values.Count;
		}
		public WhitespaceAttribute GetFirstValue(int position)
		{
			return (WhitespaceAttribute)m_values[position];
		}

		public bool HasSecondValues()
		{
			if (m_Keys == null || (0 == SecondValueCount()))
				return false;
			else
				return true;		}
		public IEnumerator EnumerateSecondValues()
		{
			return m_Keys.GetEnumerator();
		}
		public int SecondValueCount()
		{
			return m_Keys.Count;
		}
		public WhitespaceAttribute GetSecondValue(int position)
		{
			return (WhitespaceAttribute)m_Keys[position];
		}
		public bool HasPairs()
		{
			if (m_pairs == null || (0 == PairCount()))
				return false;
			else
				return true;		}
		public IEnumerator EnumeratePairs()
		{
			return m_pairs.GetEnumerator();
		}
		public int PairCount()
		{
			return m_pairs.Count;
		}
		public CoordinateListAttribute GetPair(int position)
		{
			return (CoordinateListAttribute)m_pairs[position];
		}


		//********************************************************************
		//	Misc methods
		//********************************************************************
		public override string ToString()
		{
			string s = "";
			if( this.HasFirstValues() )
			{
				for(int i=0; i<this.FirstValueCount(); i++ )
				{
					s += " " + this.GetFirstValue(i).ToString();
				}
			}
			s+="\n";
			if( this.HasPairs() )
			{
				for(int i=0; i<this.PairCount(); i++ )
				{
					s += "   " + this.GetPair(i).ToString();
				}
			}
			s+="\n";
			if( this.HasSecondValues() )
			{
				for(int i=0; i<this.SecondValueCount(); i++ )
				{
					s += " " + this.GetSecondValue(i).ToString();
				}
			}
			return s;
		}
	}//class
	#endregion


	#region SVGDataStructure
	/// <summary>
	/// Initialize and ReadContent are abstract and are called from the constructors. Their
	/// overrides therefore run before the derived constructor body, so they must not depend on
	/// anything that body sets.
	/// </summary>
	internal abstract class SvgElementBase
	{
		//	Type of element
		public const int ElementKind1 = 1;
		public const int ElementKind2 = 2;
		public const int ElementKind3 = 3;
		public const int ElementKind4 = 4;
		public const int ElementKind5 = 5;
		public const int ElementKind6 = 6;
		public const int ElementKind7 = 7;
		public const int ElementKind8 = 8;
		public const int ElementKind9 = 9;
		public const int ElementKind10 = 10;
		public const int ElementKind11 = 11;
		public const int ElementKind12 = 12;
		public const int ElementKind13 = 13;
		public const int ElementKind14 = 14;
		public const int ElementKind15 = 15;
		public const int ElementKind16 = 16;
		public const int ElementKind17 = 17;
		public const int ElementKind18 = 18;
		public const int ElementKind19 = 19;
		public const int ElementKind20 = 20;
		public const int ElementKind21 = 21;
		public const int ElementKind22 = 22;
		public const int ElementKind23 = 23;
		public const int ElementKind24 = 24;
		public const int ElementKind25 = 25;
		public const int ElementKind26	= 26;
		protected SvgContext context;

		protected abstract void	ReadContent(XmlReader reader);
		protected abstract void	Initialize();
		
		protected int elementType;


		protected string elementName="";
		protected bool isActive=true;

		protected SvgElementBase(SvgContext owner)
		{
			this.context = owner;
			this.Initialize();
		}

		/// <summary>
		/// context.n2904.n2A1E receives the reader before Initialize and ReadContent run.
		/// ReadContent reads from the same reader afterwards.
		/// </summary>
		protected SvgElementBase(SvgContext owner, XmlReader reader)
		{
			this.context = owner;
			this.context.n2904.n2A1E(reader);
			this.Initialize();
			this.ReadContent(reader);
		}

		/// <summary>
		/// This overload stores the given text in elementName before initializing. Unlike the
		/// reader-only overload, it does not pass the reader to context.n2904.n2A1E.
		/// </summary>
		protected SvgElementBase(SvgContext owner, XmlReader reader, string text)
		{
			this.elementName=text;
			this.context = owner;
			this.Initialize();
			this.ReadContent(reader);
		}

		public int	Type{get{return elementType;}}
	}//class
	#endregion
}//namespace
