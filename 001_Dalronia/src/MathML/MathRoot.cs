/*
 * Parses a MathML document root and holds state its elements share. The stream constructor builds
 * a MathStyle from an optional host element, then parses the math element. ParseRoot leaves
 * exactly one item in contents, wrapping zero or several children in a RowElement. It also owns
 * the operator dictionary, per-font counts of operator characters, and a static attribute lookup
 * that can inherit from parent elements.
 */
namespace Dalronia.MathML
{
	using System;
	using System.IO;
	using System.Xml;
	using System.Collections;
	using Dalronia;
	using Dalronia.Xml;

	internal class MathRoot : ParseContext
	{
		protected DisplayAttribute display;
		protected ArrayList contents;
		private OperatorDictionary dictionary = new OperatorDictionary();
		private MathStyle style;
		/// <summary>
		/// Maps a font to a Hashtable from character code to how many times CountOperator saw it.
		/// </summary>
		private Hashtable operatorCounts = new Hashtable();

		public MathRoot(MathReader reader, object config, ConversionDocument document) : base(reader, config, document)
		{
		}

		public MathRoot(Source source, object config, ConversionDocument document) : this(source.OpenStream(document), config, document, source.Element as IXmlElement)
		{
		}

		public MathRoot(string fileName, object config, ConversionDocument document) : base(fileName, config, document)
		{
		}

		public MathRoot(Stream stream, object config, ConversionDocument document, IXmlElement element) : base(config, document)
		{
			if (stream.CanSeek)
			{
				this.inputStream = stream;
			}
			try
			{
				stream.Position = 0;
				MathReader reader = new MathReader(stream);
				this.xmlReader = reader;
				// Style is built before parsing because child elements read and change owner.Style
				// while they are created.
				this.InitializeStyle(element);
				this.ParseRoot(reader);
				this.inputStream = null;
			}
			catch (XmlException e)
			{
				// Malformed XML is reported as an Error in the document's warnings instead of
				// escaping; any other exception is rethrown after inputStream is cleared.
				this.inputStream = null;
				this.Document.Warnings.Add(new Error("Parsing failed: incorrect XML file " + e.Message, "Dalronia.Xml", ErrorLocation.Create(this)));
			}
			catch (Exception exc)
			{
				this.inputStream = null;
				throw exc;
			}
		}

		public MathNode Model
		{
			get
			{
				return this.Root as MathNode;
			}
		}

		protected override void ParseRoot(XmlReader reader)
		{
			reader.MoveToContent();
			// Skips leading non-element nodes so the reader sits on the first element. A root not
			// named math only warns, and parsing goes on.
			if (XmlNodeType.Element != reader.NodeType) // search first element
			{
				while (reader.Read()) 
				{
					if (XmlNodeType.Element == reader.NodeType)
						break;
				}
			}
			MathReader r = reader as MathReader;
			if (!r.LocalName.Equals("math")) 
			{
				this.Document.Warnings.Add(new n0001.Error("Invalid root element",  null));
			}
			// display wins over mode. Without display, mode's value (empty if mode is also absent)
			// builds the attribute. With no attributes at all, display stays null until the
			// Display getter makes a default.
			string modeAttValue = "";
			if (r.HasAttributes)
			{
				while (r.MoveToNextAttribute())
				{
					switch (r.Name)
					{
						case "display": 
							this.display = new DisplayAttribute(this, r.Value);
							break;
						case "mode": 
							modeAttValue = r.Value;
							break;
					}
				}
				if (this.display == null)
				{
					this.display = new DisplayAttribute(this, modeAttValue);
				}
			}
			while (r.Read() && (r.NodeType != XmlNodeType.EndElement || !r.LocalName.Equals("math")))
			{
				if (r.NodeType == XmlNodeType.Whitespace)
				{
					continue;
				}
				MathElement el = MathElement.CreateElement(r, this);
				if (el != null)
				{
					this.contents.Add(el);
				}
			}
			// E.g. three children become one RowElement holding all three, and no children yield
			// one empty row.
			if (this.contents.Count != 1)
			{
				RowElement row = new RowElement(this);
				row.Contents  = this.contents;
				this.contents = new ArrayList();
				this.contents.Add(row);
			}
		}

