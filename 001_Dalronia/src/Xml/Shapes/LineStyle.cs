/*
 * Holds the stroke settings of a shape element. Init resets the defaults, then copies the on/off,
 * colour, opacity, pattern, dash, arrow and weight attributes into fields. ApplyLineStyle later
 * writes colour, width and dash pattern to a ContentWriter and records in the owner's PageFlags
 * whether the outline is stroked. Init must run before ApplyLineStyle, because ApplyLineStyle
 * reads the owner that Init stores.
 */
using System;
using System.Collections;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Document;
using Dalronia.XML.Vml.Drawing;

namespace Dalronia.XML.Shapes
{
    using RgbColorValue = Dalronia.XML.RgbColorValue;
    using AttributeKey = Dalronia.XML.QualifiedName;
    using NodeContext = Dalronia.XML.IXmlNode;
    using NodeSource = Dalronia.XML.ElementInfo;
    using Token = Dalronia.XML.Token;
    using DoubleValue = Dalronia.XML.UnitLength;
    using Coordinate = Dalronia.XML.UnitLength;
    internal class LineStyle : DrawingElement
	{
		#region Поля и свойства

        /// <summary>
        /// Attribute ids that Init compares with the Id of each QualifiedName key; several ids feed
        /// the same field.
        /// </summary>
        private const int AttrColor = 122;
        private const int AttrDashStyle = 154;
        private const int AttrEndArrow = 189;
        private const int AttrEndArrowLength = 190;
        private const int AttrEndArrowWidth = 191;
        private const int AttrOn = 406;
        private const int AttrOpacity = 436;
        private const int AttrStartArrow = 558;
        private const int AttrStartArrowLength = 559;
        private const int AttrStartArrowWidth = 560;
        private const int AttrOnAlt = 573;
        private const int AttrStrokeColor = 581;
        private const int AttrWeight = 583;
        private const int AttrPattern = 585;
        private const int AttrStrokeWeight = 674;
        private const int AttrOnAlt2 = 698;
        /// <summary>
        /// Token type that Init reads as true; any other type on an on/off attribute counts as
        /// false.
        /// </summary>
        private const int TrueToken = 2;
        private const int DefaultArrowType = 2;
        private const int DefaultArrowSize = 3;

        private FormulaShape context;
        private bool isEnabled = true;
        private RgbColorValue lineColor;
		private double lineWidth;
		private double scale;

		private Token pattern;
		private Token dashStyle;

		private int startArrowType;
		private int startArrowWidth;
		private int startArrowLength;
		private int endArrowType;
		private int endArrowWidth;
		private int endArrowLength;
		private bool arrow;

		public FormulaShape Context
		{
            get { return context; }
            set { context = value; }
		}
		public bool IsEnabled
		{
			get { return isEnabled; }
			set { isEnabled = value; }
		}
		public RgbColorValue LineColor
		{
			get { return lineColor; }
			set { lineColor = value; }
		}
		public double LineWidth
		{
			get { return lineWidth; }
			set { lineWidth = value; }
		}
		public double Scale
		{
			get { return scale; }
			set { scale = value; }
		}
		public Token Pattern
		{
			get { return pattern; }
			set { pattern = value; }
		}
		public int StartArrowType
		{
			get { return startArrowType; }
			set { startArrowType = value; }
		}
		public int StartArrowWidth
		{
			get { return startArrowWidth; }
			set { startArrowWidth = value; }
		}
		public int StartArrowLength
		{
			get { return startArrowLength; }
			set { startArrowLength = value; }
		}
		public int EndArrowType
		{
			get { return endArrowType; }
			set { endArrowType = value; }
		}
		public int EndArrowWidth
		{
			get { return endArrowWidth; }
			set { endArrowWidth = value; }
		}
		public int EndArrowLength
		{
			get { return endArrowLength; }
			set { endArrowLength = value; }
		}
		public Token DashStyle
		{
			get { return dashStyle; }
			set { dashStyle = value; }
		}
		public bool Arrow
		{
			get { return arrow; }
			set { arrow = value; }
		}

		#endregion

		#region Конструкторы

