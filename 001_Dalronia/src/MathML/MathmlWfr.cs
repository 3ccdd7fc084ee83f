/*
 * Parses MathML attribute values into colours and lengths, and builds the box tree used to measure
 * and paint a formula. The colour attribute copies channels from an already-parsed colour or its
 * own text, and records whether any text was parsed. The size and length attributes turn keywords,
 * signs, named spaces and dimension words into numbers plus a unit code. The length attribute then
 * resolves them against font size, x-height or a reference box dimension. The boxes start at a
 * RowBox, which creates one child per parsed element through CreateChild, adding up widths and
 * taking the largest ascent and descent, and then paints backgrounds and children relative to a
 * shared origin.
 */
namespace Dalronia.MathML
{
	using EncloseNode = Dalronia.MathML.TableElement;
	using FenceNode = Dalronia.MathML.TableRow;
	using ErrorNode = Dalronia.MathML.TableCell;

	internal class MathColorAttribute : Dalronia.Xml.XmlColorAttribute
	{
		/// <summary>
		/// Starts true and is cleared only by Parse, so an instance whose value text is never
		/// parsed reports UseDefault as true.
		/// </summary>
		private bool useDefault = true;

		public MathColorAttribute(Dalronia.Xml.XmlLoader loader) : base(loader)
		{
		}

		public MathColorAttribute(Dalronia.Xml.XmlLoader loader, string value) : base(loader, value)
		{
		}

		public MathColorAttribute(Dalronia.Xml.XmlLoader loader, string value, string name) : base(loader, value, name)
		{
		}

		public MathColorAttribute(Dalronia.Xml.XmlLoader loader, string value, bool inherit) : base(loader, value, inherit)
		{
		}

        public MathColorAttribute(MathMlParser parser, Dalronia.Xml.FO.IAttributeValue attribute) : base(parser)
        {
            // Only a ColorAttribute supplies channels; any other attribute value, including null,
            // falls through to all three channels set to zero.
            Dalronia.Xml.ColorAttribute color = attribute as Dalronia.Xml.ColorAttribute;
            if (color != null)
            {
                RedValue = color.R;
                GreenValue = color.G;
                BlueValue = color.B;
                // Transparency is set only when alpha is exactly 0.0, so any partly transparent
                // source colour is kept opaque.
                TransparentFlag = color.A == 0.0;
            }
            else
            {
                RedValue = GreenValue = BlueValue = 0;
            }
        }

		protected override void Parse(string value)
		{
			useDefault = false;
			base.Parse(value);
		}

		public bool UseDefault
		{
			get
			{
				return useDefault;
			}
		}

	}

	internal class MathSizeAttribute : Dalronia.Xml.LengthAttribute
	{
		/// <summary>
		/// Only one of the three keyword flags is set by Parse, because each keyword test returns
		/// as soon as it matches.
		/// </summary>
		private bool isSmall;

		private bool isNormal;

		private bool isBig;

		private bool isExplicit = true;

		public MathSizeAttribute(MathMlParser parser) : base(parser)
		{
		}

		public MathSizeAttribute(MathMlParser parser, string value, bool explicitSize) : base(parser, value)
		{
			isExplicit = explicitSize;
		}

		public MathSizeAttribute(MathMlParser parser, double size, bool explicitSize) : base(parser)
		{
			// Stores the given size directly with unit code 7 and does no parsing.
			NumericValue = size;
			Unit = 7;
			isExplicit = explicitSize;
		}

		public MathSizeAttribute(MathMlParser parser, string value, double fontSize) : base(parser, value)
		{
            // fontSize is passed as the percent base, so with fontSize 12 a value of 50 percent
            // resolves to 6.
            NumericValue = ToDouble(fontSize, 0, fontSize);
			Unit = 7;
			isExplicit = false;
		}

