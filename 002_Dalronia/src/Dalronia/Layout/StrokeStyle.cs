/*
 * Turns the stroke settings of a VML shape into pen settings. Load fills the nullable fields from
 * the stroke child, the path child and the shape's own strokecolor and strokeweight attributes.
 * Inherit fills whatever is still null from a parent stroke style. Set then writes width, miter
 * limit, join, cap, dash pattern and colour to the pen, and the getters below supply the defaults
 * for values that stay unset.
 */
using System;
using System.Drawing;
using Dalronia.Xml.Attributes;
using Dalronia.Components;
using Dalronia.Xml.Styles;
using Dalronia.Xml;
using Dalronia.Collections;
using Dalronia.Xml.Css.Attributes;
using Dalronia.Drawing.Colors;
using Dalronia.Xml.Collections;
using Dalronia.Publisher.Rendering;
using Dalronia.Drawing;
using ElementNode = Dalronia.Components.ElementNode;

namespace Dalronia.Layout
{
	using NumericAttribute = Dalronia.Xml.Attributes.LengthAttribute;
	using ColorValueAttribute = Dalronia.Xml.Attributes.ColorAttribute;
	using LineCap2 = Dalronia.Drawing.LineCap2;

	/// <summary>
	/// VML границы фигуры.
	/// </summary>
	internal class StrokeStyle : ShapeStyle
	{
		/// <summary>
		/// Толщина границы. Задается в пунктах.
		/// </summary>
		protected double? lineWidth;
		/// <summary>
		/// Стиль соединения.
		/// </summary>
		protected int? joinStyle;
		/// <summary>
		/// Конец границы.
		/// </summary>
		protected int? capStyle;
		/// <summary>
		/// Предел длины острого соединения.
		/// </summary>
		protected double? miterLimit;
		/// <summary>
		/// Параметры dashStyle аттрибута.
		/// </summary>
		protected ListAttribute dashes;
		/// <summary>
		/// Возвращает толщину границы. Задается по умолчанию, если не =0.
		/// </summary>
		public double LineWidth
		{
			get
			{
				return this.lineWidth ?? 0.75;
			}
		}
		/// <summary>
		/// Возвращает стиль соединения.
		/// </summary>
		public int JoinStyle
		{
			get
			{
				// The default join style 2 maps to a round join in Set, and the default cap style
				// 0 maps to a butt cap.
				return joinStyle ?? 2;
			}
		}
		/// <summary>
		/// Возвращает конец границы.
		/// </summary>
		public int CapStyle
		{
			get
			{
				return capStyle ?? 0;
			}
		}
		/// <summary>
		/// Предел длины острого соединения.
		/// </summary>
		public double MiterLimit
		{
			get
			{
				return miterLimit ?? 8.0;
			}
		}
		/// <summary>
		/// Цвет, если Color используется.
		/// </summary>
		public override ColorValue SecondaryColor
		{
			get
			{
				// Unlike the base class, this gives no white default, so it returns null when no
				// second colour was read.
				return this.secondaryColor;
			}
		}
		/// <summary>
		/// Цвет, если Color используется.
		/// </summary>
		public override ColorValue FillColor
		{
			get
			{
				// An unset stroke colour is three zero sRGB components, which is black, whereas
				// the base class gives white.
				return this.fillColor ?? new ColorValue(SRgbColorSpace.Instance, new double[3]);
			}
		}
		/// <summary>
		/// Загружает атрибуты для фигуры. Вызывается первым.
		/// </summary>
		/// <param name="renderer">Состояние контекста рендеринга.</param>
		/// <param name="element">Тэг, от которого загружаются атрибуты.</param>
		public override void Load(SvgRenderer renderer, ElementNode element)
		{
			ElementNode strokeElement;
			// The stroke's on or off state goes into fillEnabled, the base field that IsVisible
			// reads, and the shape's stroked attribute is the fallback.
			fillEnabled = ShapeStyle.ReadBoolAttribute(strokeElement = element.FindChild(renderer.AttributeNames.StrokeTag), renderer.AttributeNames.OnAttribute);
			if (!fillEnabled.HasValue)
			{
				fillEnabled = ShapeStyle.ReadBoolAttribute(element, renderer.AttributeNames.StrokedAttribute);
			}
			strokeEnabled = ShapeStyle.ReadBoolAttribute(element.FindChild(renderer.AttributeNames.PathTag), renderer.AttributeNames.StrokeOkAttribute);
			if (strokeElement != null)
			{
				// Weight and miter limit are resolved as lengths against the renderer, and a NaN
				// result leaves the field null.
				this.lineWidth = ShapeStyle.ReadLengthAttribute(strokeElement, renderer.AttributeNames.WeightAttribute, renderer);

				this.miterLimit = ShapeStyle.ReadLengthAttribute(strokeElement, renderer.AttributeNames.MiterLimitAttribute, renderer);

				this.joinStyle = ShapeStyle.ReadIntAttribute(strokeElement, renderer.AttributeNames.JoinStyleAttribute);

				this.capStyle = ShapeStyle.ReadIntAttribute(strokeElement, renderer.AttributeNames.EndCapAttribute);

				this.dashes = strokeElement.Attributes.Get(renderer.AttributeNames.DashStyleAttribute) as Dalronia.Xml.Attributes.ListAttribute;
				this.gradientType = ShapeStyle.ReadIntAttribute(strokeElement, renderer.AttributeNames.TypeAttribute);
				this.opacity = ShapeStyle.ReadFractionAttribute(strokeElement, renderer.AttributeNames.OpacityAttribute);

				this.fillColor = ShapeStyle.ReadColorAttribute(strokeElement, renderer.AttributeNames.ColorAttribute);
				this.secondaryColor = ShapeStyle.ReadColorAttribute(strokeElement, renderer.AttributeNames.Color2Attribute);

				this.colorStops = strokeElement.Attributes.Get(renderer.AttributeNames.ColorsAttribute) as ListAttribute;
				NumericAttribute v;
				if ((v = strokeElement.Attributes.Get(renderer.AttributeNames.AngleAttribute) as NumericAttribute) != null)
				{
					this.angle = v.GetLength(
							AttributeKind.Degree,
							renderer,
						UnitResolverBase.LengthProperty.Auto);
				}
			}

			// These shape-level attributes apply only where the stroke child gave no value,
			// including when there is no stroke child.
			this.fillColor = this.fillColor ?? ShapeStyle.ReadColorAttribute(element, renderer.AttributeNames.StrokeColorAttribute);

			this.lineWidth = this.lineWidth ?? ShapeStyle.ReadLengthAttribute(element, renderer.AttributeNames.StrokeWeightAttribute, renderer);
		}
		public override void Inherit(SvgRenderer renderer, ShapeStyle parent)
		{
			StrokeStyle parentStroke = parent as StrokeStyle;
			// A parent that is not a stroke style contributes nothing, not even the shared base
			// fields.
			if (parentStroke == null)
			{
				return;
			}
			base.Inherit(renderer, parent);
			this.lineWidth = this.lineWidth ?? parentStroke.lineWidth;
			this.joinStyle = this.joinStyle ?? parentStroke.joinStyle;
			this.capStyle = this.capStyle ?? parentStroke.capStyle;
			this.dashes = this.dashes ?? parentStroke.dashes;
			this.miterLimit = this.miterLimit ?? parentStroke.miterLimit;
		}
		/// <summary>
		/// Установка стиля в свойства контура пера.
		/// </summary>
		/// <param name="pen">Перо.</param>
		public bool Set(SvgRenderer renderer, GraphicsContext pen)
		{
			// In paint mode an invisible stroke is dropped; otherwise (the shadow's skip mode) geometry
			// is set even when the stroke is hidden.
			if (renderer.Mode == SvgRenderer.RenderMode2.Paint && !this.IsVisible )
			{
				return false;
			}
			double x;
			pen.SetLineWidth(
					x = renderer.Scale(this.LineWidth));
			pen.SetMiterLimit(this.MiterLimit);
			// Join values other than 0, 1 and 2 leave the pen as it was, and the cap switch below
			// does the same for values other than 0, 1 and 2.
			switch (this.JoinStyle)
			{
				case 2:
					pen.SetLineCap(LineJoin2.Round);
					break;
				case 0:
					pen.SetLineCap(LineJoin2.Bevel);
					break;
				case 1:
					pen.SetLineCap(LineJoin2.Miter);
					break;
			}
			switch (this.CapStyle)
			{
				case 1:
					pen.SetLineJoin(LineCap2.Round);
					break;
				case 2:
					pen.SetLineJoin(LineCap2.Square);
					break;
				case 0:
					pen.SetLineJoin(LineCap2.Butt);
					break;
			}
			if (this.dashes != null && this.dashes.Items.Count > 0)
			{
				// Dash entries are multiples of the line width, and the array has one extra slot
				// that is set to 0 after the loops.
				double[] pattern = new double[this.dashes.Items.Count + 1];
				int index = 0;
				for (; index < this.dashes.Items.Count; index++)
				{
					pattern[index] = this.dashes[index].GetLength(AttributeKind.None, null, null) * x;
				}

				// Round caps add half the line width at each end of a dash, so 0.99 of the width
				// moves from each dash to its gap. Example: dashes 3 and 1 with x = 2 give 6 and
				// 2, which become 4.02 and 3.98, followed by the closing 0.
				if (this.CapStyle == 1)
				{
					// The bound counts the extra slot as well: with three entries the array has
					// four slots, so the loop also changes the last one, which is then overwritten
					// with 0.
					for (index = 0; index < (int)Math.Truncate((double)pattern.Length / 2); index++)
					{
						pattern[2 * index] -= 0.99 * x;
						pattern[2 * index + 1] += 0.99 * x;
					}
				}
				pattern[pattern.Length - 1] = 0;
				pen.SetDash(new DashPattern(pattern));
			}
			else
			{
				pen.SetDash(new DashPattern((double[])null));
			}
			if (renderer.Mode == SvgRenderer.RenderMode2.Skip)
			{
				return true;
			}
			// The stroke colour is scaled by Opacity, which is 1 when no opacity was read or
			// inherited.
			pen.SetStrokeColor(this.FillColor.WithScale(this.Opacity));
			return true;
		}
	}
}
