/*
 * Draws a drop shadow for a shape by repainting its path, or its Connections element when UsePath
 * is false, shifted by an offset and painted in the shadow colour at the given opacity. Init reads
 * the attributes, Draw paints one or two copies depending on the type token, and Arrange widens
 * the shape's bounds by the offsets. For each copy, the OffsetX and OffsetY of the drawn element's
 * Transform are shifted for one Draw call, and a saved clone is put back afterwards.
 */
using System;
using System.Collections;
using Dalronia.Core;
using Dalronia.Drawing;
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
using Rectangle2 = Dalronia.Core.Rectangle2;
    internal class ShadowEffect : DrawingElement
	{
        /// <summary>
        /// Attribute ids that Init compares with each key's Id.
        /// </summary>
        private const int AttrColor = 122;
        private const int AttrColor2 = 123;
        private const int AttrOffset = 403;
        private const int AttrOffset2 = 404;
        private const int AttrOn = 406;
        private const int AttrOpacity = 436;
        private const int AttrType = 628;
        private const int TrueToken = 2;
        /// <summary>
        /// Token types of the shadow type attribute; any other type draws nothing.
        /// </summary>
        private const int SingleShadow = 2;
        private const int DoubleShadow = 3;

		FormulaShape context;
		/// <summary>
		/// Off by default, so nothing is drawn unless an on attribute carries the true token.
		/// </summary>
		bool isOn = false;
		public FormulaShape Context
		{
            get { return context; }
            set { context = value; }
		}
		public bool UsePath
		{
			get { return usePath; }
			set { usePath = value; }
		}
        /// <summary>
        /// Attributes that are absent keep the field defaults declared below; those initializers
        /// run at construction, before Init can be called, wherever they sit in the class.
        /// </summary>
        internal void Init(FormulaShape owner) 
		{
            context = owner;
            foreach (DictionaryEntry entry in Attributes)
			{
                switch (((AttributeKey)entry.Key).Id)
				{
                    case AttrColor: color = (RgbColorValue)entry.Value; break;
                    case AttrColor2: color2 = (RgbColorValue)entry.Value; break;
                    case AttrOffset: offset = (CoordinatePair)entry.Value; break;
                    case AttrOffset2: offset2 = (CoordinatePair)entry.Value; break;
                    case AttrOn: if (((Token)entry.Value).Type == TrueToken) isOn = true; else isOn = false; break;
                    case AttrType: type = (Token)entry.Value; break;
                    // Opacity takes the raw Value of the length rather than resolving it through
                    // GetLength.
                    case AttrOpacity: opacity = ((DoubleValue)entry.Value).Value; break;
				}
			}
		}

        private Token type = new Token(SingleShadow, "single"); 
        private RgbColorValue color = new RgbColorValue((System.Drawing.Color)new RgbColor(0x80 / 255d, 0x80 / 255d, 0x80 / 255d)); 
        private RgbColorValue color2 = new RgbColorValue((System.Drawing.Color)new RgbColor(0xcb / 255d, 0xcb / 255d, 0xcb / 255d));
        /// <summary>
        /// The first copy defaults to an offset of 2 by 2 and the second to 0 by 0, both resolved
        /// with the Fraction context.
        /// </summary>
        private CoordinatePair offset = new CoordinatePair(new DoubleValue(2, LengthContext.Fraction), new DoubleValue(2, LengthContext.Fraction));
        private CoordinatePair offset2 = new CoordinatePair(new DoubleValue(0, LengthContext.Fraction), new DoubleValue(0, LengthContext.Fraction));
		private double opacity=1;
		private bool usePath = true;

        public ShadowEffect(AttributeKey name, NodeContext parent, NodeSource source)
            : base(name, parent, source)
		{}

        public ShadowEffect()
        {}

        /// <summary>
        /// Пребразование в указанный вывод (целевой файл)
        /// </summary>
        /// <param name="doc">Документ, в котором рисуется деталь</param>
        public void Draw(ContentWriter doc)
        {
			if (!isOn) return;

			switch (type.Type) 
			{
                case SingleShadow:
                    DrawShadow(doc);
					return;
                case DoubleShadow:
                    DrawDoubleShadow(doc);
					return;
			}
		}

		private void DrawDoubleShadow(ContentWriter doc)
		{
			DrawShadow(doc, color, offset);
			
            // A second offset that resolves to (0, 0) is replaced by the first offset negated, so
            // with the default (2, 2) the second copy lands at (-2, -2).
            if (offset2.X.GetLength(LengthContext.Fraction, context) == 0 && offset2.Y.GetLength(LengthContext.Fraction, context) == 0)
            {
                DrawShadow(doc, color2, new CoordinatePair(new DoubleValue(-offset.X.GetLength(LengthContext.Fraction, context), LengthContext.Fraction), new DoubleValue(-offset.Y.GetLength(LengthContext.Fraction, context), LengthContext.Fraction)));
				return;
			}

			DrawShadow(doc, color2, offset2);
		}
		/// <summary>
		/// The shape's transform is cloned before the offset is added and the clone is assigned
		/// back afterwards, so the shift does not stay for the real shape or for a second shadow
		/// copy. X moves by +x and Y by −y.
		/// </summary>
		private void DrawShadow(ContentWriter doc, RgbColorValue fColor, CoordinatePair pos)
		{
			PathShape shape;
			bool flag = usePath;
            ShapeFill fill = context.Fill;

            if (flag)
                shape = this.context.Path;
            else
                shape = this.context.Connections;

			AffineMatrix transform = shape.Transform.Clone();
            shape.Transform.OffsetX += pos.X.GetLength(LengthContext.Fraction, context);
            shape.Transform.OffsetY -= pos.Y.GetLength(LengthContext.Fraction, context);

			// Stroke and fill colours are written after ApplyFill, so they are the last colours
			// set before the shape draws; ApplyOpacity receives no pattern here.
			fill.ApplyFill(doc);

            doc.SetStrokeColor((RgbColor)VmlHelper.ApplyOpacity(fColor, null, opacity).Color);
            doc.SetFillColor((RgbColor)VmlHelper.ApplyOpacity(fColor, null, opacity).Color);
			shape.Draw(doc);

            shape.Transform = transform;
		}
		//Пребразование в указанный вывод (целевой файл)
		private void DrawShadow(ContentWriter doc)
		{			
			DrawShadow(doc, color, offset);
		}
        /// <summary>
        /// Если есть "тень", расширить bounds на размер x, y "тени"
        /// </summary>
        /// <param name="bounds">bounds текущей фигуры</param>
        public override void Arrange(Rectangle2 bounds)
        {
            // A missing offset part counts as 0.
            double x=offset.X==null?0:offset.X.GetLength(LengthContext.Fraction, context);
            double y = offset.Y == null ? 0 : offset.Y.GetLength(LengthContext.Fraction, context);
            double x1 = offset2.X == null ? 0 : offset2.X.GetLength(LengthContext.Fraction, context);
            double y1 = offset2.Y == null ? 0 : offset2.Y.GetLength(LengthContext.Fraction, context);

            double left = Math.Min(x, x1);
            double right = Math.Max(x, x1);
            double top = Math.Min(y, y1);
            double bottom = Math.Max(y, y1);

            // Negative x offsets grow Left and positive ones grow Right. The shadow is drawn with y
            // subtracted, so positive y offsets lower Bottom and negative ones raise Top. For
            // offsets (2, 2) and (0, 0), Right grows by 2 and Bottom drops by 2.
            bounds.Left += Math.Min(0, left);
            bounds.Right += Math.Max(0, right);            
            bounds.Top += Math.Max(0, -top);
            bounds.Bottom += Math.Min(0, -bottom);
        }
	}
}
