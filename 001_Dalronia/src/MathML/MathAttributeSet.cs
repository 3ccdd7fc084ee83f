/*
 * Holds the MathML attribute values that layout code reads, one property per attribute, each
 * backed by a protected field that subclasses can also reach. Every getter builds its value on
 * first read and caches it, so later reads return the same instance; the value is bound to the
 * parser given to the constructor and usually seeded with a default string. Setters swap in
 * another instance, and assigning null makes the next read build a fresh default. The parser is
 * the only shared state. One default, Background, also depends on the parser's display style at
 * the moment of its first read.
 */
using System.Drawing;

using Dalronia.Collections;
using Dalronia.Drawing;
using Dalronia.Core;
using Dalronia.Xml;

namespace Dalronia.MathML
{
	using MeasureAttribute = Dalronia.Xml.LengthAttribute;
	using SymbolAttribute = Dalronia.Xml.StringAttribute;
	/// <summary>
	/// MeasureAttribute and SymbolAttribute are the aliases declared above for the Xml
	/// LengthAttribute and StringAttribute types, so those are the types the matching properties
	/// hold.
	/// </summary>
	internal class MathAttributeSet
	{
		/// <summary>
		/// Every attribute object this class creates receives this context. It is set once and
		/// never replaced, so all defaults share it.
		/// </summary>
		private MathMlParser parser;
		protected ColorSpec styleSheet;
		protected MathSizeAttribute fontSize;
		protected MathColorAttribute foregroundColor;
		protected MathColorAttribute backgroundColor;
		protected DirectionValue scriptLevel;
		protected FontStyleAttribute fontStyle;
		protected FamilySource fontFamily;
		protected Dalronia.Xml.BooleanAttribute displayStyle;
		protected Dalronia.Xml.IntegerAttribute opacity;
		protected MeasureAttribute axisHeight;
		protected MeasureAttribute lineThickness;
		protected SymbolAttribute open;
		protected SymbolAttribute close;
		protected SymbolAttribute comma;
		protected MeasureAttribute spaceVeryThin;
		protected MeasureAttribute spaceThin;
		protected MeasureAttribute spaceSixth;
		protected MeasureAttribute spaceTwoNinths;
		protected MeasureAttribute spaceFiveEighteenths;
		protected MeasureAttribute spaceThird;
		protected MeasureAttribute spaceSevenEighteenths;
		protected LineThicknessValue scale;
		protected AlignmentValue leadingSpace;
		protected AlignmentValue trailingSpace;
		protected Dalronia.Xml.BooleanAttribute stretchy;
		protected MathLengthAttribute widthAttribute;
		protected MathLengthAttribute leftSpaceAttribute;
		protected MathLengthAttribute heightAttribute;
		protected MathLengthAttribute depthAttribute;
		protected Length2 width;
		protected Length2 height;
		protected Length2 offset;
		protected VariantAttribute mathVariantStyle;
		protected RowAlignAttribute columnAlignment;
		protected ColumnAlignList direction;
		protected SpaceSeparatedAttribute notation;
		protected LengthListAttribute alignment;
		protected LengthList fence;
		protected TokenList separatorSymbol;
		protected TokenList closingSymbol;
		protected FrameStyleValue lineBreaking;
		protected FrameSpacingValue operatorForm;
		protected Dalronia.Xml.BooleanAttribute id;
		protected Dalronia.Xml.BooleanAttribute alias;
		protected AccentAttribute accent;
		protected Length2 minsize;
		protected SizeAttribute maxsize;
		protected SizeAttribute stretch;
		protected SymbolAttribute quoteOpen;
		protected SymbolAttribute quoteClose;
		protected MeasureAttribute margin;
		protected MeasureAttribute padding;
		protected NotationValue table;

		/// <summary>
		/// Nothing is built here. Each attribute object appears only when its property is first
		/// read, so an attribute that is never read stays a null field.
		/// </summary>
		public MathAttributeSet(MathMlParser context)
		{
			parser = context;
		}

