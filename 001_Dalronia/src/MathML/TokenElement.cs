/*
 * Base for token elements such as mi and mn. It reads presentation attributes, with each math
 * attribute taking precedence over its older counterpart. It collects text content with whitespace
 * normalized and entity names recorded by character position. Subclasses call ReadContent from
 * ReadChildren and set tokenKind in InitializeFields.
 */
namespace Dalronia.MathML
{
	using System;
	using System.Text;
	using System.Xml;
	using System.Collections;
	using Dalronia;
	using Dalronia.Xml;

	internal abstract class TokenElement : MathElement
	{
		public const int Identifier = 1;
		public const int Number = 2;
		public const int Operator = 3;
		public const int Text2 = 4;
		public const int Space = 5;
		public const int Mark = 6;
		public const int Other = 7;

		/// <summary>
		/// These are the same four characters IsWhiteSpace tests; NormalizeSpace trims them from
		/// both ends.
		/// </summary>
		static char[] wss = new char[] { ' ', '\t', '\n', '\r' };

		protected int tokenKind;
		/// <summary>
		/// Maps an index in text to the entity name of the character at that index. It is created
		/// only when the first name is recorded.
		/// </summary>
		protected Hashtable entityPositions;
		protected string text = "";

		public TokenElement(MathRoot doc) : base(doc)
		{
		}

		public TokenElement(MathRoot doc, MathReader reader) : base(doc, reader)
		{
		}

		protected override void InitializeFields()
		{
			type = 2;
			base.InitializeFields();
		}

		protected override void ReadAttributes(MathReader reader)
		{
			if (!reader.HasAttributes)
				return;
			base.ReadAttributes(reader);
			reader.MoveToElement();
			// Older attributes are kept as strings and applied after the loop only when the
			// matching math attribute is absent. Attribute order therefore does not matter:
			// color="red" with mathcolor="blue" gives blue either way.
			bool mathVariantSetted = false;
			bool fontStyleSetted = false;
			bool fontWeightSetted = false;
			bool mathSizeSetted = false;
			string fontSizeAttrValue = "";
			bool colorSetted = false;
			string colorValue = "";
			bool backgroundSetted = false;
			string backgroundValue = "";
			while (reader.MoveToNextAttribute())
			{
				switch (reader.Name)
				{
					case "mathvariant":
						typeface = new MathVariantAttribute(owner, reader.Value);
						mathVariantSetted = true;
						break;
					case "mathsize":
						layout = new LayoutInfo(owner, reader.Value, owner.Style.Layout.Value);
						mathSizeSetted = true;
						break;
					case "mathcolor":
						brush = new ColorAttribute(owner, reader.Value);
						colorSetted = true;
						break;
					case "mathbackground":
						pen = new ColorAttribute(owner, reader.Value);
						backgroundSetted = true;
						break;
					case "fontsize":
						fontSizeAttrValue = reader.Value;
						break;
					case "fontweight":
						fontSizeInfo = new FontWeightAttribute(owner, reader.Value);
						fontWeightSetted = true;
						break;
					case "fontstyle":
						fontStyleInfo = new FontStyleAttribute(owner, reader.Value);
						fontStyleSetted = true;
						break;
					case "fontfamily":
						fontFamilyInfo = new FontFamilyAttribute(owner, reader.Value);
						break;
					case "color":
						colorValue = reader.Value;
						break;
					case "background":
						backgroundValue = reader.Value;
						break;
				}
			}
			// Without mathvariant, fontstyle sets Typeface.IsPlain and fontweight sets
			// Typeface.IsSpaced.
			if (!mathVariantSetted) 
			{
				if (fontStyleSetted) 
				{
					Typeface.IsPlain = true;
				}
				if (fontWeightSetted) 
				{
					Typeface.IsSpaced = true;
				}
			}
			if (!colorSetted && colorValue.Length > 0) 
			{
				brush = new ColorAttribute(owner, colorValue);
			}
			if (!backgroundSetted && backgroundValue.Length > 0) 
			{
				pen = new ColorAttribute(owner, backgroundValue);
			}
			if (!mathSizeSetted && fontSizeAttrValue.Length > 0)
			{
				layout = new LayoutInfo(owner, fontSizeAttrValue, owner.Style.Layout.Value, true);
			}
		}

		/// <summary>
		/// Appends character data until the end tag named name; whitespace-only nodes are skipped.
		/// </summary>
		protected void ReadContent(MathReader reader, string name)
		{
			reader.MoveToElement();
			if (!reader.IsEmptyElement) while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement || !reader.LocalName.Equals(name))) 
			{
				if (reader.NodeType == XmlNodeType.Whitespace) 
				{
					continue;
				}
				if (reader.NodeType == XmlNodeType.CDATA || reader.NodeType == XmlNodeType.Text)
				{
					string s = NormalizeSpace(reader.Value);
					int i = 0;
					// Each entity character in s moves the text up to and including it into text,
					// and records its name at its index when GetEntityName finds one. E.g. with
					// text empty and s = "aXb" where X is at index 1, text becomes "aX", index 1
					// gets X's name, then "b" is appended.
					while (s.Length > 0 && (i = s.IndexOfAny(reader.EntityChars)) != -1) 
					{
						text += s.Substring(0, i + 1);
						string replacement = reader.GetEntityName(s[i]);
						if (replacement != null)
						{
							if (entityPositions == null)
							{
								entityPositions = new Hashtable();
							}
							entityPositions[text.Length - 1] = replacement;
						}
						s = s.Remove(0, i + 1);
					}
					text += s;
				}
				// An entity that resolves to nothing adds a warning and no text. A one-character
				// result has its name recorded at text.Length, the index it is about to take.
				// Longer results are appended without a record.
				if (reader.NodeType == XmlNodeType.EntityReference) 
				{
					string s = reader.ResolveEntity();
					if (s.Length == 0)
					{
						Context.Document.Warnings.Add(new Warning("Unknown entity (" + reader.Name + ")", "Dalronia.MathML", CreateSource(this)));
					}
					else 
					{
						s = NormalizeSpace(s);
						if (s.Length == 1)
						{
							string replacement = reader.GetEntityName(reader.Name);
							if (replacement != null)
							{
								if (entityPositions == null)
								{
									entityPositions = new Hashtable();
								}
								entityPositions[text.Length] = replacement;
							}
						}
						text += s;
					}
				}
			}
		}

		public int TokenKind
		{
			get
			{
				return this.tokenKind;
			}
		}

		public Hashtable EntityPositions
		{
			get
			{
				return entityPositions;
			}
		}

		public string Text
		{
			get
			{
				return this.text;
			}
			set
			{
				this.text = value;
			}
		}

		/// <summary>
		/// Trims the four whitespace characters and collapses each inner run of them into one
		/// space. E.g. "  a\t\n b " trims to "a\t\n b", index 1 becomes a space, and the two
		/// characters after it are removed, giving "a b". Other Unicode whitespace is left alone.
		/// </summary>
		public static string NormalizeSpace(string original)
		{
			StringBuilder sb = new StringBuilder(original.Trim(wss));
			for (int i = 0; i < sb.Length; i++)
			{
				if (IsWhiteSpace(sb[i]))
				{
					int j = i;
					sb[i] = ' ';
					i++;
					while (i < sb.Length && IsWhiteSpace(sb[i]))
					{
						i++;
					}
					sb.Remove(j + 1, i - j - 1);
					i = j;
				}
			}
			return sb.ToString();
		}

		private static bool IsWhiteSpace(char c)
		{
			return c == ' ' || c == '\t' || c == '\n' || c == '\r';
		}
	}
}
