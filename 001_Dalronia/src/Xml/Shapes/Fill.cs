/*
 * Reads fill settings from an element's attributes and applies them to a content writer as a
 * solid, linear-gradient or radial-gradient fill. Init must run first: it records the owning shape
 * and copies each recognised attribute, matched by its numeric name id, into fields that otherwise
 * keep defaults of white colours, full opacity and a solid type. ApplyFill then picks a fill from
 * the type token and sets or clears a flag on the owner, depending on whether filling is on.
 * Connector is a bare FormulaShape subclass.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Dalronia.Drawing;
using Dalronia.Drawing.Document;
using Dalronia.Drawing.Colors;
using Dalronia.XML.Vml.Drawing;

namespace Dalronia.XML.Shapes
{
    using RgbColorValue = Dalronia.XML.RgbColorValue;
    using AttributeKey = Dalronia.XML.QualifiedName;
    using NodeContext = Dalronia.XML.IXmlNode;
    using NodeSource = Dalronia.XML.ElementInfo;
    using Token = Dalronia.XML.Token;
    using DoubleValue = Dalronia.XML.UnitLength;
    using Coordinate = Dalronia.XML.NumberLength;
    internal class ShapeFill : DrawingElement
    {
		private FormulaShape owner;

		public double Opacity { get {return opacity;} set{opacity = value;} }



		public ShapeFill(AttributeKey name, NodeContext context, NodeSource source) :
			base(name, context, source)
		{

		}

		public ShapeFill()
		{

		}

		public FormulaShape Owner { get{return owner;} set{owner = value;} }

		private RgbColorValue fillColor = new RgbColorValue(System.Drawing.Color.White);

		private double opacity = 1;

		private bool fill = true;

		private RgbColorValue lineColor = new RgbColorValue(System.Drawing.Color.White);
        private double rotation;
        private double focus;
        private CoordinatePair startPoint = new CoordinatePair(new Coordinate(0), new Coordinate(0));
        private CoordinatePair endPoint = new CoordinatePair(new Coordinate(0), new Coordinate(0));
        private BlurOptionsParser method = new BlurOptionsParser(false, false);

		public bool Fill { get {return fill; } set{fill = value; } } 
		
		public RgbColorValue FillColor {get {return fillColor; } set{fillColor = value; } }

        public RgbColorValue LineColor { get { return lineColor; } set { lineColor = value; } }

        public double Rotation {get {return rotation; } set{rotation = value; } }
        public double Focus {
            get { return focus; }
            set { focus = value; }
        }
        
        public CoordinatePair StartPoint { get { return startPoint; } set { startPoint = value; } }
        public CoordinatePair EndPoint { get { return endPoint; } set { endPoint = value; } }

        public BlurOptionsParser Method { get { return method; } set { method = value; } }

        /// <summary>
        /// The default token type 2 selects the solid branch in ApplyFill.
        /// </summary>
        private Token type = new Token(2, "solid");

        public Token Type
        {
            get { return type; }
            set { type = value; }
        }

		internal void Init(FormulaShape shape)
		{
			owner = shape;

			// Ids not listed are skipped. Several ids feed one field, so the last matching entry
			// enumerated wins.
			foreach(DictionaryEntry entry in Attributes)
			{
				switch(((AttributeKey)entry.Key).Id)
				{
					case 223: case 227: case 406: case 699:
                        // Filling stays on only when the token's type is 2; any other token turns
                        // it off.
                        fill = ((Token)entry.Value).Type == 2;
						break;

					case 122: case 226:
						fillColor = (RgbColorValue)entry.Value;
						break;

					case 123:
						lineColor = (RgbColorValue)entry.Value;
						break;

					case 26:
						rotation = ((DoubleValue)entry.Value).Value;
						break;
					case 238: focus = ((DoubleValue)entry.Value).Value;
						break;
					case 239:
						endPoint = (CoordinatePair)entry.Value;
						break;
                    case 240: 
                        startPoint = (CoordinatePair)entry.Value;
						break;
					case 436:
						opacity = ((DoubleValue)entry.Value).Value;

						// Opacity above 1 is divided by 2^16, so 32768 becomes 0.5.
						if (opacity > 1)
							opacity /= Math.Pow(2, 16);
						break;

					case 384: 
						method = (BlurOptionsParser)entry.Value;
						break;
					case 628: Type = (Token)entry.Value;
						break;
				}
			}
		}

		internal void ApplyFill(Dalronia.Drawing.Document.ContentWriter writer)
		{
			// Owner is assigned in Init, so calling this before Init dereferences null. With fill
			// off, the Right flag is cleared and no colour is written.
			if (false == fill) 
			{
				owner.Owner &= ~PageFlags.Right;
				return;
			}

			// Both colours are combined with the owner's pattern and the opacity. The line colour
			// is used only as the gradient's end colour.
			RgbColorValue baseColor = 
				VmlHelper.ApplyOpacity(FillColor, owner.Pattern, opacity);

			RgbColorValue endColor = 
				VmlHelper.ApplyOpacity(LineColor, owner.Pattern, opacity);


			// This solid colour stays the result for any type other than 3 or 4.
			IColor color = (RgbColor)baseColor.Color;

			GradientFill.GradientGeometry geometry;

            List<GradientFill.GradientStop> list = new List<GradientFill.GradientStop>();

            switch (Type.Type)
            {
                case 2: color = (RgbColor)baseColor.Color; break;
                case 3:

                    list.Add(new GradientFill.GradientStop(0,
                        (RgbColor)System.Drawing.Color.White,
					    (RgbColor)baseColor.Color));

                    list.Add(new GradientFill.GradientStop(1,
                        (RgbColor)endColor.Color,
						(RgbColor)System.Drawing.Color.White));


                    // The gradient runs from the origin toward a direction of Rotation minus 90
                    // degrees. Rotation 90 gives angle 0 and the end point (Right, 0); rotation 0
                    // gives (0, -Top).
                    geometry = new GradientFill.GradientGeometry(
                    new Dalronia.Core.Point(0, 0),
                    new Dalronia.Core.Point(
                        owner.ParentGroup.Bounds.Right * Math.Cos(Rotation / 180.0 * Math.PI - Math.PI / 2),
                        owner.ParentGroup.Bounds.Top * Math.Sin(Rotation / 180.0 * Math.PI - Math.PI / 2)),
                    GradientFill.GradientKind.Repeat, list,
                    new AffineMatrix(1, 0, 0, 1, 0, 0));
                    color = new GradientFill(geometry, opacity);
                    break;
                case 4:
                    list.Add(new GradientFill.GradientStop(0,
                        (RgbColor)System.Drawing.Color.White,
                        (RgbColor)baseColor.Color));

                    list.Add(new GradientFill.GradientStop(1,
                        (RgbColor)endColor.Color,
                        (RgbColor)System.Drawing.Color.White));

                    // The centre is half of the bounds' Right and Top. The radius is half the
                    // larger of width and height, and the circle is cast to a point for the second
                    // geometry argument.
                    Dalronia.Core.Point p = new Dalronia.Core.Point(owner.ParentGroup.Bounds.Right / 2, owner.ParentGroup.Bounds.Top / 2);

                    geometry = new GradientFill.GradientGeometry(p, (Dalronia.Core.Point)new Dalronia.Core.Circle(p, Math.Max(owner.ParentGroup.Bounds.Width, owner.ParentGroup.Bounds.Height) / 2),
                    GradientFill.GradientKind.Reflect, list,
                    new AffineMatrix(1, 0, 0, 1, 0, 0));


                    color = new GradientFill(geometry, opacity);

                    break;
            }

			writer.SetFillColor(color);

			// The Right flag is set only after a fill colour has been written.
			owner.Owner |= PageFlags.Right;
		}
	}
}

namespace Dalronia.XML.Shapes.Connectors
{
	/// <summary>
	/// Adds nothing to FormulaShape beyond a parameterless constructor.
	/// </summary>
	internal class Connector : FormulaShape
	{
		public Connector()
		{			
		}	
	}
}