		/// <summary>
		/// Variant is typed ColorSpec and stored in styleSheet, and its default comes solely from
		/// ColorSpec's constructor.
		/// </summary>
		public ColorSpec Variant
		{
			get
			{
				// Every property below follows the same pattern: test the field, create on null,
				// cache, return.
				if (styleSheet == null)
				{
					styleSheet = new ColorSpec(parser);
				}
				return styleSheet;
			}
			set
			{
				styleSheet = value;
			}
		}

		public MathSizeAttribute ScriptLevel
		{
			get
			{
				if (fontSize == null)
				{
					// Seeded with "10pt", and the third argument, true, is passed to
					// MathSizeAttribute unchanged.
					fontSize = new MathSizeAttribute(parser, "10pt", true);
				}
				return fontSize;
			}
			set
			{
				fontSize = value;
			}
		}

		public MathColorAttribute Size
		{
			get
			{
				if (foregroundColor == null)
				{
					foregroundColor = new MathColorAttribute(parser, "black");
				}
				return foregroundColor;
			}
			set
			{
				foregroundColor = value;
			}
		}

		public MathColorAttribute ScriptSize
		{
			get
			{
				if (backgroundColor == null)
				{
					// Unlike Size, which is seeded with "black", no default string is given here,
					// so the starting value comes from MathColorAttribute's own constructor.
					backgroundColor = new MathColorAttribute(parser);
				}
				return backgroundColor;
			}
			set
			{
				backgroundColor = value;
			}
		}

		public DirectionValue Direction
		{
			get
			{
				if (scriptLevel == null)
				{
					scriptLevel = new DirectionValue(parser);
				}
				return scriptLevel;
			}
			set
			{
				scriptLevel = value;
			}
		}

		public FontStyleAttribute FontStyle
		{
			get
			{
				if (fontStyle == null)
				{
					// FontStyle and FontFamily get only the parser, so their starting values come
					// from their own types.
					fontStyle = new FontStyleAttribute(parser);
				}
				return fontStyle;
			}
			set
			{
				fontStyle = value;
			}
		}

		public FamilySource FontFamily
		{
			get
			{
				if (fontFamily == null)
				{
					fontFamily = new FamilySource(parser);
				}
				return fontFamily;
			}
			set
			{
				fontFamily = value;
			}
		}

		public Dalronia.Xml.BooleanAttribute Background
		{
			get
			{
				if (displayStyle == null)
				{
					// The default is fixed at first read: a DisplayStyle value of 0 gives "false"
					// and any other value gives "true". Later changes to the parser's display
					// style do not affect an instance that is already cached.
					if (parser.DisplayStyle.Value == 0)
					{
						displayStyle = new Dalronia.Xml.BooleanAttribute(parser, "false");
					}
					else
					{
						displayStyle = new Dalronia.Xml.BooleanAttribute(parser, "true");
					}
				}
				return displayStyle;
			}
			set
			{
				displayStyle = value;
			}
		}

		public Dalronia.Xml.IntegerAttribute Color
		{
			get
			{
				if (opacity == null)
				{
					// Default scriptlevel is "0" unless a value is assigned.
					opacity = new Dalronia.Xml.IntegerAttribute(parser, "0");
				}
				return opacity;
			}
			set
			{
				opacity = value;
			}
		}

		public MeasureAttribute Spacing
		{
			get
			{
				if (axisHeight == null)
				{
					// The default is the bare number "0.71" with no unit suffix, unlike the "3pt"
					// default of MinSpacing.
					axisHeight = new MeasureAttribute(parser, "0.71");
				}
				return axisHeight;
			}
			set
			{
				axisHeight = value;
			}
		}

		public MeasureAttribute MinSpacing
		{
			get
			{
				if (lineThickness == null)
				{
					lineThickness = new MeasureAttribute(parser, "3pt");
				}
				return lineThickness;
			}
			set
			{
				lineThickness = value;
			}
		}
		
		public SymbolAttribute Open
		{
			get
			{
				if (open == null)
				{
					// Open, Close and Separators default to the single characters (, ) and ,
					// respectively.
					open = new SymbolAttribute(parser, "(");
				}
				return open;
			}
			set
			{
				open = value;
			}
		}
		
