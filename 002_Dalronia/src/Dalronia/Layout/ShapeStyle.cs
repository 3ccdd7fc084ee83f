using System;
using System.Drawing;
using Dalronia.Components;
using Dalronia.Xml.Styles;
using Dalronia.Drawing.Colors;
using Dalronia.Xml.Attributes;
using Dalronia.Xml;
using Dalronia.Xml.Css.Attributes;
using Dalronia.Xml.Collections;
using Dalronia.Xml.Layout.Attributes;
using Dalronia.Collections;
using Dalronia.Layout.Attributes;
using Dalronia.Drawing;
using ElementNode = Dalronia.Components.ElementNode;

namespace Dalronia.Layout
{
	using NumericAttribute = Dalronia.Xml.Attributes.LengthAttribute;
	using ColorValueAttribute = Dalronia.Xml.Attributes.ColorAttribute;
	/// <summary>
	/// Внутренний класс указаний на заливку фигуры, инициализируемый на основании VML атрибутов,
	/// а также дин инкапсуляции цвета.
	/// </summary>
	internal class ShapeStyle
	{
		protected bool? fillEnabled;
		protected bool? strokeEnabled;
		protected double? opacity;
		protected double? focusValue;
		protected ColorValue fillColor;
		protected ColorValue secondaryColor;
		protected ListAttribute colorStops;
		protected double? angle;
		protected int? gradientType;
		/// <summary>
		/// Создает/возвращает эффект заливки, на основании цвета. Либо цвет, либо эффект должны быть заданы.
		/// </summary>
		public virtual ColorValue SecondaryColor
		{
			get
			{
				// A missing colour falls back to white, sRGB (1, 1, 1); the value is rebuilt on
				// each read.
				return this.secondaryColor ?? new ColorValue(SRgbColorSpace.Instance, new double[] { 1, 1, 1 });
			}
		}
		/// <summary>
		/// Создает/возвращает эффект заливки на основании атрибутов. Либо цвет, либо эффект должны быть заданы.
		/// </summary>
		public virtual ColorValue FillColor
		{
			get
			{
				return this.fillColor ?? new ColorValue(SRgbColorSpace.Instance, new double[] { 1, 1, 1 });
			}
		}
		/// <summary>
		/// Возвращает, нужно ли рисовать фигуру.
		/// </summary>
		public bool IsVisible
		{
			get
			{
				// The shape counts as visible only when neither flag is false; an unset flag
				// counts as true.
				return (fillEnabled ?? true) && (strokeEnabled ?? true);
			}
		}
		/// <summary>
		/// Прозрачность или непрозрачность цвета/эффекта
		/// </summary>
		public double Opacity
		{
			get
			{
				return opacity ?? 1;
			}
		}
		/// <summary>
		/// Возвращает величину фокуса между цветом/эффектом.
		/// </summary>
		public double Focus
		{
			get
			{
				double fNorm = focusValue ?? 0;
				// Values above 1 in magnitude are read as percentages: 50 becomes 0.5 and -100
				// becomes -1. The small tolerance keeps 1.0 from being divided.
				if (Math.Abs(fNorm) > 1.00001)
				{
					fNorm /= 100;
				}
				return fNorm;
			}
		}
		/// <summary>
		/// Угол элемента "fillangle".
		/// </summary>
		public double Angle
		{
			get
			{
				return this.angle ?? 0;
			}
		}
		/// <summary>
		/// Загружает атрибуты для фигуры. Вызывается первым.
		/// </summary>
		/// <param name="renderer">Состояние контекста рендеринга.</param>
		/// <param name="element">Тэг, от которого загружаются атрибуты.</param>
		public virtual void Load(SvgRenderer renderer, ElementNode element)
		{

		}
		/// <summary>
		/// Дополняет незаданные значения значениями другого стиля.
		/// </summary>
		/// <param name="renderer">Состояние контекста рендеринга.</param>
		/// <param name="parent">Стиль, от которого наследуются значения.</param>
		public virtual void Inherit(SvgRenderer renderer, ShapeStyle parent)
		{
			this.fillEnabled = this.fillEnabled ?? parent.fillEnabled;
			this.strokeEnabled = this.strokeEnabled ?? parent.strokeEnabled;

			this.opacity = this.opacity ?? parent.opacity;
			this.focusValue = this.focusValue ?? parent.focusValue;

			this.fillColor = this.fillColor ?? parent.fillColor;
			this.secondaryColor = this.secondaryColor ?? parent.secondaryColor;

			this.colorStops = this.colorStops ?? parent.colorStops;
			this.angle = this.angle ?? parent.angle;
			this.gradientType = this.gradientType ?? parent.gradientType;
		}
		/// <summary>
		/// Вовзвращает значение логического атрибута элемента.
		/// </summary>
		/// <param name="element">Тэг, от которого загружается атрибут.</param>
		/// <param name="attribute">Атрибут.</param>
		/// <returns>Bool атрибут.</returns>
		internal static bool? ReadBoolAttribute(ElementNode element, AttributeFactory attribute)
		{
			if (element == null)
			{
				return default(bool?);
			}
			AttributeValue value = element.Attributes.Get(attribute) as AttributeValue;
			if (value != null)
			{
				// A type code of 2 or more reads as true; any lower code reads as false. A missing
				// element or attribute gives null.
				return value.Type >= 2 ? true : false;
			}
			return default(bool?);
		}
		/// <summary>
		/// Вовзвращает значение целочисленного атрибута.
		/// </summary>
		/// <param name="element">Тэг, от которого начинается поиск.</param>
		/// <param name="attribute">Полное имя атрибута.</param>
		/// <returns>Int атрибут.</returns>
		internal static int? ReadIntAttribute(ElementNode element, AttributeNode attribute)
		{
			if (element == null)
			{
				return default(int?);
			}
			AttributeValue value = element.Attributes.Get(attribute) as AttributeValue;
			if (value == null)
			{
				return default(int?);
			}
			// The attribute's type code is returned as the integer value itself.
			return value.Type;
		}
		/// <summary>
		/// Вовзвращает float атрибут.
		/// </summary>
		/// <param name="element">Тэг, от которого начинается поиск.</param>
		/// <param name="attribute">Полное имя атрибута.</param>
		/// <returns>Float атрибут.</returns>
		internal static double? ReadLengthAttribute(ElementNode element, AttributeNode attribute, SvgRenderer renderer)
		{
			if (element == null)
			{
				return default(double?);
			}
			NumericAttribute value = element.Attributes.Get(attribute) as NumericAttribute;
			if (value != null)
			{
				double length = value.GetLength(AttributeKind.Absolute2, renderer, UnitResolverBase.LengthProperty.Radius); 
				// A length that cannot be resolved comes back as NaN and is treated as absent, so
				// the caller falls back to inheritance or the default.
				if (!double.IsNaN(length))
				{
					return length;
				}
			}
			return default(double?);
		}
		/// <summary>
		/// Вовзвращает float атрибут.
		/// </summary>
		/// <param name="element">Тэг, от которого начинается поиск.</param>
		/// <param name="attribute">Полное имя атрибута.</param>
		/// <returns>Float атрибут.</returns>
		internal static double? ReadFractionAttribute(ElementNode element, AttributeNode attribute)
		{
			if (element == null)
			{
				return default(double?);
			}
			NumericAttribute value = element.Attributes.Get(attribute) as NumericAttribute;
			if (value != null)
			{
				double length = value.GetLength(AttributeKind.None, null, 1.0);
				if (!double.IsNaN(length))
				{
					return length;
				}
			}

			return default(double?);
		}
		/// <summary>
		/// Возвращает Color атрибут.
		/// </summary>
		/// <param name="element">Тэг, от которого начинается поиск.</param>
		/// <param name="attribute">Полное имя атрибута.</param>
		/// <returns>Color атрибут.</returns>
		internal static ColorValue ReadColorAttribute(ElementNode element, AttributeFactory attribute)
		{
			if (element == null)
			{
				return null;
			}
			// Only a colour-valued attribute is accepted; any other kind reads as null.
			ColorValueAttribute value = element.Attributes.Get(attribute) as ColorValueAttribute;
			if (value != null)
			{
				return value.Color;
			}
			return null;
		}
	}
}
