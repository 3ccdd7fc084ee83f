/*
 * Holds fill settings read from a node's attributes and turns them into a brush. Init must run
 * first: it records the owning ShapeContext and copies recognised attribute values into fields.
 * ApplyGradient then resolves both colours with the opacity, sets a solid, axial or radial brush
 * on the PathBuilder, and updates the owner's Fill pen flag to match. Fields that are never set
 * keep their defaults: white colours, opacity 1, fill on and keyword type 2.
 */
using System;
using System.Collections;

using Dalronia.n0001;
using Dalronia.Drawing;
using Dalronia.Drawing.Document;
using Dalronia.Drawing.Colors;

namespace Dalronia.XML.Geometry
{
	internal class GradientShape : StyleNode
	{
		private ShapeContext owner;
		private double angle;
		private double focus;
		public double Opacity
		{
			get {return opacity;}
			set {opacity=value;}
		}
		private ColorValue fillColor = new ColorValue(System.Drawing.Color.White);
		private double opacity = 1;
		private bool fill = true;
		private ColorValue secondColor = new ColorValue(System.Drawing.Color.White);
		private PointPair startPoint = new PointPair(new PathCoordinate(0), new PathCoordinate(0));
		private PointPair endPoint = new PointPair(new PathCoordinate(0), new PathCoordinate(0));
		private ShapeFlags method = new ShapeFlags(false,false);
		private KeywordValue type = new KeywordValue(2,"solid");
		public GradientShape(AttributeName name, ParseContext nameSpace, PropertyParser node): base(name, nameSpace, node)
		{
			
		}
		public GradientShape(): base()
		{
		}
		public ShapeContext Owner
		{
			get {return owner;}
			set {owner=value;}
		}
		public bool Fill
		{
			get {return fill;}
			set {fill=value;}
		}
		public ColorValue FillColor
		{
			get {return fillColor;}
			set {fillColor=value;}
		}
		public ColorValue SecondColor
		{
			get {return secondColor;}
			set {secondColor=value;}
		}
		public double Angle
		{
			get {return angle;}
			set {angle=value;}
		}
		public double Focus
		{
			get {return focus;}
			set {focus=value;}
		}
		public PointPair StartPoint
		{
			get {return startPoint;}
			set {startPoint=value;}
		}
		public PointPair EndPoint
		{
			get {return endPoint;}
			set {endPoint=value;}
		}
		public ShapeFlags Method
		{
			get{return method;}
			set {method=value;}
		}
		public KeywordValue Type
		{
			get {return type;}
			set {type=value;}
		}
		internal void Init(ShapeContext svgbase)
		{	
			owner=svgbase;
			// Several keys feed the same field, so when more than one of them is present, the one
			// enumerated last wins. Keys that are not recognised are ignored.
			foreach(DictionaryEntry de in Attributes)
			{
				switch(((AttributeName)de.Key).BinaryKey)
				{
					case 26: angle=((LengthValue)de.Value).Number;break;
					case 122:
					case 226: fillColor=(ColorValue)de.Value;break;
					case 123: secondColor=(ColorValue)de.Value;break;
					case 223:
					case 227:
					case 406:
					// Fill stays on only when the keyword's type is 2, and any other keyword type
					// turns it off.
					case 699: fill=((KeywordValue)de.Value).Type == 2;break;
					case 238: focus=((LengthValue)de.Value).Number;break;
					case 239: endPoint=(PointPair)de.Value;break;
					case 240: startPoint=(PointPair)de.Value;break;
					case 436: opacity=((LengthValue)de.Value).Number;break;
					case 384: method=(ShapeFlags)de.Value;break;
					case 628: Type=(KeywordValue)de.Value;break;
				}
			}	
		}
		internal void ApplyGradient(PathBuilder builder)
		{
			// With fill off, the Fill bit is cleared on the owner and no brush is set.
			if (!fill)
			{
				this.Owner.PenStyle &= ~PenStyles.Fill;
				return;
			}
			ColorValue firstColor = Dalronia.XML.Geometry.Drawing.ColorResolver.Resolve(FillColor, this.Owner.ColorContext, opacity);
			ColorValue lastColor = Dalronia.XML.Geometry.Drawing.ColorResolver.Resolve(SecondColor, this.Owner.ColorContext, opacity);
			// This solid brush of the first colour is kept for any type other than 3 or 4.
			BrushColor brush = (BrushColor)(RgbColor)firstColor.Color;
			GradientColor.Gradient gradient;
			ArrayList stops = new ArrayList();
			switch (Type.Type)
			{
				case 2:
					brush = (BrushColor)(RgbColor)firstColor.Color;
					break;
				case 3:
					stops.Add(new GradientColor.Stop(0, (BrushColor)(RgbColor)System.Drawing.Color.White, (BrushColor)(RgbColor)firstColor.Color));
					stops.Add(new GradientColor.Stop(1, (BrushColor)(RgbColor)lastColor.Color, (BrushColor)(RgbColor)System.Drawing.Color.White));
					// The end point lies along Angle, converted from degrees to radians less a
					// quarter turn and scaled by the box's Right and Top. For example, Angle 90
					// gives 0 radians and so the point (Right, 0). The stops run from the first
					// colour at 0 to the second colour at 1.
					gradient = new GradientColor.Gradient(new Point(0, 0), new Point(owner.ShapeHost.Box.Right * Math.Cos(Angle / 180 * Math.PI - Math.PI / 2), owner.ShapeHost.Box.Top * Math.Sin(Angle / 180 * Math.PI - Math.PI / 2)), GradientColor.GradientKind.Axial, stops, new AffineMatrix(1, 0, 0, 1, 0, 0));
					brush = new GradientColor(gradient, opacity);
					break;
				case 4:
					stops.Add(new GradientColor.Stop(0, (BrushColor)(RgbColor)System.Drawing.Color.White, (BrushColor)(RgbColor)firstColor.Color));
					stops.Add(new GradientColor.Stop(1, (BrushColor)(RgbColor)lastColor.Color, (BrushColor)(RgbColor)System.Drawing.Color.White));
					// The radial gradient is centred at half of Right and Top, with a radius of
					// half the larger of width and height. For example, a 200 by 100 box gives a
					// radius of 100.
					Point center = new Point(owner.ShapeHost.Box.Right / 2, owner.ShapeHost.Box.Top / 2);
					gradient = new GradientColor.Gradient(center, (Point)new Circle(center, Math.Max(owner.ShapeHost.Box.Width, owner.ShapeHost.Box.Height) / 2), GradientColor.GradientKind.Radial, stops, new AffineMatrix(1, 0, 0, 1, 0, 0));
					brush = new GradientColor(gradient, opacity);
					break;
			}
			builder.SetBrush(brush);
			// Fill is set only after a brush has been given to the builder.
			this.Owner.PenStyle |= PenStyles.Fill;
		}
	}
}