		/// <summary>
		/// Same resolution as the constructor above, but the caller chooses the explicit flag
		/// instead of it being forced to false.
		/// </summary>
		public MathSizeAttribute(MathMlParser parser, string value, double fontSize, bool explicitSize) : base(parser, value)
		{
            NumericValue = ToDouble(fontSize, 0, fontSize);
			Unit = 7;
			isExplicit = explicitSize;
		}

		protected override void Parse(string value)
		{
			// The keywords are matched exactly and are case-sensitive; each one stores a
			// multiplier with unit code 1, so "small" stores 0.75 and "big" stores 1.15, and any
			// other text is handed to the base parser.
			isNormal = value.Equals("normal");
			if (isNormal)
			{
				NumericValue = 1.0;
				Unit = 1;
				return;
			}
			isSmall = value.Equals("small");
			if (isSmall)
			{
				NumericValue = 0.75;
				Unit = 1;
				return;
			}
			isBig = value.Equals("big");
			if (isBig)
			{
				NumericValue = 1.15;
				Unit = 1;
				return;
			}
			base.Parse(value);
		}

		public bool IsSmall
		{
			get
			{
				return isSmall;
			}
		}

		public bool IsNormal
		{
			get
			{
				return isNormal;
			}
		}

		public bool IsBig
		{
			get
			{
				return isBig;
			}
		}

		/// <summary>
		/// Resets the keyword flags to the "normal" state and leaves the explicit flag as it is.
		/// </summary>
		protected override void InitDefaults()
		{
			isNormal = true;
			isBig = false;
			isSmall = false;
		}

		public bool Explicit
		{
			get
			{
				return isExplicit;
			}
			set
			{
				isExplicit = value;
			}
		}

	}

	internal class MathLengthAttribute : Dalronia.Xml.LengthAttribute
	{
		/// <summary>
		/// Set when the text names width, height, depth or lspace; otherwise filled from
		/// defaultDimension only when the parsed unit code is 0.
		/// </summary>
		private string referenceDimension;

		private char sign = ' ';

		private string defaultDimension = "width";

		public MathLengthAttribute(MathMlParser parser) : base(parser)
		{
		}

		public MathLengthAttribute(MathMlParser parser, string value) : base(parser, value)
		{
		}

		public MathLengthAttribute(MathMlParser parser, string value, string dimensionName) : base(parser, value)
		{
			// Names outside the four known dimensions are ignored, leaving "width" as the default.
			if (dimensionName.Equals("width") || dimensionName.Equals("lspace") || dimensionName.Equals("height") || dimensionName.Equals("depth"))
			{
				defaultDimension = dimensionName;
			}
		}