		public SymbolAttribute Close
		{
			get
			{
				if (close == null)
				{
					close = new SymbolAttribute(parser, ")");
				}
				return close;
			}
			set
			{
				close = value;
			}
		}

		public SymbolAttribute Separators
		{
			get
			{
				if (comma == null)
				{
					comma = new SymbolAttribute(parser, ",");
				}
				return comma;
			}
			set
			{
				comma = value;
			}
		}

		/// <summary>
		/// The seven space defaults from here to VeryVeryThickMathSpace rise in steps of 1/18 em.
		/// For example, 0.0555556em is 1/18, 0.111111em is 2/18 and 0.388889em is 7/18.
		/// </summary>
		public MeasureAttribute VeryVeryThinMathSpace
		{
			get
			{
				if (spaceVeryThin == null)
				{
					spaceVeryThin = new MeasureAttribute(parser, "0.0555556em");
				}
				return spaceVeryThin;
			}
			set
			{
				spaceVeryThin = value;
			}
		}

		public MeasureAttribute VeryThinMathSpace
		{
			get
			{
				if (spaceThin == null)
				{
					spaceThin = new MeasureAttribute(parser, "0.111111em");
				}
				return spaceThin;
			}
			set
			{
				spaceThin = value;
			}
		}

		public MeasureAttribute ThinMathSpace
		{
			get
			{
				if (spaceSixth == null)
				{
					spaceSixth = new MeasureAttribute(parser, "0.166667em");
				}
				return spaceSixth;
			}
			set
			{
				spaceSixth = value;
			}
		}

		public MeasureAttribute MediumMathSpace
		{
			get
			{
				if (spaceTwoNinths == null)
				{
					spaceTwoNinths = new MeasureAttribute(parser, "0.222222em");
				}
				return spaceTwoNinths;
			}
			set
			{
				spaceTwoNinths = value;
			}
		}

		public MeasureAttribute ThickMathSpace
		{
			get
			{
				if (spaceFiveEighteenths == null)
				{
					spaceFiveEighteenths = new MeasureAttribute(parser, "0.277778em");
				}
				return spaceFiveEighteenths;
			}
			set
			{
				spaceFiveEighteenths = value;
			}
		}

		public MeasureAttribute VeryThickMathSpace
		{
			get
			{
				if (spaceThird == null)
				{
					spaceThird = new MeasureAttribute(parser, "0.333333em");
				}
				return spaceThird;
			}
			set
			{
				spaceThird = value;
			}
		}

		public MeasureAttribute VeryVeryThickMathSpace
		{
			get
			{
				if (spaceSevenEighteenths == null)
				{
					spaceSevenEighteenths = new MeasureAttribute(parser, "0.388889em");
				}
				return spaceSevenEighteenths;
			}
			set
			{
				spaceSevenEighteenths = value;
			}
		}

		public LineThicknessValue LineThickness
		{
			get
			{
				if (scale == null)
				{
					// The default thickness is the unitless string "1", handed to
					// LineThicknessValue.
					scale = new LineThicknessValue(parser, "1");
				}
				return scale;
			}
			set
			{
				scale = value;
			}
		}

		public AlignmentValue NumAlign
		{
			get
			{
				// NumAlign and DenomAlign each get their own AlignmentValue, so changing one
				// leaves the other untouched.
				if (leadingSpace == null)
				{
					leadingSpace = new AlignmentValue(parser);
				}
				return leadingSpace;
			}
			set
			{
				leadingSpace = value;
			}
		}

		public AlignmentValue DenomAlign
		{
			get
			{
				if (trailingSpace == null)
				{
					trailingSpace = new AlignmentValue(parser);
				}
				return trailingSpace;
			}
			set
			{
				trailingSpace = value;
			}
		}

		public Dalronia.Xml.BooleanAttribute Bevelled
		{
			get
			{
				if (stretchy == null)
				{
					// Bevelled defaults to "false", whereas EqualRows and EqualColumns are created
					// with no default string.
					stretchy = new Dalronia.Xml.BooleanAttribute(parser, "false");
				}
				return stretchy;
			}
			set
			{
				stretchy = value;
			}
		}

