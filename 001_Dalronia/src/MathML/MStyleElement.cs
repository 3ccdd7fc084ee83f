/*
 * Parses an mstyle-like element that temporarily overrides shared style settings for the elements
 * nested inside it. For each attribute it recognizes, ReadPrefix builds a typed value, logs the
 * attribute name and the value it replaces in savedValues, and installs the new value on
 * context.Style. ReadSuffix then parses the child elements while those overrides are in effect,
 * and finally calls RestoreValues to write every replaced value back. The order matters: prefix,
 * then children, then restore, because children read context.Style while they are being built.
 * Each public property returns the element's own parsed value if it has one, then the style
 * current when the getter runs, then a fixed default, and caches the result.
 */
namespace Dalronia.MathML
{
	using System;
	using System.Collections;
	using System.Drawing;
	using System.Windows.Forms;

	using Dalronia.Xml;

	/// <summary>
	/// Overrides the ReadPrefix, ReadSuffix and BindFields members of MathElement. ReadSuffix
	/// depends on state the other two leave behind: the undo log in savedValues and a non-null
	/// Children list.
	/// </summary>
	internal class MStyleElement : MathElement
	{
		/// <summary>
		/// OpenAttr through NotationValueField hold this element's own settings. ReadPrefix sets a
		/// field when its attribute is present; otherwise the matching property getter fills it on
		/// first read.
		/// </summary>
		protected Dalronia.Xml.StringAttribute OpenAttr;
		protected Dalronia.Xml.StringAttribute CloseAttr;
		protected Dalronia.Xml.StringAttribute SeparatorsAttr;
		protected Dalronia.Xml.LengthAttribute VeryVeryThinSpaceAttr;
		protected Dalronia.Xml.LengthAttribute VeryThinSpaceAttr;
		protected Dalronia.Xml.LengthAttribute ThinSpaceAttr;
		protected Dalronia.Xml.LengthAttribute MediumSpaceAttr;
		protected Dalronia.Xml.LengthAttribute ThickSpaceAttr;
		protected Dalronia.Xml.LengthAttribute VeryThickSpaceAttr;
		protected Dalronia.Xml.LengthAttribute VeryVeryThickSpaceAttr;
		protected LineThicknessValue LineThicknessValue;
		protected AlignmentValue NumAlignValue;
		protected AlignmentValue DenomAlignValue;
		protected Dalronia.Xml.BooleanAttribute BevelledAttr;
		protected Length2 WidthValue;
		protected Length2 HeightValue;
		protected Length2 DepthValue;
		protected VariantAttribute AlignValue;
		protected RowAlignAttribute RowAlignValueField;
		protected ColumnAlignList ColumnAlignValueField;
		protected SpaceSeparatedAttribute ColumnWidthValueField;
		protected LengthListAttribute RowSpacingValueField;
		protected LengthList ColumnSpacingValueField;
		protected TokenList RowLinesValue;
		protected TokenList ColumnLinesValue;
		protected FrameStyleValue FrameValue;
		protected FrameSpacingValue FrameSpacingValueField;
		protected Dalronia.Xml.BooleanAttribute EqualRowsAttr;
		protected Dalronia.Xml.BooleanAttribute EqualColumnsAttr;
		protected Dalronia.Xml.BooleanAttribute DisplayStyleAttr;
		protected AccentAttribute SideValueField;
		protected Length2 MinLabelSpacingValue;
		protected SizeAttribute RowSpanValue;
		protected SizeAttribute ColumnSpanValue;
		protected Dalronia.Xml.StringAttribute LQuoteAttr;
		protected Dalronia.Xml.StringAttribute RQuoteAttr;
		protected Dalronia.Xml.LengthAttribute SubscriptShiftAttr;
		protected Dalronia.Xml.LengthAttribute SuperscriptShiftAttr;
		protected NotationValue NotationValueField;
		/// <summary>
		/// Child elements parsed in ReadSuffix. BindFields creates the list empty. After a
		/// non-empty element is read it holds exactly one entry, because zero or several children
		/// are wrapped in an InferredRow.
		/// </summary>
		protected System.Collections.ArrayList Children;

		/// <summary>
		/// Flat undo log written by ReadPrefix. Each override appends two entries: the attribute
		/// name and the context.Style value it replaced, which may be null. For example: ["open",
		/// oldOpen, "linethickness", oldThickness]. RestoreValues reads it back after the children
		/// are parsed.
		/// </summary>
		private System.Collections.ArrayList savedValues = new System.Collections.ArrayList();

		public MStyleElement(MathMlParser parser)
            : base(parser)
		{
		}
        /// <summary>
        /// Same as the parser-only constructor, but also forwards the reader to MathElement.
        /// </summary>
        public MStyleElement(MathMlParser parser, Dalronia.Xml.MathEntityReader reader)
            : base(parser, reader)
        {
        }