		protected override void Parse(string value)
		{
			if (value == null)
			{
				return;
			}
			value = value.Trim();
			if (value.Length == 0)
			{
				return;
			}
			// The sign is taken off before parsing, so "-2height" is parsed as "2height" with sign
			// '-'.
			if (value[0] == '+' || value[0] == '-')
			{
				sign = value[0];
                value = value.Remove(0,1);
			}
			value.Replace("%", "*0.01");
			// Only the first dimension word found is stripped, in the order width, height, depth,
			// lspace.
			if (value.IndexOf("width") != -1)
			{
				referenceDimension = "width";
				value = value.Replace("width", "");
			}
			else if (value.IndexOf("height") != -1)
			{
				referenceDimension = "height";
				value = value.Replace("height", "");
			}
			else if (value.IndexOf("depth") != -1)
			{
				referenceDimension = "depth";
				value = value.Replace("depth", "");
			}
			else if (value.IndexOf("lspace") != -1)
			{
				referenceDimension = "lspace";
				value = value.Replace("lspace", "");
			}
			MathMlParser parser = context as MathMlParser;
			if (parser != null)
			{
				if (defaultDimension.Equals("lspace") || defaultDimension.Equals("width"))
				{
					// The longer names are tested first because "thinmathspace" and
					// "thickmathspace" are substrings of their "very" forms; testing the short
					// name first would leave "very" or "veryvery" in front of the number.
					if (value.IndexOf("veryverythinmathspace") != -1)
					{
						value = value.Replace("veryverythinmathspace", parser.Style.VeryVeryThinMathSpace.ToString());
					}
					else if (value.IndexOf("verythinmathspace") != -1)
					{
						value = value.Replace("verythinmathspace", parser.Style.VeryThinMathSpace.ToString());
					}
					else if (value.IndexOf("thinmathspace") != -1)
					{
						value = value.Replace("thinmathspace", parser.Style.ThinMathSpace.ToString());
					}
					else if (value.IndexOf("mediummathspace") != -1)
					{
						value = value.Replace("mediummathspace", parser.Style.MediumMathSpace.ToString());
					}
					else if (value.IndexOf("veryverythickmathspace") != -1)
					{
						value = value.Replace("veryverythickmathspace", parser.Style.VeryVeryThickMathSpace.ToString());
					}
					else if (value.IndexOf("verythickmathspace") != -1)
					{
						value = value.Replace("verythickmathspace", parser.Style.VeryThickMathSpace.ToString());
					}
					else if (value.IndexOf("thickmathspace") != -1)
					{
						value = value.Replace("thickmathspace", parser.Style.ThickMathSpace.ToString());
					}
				}
			}
			// A bare dimension word such as "height" is empty once stripped, so it is parsed as
			// 1.0 against that dimension.
			if (value.Length == 0)
			{
				value = "1.0";
			}
			base.Parse(value);
			if (Unit == 0)
			{
				if (referenceDimension == null || referenceDimension.Length == 0)
				{
					referenceDimension = defaultDimension;
				}
			}
		}