		public MathLengthAttribute PaddedWidth
		{
			get
			{
				if (widthAttribute == null)
				{
					// The same word serves as the attribute name and as DefaultDimension, and the
					// four Padded properties repeat this with their own word. The pairing happens
					// only on lazy creation, so an instance assigned through the setter keeps
					// whatever DefaultDimension it already had.
					widthAttribute = new MathLengthAttribute(parser, "width");
					widthAttribute.DefaultDimension = "width";
				}
				return widthAttribute;
			}
			set
			{
				widthAttribute = value;
			}
		}

		public MathLengthAttribute PaddedLeftSpace
		{
			get
			{
				if (leftSpaceAttribute == null)
				{
					leftSpaceAttribute = new MathLengthAttribute(parser, "lspace");
					leftSpaceAttribute.DefaultDimension = "lspace";
				}
				return leftSpaceAttribute;
			}
			set
			{
				leftSpaceAttribute = value;
			}
		}

		public MathLengthAttribute PaddedHeight
		{
			get
			{
				if (heightAttribute == null)
				{
					heightAttribute = new MathLengthAttribute(parser, "height");
					heightAttribute.DefaultDimension = "height";
				}
				return heightAttribute;
			}
			set
			{
				heightAttribute = value;
			}
		}

		public MathLengthAttribute PaddedDepth
		{
			get
			{
				if (depthAttribute == null)
				{
					depthAttribute = new MathLengthAttribute(parser, "depth");
					depthAttribute.DefaultDimension = "depth";
				}
				return depthAttribute;
			}
			set
			{
				depthAttribute = value;
			}
		}

		public Length2 Width
		{
			get
			{
				// Width, Height and Depth each create a separate Length2 with no default string,
				// while MinLabelSpacing passes "0.8em".
				if (width == null)
				{
					width = new Length2(parser);
				}
				return width;
			}
			set
			{
				width = value;
			}
		}

		public Length2 Height
		{
			get
			{
				if (height == null)
				{
					height = new Length2(parser);
				}
				return height;
			}
			set
			{
				height = value;
			}
		}

		public Length2 Depth
		{
			get
			{
				if (offset == null)
				{
					offset = new Length2(parser);
				}
				return offset;
			}
			set
			{
				offset = value;
			}
		}

		public VariantAttribute Align
		{
			get
			{
				if (mathVariantStyle == null)
				{
					mathVariantStyle = new VariantAttribute(parser);
				}
				return mathVariantStyle;
			}
			set
			{
				mathVariantStyle = value;
			}
		}

		public RowAlignAttribute RowAlign
		{
			get
			{
				if (columnAlignment == null)
				{
					columnAlignment = new RowAlignAttribute(parser);
				}
				return columnAlignment;
			}
			set
			{
				columnAlignment = value;
			}
		}

		public ColumnAlignList ColumnAlign
		{
			get
			{
				if (direction == null)
				{
					// ColumnAlign holds a ColumnAlignList, while RowAlign holds a single
					// RowAlignAttribute.
					direction = new ColumnAlignList(parser);
				}
				return direction;
			}
			set
			{
				direction = value;
			}
		}

		public SpaceSeparatedAttribute ColumnWidth
		{
			get
			{
				if (notation == null)
				{
					notation = new SpaceSeparatedAttribute(parser);
				}
				return notation;
			}
			set
			{
				notation = value;
			}
		}

		public LengthListAttribute RowSpacing
		{
			get
			{
				if (alignment == null)
				{
					// RowSpacing is a LengthListAttribute and ColumnSpacing a LengthList, and both
					// start without a default string.
					alignment = new LengthListAttribute(parser);
				}
				return alignment;
			}
			set
			{
				alignment = value;
			}
		}

		public LengthList ColumnSpacing
		{
			get
			{
				if (fence == null)
				{
					fence = new LengthList(parser);
				}
				return fence;
			}
			set
			{
				fence = value;
			}
		}

		public TokenList RowLines
		{
			get
			{
				if (separatorSymbol == null)
				{
					// RowLines and ColumnLines are two distinct TokenList instances, so writing
					// one leaves the other as it was.
					separatorSymbol = new TokenList(parser);
				}
				return separatorSymbol;
			}
			set
			{
				separatorSymbol = value;
			}
		}