		/// <summary>
		/// The parameterless constructor applies the defaults at once; the element constructor
		/// below leaves them to Init, which calls Reset first.
		/// </summary>
		public LineStyle()
		{
			this.Reset();
		}
		/// <summary>
		/// Sets width and scale to 1 and the colour to black, gives both arrow ends the default
		/// type and size, and sets Arrow to false; pattern and dash style are left as they are.
		/// </summary>
		private void Reset()
		{
            context = null;
            isEnabled = true;
			lineWidth = 1;
			scale = 1;
            lineColor = new RgbColorValue(System.Drawing.Color.Black);

			startArrowType = DefaultArrowType;
			startArrowWidth = DefaultArrowSize;
			startArrowLength = DefaultArrowSize;
			endArrowType = DefaultArrowType;
			endArrowWidth = DefaultArrowSize;
			endArrowLength = DefaultArrowSize;

			Arrow = false;
		}

		#endregion

		public LineStyle(AttributeKey name, NodeContext parent, NodeSource source)
            : base(name, parent, source)
		{}

		#region Служебные методы

		#region IAttributes
		/// <summary>
		/// Reset runs first so a reused element drops values from an earlier Init. The owner is
		/// stored before the loop because the weight case resolves its length against it. When two
		/// ids map to one field, such as color and stroke color, the entry the enumeration visits
		/// last wins.
		/// </summary>
		internal void Init(FormulaShape owner)
		{
			this.Reset();
            context = owner;
			foreach (DictionaryEntry entry in Attributes)
			{
                switch (((AttributeKey)entry.Key).Id)
				{
					case AttrOn:
					case AttrOnAlt:
					case AttrOnAlt2:
						if (((Token)entry.Value).Type == TrueToken) isEnabled = true; else isEnabled = false;
						break;
                    case AttrColor:
                    case AttrStrokeColor: lineColor = (RgbColorValue)entry.Value; break;
                    case AttrOpacity: scale = ((Coordinate)entry.Value).Value; break;
                    case AttrPattern: pattern = (Token)entry.Value; break;
                    case AttrDashStyle: dashStyle = (Token)entry.Value; break;
                    // Naming either arrow end sets Arrow, whatever the arrow type is.
                    case AttrStartArrow: startArrowType = (((Token)entry.Value).Type); Arrow = true; break;
                    case AttrStartArrowLength: startArrowLength = (((Token)entry.Value).Type); break;
                    case AttrStartArrowWidth: startArrowWidth = (((Token)entry.Value).Type); break;
                    case AttrEndArrow: endArrowType = (((Token)entry.Value).Type); Arrow = true; break;
                    case AttrEndArrowLength: endArrowLength = (((Token)entry.Value).Type); break;
                    case AttrEndArrowWidth: endArrowWidth = (((Token)entry.Value).Type); break;
                    case AttrWeight:
                    // Weight is resolved through GetLength with the Fraction context and the
                    // owner, then stored through the property.
                    case AttrStrokeWeight: LineWidth = ((DoubleValue)entry.Value).GetLength(LengthContext.Fraction, context); break;
				}
			}
		}
		/// <summary>
		/// Пребразование в указанный вывод (целевой файл)
		/// </summary>
		/// <param name="doc">Документ, в котором рисуется деталь</param>
        internal void ApplyLineStyle(ContentWriter doc)
		{
			// A switched-off stroke clears PageFlags.Left on the owner and writes no stroke state,
			// so a flag set by an earlier ApplyLineStyle does not remain.
			if (!isEnabled)
			{
                context.Owner &= (~PageFlags.Left);
				return;
			}

            // The colour goes through ApplyOpacity with the owner's pattern and the opacity scale;
            // when that yields null, the writer keeps its current stroke colour.
            if (VmlHelper.ApplyOpacity(lineColor, Context.Pattern, Scale) != null)
				doc.SetStrokeColor((RgbColor) VmlHelper.ApplyOpacity(lineColor, Context.Pattern, Scale).Color);

			doc.SetLineWidth(lineWidth);

            // DashStyleKeywords maps the dash token to the array passed to SetDashPattern.
            doc.SetDashPattern(DashStyleKeywords.GetDashArray(DashStyle));

            // The flag is set only after colour, width and dash are written, and it marks the
            // outline as stroked for the owner.
            context.Owner |= (PageFlags.Left);
		}

		#endregion

		#endregion
	}
	
}
