/*
 * Base for MathML element nodes. CreateElement picks a node class from the reader's local name.
 * Each node's constructor records its source position, copies style values from the parser's
 * Style, and then reads its attributes through the ReadPrefix and ReadSuffix hooks. The style
 * properties start with the context's values and can be replaced per node, and a null value
 * reverts to the context's value on the next read. CreateSource formats element or attribute
 * locations for messages.
 */
using System.Xml;


namespace Dalronia.MathML
{
	internal abstract class MathElement : Dalronia.Xml.XmlElement
	{
		/// <summary>
		/// Integer kind codes; the values skip 23 and 25.
		/// </summary>
		public const int Identifier = 1;
		public const int Operator = 2;
		public const int Number = 3;
		public const int Text2 = 4;
		public const int Space = 5;
		public const int StringLiteral = 6;
		public const int Row = 7;
		public const int Fraction = 8;
		public const int Root = 9;
		public const int SquareRoot = 10;
		public const int SubSuperscript = 11;
		public const int Subscript = 12;
		public const int Superscript = 13;
		public const int Style = 14;
		public const int Padded = 15;
		public const int Fenced = 16;
		public const int Phantom = 17;
		public const int UnderOver = 18;
		public const int Under = 19;
		public const int Over = 20;
		public const int MultiScripts = 21;
		public const int NoneElement = 22;
		public const int PreScripts = 24;
		public const int Table = 26;
		public const int TableRow = 27;

		/// <summary>
		/// Parser that CreateElement passes to every node it builds; its Style supplies the values
		/// copied into the caches, and its Log collects warnings.
		/// </summary>
		protected MathMlParser context;

		/// <summary>
		/// Holds the value read through the Variant property, taken from context.Style; each cache
		/// field below is filled once in BindFields and can be replaced through its property
		/// setter.
		/// </summary>
		protected ColorSpec fontStyleCache;

		protected MathSizeAttribute scriptLevelCache;

		protected MathColorAttribute sizeCache;

		protected MathColorAttribute scriptSizeCache;

		protected Xml.BooleanAttribute backgroundCache;

		protected Xml.IntegerAttribute colorCache;

		protected Xml.LengthAttribute spacingCache;

		protected Xml.LengthAttribute minSpacingCache;

		protected DirectionValue directionCache;

		protected FontStyleAttribute fontStyleValue;

		protected FamilySource fontFamilyValue;

		/// <summary>
		/// Leaves position and name unset. BindFields reads context.Style, so context must be
		/// assigned before the call.
		/// </summary>
		public MathElement(MathMlParser parser)
		{
			context = parser;
			BindFields();
		}

		/// <summary>
		/// Takes the element name only when parser is non-null. BindFields runs before
		/// ReadAttributes, so the caches already hold the context's style values while attributes
		/// are read.
		/// </summary>
		public MathElement(MathMlParser parser, Xml.MathEntityReader reader)
		{
			context = parser;
			position = Xml.LineInfo.Create(reader);
			if (parser != null)
			{
				elementName = reader.Name;
			}
			BindFields();
			ReadAttributes(reader);
		}

		public MathMlParser Context
		{
			get
			{
				return context;
			}
		}

		/// <summary>
		/// Runs ReadPrefix and then ReadSuffix; both are empty here, so subclasses do the actual
		/// attribute reading by overriding them.
		/// </summary>
		protected virtual void ReadAttributes(Xml.MathEntityReader reader)
		{
			ReadPrefix(reader);
			ReadSuffix(reader);
		}

		/// <summary>
		/// Any reader that is not a MathEntityReader is skipped without error, and no attributes
		/// are read from it.
		/// </summary>
		protected override void ReadContent(XmlReader reader)
		{
			Xml.MathEntityReader entityReader = reader as Xml.MathEntityReader;
			if (entityReader != null)
			{
				ReadAttributes(entityReader);
			}
		}

		protected virtual void ReadPrefix(Xml.MathEntityReader reader)
		{
		}

		protected virtual void ReadSuffix(Xml.MathEntityReader reader)
		{
		}

		/// <summary>
		/// Copies the current values of context.Style into the caches; this dereferences context,
		/// so context must be set first.
		/// </summary>
		protected override void BindFields()
		{
			fontStyleCache = context.Style.Variant;
			scriptLevelCache = context.Style.ScriptLevel;
			sizeCache = context.Style.Size;
			scriptSizeCache = context.Style.ScriptSize;
			backgroundCache = context.Style.Background;
			colorCache = context.Style.Color;
			spacingCache = context.Style.Spacing;
			minSpacingCache = context.Style.MinSpacing;
			fontFamilyValue = context.Style.FontFamily;
			directionCache = context.Style.Direction;
			fontStyleValue = context.Style.FontStyle;
		}