		protected override void InitializeState()
		{
			this.contents = new ArrayList();
		}

		public DisplayAttribute Display
		{
			get
			{
				if (this.display == null)
					this.display = new DisplayAttribute(this);
				return this.display;
			}
			set
			{
				this.display = value;
			}
		}

		public ArrayList Contents
		{
			get
			{
				return this.contents;
			}
		}

		/// <summary>
		/// A sub-key reads the parent key's composite on this element only; any other key reads the
		/// element's own attributes. A miss with inherit set repeats the lookup on the parent. A
		/// found value with Type 0 is replaced by the parent's lookup. Returns defaultValue when
		/// nothing is found.
		/// </summary>
		public static AttributeValue Get(IXmlElement element, AttributeKey key, bool inherit, AttributeValue defaultValue)
		{
			AttributeValue value = null;
			if (key.SubKey != null) 
			{
				CompositeAttribute s = Get(element, key.ParentKey, false, null) as CompositeAttribute;
				if (s != null) 
				{
					value = s[key.SubKey];
				}
			}
			else if (element.Attributes != null) 
			{
				value = element.Attributes[key];
			}
			if (value == null)
			{
				if (inherit && element.Parent != null)
				{
					value = Get(element.Parent, key, true, defaultValue);
				}
			}
			if (value != null && value.Type == 0) 
			{
				value = Get(element.Parent, key, inherit, defaultValue);
			}
			if (value == null) 
			{
				return defaultValue;
			}
			return value;
		}

		/// <summary>
		/// The first sighting of a character for a font stores 1, and later ones add 1. Keys are
		/// the character's int code.
		/// </summary>
		public void CountOperator(char character, FontDescriptor font)
		{
			Hashtable h = operatorCounts[font] as Hashtable;
			if (h == null)
			{
				h = new Hashtable();
				operatorCounts[font] = h;
			}
			if (h.ContainsKey((int)character))
			{
				h[(int)character] = (int)h[(int)character] + 1;
			}
			else
			{
				h.Add((int)character, 1);
			}
		}

		/// <summary>
		/// With no host element the style keeps MathStyle's defaults. Otherwise font size is
		/// applied only when it is a number, and font and color come from Get with inheritance and
		/// fixed fallbacks.
		/// </summary>
		private void InitializeStyle(IXmlElement element)
		{
			style = new MathStyle(this);
			if (element != null)
			{
				LengthAttribute fs = (LengthAttribute)element.Attributes[element.Attributes.Keys["font-size"]];
				double x = fs.GetValue();
				if (!double.IsNaN(x))
				{
					this.style.Layout = new LayoutInfo(this, fs.GetValue(), true);
				}
				this.style.FontStyle = new FontStyleAttribute(this, Get(element, element.Attributes.Keys["font-style"], true, new XmlEnum(16)));
				this.style.FontWeight = new FontWeightAttribute(this, Get(element, element.Attributes.Keys["font-weight"], true, new XmlEnum(16)));
				this.style.FontFamily = new FontFamilyAttribute(this, Get(element, element.Attributes.Keys["font-family"], true, new XmlEnum(16)) as FontFamilyValue);
				this.style.Brush = new ColorAttribute(this, Get(element, element.Attributes.Keys["color"], true, new ColorValue(0, 0, 0)));
			}
		}

		public Hashtable GetOperatorCounts(FontDescriptor font)
		{
			return operatorCounts[font] as Hashtable;
		}

		public MathStyle Style
		{
			get
			{
				return this.style;
			}
		}

		public OperatorDictionary Dictionary
		{
			get
			{
				return this.dictionary;
			}
		}

		public MathReader XmlReader
		{
			get
			{
				return this.xmlReader as MathReader;
			}
		}
	}
}