		protected override void ReadPrefix(Dalronia.Xml.MathEntityReader reader)
		{
			// An element with no attributes returns here, before base.ReadPrefix runs. No
			// overrides are installed and savedValues stays empty, so the later RestoreValues call
			// has nothing to undo.
			if ( ! reader.HasAttributes ) return;
			base.ReadPrefix(reader);
			// Moves the reader back to the element node after the base pass, so
			// MoveToNextAttribute in the loop below starts again from the first attribute.
			reader.MoveToElement();
			// color, background and fontsize are only remembered during the loop. The flags record
			// whether mathcolor, mathbackground or mathsize appeared, so the deferred steps after
			// the loop can let those forms win regardless of attribute order.
			bool hasMathColor = false;
			string color = "";
			bool hasMathBackground = false;
			string background = "";
			bool hasMathSize = false;
			string fontSize = "";
			// Attribute names not listed in the switch match no case and leave context.Style
			// untouched.
			while ( reader.MoveToNextAttribute() )
			{
				switch ( reader.Name )
				{
					// Every case follows the same three steps in this order: build the typed
					// value, log the name and the current context.Style value into savedValues,
					// then overwrite context.Style. Logging before overwriting is what lets
					// RestoreValues recover the old value; swapping the last two steps would log
					// the new value instead.
					case "mathvariant":
						// The value is held in the base field fontStyleCache as well as installed
						// on context.Style.Variant.
						fontStyleCache = new ColorSpec(context, reader.Value);
						savedValues.Add("mathvariant");
						savedValues.Add(context.Style.Variant);
						context.Style.Variant = fontStyleCache;
						break;
					case "mathsize":
						hasMathSize = true;
						// The new value is built from the attribute text together with the current
						// context.Style.ScriptLevel value, so it depends on the style inherited at
						// this point. Setting hasMathSize also stops a fontsize attribute from
						// being applied after the loop.
						scriptLevelCache = new MathSizeAttribute(context, reader.Value, context.Style.ScriptLevel.Value);
						savedValues.Add("mathsize");
						savedValues.Add(context.Style.ScriptLevel);
						context.Style.ScriptLevel = scriptLevelCache;
						break;
					case "mathcolor":
						hasMathColor = true;
						// Installed on context.Style.Size and logged under "mathcolor". The
						// deferred color step below uses the same key, so RestoreValues handles
						// both through one case.
						sizeCache = new MathColorAttribute(context, reader.Value);
						savedValues.Add("mathcolor");
						savedValues.Add(context.Style.Size);
						context.Style.Size = sizeCache;
						break;
					case "mathbackground":
						hasMathBackground = true;
						// Installed on context.Style.ScriptSize and logged under "mathbackground",
						// which is also the key the deferred background step uses.
						scriptSizeCache = new MathColorAttribute(context, reader.Value);
						savedValues.Add("mathbackground");
						savedValues.Add(context.Style.ScriptSize);
						context.Style.ScriptSize = scriptSizeCache;
						break;
					case "fontsize":
						// Only remembered here; it is applied after the loop if no mathsize
						// attribute was seen.
						fontSize = reader.Value;
						break;
					case "fontweight":
						// The fontweight text becomes a DirectionValue, installed on
						// context.Style.Direction and logged under "fontweight".
						directionCache = new DirectionValue(context, reader.Value);
						savedValues.Add("fontweight");
						savedValues.Add(context.Style.Direction);
						context.Style.Direction = directionCache;
						break;
					case "fontstyle":
						fontStyleValue = new FontStyleAttribute(context, reader.Value);
						savedValues.Add("fontstyle");
						savedValues.Add(context.Style.FontStyle);
						context.Style.FontStyle = fontStyleValue;
						break;
					case "fontfamily":
						fontFamilyValue = new FamilySource(context, reader.Value);
						savedValues.Add("fontfamily");
						savedValues.Add(context.Style.FontFamily);
						context.Style.FontFamily = fontFamilyValue;
						break;
					case "color":
						color = reader.Value;
						break;
					case "background":
						background = reader.Value;
						break;
					case "scriptlevel":
						// The trimmed copy is used only to test the first character; the untrimmed
						// reader.Value is what gets parsed.
						string scriptLevel = reader.Value.Trim();
						colorCache = new Dalronia.Xml.IntegerAttribute(context, reader.Value);
						// A leading + or - makes the level relative to the inherited one: the
						// parsed number is added to context.Style.Color.Value and the text of the
						// sum is parsed again. For example, with an inherited value of 2 and "-1"
						// parsed as -1, the new value is built from "1". An unsigned value simply
						// replaces the inherited one.
						if ( scriptLevel[0] == '+' || scriptLevel[0] == '-' )
						{
							colorCache = new Dalronia.Xml.IntegerAttribute(context, ( context.Style.Color.Value + colorCache.Value ).ToString());
						}
						savedValues.Add("scriptlevel");
						savedValues.Add(context.Style.Color);
						context.Style.Color = colorCache;
						break;
					case "displaystyle":
						// Assigned to DisplayStyleAttr, which is also the field behind the
						// Background property, and installed on context.Style.Background.
						DisplayStyleAttr = new Dalronia.Xml.BooleanAttribute(context, reader.Value);
						savedValues.Add("displaystyle");
						savedValues.Add(context.Style.Background);
						context.Style.Background = DisplayStyleAttr;
						break;
					case "scriptsizemultiplier":
						// scriptsizemultiplier and scriptminsize are both read as LengthAttribute
						// values; they go to context.Style.Spacing and context.Style.MinSpacing
						// respectively.
						spacingCache = new Dalronia.Xml.LengthAttribute(context, reader.Value);
						savedValues.Add("scriptsizemultiplier");
						savedValues.Add(context.Style.Spacing);
						context.Style.Spacing = spacingCache;
						break;
					case "scriptminsize":
						minSpacingCache = new Dalronia.Xml.LengthAttribute(context, reader.Value);
						savedValues.Add("scriptminsize");
						savedValues.Add(context.Style.MinSpacing);
						context.Style.MinSpacing = minSpacingCache;
						break;
					case "open":
						// Entities in the raw attribute are expanded before whitespace is
						// normalized. The result also sets OpenAttr, so the Open getter returns it
						// without consulting context.Style.
						OpenAttr = new Dalronia.Xml.StringAttribute(context, AttributeHelper.NormalizeWhitespace(reader.ExpandEntities()));
						savedValues.Add("open");
						savedValues.Add(context.Style.Open);
						context.Style.Open = OpenAttr;
						break;
					case "close":
						CloseAttr = new Dalronia.Xml.StringAttribute(context, AttributeHelper.NormalizeWhitespace(reader.ExpandEntities()));
						savedValues.Add("close");
						savedValues.Add(context.Style.Close);
						context.Style.Close = CloseAttr;
						break;
					case "separators":
						// After normalization every remaining space is removed, so a value such as
						// ", ;" becomes ",;".
						SeparatorsAttr = new Dalronia.Xml.StringAttribute(context, AttributeHelper.NormalizeWhitespace(reader.ExpandEntities()).Replace(" ", ""));
						savedValues.Add("separators");
						savedValues.Add(context.Style.Separators);
						context.Style.Separators = SeparatorsAttr;
						break;
						// Mathspace
					case "veryverythinmathspace":
						// Each of the seven named space widths is parsed as a LengthAttribute into
						// its own field and its own context.Style property, then logged under its
						// attribute name.
						VeryVeryThinSpaceAttr = new Dalronia.Xml.LengthAttribute(context, reader.Value);
						savedValues.Add("veryverythinmathspace");
						savedValues.Add(context.Style.VeryVeryThinMathSpace);
						context.Style.VeryVeryThinMathSpace = VeryVeryThinSpaceAttr;
						break;
					case "verythinmathspace":
						VeryThinSpaceAttr = new Dalronia.Xml.LengthAttribute(context, reader.Value);
						savedValues.Add("verythinmathspace");
						savedValues.Add(context.Style.VeryThinMathSpace);
						context.Style.VeryThinMathSpace = VeryThinSpaceAttr;
						break;
					case "thinmathspace":
						ThinSpaceAttr = new Dalronia.Xml.LengthAttribute(context, reader.Value);
						savedValues.Add("thinmathspace");
						savedValues.Add(context.Style.ThinMathSpace);
						context.Style.ThinMathSpace = ThinSpaceAttr;
						break;
					case "mediummathspace":
						MediumSpaceAttr = new Dalronia.Xml.LengthAttribute(context, reader.Value);
						savedValues.Add("mediummathspace");
						savedValues.Add(context.Style.MediumMathSpace);
						context.Style.MediumMathSpace = MediumSpaceAttr;
						break;
					case "thickmathspace":
						ThickSpaceAttr = new Dalronia.Xml.LengthAttribute(context, reader.Value);
						savedValues.Add("thickmathspace");
						savedValues.Add(context.Style.ThickMathSpace);
						context.Style.ThickMathSpace = ThickSpaceAttr;
						break;
					case "verythickmathspace":
						VeryThickSpaceAttr = new Dalronia.Xml.LengthAttribute(context, reader.Value);
						savedValues.Add("verythickmathspace");
						savedValues.Add(context.Style.VeryThickMathSpace);
						context.Style.VeryThickMathSpace = VeryThickSpaceAttr;
						break;
					case "veryverythickmathspace":
						VeryVeryThickSpaceAttr = new Dalronia.Xml.LengthAttribute(context, reader.Value);
						savedValues.Add("veryverythickmathspace");
						savedValues.Add(context.Style.VeryVeryThickMathSpace);
						context.Style.VeryVeryThickMathSpace = VeryVeryThickSpaceAttr;
						break;
					case "linethickness":
						// When present, this parsed value takes the place of the "1" default that
						// the LineThickness getter would otherwise fall back to.
						LineThicknessValue = new LineThicknessValue(context, reader.Value);
						savedValues.Add("linethickness");
						savedValues.Add(context.Style.LineThickness);
						context.Style.LineThickness = LineThicknessValue;
						break;
					case "numalign":
						NumAlignValue = new AlignmentValue(context, reader.Value);
						savedValues.Add("numalign");
						savedValues.Add(context.Style.NumAlign);
						context.Style.NumAlign = NumAlignValue;
						break;
					case "denomalign":
						DenomAlignValue = new AlignmentValue(context, reader.Value);
						savedValues.Add("denomalign");
						savedValues.Add(context.Style.DenomAlign);
						context.Style.DenomAlign = DenomAlignValue;
						break;
					case "bevelled":
						BevelledAttr = new Dalronia.Xml.BooleanAttribute(context, reader.Value);
						savedValues.Add("bevelled");
						savedValues.Add(context.Style.Bevelled);
						context.Style.Bevelled = BevelledAttr;
						break;
					case "width":
						// width, height, depth and minlabelspacing are all parsed as Length2
						// values.
						WidthValue = new Length2(context, reader.Value);
						savedValues.Add("width");
						savedValues.Add(context.Style.Width);
						context.Style.Width = WidthValue;
						break;
					case "height":
						HeightValue = new Length2(context, reader.Value);
						savedValues.Add("height");
						savedValues.Add(context.Style.Height);
						context.Style.Height = HeightValue;
						break;
					case "depth":
						DepthValue = new Length2(context, reader.Value);
						savedValues.Add("depth");
						savedValues.Add(context.Style.Depth);
						context.Style.Depth = DepthValue;
						break;
					case "align":
						AlignValue = new VariantAttribute(context, reader.Value);
						savedValues.Add("align");
						savedValues.Add(context.Style.Align);
						context.Style.Align = AlignValue;
						break;
					case "rowalign":
						// Each table-layout attribute from rowalign to equalcolumns keeps its own
						// parsed type (alignment lists, length lists, token lists, frame values)
						// and follows the same save-then-install steps.
						RowAlignValueField = new RowAlignAttribute(context, reader.Value);
						savedValues.Add("rowalign");
						savedValues.Add(context.Style.RowAlign);
						context.Style.RowAlign = RowAlignValueField;
						break;
					case "columnalign":
						ColumnAlignValueField = new ColumnAlignList(context, reader.Value);
						savedValues.Add("columnalign");
						savedValues.Add(context.Style.ColumnAlign);
						context.Style.ColumnAlign = ColumnAlignValueField;
						break;
					case "columnwidth":
						ColumnWidthValueField = new SpaceSeparatedAttribute(context, reader.Value);
						savedValues.Add("columnwidth");
						savedValues.Add(context.Style.ColumnWidth);
						context.Style.ColumnWidth = ColumnWidthValueField;
						break;
					case "rowspacing":
						RowSpacingValueField = new LengthListAttribute(context, reader.Value);
						savedValues.Add("rowspacing");
						savedValues.Add(context.Style.RowSpacing);
						context.Style.RowSpacing = RowSpacingValueField;
						break;
					case "columnspacing":
						ColumnSpacingValueField = new LengthList(context, reader.Value);
						savedValues.Add("columnspacing");
						savedValues.Add(context.Style.ColumnSpacing);
						context.Style.ColumnSpacing = ColumnSpacingValueField;
						break;
					case "rowlines":
						RowLinesValue = new TokenList(context, reader.Value);
						savedValues.Add("rowlines");
						savedValues.Add(context.Style.RowLines);
						context.Style.RowLines = RowLinesValue;
						break;
					case "columnlines":
						ColumnLinesValue = new TokenList(context, reader.Value);
						savedValues.Add("columnlines");
						savedValues.Add(context.Style.ColumnLines);
						context.Style.ColumnLines = ColumnLinesValue;
						break;
					case "frame":
						FrameValue = new FrameStyleValue(context, reader.Value);
						savedValues.Add("frame");
						savedValues.Add(context.Style.Frame);
						context.Style.Frame = FrameValue;
						break;
					case "framespacing":
						FrameSpacingValueField = new FrameSpacingValue(context, reader.Value);
						savedValues.Add("framespacing");
						savedValues.Add(context.Style.FrameSpacing);
						context.Style.FrameSpacing = FrameSpacingValueField;
						break;
					case "equalrows":
						EqualRowsAttr = new Dalronia.Xml.BooleanAttribute(context, reader.Value);
						savedValues.Add("equalrows");
						savedValues.Add(context.Style.EqualRows);
						context.Style.EqualRows = EqualRowsAttr;
						break;
					case "equalcolumns":
						EqualColumnsAttr = new Dalronia.Xml.BooleanAttribute(context, reader.Value);
						savedValues.Add("equalcolumns");
						savedValues.Add(context.Style.EqualColumns);
						context.Style.EqualColumns = EqualColumnsAttr;
						break;
					case "side":
						SideValueField = new AccentAttribute(context, reader.Value);
						savedValues.Add("side");
						savedValues.Add(context.Style.Side);
						context.Style.Side = SideValueField;
						break;
					case "minlabelspacing":
						MinLabelSpacingValue = new Length2(context, reader.Value);
						savedValues.Add("minlabelspacing");
						savedValues.Add(context.Style.MinLabelSpacing);
						context.Style.MinLabelSpacing = MinLabelSpacingValue;
						break;
					case "rowspan":
						RowSpanValue = new SizeAttribute(context, reader.Value);
						savedValues.Add("rowspan");
						savedValues.Add(context.Style.RowSpan);
						context.Style.RowSpan = RowSpanValue;
						break;
					case "columnspan":
						ColumnSpanValue = new SizeAttribute(context, reader.Value);
						savedValues.Add("columnspan");
						savedValues.Add(context.Style.ColumnSpan);
						context.Style.ColumnSpan = ColumnSpanValue;
						break;
					case "lquote":
						// Unlike open, close and separators, the quote strings keep their
						// whitespace; only entities are expanded.
						LQuoteAttr = new Dalronia.Xml.StringAttribute(context, reader.ExpandEntities());
						savedValues.Add("lquote");
						savedValues.Add(context.Style.LQuote);
						context.Style.LQuote = LQuoteAttr;
						break;
					case "rquote":
						RQuoteAttr = new Dalronia.Xml.StringAttribute(context, reader.ExpandEntities());
						savedValues.Add("rquote");
						savedValues.Add(context.Style.RQuote);
						context.Style.RQuote = RQuoteAttr;
						break;
					case "subscriptshift":
						SubscriptShiftAttr = new Dalronia.Xml.LengthAttribute(context, reader.Value);
						savedValues.Add("subscriptshift");
						savedValues.Add(context.Style.SubscriptShift);
						context.Style.SubscriptShift = SubscriptShiftAttr;
						break;
					case "superscriptshift":
						SuperscriptShiftAttr = new Dalronia.Xml.LengthAttribute(context, reader.Value);
						savedValues.Add("superscriptshift");
						savedValues.Add(context.Style.SuperscriptShift);
						context.Style.SuperscriptShift = SuperscriptShiftAttr;
						break;
					case "notation":
						// This is the last case in the switch. Any new attribute case needs a
						// matching case under the same name in RestoreValues, or its override
						// would stay on context.Style after this element ends.
						NotationValueField = new NotationValue(context, reader.Value);
						savedValues.Add("notation");
						savedValues.Add(context.Style.Notation);
						context.Style.Notation = NotationValueField;
						break;
				}

			}
			// Deferred color: applied only when no mathcolor attribute was seen and the value is
			// non-empty, so color="" is ignored. It logs under "mathcolor", exactly as the loop
			// case does, which keeps at most one log entry for that style slot.
			if ( ! hasMathColor && color.Length > 0 )
			{
				sizeCache = new MathColorAttribute(context, color);
				savedValues.Add("mathcolor");
				savedValues.Add(context.Style.Size);
				context.Style.Size = sizeCache;
			}
			// Deferred background: applied only without mathbackground and only when non-empty. It
			// writes context.Style.ScriptSize under the "mathbackground" key, like the loop case.
			if ( ! hasMathBackground && background.Length > 0 )
			{
				scriptSizeCache = new MathColorAttribute(context, background);
				savedValues.Add("mathbackground");
				savedValues.Add(context.Style.ScriptSize);
				context.Style.ScriptSize = scriptSizeCache;
			}
			// fontsize is applied only when mathsize is absent. Like mathsize, it builds the size
			// from the inherited ScriptLevel value, but passes an extra true argument to
			// MathSizeAttribute.
			if ( ! hasMathSize && fontSize.Length > 0)
			{
				scriptLevelCache = new MathSizeAttribute(context, fontSize, context.Style.ScriptLevel.Value, true);
				savedValues.Add("mathsize");
				savedValues.Add(context.Style.ScriptLevel);
				context.Style.ScriptLevel = scriptLevelCache;
			}
		}