		/// <summary>
		/// Maps a local name to a new node that reads from the same reader; for example, "msqrt"
		/// gives a SquareRootElement. A nested "math" logs a warning and returns null, and any
		/// other unknown name returns null with no warning, so callers must check for null.
		/// </summary>
		public static MathElement CreateElement(Xml.MathEntityReader reader, MathMlParser parser)
		{
			switch (reader.LocalName)
			{
			case "mi":
				return new IdentifierElement(parser, reader);
			case "mo":
				return new OperatorElement(parser, reader);
			case "mn":
				return new NumberElement(parser, reader);
			case "mtext":
				return new TextElement(parser, reader);
			case "mspace":
				return new TextNode(parser, reader);
			case "ms":
				return new StringLiteralElement(parser, reader);
			case "mrow":
				return new InferredRow(parser, reader);
			case "mfrac":
				return new Fraction(parser, reader);
			case "mroot":
				return new RadicalNode(parser, reader);
			case "msqrt":
				return new SquareRootElement(parser, reader);
			case "msubsup":
				return new SubSupElement(parser, reader);
			case "msub":
				return new SubElement(parser, reader);
			case "msup":
				return new SupElement(parser, reader);
			case "mstyle":
				return new MStyleElement(parser, reader);
			case "mpadded":
				return new RowNode(parser, reader);
			case "mfenced":
				return new Fenced(parser, reader);
			case "mphantom":
				return new ContainerNode(parser, reader);
			case "munderover":
				return new UnderOverElement(parser, reader);
			case "munder":
				return new UnderElement(parser, reader);
			case "mover":
				return new OverElement(parser, reader);
			case "mmultiscripts":
				return new MultiScripts(parser, reader);
			case "none":
				return new None(parser, reader);
			case "mprescripts":
				return new PrescriptsElement(parser, reader);
			case "mtable":
				return new TableElement(parser, reader);
			case "mtr":
				return new TableRow(parser, reader);
			case "mlabeledtr":
				return new LabeledTableRow(parser, reader);
			case "mtd":
				return new TableCell(parser, reader);
			case "menclose":
				return new Menclose(parser, reader);
			case "maction":
				return new ActionBox(parser, reader);
			case "math":
				parser.Log.Warnings.Add(new Dalronia.Core.Warning("nested math element", "Dalronia.MathML"));
				return null;
			default:
				return null;
			}
		}

		/// <summary>
		/// Each style getter below refills a null cache from context.Style when it is read, so
		/// setting a property to null makes the next read return the context's value.
		/// </summary>
		public ColorSpec Variant
		{
			get
			{
				if (fontStyleCache == null)
				{
					fontStyleCache = context.Style.Variant;
				}
				return fontStyleCache;
			}
			set
			{
				fontStyleCache = value;
			}
		}

		public MathSizeAttribute ScriptLevel
		{
			get
			{
				if (scriptLevelCache == null)
				{
					scriptLevelCache = context.Style.ScriptLevel;
				}
				return scriptLevelCache;
			}
			set
			{
				scriptLevelCache = value;
			}
		}

		public MathColorAttribute Size
		{
			get
			{
				if (sizeCache == null)
				{
					sizeCache = context.Style.Size;
				}
				return sizeCache;
			}
			set
			{
				sizeCache = value;
			}
		}

		public MathColorAttribute ScriptSize
		{
			get
			{
				if (scriptSizeCache == null)
				{
					scriptSizeCache = context.Style.ScriptSize;
				}
				return scriptSizeCache;
			}
			set
			{
				scriptSizeCache = value;
			}
		}

		public Xml.BooleanAttribute Background
		{
			get
			{
				if (backgroundCache == null)
				{
					backgroundCache = context.Style.Background;
				}
				return backgroundCache;
			}
			set
			{
				backgroundCache = value;
			}
		}

		public Xml.IntegerAttribute Color
		{
			get
			{
				if (colorCache == null)
				{
					colorCache = context.Style.Color;
				}
				return colorCache;
			}
			set
			{
				colorCache = value;
			}
		}

		public Xml.LengthAttribute Spacing
		{
			get
			{
				if (spacingCache == null)
				{
					spacingCache = context.Style.Spacing;
				}
				return spacingCache;
			}
			set
			{
				spacingCache = value;
			}
		}

		public Xml.LengthAttribute MinSpacing
		{
			get
			{
				if (minSpacingCache == null)
				{
					minSpacingCache = context.Style.MinSpacing;
				}
				return minSpacingCache;
			}
			set
			{
				minSpacingCache = value;
			}
		}

		public DirectionValue Direction
		{
			get
			{
				if (directionCache == null)
				{
					directionCache = context.Style.Direction;
				}
				return directionCache;
			}
			set
			{
				directionCache = value;
			}
		}

		public FontStyleAttribute FontStyle
		{
			get
			{
				if (fontStyleValue == null)
				{
					fontStyleValue = context.Style.FontStyle;
				}
				return fontStyleValue;
			}
			set
			{
				fontStyleValue = value;
			}
		}

		public FamilySource FontFamily
		{
			get
			{
				if (fontFamilyValue == null)
				{
					fontFamilyValue = context.Style.FontFamily;
				}
				return fontFamilyValue;
			}
			set
			{
				fontFamilyValue = value;
			}
		}

		/// <summary>
		/// Returns false for every element.
		/// </summary>
		public bool IsEmpty()
		{
			return false;
		}

		public static object CreateSource(MathElement element)
		{
			return "in <fo:" + element.Name + "..> at line " + element.Position.LineNumber + " position " + element.Position.LinePosition;
		}

		public static object CreateSource(Xml.MathEntityReader reader, string attributeName)
		{
			return "attr " + reader.Name + " at line " + reader.LineNumber + " position " + reader.LinePosition + " (" + attributeName + ")";
		}
	}
}
