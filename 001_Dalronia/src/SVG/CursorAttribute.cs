/*
 * Interprets a cursor value as one of sixteen keywords or, failing those, as a comma-separated
 * list of URLs. The keywords map to codes 1 to 16 in enumValue. Anything else sets Custom (0) and
 * fills the urls list with one UrlAttribute per comma-separated entry. The urls list exists only
 * after the custom branch runs, and InitDefaults both clears it back to null and restores Auto, so
 * HasUrls is the null-safe check before UrlCount, UrlAt or GetUrlEnumerator. ToString prints the
 * keyword or, for Custom, each URL on its own indented line.
 */
using System;
using Dalronia.Xml;

namespace Dalronia.SVG
{
	internal class CursorAttribute:XmlEnumAttribute
	{
		public const int Custom = 0;
		public const int Auto = 1;
		public const int Crosshair = 2;
		public const int Default = 3;
		public const int Pointer = 4;
		public const int Move = 5;
		public const int EResize = 6;
		public const int NeResize = 7;
		public const int NwResize = 8;
		public const int NResize = 9;
		public const int SeResize = 10;
		public const int SwResize = 11;
		public const int SResize = 12;
		public const int WResize = 13;
		public const int Text = 14;
		public const int Wait = 15;
		public const int Help = 16;
		
		/// <summary>
		/// Null until a value that is not a keyword is parsed.
		/// </summary>
		private System.Collections.ArrayList urls; // the list of cursor urls
		// Auto is default
		
		public CursorAttribute(XmlLoader context):base(context)
		{
		}
		
		public CursorAttribute(XmlLoader context, System.String value):base(context, value)
		{
		}
		
		/// <value>  initialize the animatedCursor
		/// </value>
		/// <parameter>  the String representation of the animated cursor
		/// </parameter>
		protected override void  Parse(System.String value)
		{
			// Null restores Auto with no URLs.
			if (value == null)
			{
				this.InitDefaults();
				return ;
			}
			
			System.String text;
			if ((text = value) != null)
			{
				// Keyword tests are exact and case-sensitive, so "Auto" would be treated as a URL
				// list.
				if (text == "auto")
				{
					this.enumValue = Auto;
					return ;
				}
				else if (text == "crosshair")
				{
					this.enumValue = Crosshair;
					return ;
				}
				else if (text == "default")
				{
					this.enumValue = Default;
					return ;
				}
				else if (text == "pointer")
				{
					this.enumValue = Pointer;
					return ;
				}
				else if (text == "move")
				{
					this.enumValue = Move;
					return ;
				}
				else if (text == "e-resize")
				{
					this.enumValue = EResize;
					return ;
				}
				else if (text == "ne-resize")
				{
					this.enumValue = NeResize;
					return ;
				}
				else if (text == "nw-resize")
				{
					this.enumValue = NwResize;
					return ;
				}
				else if (text == "n-resize")
				{
					this.enumValue = NResize;
					return ;
				}
				else if (text == "se-resize")
				{
					this.enumValue = SeResize;
					return ;
				}
				else if (text == "sw-resize")
				{
					this.enumValue = SwResize;
					return ;
				}
				else if (text == "s-resize")
				{
					this.enumValue = SResize;
					return ;
				}
				else if (text == "w-resize")
				{
					this.enumValue = WResize;
					return ;
				}
				else if (text == "text")
				{
					this.enumValue = Text;
					return ;
				}
				else if (text == "wait")
				{
					this.enumValue = Wait;
					return ;
				}
				else if (text == "help")
				{
					this.enumValue = Help;
					return ;
				}
				
				this.enumValue = Custom;
				value = value.Trim();
				// The appended comma means every entry, the last one included, ends at a comma, so
				// IndexOf inside the loop always finds one.
				value = value + ',';
				
				// A fresh list replaces any earlier one.
				urls = new System.Collections.ArrayList();
				// For "a,b" the text becomes "a,b,", which yields "a" and then "b" and leaves an
				// empty string that ends the loop. Entries are not trimmed, so a space after a
				// comma stays in the next entry.
				while (value.Length > 0)
				{
					int position = value.IndexOf(',');
					System.String url = (value.Substring(0, (position++) - (0)));
					value = value.Remove(0, (position) - (0));
					
					urls.Add(new Dalronia.Xml.UrlAttribute(context, url));
				}
				
				return ;
			}
		}
		
		/// <summary>
		/// Checks for null before counting, since urls stays null until a custom value is parsed.
		/// </summary>
		public bool HasUrls()
		{
			return (urls != null) && (0 != UrlCount());
		}
		public System.Collections.IEnumerator GetUrlEnumerator()
		{
			return urls.GetEnumerator();
		}
		public int UrlCount()
		{
			return urls.Count;
		}

		public Dalronia.Xml.UrlAttribute UrlAt(int position)
		{
			return (Dalronia.Xml.UrlAttribute) (urls[position]);
		}
		
		protected override void  InitDefaults()
		{
            enumValue = Auto;
			urls = null;
		}

		public override System.String ToString()
		{
			System.String ret = "";
			
			ret += "\n     cursor  : ";
			switch (Value)
			{
				case Custom: 
					// Each URL is appended through its own ToString.
					for (int i = 0, size = UrlCount(); i < size; i++)
					{
						ret += "\n            " + UrlAt(i);
					}
					
					break;
				
				case Auto: 
					ret += "auto";
					break;
				
				case Crosshair: 
					ret += "crosshair";
					break;
				
				case Default: 
					ret += "default";
					break;
				
				case Pointer: 
					ret += "pointer";
					break;
				
				case Move: 
					ret += "move";
					break;
				
				case EResize: 
					ret += "e-resize";
					break;
				
				case NeResize: 
					ret += "ne-resize";
					break;
				
				case NwResize: 
					ret += "nw-resize";
					break;
				
				case NResize: 
					ret += "n-resize";
					break;
				
				case SeResize: 
					ret += "se-resize";
					break;
				
				case SwResize: 
					ret += "sw-resize";
					break;
				
				case SResize: 
					ret += "s-resize";
					break;
				
				case WResize: 
					ret += "w-resize";
					break;
				
				case Text: 
					ret += "text";
					break;
				
				case Wait: 
					ret += "wait";
					break;
				
				case Help: 
					ret += "help";
					
					break;
				}
			
			return ret;
		}
	}
}