        protected override void ReadSuffix(Dalronia.Xml.MathEntityReader reader)
		{
			// An empty element has no children to read, but still reaches RestoreValues below, so
			// the prefix overrides are undone.
			if (!reader.IsEmptyElement)
			{
				// Reads nodes until an EndElement whose LocalName is "mstyle", or until the reader
				// runs out. The overrides from ReadPrefix stay active on context.Style for every
				// child created here.
				while ( reader.Read() && ( reader.NodeType != System.Xml.XmlNodeType.EndElement || ! reader.LocalName.Equals("mstyle") ) )
				{
					// Whitespace nodes are skipped. CreateElement may return null, and such nodes
					// add nothing to Children.
					if ( reader.NodeType != System.Xml.XmlNodeType.Whitespace )
					{
						MathElement child = MathElement.CreateElement(reader, context);
						if ( child != null ) Children.Add(child);
					}
				}
				// If upper elements of Contents is not one, then regard Contents as enties of InferredRow.
				if ( Children.Count != 1 )
				{
					// With zero children, the row gets an empty Contents. With three children, the
					// list of three becomes the row's Contents and Children becomes a new list
					// holding just that row. A single child is kept as it is.
					InferredRow row = new InferredRow(Context);
					row.Contents = Children;
					// A fresh list is needed because the old list object now belongs to the row.
					Children = new ArrayList();
					Children.Add(row);
				}
			}
			// Runs after the children are parsed, so elements read after this one see the style as
			// it was before ReadPrefix.
			RestoreValues();
		}

