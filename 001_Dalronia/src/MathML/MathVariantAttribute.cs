/*
 * Turns the mathvariant attribute text into one of the integer variant codes in xmlValue, from
 * Normal 0 through Monospace 13. Empty text and unrecognised words both store Unknown (-1) and set
 * IsDefault; only unrecognised words also add a document warning. IsPlain and IsSpaced are
 * separate flags that Parse never touches; only callers assign them.
 */
using Dalronia.Xml;

namespace Dalronia.MathML
{
	internal class MathVariantAttribute : XmlEnumAttribute
	{
		//attributes
		public const int Unknown = -1;
		public const int Normal = 0;
		public const int Bold = 1;
		public const int Italic = 2;
		public const int BoldItalic = 3;
		public const int DoubleStruck = 4;
		public const int BoldFraktur = 5;
		public const int Script = 6;
		public const int BoldScript = 7;
		public const int Fraktur = 8;
		public const int SansSerif = 9;
		public const int BoldSansSerif = 10;
		public const int SansSerifItalic = 11;
		public const int SansSerifBoldItalic = 12;
		public const int Monospace = 13;

		/// <summary>
		/// True when no recognised variant was parsed, whether the text was empty or unknown.
		/// </summary>
		private bool isDefault = false;
		private bool isPlain = false;
		private bool isSpaced = false;

		/// <summary>
		/// Constructor
		/// </summary>
		public MathVariantAttribute(MathRoot context) : base(context) {}

		/// <summary>
		/// Constructor
		/// </summary>
		public MathVariantAttribute(MathRoot context, string InitialValue) : base(context, InitialValue) {}
		public MathVariantAttribute(MathRoot context, string InitialValue, string DefaultValue) : base(context, InitialValue, DefaultValue) {}

		/// <summary>
		/// Parses Integer (MathML variant) attribute value
		/// </summary>
		protected override void Parse(string DefaultValue)
		{
			if(DefaultValue == null || DefaultValue.Length == 0)
			{
				ResetToDefault();
				return;
			}
				
			isDefault = false;
			// Matching is exact and case-sensitive, so "Bold" is not recognised and becomes
			// Unknown with a warning.
			switch(DefaultValue)
			{
				case "normal": 
					xmlValue = Normal;
					break;
				case  "bold":
					xmlValue = Bold;
					break;
				case  "italic":
					xmlValue = Italic;
					break;
				case  "bold-italic":
					xmlValue = BoldItalic;
					break;
				case  "double-struck":
					xmlValue = DoubleStruck;
					break;
				case  "bold-fraktur":
					xmlValue = BoldFraktur;
					break;
				case  "script":
					xmlValue = Script;
					break;
				case  "bold-script":
					xmlValue = BoldScript;
					break;
				case  "fraktur":
					xmlValue = Fraktur;
					break;
				case  "sans-serif":
					xmlValue = SansSerif;
					break;
				case  "bold-sans-serif":
					xmlValue = BoldSansSerif;
					break;
				case  "sans-serif-italic":
					xmlValue = SansSerifItalic;
					break;
				case  "sans-serif-bold-italic":
					xmlValue = SansSerifBoldItalic;
					break;
				case  "monospace":
					xmlValue = Monospace;
					break;
				default:
					// Unknown (-1) is kept apart from Normal (0), so code that compares against
					// Normal does not match an unrecognised value.
					isDefault = true;
					xmlValue = Unknown;
					context.Document.Warnings.Add(
						new Dalronia.Common.Warning("Unknown mathvariant value", "Dalronia.Xml", 
						ErrorLocation.Create(context, DefaultValue)
						));
					break;
			}
		}

		public bool IsDefault
		{
			get{ return isDefault;}
		}

		/// <summary>
		/// Gets or sets whether the variant is plain.
		/// </summary>
		public bool IsPlain
		{
			// Holds whatever a caller last assigned, false by default.
			get
			{
				return isPlain;
			}
			set
			{
				isPlain = value;
			}
		}

		/// <summary>
		/// Gets or sets whether the variant is spaced.
		/// </summary>
		public bool IsSpaced
		{
			get
			{
				return isSpaced;
			}
			set
			{
				isSpaced = value;
			}
		}

		protected override void ResetToDefault()
		{
			isDefault = true;
			xmlValue = Unknown;
		}
	}
}
