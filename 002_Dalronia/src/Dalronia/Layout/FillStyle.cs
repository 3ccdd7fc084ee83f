/*
 * Turns the fill settings of a VML shape into a fill colour or a gradient for the pen. Load reads
 * the fill child element, the path child and the shape's own attributes into the nullable fields
 * of ShapeStyle. Set then uses either a solid colour scaled by opacity or, for gradient type 1, a
 * gradient built by CreateGradient and AddStops over the transformed viewport. Values that Load
 * leaves null fall back to the ShapeStyle defaults, such as white colours, opacity 1 and angle 0.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Dalronia.Collections;
using Dalronia.Drawing;
using Dalronia.Drawing.Colors;
using Dalronia.Layout.Attributes;
using Dalronia.Publisher.Rendering;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Styles;
using Dalronia.Xml.Css.Attributes;
using Dalronia.Components;
using Dalronia.Xml.Collections;
using ElementNode = Dalronia.Components.ElementNode;


namespace Dalronia.Layout
{
	using NumericAttribute = Dalronia.Xml.Attributes.LengthAttribute;
	using ColorValueAttribute = Dalronia.Xml.Attributes.ColorAttribute;
	using LengthValue = Dalronia.Xml.Attributes.NumberAttribute;
	using IRectangleGeometry = Dalronia.IBoxGeometry;
	using PageBounds = Dalronia.BoundingBox;
	/// <summary>
	/// Эффект для VML фигуры.
	/// </summary>
	internal class FillStyle : ShapeStyle
	{
		/// <summary>
		/// Загружает атрибуты для фигуры. Вызывается первым.
		/// </summary>
		/// <param name="renderer">Состояние контекста рендеринга.</param>
		/// <param name="element">Тэг, от которого загружаются атрибуты.</param>
		public override void Load(SvgRenderer renderer, ElementNode element)
		{
			ElementNode fillElement;
			// The on attribute of the fill child wins, and the shape's filled attribute decides
			// only when it is absent. A missing child also yields null here, so that case reaches
			// the fallback too.
			fillEnabled = ShapeStyle.ReadBoolAttribute(fillElement = element.FindChild(renderer.AttributeNames.FillTag), renderer.AttributeNames.OnAttribute);
			if (!fillEnabled.HasValue)
			{
				fillEnabled = ShapeStyle.ReadBoolAttribute(element, renderer.AttributeNames.FilledAttribute);
			}
			// This path flag is stored in strokeEnabled, which IsVisible also checks, so a path
			// that switches it off hides the whole fill.
			strokeEnabled = ShapeStyle.ReadBoolAttribute(element.FindChild(renderer.AttributeNames.PathTag), renderer.AttributeNames.FillOkAttribute);
			if (fillElement != null)
			{
				gradientType = ShapeStyle.ReadIntAttribute(fillElement, renderer.AttributeNames.TypeAttribute);
				opacity = ShapeStyle.ReadFractionAttribute(fillElement, renderer.AttributeNames.OpacityAttribute);
				fillColor = ShapeStyle.ReadColorAttribute(fillElement, renderer.AttributeNames.ColorAttribute);
				secondaryColor = ShapeStyle.ReadColorAttribute(fillElement, renderer.AttributeNames.Color2Attribute);
				colorStops = fillElement.Attributes.Get(renderer.AttributeNames.ColorsAttribute) as Dalronia.Xml.Attributes.ListAttribute;
				focusValue = ShapeStyle.ReadFractionAttribute(fillElement, renderer.AttributeNames.FocusAttribute);
				NumericAttribute v;
				if ((v = fillElement.Attributes.Get(renderer.AttributeNames.AngleAttribute) as NumericAttribute) != null)
				{
					angle = v.GetLength(
							Dalronia.Xml.Attributes.AttributeKind.Degree,
							renderer,
						UnitResolverBase.LengthProperty.Auto);
				}
			}

			// The shape's fillcolor attribute is used only when the fill child gave no colour,
			// including when there is no fill child at all.
			fillColor = fillColor ?? ShapeStyle.ReadColorAttribute(element, renderer.AttributeNames.FillColorAttribute);
		}
		public bool Set(SvgRenderer renderer, GraphicsContext pen)
		{
			// In skip mode no colour is set and the fill counts as handled, so visibility is not
			// checked.
			if (renderer.Mode == SvgRenderer.RenderMode2.Skip)
			{
				return true;
			}
			if (!this.IsVisible)
			{
				return false;
			}

			ColorValue cColor = this.FillColor.WithScale(this.Opacity);
			// For gradient type 1 the gradient result replaces the opacity-scaled colour; any
			// other value, or none, keeps the solid colour.
			if (this.gradientType == 1)
			{
				cColor = CreateGradient(renderer);
			}

			pen.SetFillColor(cColor);
			return true;
		}
		private ColorValue CreateGradient(SvgRenderer renderer)
		{
			GradientPoint start;
			GradientPoint end;
			PageBounds bounds = renderer.TransformRect(renderer.Viewport);
			//Всегда относительно всего тэга.
			Matrix2 matrix = Matrix2.FromRectangles(
					new PageBounds(-0.5, -0.5, 0.5, 0.5), bounds);
			//Смещение в (0,5; 0,5) и угол фокуса так чтобы градиент был перпендикулярен диагоналям под углом 45 градусов.
			Matrix2 rotation = Matrix2.CreateRotation(
					-this.Angle, 0, 0);
			matrix = matrix.Multiply(rotation);
			double cos = Math.Cos(Angle);
			double sin = Math.Sin(Angle);
			// With a zero angle the rotation is identity and the radius is 1/√2 ≈ 0.707, so the
			// start point is (0.5, −0.5) and the end point (0.5, 0.5) in the unit square, before
			// the matrix maps them onto the bounds.
			double radius = (Math.Abs(cos) + Math.Abs(sin)) / Math.Sqrt(2);
			PointD startPoint = rotation.Invert().Transform(new PointD(radius * Math.Cos(-Math.PI / 4 + Angle), radius * Math.Sin(-Math.PI / 4 + Angle)));
			PointD endPoint = rotation.Invert().Transform(new PointD(radius * Math.Cos(Math.PI / 4 + Angle), radius * Math.Sin(Math.PI / 4 + Angle)));
			//Определение левого-верхнего и правого-нижнего углов градиента.
			start = new GradientPoint(startPoint.X, startPoint.Y);
			end = new GradientPoint(endPoint.X, endPoint.Y);
			//Исходные данные для градиента.
			GradientBrush brush =
					new GradientBrush(
					start,
					end,
					ColorGradient.WrapMode2.Mirror,
					null,
					matrix);
			double fFocus = this.Focus;
			bool reversed = false;
			if (this.angle.GetValueOrDefault() < 0 && this.angle != null)
			{
				reversed = true;
			}
			// A negative focus is moved into 0..1 and flips the direction: −0.5 becomes 0.5 with
			// the colours reversed, and −1 becomes 0.
			if (fFocus < 0)
			{
				fFocus = 1 + fFocus;
				reversed = !reversed;
			}
			// The end stops are added to a copy, so the stored list keeps only the fill's own stops.
			Dalronia.Xml.Attributes.ListAttribute stops = new Dalronia.Xml.Attributes.ListAttribute();
			if (this.colorStops != null)
			{
				stops.Items.AddRange(this.colorStops.Items);
			}
			// After these inserts the list alternates position and colour: 0, FillColor, the
			// fill's own pairs, 1, SecondaryColor. AddStops reads it pair by pair, so colorStops
			// is taken to hold pairs as well.
			stops.Items.Insert(0, new LengthValue(0));
			stops.Items.Insert(1, new ColorValueAttribute(this.FillColor, null));
			stops.Items.Add(new LengthValue(1));
			stops.Items.Add(new ColorValueAttribute(this.SecondaryColor, null));
			this.AddStops(brush, fFocus, reversed, stops);
			ColorGradient gradient = new ColorGradient(brush, 1.0);
			return gradient.Apply(renderer.Canvas.State.StartArrow2.Transform((IRectangleGeometry)bounds), KeepColor);

		}
		private void AddStops(GradientBrush brush, double focus, bool reversed, Dalronia.Xml.Attributes.ListAttribute stops)
		{
			// A focus of 1 is handled as 0 with the colours reversed, which also keeps the later
			// division by (1 − focus) away from zero.
			if (focus == 1)
			{
				focus = 0;
				reversed = !reversed;
			}
			ChainedDictionary<double, List<ColorValue>> positions = new ChainedDictionary<double, List<ColorValue>>();
			int i = 0;
			for (; i < stops.Items.Count / 2; i++)
			{
				// Positions are squeezed into 0..(1 − focus). With focus 0.5 and stops at 0 and 1
				// this gives 0 and 0.5. The mirror step adds 1 for the first colour, while the
				// mirror of the second, 0, is already taken, so the first colour ends up at both
				// ends and the second in the middle.
				double fColor = stops[2 * i].GetLength(AttributeKind.None, null, 1.0) * (1 - focus);
				List<ColorValue> c;
				if (!positions.TryGetValue(fColor, out c))
				{
					positions.Add(fColor, c = new List<ColorValue>());
					// When reversed, pair i takes the colour of pair count − 1 − i, so FillColor
					// and SecondaryColor swap along with any inner stops.
					c.Add(reversed ? ((ColorValueAttribute)stops.Items[stops.Items.Count - 2 * i - 1]).Color : ((ColorValueAttribute)stops.Items[2 * i + 1]).Color);
					if (focus != 0 && 2 * i != stops.Items.Count)
					{
						fColor = 1.0 - stops[2 * i].GetLength(AttributeKind.None, null, 1.0) / (1 - focus) * focus;
						if (!positions.TryGetValue(fColor, out c))
						{
							positions.Add(fColor, c = new List<ColorValue>());
							c.Add(reversed ? ((ColorValueAttribute)stops.Items[stops.Items.Count - 2 * i - 1]).Color : ((ColorValueAttribute)stops.Items[2 * i + 1]).Color);
						}
					}
				}
			}
			foreach (var entry in positions)
			{
				// Each list holds only the colour that first claimed its position, so both sides
				// of the stop get that colour.
				brush.AddStop(entry.Key, entry.Value[0], entry.Value[entry.Value.Count - 1]);
			}
		}
		private static ColorValue KeepColor(ColorValue color)
		{
			return color;
		}
	}
}