		/// <summary>
		/// Lookup order: this element's own value, then context.Style.Open as it stands when the
		/// getter is called, then a default. The first non-null result is cached in OpenAttr, so
		/// later changes to context.Style are not seen. If the attribute was absent and the getter
		/// runs after RestoreValues, the fallback is the restored outer style.
		/// </summary>
		public Dalronia.Xml.StringAttribute Open
		{
			get
			{
				if (OpenAttr == null)
				{
					OpenAttr = context.Style.Open;
				}

				// If you can't get Open from parent class, then regard it as "("
				if (OpenAttr == null)
				{
					OpenAttr = new Dalronia.Xml.StringAttribute(context, "(");
				}

				return OpenAttr;				
			}
			set
			{
				// Replaces only this element's value; context.Style is not changed.
				OpenAttr = value;
			}
		}
		/// <summary>
		/// Same lookup and caching as Open, with its own fallback text.
		/// </summary>
		public Dalronia.Xml.StringAttribute Close
		{
			get
			{
				if (CloseAttr == null)
				{
					CloseAttr = context.Style.Close;
				}

				// Because Close should be Close-fence of parent class,
				// just in case, if Close-fence have no value, then regard it as ")"
				if (CloseAttr == null)
				{
					CloseAttr = new Dalronia.Xml.StringAttribute(context, ")");
				}
				return CloseAttr;				
			}
			set
			{
				CloseAttr = value;
			}
		}
		/// <summary>
		/// Same lookup and caching as Open. A separators attribute already had its spaces removed
		/// in ReadPrefix, but an inherited or assigned value is returned unchanged.
		/// </summary>
		public Dalronia.Xml.StringAttribute Separators
		{
			get
			{
				if (SeparatorsAttr == null)
				{
					SeparatorsAttr = context.Style.Separators;
				}
				// Because separators should be separators of parent class,
				// just in case, if separators have no value, then regard it as ","
				if (SeparatorsAttr == null)
				{
					SeparatorsAttr = new Dalronia.Xml.StringAttribute(context, ",");
				}
				return SeparatorsAttr;				
			}
			set
			{
				SeparatorsAttr = value;
			}
		}
		/// <summary>
		/// The seven math-space getters share one pattern: own field, then context.Style, then a
		/// LengthAttribute constructed from the context with no text. Whichever is found first is
		/// cached in the field.
		/// </summary>
		public Dalronia.Xml.LengthAttribute VeryVeryThinMathSpace
		{
			get
			{
				if (VeryVeryThinSpaceAttr == null)
				{
					VeryVeryThinSpaceAttr = context.Style.VeryVeryThinMathSpace;
				}

				if (VeryVeryThinSpaceAttr == null)
				{
					VeryVeryThinSpaceAttr = new Dalronia.Xml.LengthAttribute(context);
				}

				return VeryVeryThinSpaceAttr;				
			}
			set
			{
				VeryVeryThinSpaceAttr = value;
			}
		}
		public Dalronia.Xml.LengthAttribute VeryThinMathSpace
		{
			get
			{
				if (VeryThinSpaceAttr == null)
				{
					VeryThinSpaceAttr = context.Style.VeryThinMathSpace;
				}

				if (VeryThinSpaceAttr == null)
				{
					VeryThinSpaceAttr = new Dalronia.Xml.LengthAttribute(context);
				}

				return VeryThinSpaceAttr;				
			}
			set
			{
				VeryThinSpaceAttr = value;
			}
		}
		public Dalronia.Xml.LengthAttribute ThinMathSpace
		{
			get
			{
				if (ThinSpaceAttr == null)
				{
					ThinSpaceAttr = context.Style.ThinMathSpace;
				}

				if (ThinSpaceAttr == null)
				{
					ThinSpaceAttr = new Dalronia.Xml.LengthAttribute(context);
				}

				return ThinSpaceAttr;			
			}
			set
			{
				ThinSpaceAttr = value;
			}
		}
		public Dalronia.Xml.LengthAttribute MediumMathSpace
		{
			get
			{
				if (MediumSpaceAttr == null)
				{
					MediumSpaceAttr = context.Style.MediumMathSpace;
				}

				if (MediumSpaceAttr == null)
				{
					MediumSpaceAttr = new Dalronia.Xml.LengthAttribute(context);
				}

				return MediumSpaceAttr;				
			}
			set
			{
				MediumSpaceAttr = value;
			}
		}
		public Dalronia.Xml.LengthAttribute ThickMathSpace
		{
			get
			{
				if (ThickSpaceAttr == null)
				{
					ThickSpaceAttr = context.Style.ThickMathSpace;
				}

				if (ThickSpaceAttr == null)
				{
					ThickSpaceAttr = new Dalronia.Xml.LengthAttribute(context);
				}

				return ThickSpaceAttr;				
			}
			set
			{
				ThickSpaceAttr = value;
			}
		}
		public Dalronia.Xml.LengthAttribute VeryThickMathSpace
		{
			get
			{
				if (VeryThickSpaceAttr == null)
				{
					VeryThickSpaceAttr = context.Style.VeryThickMathSpace;
				}

				if (VeryThickSpaceAttr == null)
				{
					VeryThickSpaceAttr = new Dalronia.Xml.LengthAttribute(context);
				}

				return VeryThickSpaceAttr;				
			}
			set
			{
				VeryThickSpaceAttr = value;
			}
		}
		public Dalronia.Xml.LengthAttribute VeryVeryThickMathSpace
		{
			get
			{
				if (VeryVeryThickSpaceAttr == null)
				{
					VeryVeryThickSpaceAttr = context.Style.VeryVeryThickMathSpace;
				}

				if (VeryVeryThickSpaceAttr == null)
				{
					VeryVeryThickSpaceAttr = new Dalronia.Xml.LengthAttribute(context);
				}

				return VeryVeryThickSpaceAttr;				
			}
			set
			{
				VeryVeryThickSpaceAttr = value;
			}
		}
		/// <summary>
		/// Falls back to a value parsed from "1" when neither this element nor context.Style
		/// supplies one.
		/// </summary>
		public LineThicknessValue LineThickness
		{
			get
			{
				if (LineThicknessValue == null)
				{
					LineThicknessValue = context.Style.LineThickness;
				}

				if (LineThicknessValue == null)
				{
					LineThicknessValue = new LineThicknessValue(context, "1");
				}

				return LineThicknessValue;				
			}
			set
			{
				LineThicknessValue = value;
			}
		}
		/// <summary>
		/// NumAlign and DenomAlign fall back to an AlignmentValue built from the context alone.
		/// </summary>
		public AlignmentValue NumAlign
		{
			get
			{
				if (NumAlignValue == null)
				{
					NumAlignValue = context.Style.NumAlign;
				}

				if (NumAlignValue == null)
				{
					NumAlignValue = new AlignmentValue(context);
				}

				return NumAlignValue;				
			}
			set
			{
				NumAlignValue = value;
			}
		}
		public AlignmentValue DenomAlign
		{
			get
			{
				if (DenomAlignValue == null)
				{
					DenomAlignValue = context.Style.DenomAlign;
				}

				if (DenomAlignValue == null)
				{
					DenomAlignValue = new AlignmentValue(context);
				}

				return DenomAlignValue;				
			}
			set
			{
				DenomAlignValue = value;
			}
		}
		/// <summary>
		/// The default is parsed from "false", so the value reads as not bevelled when neither this
		/// element nor context.Style sets it.
		/// </summary>
		public Dalronia.Xml.BooleanAttribute Bevelled
		{
			get
			{
				if (BevelledAttr == null)
				{
					BevelledAttr = context.Style.Bevelled;
				}

				if (BevelledAttr == null)
				{
					BevelledAttr = new Dalronia.Xml.BooleanAttribute(context, "false");
				}

				return BevelledAttr;				
			}
			set
			{
				BevelledAttr = value;
			}
		}
		/// <summary>
		/// Width, Height and Depth fall back to a Length2 built from the context with no text.
		/// </summary>
		public Length2 Width
		{
			get
			{
				if (WidthValue == null)
				{
					WidthValue = context.Style.Width;
				}

				if (WidthValue == null)
				{
					WidthValue = new Length2(context);
				}

				return WidthValue;				
			}
			set
			{
				WidthValue = value;
			}
		}
		public Length2 Height
		{
			get
			{
				if (HeightValue == null)
				{
					HeightValue = context.Style.Height;
				}

				if (HeightValue == null)
				{
					HeightValue = new Length2(context);
				}

				return HeightValue;				
			}
			set
			{
				HeightValue = value;
			}
		}
		public Length2 Depth
		{
			get
			{
				if (DepthValue == null)
				{
					DepthValue = context.Style.Depth;
				}

				if (DepthValue == null)
				{
					DepthValue = new Length2(context);
				}

				return DepthValue;				
			}
			set
			{
				DepthValue = value;
			}
		}
		/// <summary>
		/// Falls back to a VariantAttribute built from the context alone, then caches it in
		/// AlignValue.
		/// </summary>
		public VariantAttribute Align
		{
			get
			{
				if (AlignValue == null)
				{
					AlignValue = context.Style.Align;
				}

				if (AlignValue == null)
				{
					AlignValue = new VariantAttribute(context);
				}

				return AlignValue;				
			}
			set
			{
				AlignValue = value;
			}
		}
		/// <summary>
		/// The table-layout getters from RowAlign through EqualColumns all fall back to their
		/// type's context-only constructor when nothing is set.
		/// </summary>
		public RowAlignAttribute RowAlign
		{
			get
			{
				if (RowAlignValueField == null)
				{
					RowAlignValueField = context.Style.RowAlign;
				}

				if (RowAlignValueField == null)
				{
					RowAlignValueField = new RowAlignAttribute(context);
				}

				return RowAlignValueField;				
			}
			set
			{
				RowAlignValueField = value;
			}
		}
		public ColumnAlignList ColumnAlign
		{
			get
			{
				if (ColumnAlignValueField == null)
				{
					ColumnAlignValueField = context.Style.ColumnAlign;
				}

				if (ColumnAlignValueField == null)
				{
					ColumnAlignValueField = new ColumnAlignList(context);
				}

				return ColumnAlignValueField;				
			}
			set
			{
				ColumnAlignValueField = value;
			}
		}
		public SpaceSeparatedAttribute ColumnWidth
		{
			get
			{
				if (ColumnWidthValueField == null)
				{
					ColumnWidthValueField = context.Style.ColumnWidth;
				}

				if (ColumnWidthValueField == null)
				{
					ColumnWidthValueField = new SpaceSeparatedAttribute(context);
				}

				return ColumnWidthValueField;				
			}
			set
			{
				ColumnWidthValueField = value;
			}
		}
		public LengthListAttribute RowSpacing
		{
			get
			{
				if (RowSpacingValueField == null)
				{
					RowSpacingValueField = context.Style.RowSpacing;
				}

				if (RowSpacingValueField == null)
				{
					RowSpacingValueField = new LengthListAttribute(context);
				}

				return RowSpacingValueField;				
			}
			set
			{
				RowSpacingValueField = value;
			}
		}
		public LengthList ColumnSpacing
		{
			get
			{
				if (ColumnSpacingValueField == null)
				{
					ColumnSpacingValueField = context.Style.ColumnSpacing;
				}

				if (ColumnSpacingValueField == null)
				{
					ColumnSpacingValueField = new LengthList(context);
				}

				return ColumnSpacingValueField;				
			}
			set
			{
				ColumnSpacingValueField = value;
			}
		}
		public TokenList RowLines
		{
			get
			{
				if (RowLinesValue == null)
				{
					RowLinesValue = context.Style.RowLines;
				}

				if (RowLinesValue == null)
				{
					RowLinesValue = new TokenList(context);
				}

				return RowLinesValue;				
			}
			set
			{
				RowLinesValue = value;
			}
		}
		public TokenList ColumnLines
		{
			get
			{
				if (ColumnLinesValue == null)
				{
					ColumnLinesValue = context.Style.ColumnLines;
				}

				if (ColumnLinesValue == null)
				{
					ColumnLinesValue = new TokenList(context);
				}

				return ColumnLinesValue;				
			}
			set
			{
				ColumnLinesValue = value;
			}
		}
		public FrameStyleValue Frame
		{
			get
			{
				if (FrameValue == null)
				{
					FrameValue = context.Style.Frame;
				}

				if (FrameValue == null)
				{
					FrameValue = new FrameStyleValue(context);
				}

				return FrameValue;				
			}
			set
			{
				FrameValue = value;
			}
		}
		public FrameSpacingValue FrameSpacing
		{
			get
			{
				if (FrameSpacingValueField == null)
				{
					FrameSpacingValueField = context.Style.FrameSpacing;
				}

				if (FrameSpacingValueField == null)
				{
					FrameSpacingValueField = new FrameSpacingValue(context);
				}

				return FrameSpacingValueField;				
			}
			set
			{
				FrameSpacingValueField = value;
			}
		}
		public Dalronia.Xml.BooleanAttribute EqualRows
		{
			get
			{
				if (EqualRowsAttr == null)
				{
					EqualRowsAttr = context.Style.EqualRows;
				}

				if (EqualRowsAttr == null)
				{
					EqualRowsAttr = new Dalronia.Xml.BooleanAttribute(context);
				}

				return EqualRowsAttr;				
			}
			set
			{
				EqualRowsAttr = value;
			}
		}
		public Dalronia.Xml.BooleanAttribute EqualColumns
		{
			get
			{
				if (EqualColumnsAttr == null)
				{
					EqualColumnsAttr = context.Style.EqualColumns;
				}

				if (EqualColumnsAttr == null)
				{
					EqualColumnsAttr = new Dalronia.Xml.BooleanAttribute(context);
				}

				return EqualColumnsAttr;				
			}
			set
			{
				EqualColumnsAttr = value;
			}
		}
		/// <summary>
		/// Backed by DisplayStyleAttr and context.Style.Background, the same pair the displaystyle
		/// attribute writes in ReadPrefix, so it reports that setting under this name.
		/// </summary>
		public Dalronia.Xml.BooleanAttribute Background
		{
			get
			{
				if (DisplayStyleAttr == null)
				{
					DisplayStyleAttr = context.Style.Background;
				}

				if (DisplayStyleAttr == null)
				{
					DisplayStyleAttr = new Dalronia.Xml.BooleanAttribute(context);
				}

				return DisplayStyleAttr;				
			}
			set
			{
				DisplayStyleAttr = value;
			}
		}
		public AccentAttribute Side
		{
			get
			{
				if (SideValueField == null)
				{
					SideValueField = context.Style.Side;
				}

				if (SideValueField == null)
				{
					SideValueField = new AccentAttribute(context);
				}

				return SideValueField;				
			}
			set
			{
				SideValueField = value;
			}
		}
		/// <summary>
		/// The only Length2 getter with a textual default: "0.8em".
		/// </summary>
		public Length2 MinLabelSpacing
		{
			get
			{
				if (MinLabelSpacingValue == null)
				{
					MinLabelSpacingValue = context.Style.MinLabelSpacing;
				}

				if (MinLabelSpacingValue == null)
				{
					MinLabelSpacingValue = new Length2(context, "0.8em");
				}

				return MinLabelSpacingValue;				
			}
			set
			{
				MinLabelSpacingValue = value;
			}
		}
		/// <summary>
		/// RowSpan and ColumnSpan fall back to a SizeAttribute built from the context alone.
		/// </summary>
		public SizeAttribute RowSpan
		{
			get
			{
				if (RowSpanValue == null)
				{
					RowSpanValue = context.Style.RowSpan;
				}

				if (RowSpanValue == null)
				{
					RowSpanValue = new SizeAttribute(context);
				}

				return RowSpanValue;				
			}
			set
			{
				RowSpanValue = value;
			}
		}
		public SizeAttribute ColumnSpan
		{
			get
			{
				if (ColumnSpanValue == null)
				{
					ColumnSpanValue = context.Style.ColumnSpan;
				}

				if (ColumnSpanValue == null)
				{
					ColumnSpanValue = new SizeAttribute(context);
				}

				return ColumnSpanValue;				
			}
			set
			{
				ColumnSpanValue = value;
			}
		}
		/// <summary>
		/// LQuote and RQuote fall back to a StringAttribute built from the context with no text.
		/// </summary>
		public Dalronia.Xml.StringAttribute LQuote
		{
			get
			{
				if (LQuoteAttr == null)
				{
					LQuoteAttr = context.Style.LQuote;
				}

				if (LQuoteAttr == null)
				{
					LQuoteAttr = new Dalronia.Xml.StringAttribute(context);
				}

				return LQuoteAttr;				
			}
			set
			{
				LQuoteAttr = value;
			}
		}
		public Dalronia.Xml.StringAttribute RQuote
		{
			get
			{
				if (RQuoteAttr == null)
				{
					RQuoteAttr = context.Style.RQuote;
				}

				if (RQuoteAttr == null)
				{
					RQuoteAttr = new Dalronia.Xml.StringAttribute(context);
				}

				return RQuoteAttr;				
			}
			set
			{
				RQuoteAttr = value;
			}
		}
		/// <summary>
		/// Unlike the other getters, this one has no default. When neither this element nor
		/// context.Style has a value, it returns null and caches nothing, so a later call checks
		/// context.Style again. Callers must handle null.
		/// </summary>
		public Dalronia.Xml.LengthAttribute SubscriptShift
		{
			get
			{
				if (SubscriptShiftAttr == null)
				{
					SubscriptShiftAttr = context.Style.SubscriptShift;
				}

				return SubscriptShiftAttr;				
			}
			set
			{
				SubscriptShiftAttr = value;
			}
		}
		/// <summary>
		/// Same as SubscriptShift: it may return null, and a null result is not cached.
		/// </summary>
		public Dalronia.Xml.LengthAttribute SuperscriptShift
		{
			get
			{
				if (SuperscriptShiftAttr == null)
				{
					SuperscriptShiftAttr = context.Style.SuperscriptShift;
				}

				return SuperscriptShiftAttr;				
			}
			set
			{
				SuperscriptShiftAttr = value;
			}
		}
		/// <summary>
		/// Falls back to a NotationValue built from the context alone.
		/// </summary>
		public NotationValue Notation
		{
			get
			{
				if (NotationValueField == null)
				{
					NotationValueField = context.Style.Notation;
				}

				if (NotationValueField == null)
				{
					NotationValueField = new NotationValue(context);
				}

				return NotationValueField;				
			}
			set
			{
				NotationValueField = value;
			}
		}