		/// <summary>
		/// Resolves the length against a concrete box: unit 9 is scaled from a chosen reference,
		/// unit 0 is multiplied by the named dimension, and a leading sign turns the result into an
		/// offset from the default dimension.
		/// </summary>
		public double ToDouble(double fontSize, double xHeight, double lspace, double width, double height, double depth)
		{
			double reference = 0;
			double result;
			double baseValue;
            if (Unit == 9)
			{
                // "lspace" and an unknown name match no case here, so a unit-9 length naming
                // lspace has a reference of 0.
                switch (referenceDimension)
                {
                    case "width":
                        reference = width;
                        break;
                    case "height":
                        reference = height;
                        break;
                    case "depth":
                        reference = depth;
                        break;
                }
                // Without a named dimension, width is used as the unit-9 reference only when the
                // default is width; any other default leaves the reference at 0.
                if (referenceDimension == null || referenceDimension.Length == 0)
				{
					if (defaultDimension.Equals("width"))
					{
						reference = width;
					}
				}
			}
			result = ToDouble(fontSize, xHeight, reference);
			if (Unit == 0)
			{
                switch (referenceDimension)
                {
                    case "lspace":
                        result = result * lspace;
                        break;
                    case "width":
                        result = result * width;
                        break;
                    case "height":
                        result = result * height;
                        break;
                    case "depth":
                        result = result * depth;
                        break;
                }
			}
			baseValue = 0;
			if (sign == ' ')
			{
				return result;
			}
            // Example: with default "height", height 10 and text "-15" resolving to 15, the result
            // is 10 - 15 = -5, which the check below raises to 0.
            switch (defaultDimension)
            {
                case "lspace":
                    baseValue = lspace;
                    break;
                case "width":
                    baseValue = width;
                    break;
                case "height":
                    baseValue = height;
                    break;
                case "depth":
                    baseValue = depth;
                    break;
            }
            if (sign == '+')
			{
				result += baseValue;
			}
			else
			{
				result = baseValue - result;
			}
			// Only a non-width dimension is clamped at zero, and only when its base is positive; a
			// width offset may stay negative.
			if (!defaultDimension.Equals("width") && result < 0 && baseValue > 0)
			{
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// With a 20 point percentBase, unit 9 and value 50 give 20 * 50 / 100 = 10; unit 1
		/// multiplies by fontSize and unit 2 by xHeight.
		/// </summary>
		public double ToDouble(double fontSize, double xHeight, double percentBase)
		{
			// Text that needs context is rebuilt with its units expanded from the given sizes and
			// measured by a fresh base LengthAttribute.
			if (NeedsContext)
			{
				Dalronia.Xml.LengthAttribute attribute = new Dalronia.Xml.LengthAttribute(context, ExpandUnits(DeferredText, fontSize, xHeight, percentBase));
				return attribute.ToPoints();
			}
			switch (Unit)
			{
				case 9:
				{
					return percentBase * Value / 100;
				}
				case 1:
				{
					return fontSize * Value;
				}
				case 2:
				{
					return xHeight * Value;
				}
				case 3:
				{
					return 0.7443 * Value;
				}
			}
			// Units not handled above, including unit 0, are converted by ToPoints, which knows
			// nothing of the reference sizes.
			return ToPoints();
		}

		public double ToPoints()
		{
			// Codes 0 and 7 pass the value through; code 4 multiplies by 72, code 5 divides by
			// 2.54 before that, and code 6 divides by 25.4, so 2.54 under code 5 gives 72;
			// unlisted codes give 0.
			switch (Unit)
			{
				case 0:
				{
					return Value;
				}
				case 3:
				{
					return 0.7443 * Value;
				}
				case 4:
				{
					return Value * 72;
				}
				case 5:
				{
					return Value / 2.54 * 72;
				}
				case 6:
				{
					return Value / 25.4 * 72;
				}
				case 8:
				{
					return 12 * Value;
				}
				case 7:
				{
					return Value;
				}
				default:
				{
					return 0;
				}
			}
		}

		public string DefaultDimension
		{
			get
			{
				return defaultDimension;
			}
			set
			{
				// Names outside the four known dimensions are silently ignored and the previous
				// default is kept.
				if (value.Equals("width") || value.Equals("lspace") || value.Equals("height") || value.Equals("depth"))
				{
					defaultDimension = value;
				}
			}
		}

	}

	internal class LayoutBox
	{
		/// <summary>
		/// Ascent and descent measure from the baseline; Height is their sum and Width is
		/// startMargin plus endMargin.
		/// </summary>
		internal double ascent;

		internal double descent;

		internal double endMargin;

		internal double startMargin;

		protected MathElement node;

		protected LayoutBox parent;

		protected Dalronia.Xml.FO.Borders.TextMeasurer style;

		/// <summary>
		/// Vertical offset relative to the parent; AbsoluteShift adds up the offsets of all
		/// ancestors.
		/// </summary>
		protected double shift = 0;

		/// <summary>
		/// Horizontal position relative to the parent; AbsoluteX adds up x along the parent chain.
		/// </summary>
		protected double x = 0;

        public bool isSpacer = false;

		public Dalronia.Drawing.Fonts.IFont Font;

		public LayoutBoxList children = new LayoutBoxList();

		public LayoutBox(LayoutBox parentBox, MathElement element)
		{
			node = element;
			parent = parentBox;
		}

		public double Ascent
		{
			get
			{
				return ascent;
			}
			set
			{
				ascent = value;
			}
		}

		public double Descent
		{
			get
			{
				return descent;
			}
			set
			{
				descent = value;
			}
		}

		public double End
		{
			get
			{
				return endMargin;
			}
			set
			{
				endMargin = value;
			}
		}

		public double Start
		{
			get
			{
				return startMargin;
			}
			set
			{
				startMargin = value;
			}
		}

		public double Width
		{
			get
			{
				return startMargin + endMargin;
			}
		}

		public double Height
		{
			get
			{
				return ascent + descent;
			}
		}

		protected virtual void Format(Dalronia.Drawing.FontProvider fonts)
		{
		}

		/// <summary>
		/// Each box paints its background before its children, so child backgrounds are drawn over
		/// the parent's; every level receives the same originY.
		/// </summary>
		public virtual void Paint(Dalronia.Drawing.Document.Faces.PageOutput output, double originY)
		{
			PaintBackground(output, originY);
			if (children.Count > 0)
			{
				foreach (LayoutBox child in children)
				{
					child.Paint(output, originY);
				}
			}
		}

		public virtual void PaintBackground(Dalronia.Drawing.Document.Faces.PageOutput output, double originY)
		{
			// Row boxes and boxes created for a null element paint no background.
			if (this is RowBox)
			{
				return;
			}
			if (this.Node == null)
			{
				return;
			}
			Dalronia.Drawing.Colors.IColor color = this.Node.ScriptSize.ToColor(output.Resources);
			// The rectangle runs from Start left of the absolute x to End right of it, and from
			// Ascent above to Descent below the shifted baseline at originY minus AbsoluteShift.
			output.CurrentDocument.SetFillColor(color).AddRectangle(new Dalronia.Core.Rectangle2(AbsoluteX - Start, originY - AbsoluteShift - Ascent, AbsoluteX + End, originY - AbsoluteShift + Descent)).PaintPath(Dalronia.Drawing.Document.PageFlags.Right);
		}

		/// <summary>
		/// Chooses a box class from the element's Type code and, for code 2, from its TokenKind; a
		/// code with no case produces no child, which is neither added nor returned.
		/// </summary>
		protected LayoutBox CreateChild(MathElement element, Dalronia.Drawing.FontProvider fonts)
		{
			LayoutBox child = null;
			if (element == null)
			{
				// A null element still gets a plain box, which is added to the children but never
				// formatted.
				child = new LayoutBox(this, null);
			}
			else
			{
				switch (element.Type)
				{
					case 2:
					{
						AttributeHelper helper = element as AttributeHelper;
						if (helper.TokenKind == 3)
						{
							child = new StretchBox(this, helper as OperatorElement);
						}
						else if (helper.TokenKind == 5)
						{
							child = new LabelBox(this, helper as TextNode);
						}
						else
						{
							child = new MathTextElement(this, helper);
						}
						break;
					}
					case 3:
					case 11:
					{
						child = new AlignedRowBox(this, element as InferredRow);
						break;
					}
					case 4:
					{
						child = new FractionBox(this, element as Fraction);
						break;
					}
					case 5:
					case 6:
					{
						child = new RadicalBox(this, element as RadicalNode);
						break;
					}
					case 7:
					case 8:
					case 9:
					{
						child = new ScriptBox(this, element as SubSupElement);
						break;
					}
					case 10:
					{
						child = new SequenceBox(this, element as MStyleElement);
						break;
					}
					case 13:
					{
						child = new ContentBox(this, element as RowNode);
						break;
					}
					case 12:
					{
						child = new ContainerBox(this, element as ContainerNode);
						break;
					}
					case 14:
					case 15:
					case 16:
					{
						child = new UnderOverBox(this, element as UnderOverElement);
						break;
					}
					case 17:
					{
						child = new PairedRowsBox(this, element as MultiScripts);
						break;
					}
					case 18:
					{
						child = new LayoutBox(this, element);
						break;
					}
					case 20:
					{
						child = new EncloseBox(this, element as EncloseNode);
						break;
					}
					case 21:
					case 24:
					{
						child = new FenceBox(this, element as FenceNode);
						break;
					}
					case 22:
					{
						child = new ErrorBox(this, element as ErrorNode);
						break;
					}
					case 26:
					{
						child = new EnclosureBox(this, element as Menclose);
						break;
					}
					case 27:
					{
						child = new RowBox2(this, element as ActionBox);
						break;
					}
				}
			}
			if (child != null)
			{
				// The child is placed at the parent's current Width, so the caller must grow End
				// by each child's width before creating the next one, or children overlap; with
				// Start 0 and two children of widths 5 and 3 added, the third lands at 8.
				child.X = Width;
				if (element != null)
				{
				    child.Format(fonts);
				}
				children.Add(child);
			}
			return child;
		}

		public MathElement Node
		{
			get
			{
				return node;
			}
		}

		public LayoutBox Parent
		{
			get
			{
				return parent;
			}
			set
			{
				parent = value;
			}
		}

		public Dalronia.Xml.FO.Borders.TextMeasurer Style
		{
			get
			{
				return style;
			}
			set
			{
				style = value;
			}
		}

		public double AbsoluteShift
		{
			get
			{
				if (Parent != null)
				{
					return shift + Parent.AbsoluteShift;
				}
				return shift;
			}
			set
			{
				shift = value;
			}
		}

		public virtual double Shift
		{
			get
			{
				return shift;
			}
			set
			{
				shift = value;
			}
		}

		public double AbsoluteX
		{
			get
			{
				if (Parent != null)
				{
					return x + Parent.AbsoluteX;
				}
				return x;
			}
			set
			{
				x = value;
			}
		}

		public double X
		{
			get
			{
				return x;
			}
			set
			{
				x = value;
			}
		}

		/// <summary>
		/// Moves a baseline shift up the tree to the nearest RowBox, which trades descent for
		/// ascent by the amount; a ScriptBox on the way stops it.
		/// </summary>
		protected void ShiftBaseline(double amount)
		{
			if (Parent is RowBox)
			{
				Descent -= amount;
				Ascent += amount;
				return;
			}
			if (Parent is ScriptBox)
			{
				return;
			}
			Parent.ShiftBaseline(amount);
		}
	}

	/// <summary>
	/// ArrayList with a LayoutBox indexer; an item of another type reads back as null because of
	/// the as cast.
	/// </summary>
	internal class LayoutBoxList : System.Collections.ArrayList
	{
		public LayoutBoxList() : base()
		{
		}

		public LayoutBox this[int index]
		{
			get
			{
				return base[index] as LayoutBox;
			}
			set
			{
                base[index] = value;
			}
		}
	}

	/// <summary>
	/// Root of the box tree, built from the parser rather than from an element, so it has no parent
	/// or node.
	/// </summary>
	internal class RowBox : LayoutBox
	{
		private MathMlParser element;

		public RowBox(MathMlParser parser) : base(null, null)
		{
			element = parser;
		}

		public void Format(Dalronia.Drawing.FontProvider fonts)
		{
			if (element == null)
			{
				return;
			}
			System.Collections.ArrayList contents = element.Contents;
			// Starting at negative infinity lets the first child's ascent and descent win the
			// first Max comparison.
			Descent = Ascent = double.NegativeInfinity;
			if (contents.Count > 0)
			{
				foreach (MathElement item in contents)
				{
					LayoutBox child = CreateChild(item, fonts);
					if (child != null)
					{
						End += child.Width;
						Descent = System.Math.Max(Descent, child.Descent);
						Ascent = System.Math.Max(Ascent, child.Ascent);
					}
				}
			}
			else
			{
				Descent = Ascent = 0;
			}
			// Setting Shift to Descent puts the baseline Descent above the bottom; with ascent 8
			// and descent 3, Paint uses origin 11 and the baseline falls at 11 - 3 = 8.
			Shift = Descent;
			if (children.Count > 0)
			{
				Font = children[0].Font;
			}
			else
			{
				// When no child box was created, the row gets tiny non-zero sizes in place of zero
				// or negative infinity.
				Descent = Ascent = Start = End = 0.001;
			}
		}

		public void Paint(Dalronia.Drawing.Document.Faces.PageOutput output)
		{
			// Passes the row's own Height as the origin, which places the row's bottom at that
			// origin.
			base.Paint(output, Height);
		}

		public MathMlParser Element
		{
			get
			{
				return element;
			}
		}
	}

}
