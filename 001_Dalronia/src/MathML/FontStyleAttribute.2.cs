/*
 * Holds a font style attribute as an integer in xmlValue. The value comes from attribute text,
 * from a FontDefaults.FontStyle value, or from a property value's Type code. Parse accepts only
 * "normal" and "italic"; empty text resets to the default, and other text falls back to 0 with a
 * warning on the document. The byte constants are the Type codes that both this class and
 * FontWeightAttribute match against. IsDefault tells callers whether the value came from
 * ResetToDefault rather than from a recognised keyword.
 */
using System;
using Dalronia.Drawing;
using Dalronia.Xml;

namespace Dalronia.MathML
{
	internal class FontStyleAttribute : XmlEnumAttribute
	{
		// Attributes  
		public const byte Normal = 1;
		public const byte SansSerif = 2;
		public const byte Cursive = 3;
		public const byte Fantasy = 4;
		public const byte Monospace = 5;
		public const byte XxSmall = 6;
		public const byte XSmall = 7;
		public const byte Small = 8;
		public const byte Medium = 9;
		public const byte Large = 10;
		public const byte XLarge = 11;
		public const byte XxLarge = 12;
		public const byte Larger = 13;
		public const byte Smaller = 14;
		public const byte Auto = 15;
		public const byte NormalKeyword = 16;
		public const byte Wider = 17;
		public const byte Narrower = 18;
		public const byte UltraCondensed = 19;
		public const byte ExtraCondensed = 20;
		public const byte Condensed = 21;
		public const byte SemiCondensed = 22;
		public const byte SemiExpanded = 23;
		public const byte Expanded = 24;
		public const byte ExtraExpanded = 25;
		public const byte UltraExpanded = 26;
		public const byte Italic = 27;
		public const byte Oblique = 28;
		public const byte Backslant = 29;
		public const byte SmallCaps = 30;
		public const byte Bold = 31;
		public const byte Bolder = 32;
		public const byte Lighter = 33;
		public const byte Inherit = 34;
		public const byte None = 35;



		/// <summary>
		/// Set only by ResetToDefault and cleared by a recognised keyword; an unknown keyword
		/// leaves it as it was.
		/// </summary>
		internal bool isDefault = false;


		public FontStyleAttribute(MathRoot TagHandler) : base(TagHandler) 
		{
		}
		public FontStyleAttribute(MathRoot TagHandler, string InitialValue) : base(TagHandler, InitialValue) 
		{
		}
		public FontStyleAttribute(MathRoot TagHandler, Dalronia.Drawing.FontDefaults.FontStyle InitialValue) : base(TagHandler) 
		{
			// The enum member is stored by its numeric value, so ToString can cast it back to the
			// same member.
			xmlValue = (int)InitialValue;
		}

		public FontStyleAttribute(MathRoot TagHandler, PropertyValueAttribute InitialValue) : base(TagHandler) 
		{
			if(InitialValue == null)
			{
				xmlValue = 0;
				return;
			}

			// Maps property codes to stored values: NormalKeyword gives 0, Italic 1, Oblique 2 and
			// Backslant 3, and any other code, such as Bold, gives 0.
			switch(InitialValue.Type)
			{
				case NormalKeyword:
					xmlValue = 0;
					break;
				case Italic:
					xmlValue = 1;
					break;
				case Backslant:
					xmlValue = 3;
					break;
				case Oblique:
					xmlValue = 2;
					break;
				default:
					xmlValue = 0;
					break;
			}
		}

		public FontStyleAttribute(ParseContext context, string InitialValue, string name) : base(context, InitialValue, name)
		{
		}

		public FontStyleAttribute(MathRoot context, string DefaultValue, bool ignoreDefault) : base(context, DefaultValue, ignoreDefault) {}

		/// <summary>
		/// Parses the Enum value
		/// </summary>
		protected override void Parse(string initialValue)
		{
			if(initialValue == null || initialValue.Length == 0)
			{
				ResetToDefault();
				return;
			}

			switch(initialValue)
			{
				case "normal": 
					xmlValue = 0;
					isDefault = false;
					break;
				case  "italic":
					xmlValue = 1;
					isDefault = false;
					break;
				default:
					xmlValue = 0;
					context.Document.Warnings.Add(
						new Dalronia.Common.Warning("Unknown fontstyle value", "Dalronia.Xml", 
						ErrorLocation.Create(context, initialValue)
						));
					break;
			}
		}

		public bool IsDefault
		{
			get{ return isDefault;}
		}


		protected override void ResetToDefault()
		{
			xmlValue = 0;
			isDefault = true;
		}

		public override string ToString()
		{
			string _s = "\n    fontStyle : ";
			// Gives the lowercased name of the FontDefaults.FontStyle member for xmlValue, after a
			// newline and an indented label.
			return _s + ((Dalronia.Drawing.FontDefaults.FontStyle)(xmlValue)).ToString().ToLower();
		}
	}
}