		public TokenList ColumnLines
		{
			get
			{
				if (closingSymbol == null)
				{
					closingSymbol = new TokenList(parser);
				}
				return closingSymbol;
			}
			set
			{
				closingSymbol = value;
			}
		}

		public FrameStyleValue Frame
		{
			get
			{
				if (lineBreaking == null)
				{
					// Frame and FrameSpacing are built from the parser alone, so any starting
					// value comes from FrameStyleValue and FrameSpacingValue.
					lineBreaking = new FrameStyleValue(parser);
				}
				return lineBreaking;
			}
			set
			{
				lineBreaking = value;
			}
		}

		public FrameSpacingValue FrameSpacing
		{
			get
			{
				if (operatorForm == null)
				{
					operatorForm = new FrameSpacingValue(parser);
				}
				return operatorForm;
			}
			set
			{
				operatorForm = value;
			}
		}

		public Dalronia.Xml.BooleanAttribute EqualRows
		{
			get
			{
				if (id == null)
				{
					id = new Dalronia.Xml.BooleanAttribute(parser);
				}
				return id;
			}
			set
			{
				id = value;
			}
		}

		public Dalronia.Xml.BooleanAttribute EqualColumns
		{
			get
			{
				if (alias == null)
				{
					alias = new Dalronia.Xml.BooleanAttribute(parser);
				}
				return alias;
			}
			set
			{
				alias = value;
			}
		}

		public AccentAttribute Side
		{
			get
			{
				if (accent == null)
				{
					// Side holds an AccentAttribute created with no default string.
					accent = new AccentAttribute(parser);
				}
				return accent;
			}
			set
			{
				accent = value;
			}
		}

		public Length2 MinLabelSpacing
		{
			get
			{
				if (minsize == null)
				{
					minsize = new Length2(parser, "0.8em");
				}
				return minsize;
			}
			set
			{
				minsize = value;
			}
		}

		public SizeAttribute RowSpan
		{
			get
			{
				if (maxsize == null)
				{
					// RowSpan and ColumnSpan share a type but not an instance, because each getter
					// creates its own SizeAttribute.
					maxsize = new SizeAttribute(parser);
				}
				return maxsize;
			}
			set
			{
				maxsize = value;
			}
		}

		public SizeAttribute ColumnSpan
		{
			get
			{
				if (stretch == null)
				{
					stretch = new SizeAttribute(parser);
				}
				return stretch;
			}
			set
			{
				stretch = value;
			}
		}

		public SymbolAttribute LQuote
		{
			get
			{
				if (quoteOpen == null)
				{
					// LQuote and RQuote both default to a double-quote character but are separate
					// objects, so setting one does not change the other.
					quoteOpen = new SymbolAttribute(parser, "\"");
				}
				return quoteOpen;
			}
			set
			{
				quoteOpen = value;
			}
		}

		public SymbolAttribute RQuote
		{
			get
			{
				if (quoteClose == null)
				{
					quoteClose = new SymbolAttribute(parser, "\"");
				}
				return quoteClose;
			}
			set
			{
				quoteClose = value;
			}
		}

		public MeasureAttribute SubscriptShift
		{
			get
			{
				if (margin == null)
				{
					// SubscriptShift and SuperscriptShift start with no default string, so the
					// initial value is whatever LengthAttribute gives.
					margin = new MeasureAttribute(parser);
				}
				return margin;
			}
			set
			{
				margin = value;
			}
		}

		public MeasureAttribute SuperscriptShift
		{
			get
			{
				if (padding == null)
				{
					padding = new MeasureAttribute(parser);
				}
				return padding;
			}
			set
			{
				padding = value;
			}
		}

		public NotationValue Notation
		{
			get
			{
				if (table == null)
				{
					// A new property added after this one should follow the same null-check,
					// create and cache shape, so that assigning null keeps resetting it to its
					// default.
					table = new NotationValue(parser);
				}
				return table;
			}
			set
			{
				table = value;
			}
		}
	}
}