		/// <summary>
		/// Returns the Children list object itself, so changes made through it affect this element.
		/// After a non-empty element is read it holds exactly one entry; after an empty one it
		/// stays empty.
		/// </summary>
		public System.Collections.ArrayList Contents
		{
			get { return Children; }
		}

		/// <summary>
		/// Undoes ReadPrefix's overrides by writing each logged old value back to its context.Style
		/// slot, including null when nothing was set before. Each name occurs at most once in the
		/// log, because attribute names on one element are distinct and the deferred color,
		/// background and fontsize steps run only when their math-prefixed forms were absent. So
		/// the order of restoring does not matter.
		/// </summary>
		private void RestoreValues()
		{
			// The index advances by one, so each entry is tried both as a name and as a value. At
			// a value position the as-string cast gives null, since the logged values are typed
			// attribute objects, and the switch matches no case; only name positions act. For
			// ["open", a, "close", b]: i=0 restores Open from a, i=1 does nothing, and i=2
			// restores Close from b.
			for ( int i = 0; i + 1 < savedValues.Count; i++ )
			{
				string name = ( savedValues[i] as string );
				// The i + 1 < Count loop condition keeps this index in range, even if the log has
				// an odd length.
				object value = savedValues[i + 1];
				// Each case casts back to the type its ReadPrefix case logged; a null logged value
				// stays null.
				switch ( name )
				{
					case "mathvariant":
						context.Style.Variant = ( value as ColorSpec ); break;
					case "mathsize":
						context.Style.ScriptLevel = ( value as MathSizeAttribute ); break;
					case "mathcolor":
						context.Style.Size = ( value as MathColorAttribute ); break;
					case "mathbackground":
						context.Style.ScriptSize = ( value as MathColorAttribute ); break;
					case "fontweight":
						context.Style.Direction = ( value as DirectionValue ); break;
					case "fontstyle":
						context.Style.FontStyle = ( value as FontStyleAttribute ); break;
					case "fontfamily":
						context.Style.FontFamily = ( value as FamilySource ); break;
					case "scriptlevel":
						context.Style.Color = ( value as Dalronia.Xml.IntegerAttribute ); break;
					case "displaystyle":
						context.Style.Background = ( value as Dalronia.Xml.BooleanAttribute ); break;
					case "scriptsizemultiplier":
						context.Style.Spacing = ( value as Dalronia.Xml.LengthAttribute ); break;
					case "scriptminsize":
						context.Style.MinSpacing = ( value as Dalronia.Xml.LengthAttribute ); break;
					case "open":
						// The fence and separator cases restore context.Style like the others.
						context.Style.Open = ( value as Dalronia.Xml.StringAttribute ); break;
					case "close":
						context.Style.Close = ( value as Dalronia.Xml.StringAttribute ); break;
					case "separators":
						context.Style.Separators = ( value as Dalronia.Xml.StringAttribute ); break;
					case "veryverythinmathspace":
						context.Style.VeryVeryThinMathSpace = ( value as Dalronia.Xml.LengthAttribute ); break;
					case "verythinmathspace":
						context.Style.VeryThinMathSpace = ( value as Dalronia.Xml.LengthAttribute ); break;
					case "thinmathspace":
						context.Style.ThinMathSpace = ( value as Dalronia.Xml.LengthAttribute ); break;
					case "mediummathspace":
						context.Style.MediumMathSpace = ( value as Dalronia.Xml.LengthAttribute ); break;
					case "thickmathspace":
						context.Style.ThickMathSpace = ( value as Dalronia.Xml.LengthAttribute ); break;
					case "verythickmathspace":
						context.Style.VeryThickMathSpace = ( value as Dalronia.Xml.LengthAttribute ); break;
					case "veryverythickmathspace":
						context.Style.VeryVeryThickMathSpace = ( value as Dalronia.Xml.LengthAttribute ); break;
					case "linethickness":
						context.Style.LineThickness = ( value as LineThicknessValue ); break;
					case "numalign":
						context.Style.NumAlign = ( value as AlignmentValue ); break;
					case "denomalign":
						context.Style.DenomAlign = ( value as AlignmentValue ); break;
					case "bevelled":
						context.Style.Bevelled = ( value as Dalronia.Xml.BooleanAttribute ); break;
					case "width":
						context.Style.Width = ( value as Length2 ); break;
					case "height":
						context.Style.Height = ( value as Length2 ); break;
					case "depth":
						context.Style.Depth = ( value as Length2 ); break;
					case "align":
						context.Style.Align = ( value as VariantAttribute ); break;
					case "rowalign":
						context.Style.RowAlign = ( value as RowAlignAttribute ); break;
					case "columnalign":
						context.Style.ColumnAlign = ( value as ColumnAlignList ); break;
					case "columnwidth":
						context.Style.ColumnWidth = ( value as SpaceSeparatedAttribute ); break;
					case "rowspacing":
						context.Style.RowSpacing = ( value as LengthListAttribute ); break;
					case "columnspacing":
						context.Style.ColumnSpacing = ( value as LengthList ); break;
					case "rowlines":
						context.Style.RowLines = ( value as TokenList ); break;
					case "columnlines":
						context.Style.ColumnLines = ( value as TokenList ); break;
					case "frame":
						context.Style.Frame = ( value as FrameStyleValue ); break;
					case "framespacing":
						context.Style.FrameSpacing = ( value as FrameSpacingValue ); break;
					case "equalrows":
						context.Style.EqualRows = ( value as Dalronia.Xml.BooleanAttribute ); break;
					case "equalcolumns":
						context.Style.EqualColumns = ( value as Dalronia.Xml.BooleanAttribute ); break;
					case "side":
						context.Style.Side = ( value as AccentAttribute ); break;
					case "minlabelspacing":
						context.Style.MinLabelSpacing = ( value as Length2 ); break;
					case "rowspan":
						context.Style.RowSpan = ( value as SizeAttribute ); break;
					case "columnspan":
						context.Style.ColumnSpan = ( value as SizeAttribute ); break;
					case "lquote":
						context.Style.LQuote = ( value as Dalronia.Xml.StringAttribute ); break;
					case "rquote":
						context.Style.RQuote = ( value as Dalronia.Xml.StringAttribute ); break;
					case "subscriptshift":
						context.Style.SubscriptShift = ( value as Dalronia.Xml.LengthAttribute ); break;
					case "superscriptshift":
						context.Style.SuperscriptShift = ( value as Dalronia.Xml.LengthAttribute ); break;
					case "notation":
						context.Style.Notation = ( value as NotationValue ); break;
				}
			}
		}
		/// <summary>
		/// Runs the base binding first, then sets this element's elementType code and gives
		/// Children a fresh empty list. ReadSuffix adds to that list, so this must run before
		/// ReadSuffix.
		/// </summary>
		protected override void BindFields()
		{
			base.BindFields();
			elementType = 10;
			Children = new ArrayList();
		}

	}
}
