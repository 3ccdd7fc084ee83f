/*
 * Reads an element's border shorthand and per-side border values, from its style string first and
 * its attributes second, and keeps only a width and a colour for the left and right sides. The
 * constructor looks the properties up in a fixed order, so a later, more specific property
 * overwrites what an earlier one set. Shorthand strings go through SplitBorder, which picks out a
 * style keyword, a colour and a width by substring search. ParseWidths and ParseColors then spread
 * their tokens over the two sides. Sides that no property sets stay null, and the getters return
 * them as they are.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using Dalronia;
using Dalronia.Xml;
using Dalronia.Css;
namespace Dalronia.HtmlToFo
{
	/// <summary>
	/// Only the horizontal sides are stored; in the four-token case the first and third tokens are
	/// skipped.
	/// </summary>
	internal class BorderProperties
	{
		/// <summary>
		/// All four fields stay null until a matching property is found, so a null from a getter
		/// means no value was given for that side.
		/// </summary>
		protected BorderWidth LeftWidth = null;
		protected BorderWidth RightWidth = null;
		protected Dalronia.Css.BorderColor LeftColor = null;
		protected Dalronia.Css.BorderColor RightColor = null;
		
		/// <summary>
		/// Creates an instance with all four sides null.
		/// </summary>
		public BorderProperties ()
		{
		}
		
		
		/// <summary>
		/// Each property is taken from style, or from the reader's attribute only when style lacks
		/// it. Later lookups overwrite earlier ones: border, then border-left and border-right,
		/// then the two -width properties. Example: a border of "1px solid red" plus a
		/// border-left-width of "3px" ends with 3px on the left, 1px on the right, and red on both
		/// sides. Colours come only from the three shorthands.
		/// </summary>
		public BorderProperties ( XmlReader reader, FoXmlWriter writer, string style )
		{
			string value = StyleAttribute.GetAttribute ( style, "border" );
			if ( value == null )
				value = HtmlElementHelpers.GetAttributeValue ( reader, writer, "border" );
			if ( value != null )
				ParseBorder ( value );
			
			value = StyleAttribute.GetAttribute ( style, "border-left" );
			if ( value == null )
				value = HtmlElementHelpers.GetAttributeValue ( reader, writer, "border-left" );
			if ( value != null )
				ParseLeftBorder ( value );
			
			value = StyleAttribute.GetAttribute ( style, "border-right" );
			if ( value == null )
				value = HtmlElementHelpers.GetAttributeValue ( reader, writer, "border-right" );
			if ( value != null )
				ParseRightBorder ( value );
			
			value = StyleAttribute.GetAttribute ( style, "border-left-width" );
			if ( value == null )
				value = HtmlElementHelpers.GetAttributeValue ( reader, writer, "border-left-width" );
			if ( value != null )
				LeftWidth = new BorderWidth ( null, value );
			
			value = StyleAttribute.GetAttribute ( style, "border-right-width" );
			if ( value == null )
				value = HtmlElementHelpers.GetAttributeValue ( reader, writer, "border-right-width" );
			if ( value != null )
				RightWidth = new BorderWidth ( null, value );
		}
		
		public BorderWidth GetLeftWidth ()
		{
			return LeftWidth;
		}
		
		public BorderWidth GetRightWidth ()
		{
			return RightWidth;
		}
		
		/// <summary>
		/// Splits value on spaces into at most four tokens and assigns them by count. The second
		/// token is the right side and the fourth is the left. With one token both sides get it,
		/// and with two or three both sides get the second. Example: "1px 2px 3px 4px" gives right
		/// 2px and left 4px. An empty or all-space value gives zero tokens and leaves both sides
		/// untouched.
		/// </summary>
		private void ParseWidths ( string value )
		{
			string aux = value;
			string [] res = new string [4];
			
			aux = aux.Trim ();
			int i = 0;
			int j;
			// split the value into space-separated tokens
			while ( ! aux.Equals ( "" ) )
			{
				// The appended space guarantees that IndexOf finds a terminator, so the last token
				// is captured; Trim then drops runs of spaces between tokens. Example: "1px  2px"
				// yields res[0]="1px", then res[1]="2px", so i ends at 2.
				aux += " ";
				j = aux.IndexOf ( " " );
				res [i] = aux.Substring ( 0, j );
				aux = aux.Remove ( 0, j );
				aux = aux.Trim ();
				i++;
			}
			switch ( i )
			{
				case 1: // I have 1 parameters
					RightWidth = new BorderWidth ( null, res [0] );
					LeftWidth = new BorderWidth ( null, res [0] );
					break;
				case 2: // I have 2 parameters
					RightWidth = new BorderWidth ( null, res [1] );
					LeftWidth = new BorderWidth ( null, res [1] );
					break;
				case 3: // I have 3 parameters
					// the attribute value is ignored
					RightWidth = new BorderWidth ( null, res [1] );
					LeftWidth = new BorderWidth ( null, res [1] );
					break;
				case 4: // I have 4 parameters
					// the attribute value is ignored
					RightWidth = new BorderWidth ( null, res [1] );
					LeftWidth = new BorderWidth ( null, res [3] );
					break;
			}
		}
		
		public Dalronia.Css.BorderColor GetLeftColor ()
		{
			return LeftColor;
		}
		
		public Dalronia.Css.BorderColor GetRightColor ()
		{
			return RightColor;
		}
		
		/// <summary>
		/// Uses the same tokenizing and side rules as ParseWidths, applied to colours: "red blue"
		/// sets both sides to blue, and "red blue green white" sets right to blue and left to
		/// white.
		/// </summary>
		private void ParseColors ( string value )
		{
			string aux = value;
			string [] res = new string [4];
			aux = aux.Trim ();
			int i = 0;
			int j;
			// split the value into space-separated tokens
			while ( ! aux.Equals ( "" ) )
			{
				aux += " ";
				j = aux.IndexOf ( " " );
				res [i] = aux.Substring ( 0, j );
				aux = aux.Remove ( 0, j );
				aux = aux.Trim ();
				i++;
			}
			switch ( i )
			{
				case 1: // I have 1 parameters
					RightColor = new Dalronia.Css.BorderColor ( null, res [0] );
					LeftColor = new Dalronia.Css.BorderColor ( null, res [0] );
					break;
				case 2: // I have 2 parameters
					RightColor = new Dalronia.Css.BorderColor ( null, res [1] );
					LeftColor = new Dalronia.Css.BorderColor ( null, res [1] );
					break;
				case 3: // I have 3 parameters
					// the attribute value is ignored
					RightColor = new Dalronia.Css.BorderColor ( null, res [1] );
					LeftColor = new Dalronia.Css.BorderColor ( null, res [1] );
					break;
				case 4: // I have 4 parameters
					// the attribute value is ignored
					RightColor = new Dalronia.Css.BorderColor ( null, res [1] );
					LeftColor = new Dalronia.Css.BorderColor ( null, res [3] );
					break;
			}
		}
		
		/// <summary>
		/// Fills res[0] with a width, res[1] with a style keyword and res[2] with a colour. Each is
		/// found anywhere in the lowercased value by substring search, not by token position. Each
		/// match is cut out of aux before the next search, so later searches see only what is left.
		/// A missing style becomes "none" and a missing colour becomes "black"; callers read only
		/// slots 0 and 2.
		/// </summary>
		private void SplitBorder ( string value, string [] res )
		{
			string aux = value;
			aux = aux.ToLower ();
			
			//borders
			string [] borders = new string [10];
			borders [0] = "none";
			borders [1] = "hidden";
			borders [2] = "dotted";
			borders [3] = "dashed";
			borders [4] = "solid";
			borders [5] = "double";
			borders [6] = "groove";
			borders [7] = "ridge";
			borders [8] = "inset";
			borders [9] = "outset";
			
			bool gasit = false;
			int pos = 0;
			int i;
			
			// The first keyword in array order wins, and Replace removes every occurrence of it.
			for ( i = 0; i < 10; i++)
			{
				pos = aux.IndexOf ( borders [i] );
				if ( pos != -1)
				{
					res [1] = borders [i];
					aux = aux.Replace ( borders [i], "" );
					gasit = true;
					break;
				}
			}
			if ( !gasit)
				res [1] = "none";
			
			//colors
			string [] colors = new string [148];
			colors [0] = "lightgoldenrodyellow";
			colors [1] = "mediumspringgreen";
			colors [2] = "mediumaquamarine";
			colors [3] = "mediumslateblue";
			colors [4] = "mediumturquoise";
			colors [5] = "mediumvioletred";
			colors [6] = "blanchedalmond";
			colors [7] = "cornflowerblue";
			colors [8] = "darkolivegreen";
			colors [9] = "lightslategray";
			colors [10] = "lightsteelblue";
			colors [11] = "mediumseagreen";
			colors [12] = "lightslategrey";
			colors [13] = "darkgoldenrod";
			colors [14] = "darkslateblue";
			colors [15] = "darkslategray";
			colors [16] = "darkturquoise";
			colors [17] = "lavenderblush";
			colors [18] = "lightseagreen";
			colors [19] = "palegoldenrod";
			colors [20] = "paleturquoise";
			colors [21] = "palevioletred";
			colors [22] = "darkslategrey";
			colors [23] = "antiquewhite";
			colors [24] = "darkseagreen";
			colors [25] = "lemonchiffon";
			colors [26] = "lightskyblue";
			colors [27] = "mediumorchid";
			colors [28] = "mediumpurple";
			colors [29] = "midnightblue";
			colors [30] = "darkmagenta";
			colors [31] = "deepskyblue";
			colors [32] = "floralwhite";
			colors [33] = "forestgreen";
			colors [34] = "greenyellow";
			colors [35] = "lightsalmon";
			colors [36] = "lightyellow";
			colors [37] = "navajowhite";
			colors [38] = "saddlebrown";
			colors [39] = "springgreen";
			colors [40] = "yellowgreen";
			colors [41] = "transparent";
			colors [42] = "aquamarine";
			colors [43] = "blueviolet";
			colors [44] = "chartreuse";
			colors [45] = "darkorange";
			colors [46] = "darkorchid";
			colors [47] = "darksalmon";
			colors [48] = "darkviolet";
			colors [49] = "dodgerblue";
			colors [50] = "ghostwhite";
			colors [51] = "lightcoral";
			colors [52] = "lightgreen";
			colors [53] = "mediumblue";
			colors [54] = "papayawhip";
			colors [55] = "powderblue";
			colors [56] = "sandybrown";
			colors [57] = "whitesmoke";
			colors [58] = "aliceblue";
			colors [59] = "burlywood";
			colors [60] = "cadetblue";
			colors [61] = "chocolate";
			colors [62] = "darkgreen";
			colors [63] = "darkkhaki";
			colors [64] = "firebrick";
			colors [65] = "gainsboro";
			colors [66] = "goldenrod";
			colors [67] = "indianred";
			colors [68] = "lawngreen";
			colors [69] = "lightblue";
			colors [70] = "lightcyan";
			colors [71] = "lightgrey";
			colors [72] = "lightpink";
			colors [73] = "limegreen";
			colors [74] = "mintcream";
			colors [75] = "mistyrose";
			colors [76] = "olivedrab";
			colors [77] = "orangered";
			colors [78] = "palegreen";
			colors [79] = "peachpuff";
			colors [80] = "rosybrown";
			colors [81] = "royalblue";
			colors [82] = "slateblue";
			colors [83] = "slategray";
			colors [84] = "steelblue";
			colors [85] = "turquoise";
			colors [86] = "lightgray";
			colors [87] = "slategrey";
			colors [88] = "cornsilk";
			colors [89] = "darkblue";
			colors [90] = "darkcyan";
			colors [91] = "darkgray";
			colors [92] = "deeppink";
			colors [93] = "honeydew";
			colors [94] = "lavender";
			colors [95] = "moccasin";
			colors [96] = "seagreen";
			colors [97] = "seashell";
			colors [98] = "darkgrey";
			colors [99] = "crimson";
			colors [100] = "darkred";
			colors [101] = "dimgray";
			colors [102] = "fuchsia";
			colors [103] = "hotpink";
			colors [104] = "magenta";
			colors [105] = "oldlace";
			colors [106] = "skyblue";
			colors [107] = "thistle";
			colors [108] = "dimgrey";
			colors [109] = "bisque";
			colors [110] = "indigo";
			colors [111] = "maroon";
			colors [112] = "orange";
			colors [113] = "orchid";
			colors [114] = "purple";
			colors [115] = "salmon";
			colors [116] = "sienna";
			colors [117] = "silver";
			colors [118] = "tomato";
			colors [119] = "violet";
			colors [120] = "yellow";
			colors [121] = "azure";
			colors [122] = "beige";
			colors [123] = "black";
			colors [124] = "brown";
			colors [125] = "coral";
			colors [126] = "green";
			colors [127] = "ivory";
			colors [128] = "khaki";
			colors [129] = "linen";
			colors [130] = "olive";
			colors [131] = "wheat";
			colors [132] = "white";
			colors [133] = "aqua";
			colors [134] = "blue";
			colors [135] = "cyan";
			colors [136] = "gold";
			colors [137] = "gray";
			colors [138] = "lime";
			colors [139] = "navy";
			colors [140] = "peru";
			colors [141] = "pink";
			colors [142] = "plum";
			colors [143] = "snow";
			colors [144] = "teal";
			colors [145] = "grey";
			colors [146] = "red";
			colors [147] = "tan";
			
			pos = 0;
			// The loop body runs once; the loop exists so each colour form can break out as soon
			// as it matches. Forms are tried in this order: rgb-icc, names, hex, rgb,
			// system-color, then the black default.
			while ( true )
			{
				// rgb-icc is tested before the names and rgb because "rgb" is a prefix of it. Its
				// token runs to the next space or, when there is none, to the end of aux.
				pos = aux.IndexOf ( "rgb-icc" );
				if ( pos != -1)
				{
					int p = aux.IndexOf ( " ", pos + 1 );
					if ( p == -1 )
						p = aux.Length;
					res [2] = aux.Substring ( pos, p - pos );
					aux = aux.Remove ( pos, p - pos );
					break;
				}
				gasit = false;
				for ( i = 0; i < 148; i++)
				{
					pos = aux.IndexOf ( colors [i] );
					if ( pos != -1)
					{
						gasit = true;
						res [2] = colors [i];
						aux = aux.Replace ( colors [i], "" );
						break;
					}
				}
				if ( gasit)
					break;
				pos = aux.IndexOf ( "#" );
				// The trailing space lets the hex, rgb and system-color branches find a closing
				// space even when the colour ends the string. Example: "1px  #ff0000" becomes "1px
				// #ff0000 ", so the hex token is "#ff0000".
				aux += " ";
				if ( pos != -1)
				{
					int p = aux.IndexOf ( " ", pos + 1 );
					res [2] = aux.Substring ( pos, p - pos );
					aux = aux.Remove ( pos, p - pos );
					break;
				}
				pos = aux.IndexOf ( "rgb" );
				if ( pos != -1)
				{
					// An rgb colour takes everything up to and including the first ")" after it,
					// so spaces inside the parentheses stay in the token; without ")" it stops at
					// the next space.
					int p = aux.IndexOf ( ")", pos );
					p = p != -1 ? p + 1 : aux.IndexOf ( " ", pos + 1 );
					res [2] = aux.Substring ( pos, p - pos );
					aux = aux.Remove ( pos, p - pos );
					break;
				}
				pos = aux.IndexOf ( "system-color" );
				if ( pos != -1)
				{
					int p = aux.IndexOf ( " ", pos + 1 );
					res [2] = aux.Substring ( pos, p - pos );
					aux = aux.Remove ( pos, p - pos );
					break;
				}
				res [2] = "black";
				break;
			}
			
			//width
			string [] widths = new string [3];
			widths [0] = "thin";
			widths [1] = "medium";
			widths [2] = "thick";
			pos = 0;
			gasit = false;
			// Width keywords are searched only after the colour has been cut out, so a name such
			// as "mediumblue" cannot be read as the width "medium".
			for ( i = 0; i < 3; i++)
			{
				pos = aux.IndexOf (widths [i]);
				if ( pos != -1)
				{
					gasit = true;
					res [0] = widths [i];
					aux = aux.Replace ( widths [i], "" );
					break;
				}
			}
			// Whatever remains after the style and colour are removed goes to LengthAttribute, and
			// its string form becomes the width. Example: "1px solid red" leaves "1px" followed by
			// spaces.
			if ( !gasit)
			{
				Dalronia.Xml.LengthAttribute at = new Dalronia.Xml.LengthAttribute ( null, aux );
				res [0]  = at.ToString ();
			}
		}
		
		/// <summary>
		/// Takes only this side's width and colour from the split; the style slot is not read.
		/// ParseLeftBorder does the same for the left side.
		/// </summary>
		private void ParseRightBorder ( string value )
		{
			string [] res = new string [3];
			SplitBorder ( value, res );
			RightWidth = new BorderWidth ( null, res [0] );
			RightColor = new Dalronia.Css.BorderColor ( null, res [2] );
		}
		
		private void ParseLeftBorder ( string value )
		{
			string [] res = new string [3];
			SplitBorder ( value, res );
			LeftWidth = new BorderWidth ( null, res [0] );
			LeftColor = new Dalronia.Css.BorderColor ( null, res [2] );
		}
		
		/// <summary>
		/// Sends the split width and colour through the multi-token parsers, so a single width or
		/// colour lands on both sides.
		/// </summary>
		private void ParseBorder ( string value )
		{
			string [] res = new string [3];
			SplitBorder ( value, res );
			ParseWidths ( res [0] );
			ParseColors ( res [2] );
		}
	}



}
