/*
 * Parses the cursor property. A fixed keyword becomes its integer code in n28BF; any other text is
 * read as a comma-separated list of URL values, kept in urls with the code UrlList (0). Parse
 * fills n28BF and urls, and the HasUrls, UrlCount, GetUrlEnumerator and GetUrl accessors read the
 * list. ToString prints either the keyword or each URL on its own line. SetDefaults selects Auto
 * and sets urls to null.
 */
using System;
using System.Collections;
using Dalronia.Xml;
using Dalronia.SVG;

namespace Dalronia.SVG
{
	/// <summary>
	/// Means that attribute or property can have one of 
	/// next values: list of urls, auto, crosshair, default,
	/// pointer, move, e-resize,
	/// ne-resize, nw-resize, n-resize, se-resize, sw-resize,
	///  s-resize, w-resize, text, wait, help
	/// </summary>
	internal class CursorAttribute : XmlEnumAttribute
	{
		#region values
		/// <summary>
		/// The codes run from 0 to 16, and ToString switches on these same constants, so a new
		/// keyword needs a case in both Parse and ToString.
		/// </summary>
		public const int UrlList = 0;		// list of urls
		public const int Auto = 1;			// auto
		public const int Crosshair = 2;		// crosshair
		public const int Default = 3;			// default
		public const int Pointer = 4;		// pointer
		public const int Move = 5;		// move
		public const int EResize = 6;		// e-resize
		public const int NeResize = 7;		// ne-resize
		public const int NwResize = 8;		// nw-resize
		public const int NResize = 9;		// n-resize
		public const int SeResize = 10;		// se-resize
		public const int SwResize = 11;		// sw-resize
		public const int SResize = 12;		// s-resize
		public const int WResize = 13;		// w-resize
		public const int Text = 14;		// text
		public const int Wait = 15;		// wait
		public const int Help = 16;		// help
		#endregion

		/// <summary>
		/// Property value storing array (contains url attributes)
		/// </summary>
		private ArrayList urls;
		
		#region constructors
        
		public CursorAttribute(ParseContext context) : base(context)
        {
		}
        
		public CursorAttribute(ParseContext context, string text) : base(context, text)
        {
		}

		#endregion

		#region protected methods

		protected override void Parse(string text)
        {
			if (text == null) { SetDefaults();return; }
			
			// Matching is exact and case-sensitive with no trimming, so " auto" or "Auto" is not a
			// keyword and falls into the URL list branch.
			switch (text)
			{
				case "auto"	: 
					n28BF = Auto; 
					return;
				case "crosshair" : 
					n28BF = Crosshair ; 
					return;
				case "default" : 
					n28BF = Default; 
					return; 
				case "pointer" : 
					n28BF = Pointer; 
					return;
				case "move" : 
					n28BF = Move; 
					return; 
				case "e-resize" : 
					n28BF = EResize; 
					return;
				case "ne-resize" : 
					n28BF = NeResize; 
					return; 
				case "nw-resize" : 
					n28BF = NwResize; 
					return;
				case "n-resize" : 
					n28BF = NResize; 
					return; 
				case "se-resize" : 
					n28BF = SeResize; 
					return;
				case "sw-resize" : 
					n28BF = SwResize; 
					return; 
				case "s-resize" : 
					n28BF = SResize; 
					return;
				case "w-resize" : 
					n28BF = WResize; 
					return; 
				case "text" : 
					n28BF = Text; 
					return;
				case "wait" : 
					n28BF = Wait; 
					return; 
				case "help" : 
					n28BF = Help; 
					return;
				default: 
					n28BF = 0;
					text = text.Trim();
					// The added trailing comma makes the last URL end at a comma like the others,
					// so every IndexOf in the loop finds one and the loop ends once text is empty.
					text+=",";
					urls = new ArrayList();
					break;					
			}
			int index;
			while (text.Length > 0)
			{
				index = text.IndexOf(",");
				// Only the whole string is trimmed, so each piece keeps its spaces: "a.cur, b.cur"
				// gives "a.cur" and " b.cur". An empty piece, as from "a,,b" or from an empty
				// text, is passed on as "".
				string s = text.Substring(0, index++);
				text = text.Remove(0, index);
				urls.Add(new n2A4AAttribute(n274A, s));
			}
		}

		public bool HasUrls()
		{
			// urls is null after SetDefaults, and a keyword parse never sets it, so check HasUrls
			// before calling UrlCount, GetUrlEnumerator or GetUrl, which dereference it.
			return ( urls != null && (0 != UrlCount()) );
		}

		public System.Collections.IEnumerator GetUrlEnumerator()
        {
			return urls.GetEnumerator();
		}

		public int UrlCount()
		{
			return urls.Count;
		}
		
		public n2A4AAttribute GetUrl(int position)
		{
			return (n2A4AAttribute)urls[position];
		}

		/// <summary>
		/// Method initializes inner variables of class with the default values
		/// </summary>
		protected override void SetDefaults()
        {
			n28BF = Auto;
			urls = null;
		}
		
		#endregion
		#region public methods

		public override string ToString()
		{					
			string str = "";			
			str += "\n     cursor  : ";
			switch (Value)
			{
				case UrlList	: 	
					// The count is read once into i, and each URL goes on its own indented line
					// after the label.
					for (int i = UrlCount(), j = 0; j < i; j++)
					{
						str += "\n            " + GetUrl(j).ToString();
					} /*  for() */					
					break;
				case Auto	: 
					str += "auto"; 
					break;
				case Crosshair	: 
					str += "crosshair"; 
					break;
				case Default	: 
					str += "default"; break;
				case Pointer	: 
					str += "pointer"; break;
				case Move	: 
					str += "move"; break;
				case EResize	: 
					str += "e-resize"; break;
				case NeResize	: 
					str += "ne-resize"; break;
				case NwResize	: 
					str += "nw-resize"; break;
				case NResize	: 
					str += "n-resize"; break;
				case SeResize	: 
					str += "se-resize"; break;
				case SwResize	: 
					str += "sw-resize"; break;
				case SResize	: 
					str += "s-resize"; break;
				case WResize	: 
					str += "w-resize"; break;
				case Text	: 
					str += "text"; break;
				case Wait	: 
					str += "wait"; break;
				case Help	: 
					str += "help"; break;
			} /*  switch */
			return str;
		}
		#endregion

	} //class CursorAttribute
}
