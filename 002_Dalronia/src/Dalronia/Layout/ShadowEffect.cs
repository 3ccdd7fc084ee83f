/*
 * Reads shadow settings from an element's shadow child and draws the shadow by rendering the
 * element again with changed colors and a changed canvas transform. Callers run Load first, may
 * call MergeFrom to fill settings left unset, and then call Set while drawing. The static Read
 * helpers return null when the node or attribute is missing, so unset settings stay
 * distinguishable from set ones. Set chooses one of three drawing schemes by Type and returns
 * false when the shadow is not active.
 */
using System;
using System.Collections.Generic;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Drawing.Colors;
using Dalronia.Publisher.Rendering;
using Dalronia.Drawing;
using Dalronia.Components;
using ElementNode = Dalronia.Components.ElementNode;

namespace Dalronia.Layout
{
	using NumericAttribute = Dalronia.Xml.Attributes.LengthAttribute;
	using ColorOffsetAttribute = Dalronia.Xml.Attributes.ColorAttribute;
	using ValueListAttribute = Dalronia.Xml.Attributes.ListAttribute;
	using LengthValue = Dalronia.Xml.Attributes.NumberAttribute;
	internal class ShadowEffect
	{
		internal static ColorValue ReadColor(ElementNode node, AttributeFactory attribute)
		{
			if (node == null)
			return null;
			
			var value = node.Attributes.Get((AttributeFactory)attribute) as ColorOffsetAttribute;
			if (value != null)
			return value.Color;
			return null;
		}
		
		internal static bool? ReadVisible(ElementNode node, AttributeFactory attribute)
		{
			if (node == null)
			return default(bool?);
			var value = node.Attributes.Get((AttributeFactory)attribute) as AttributeValue;
			// An attribute Type of 2 or more reads as on, and a lower value reads as off; a
			// missing attribute gives null.
			if (value != null)
			return value.Type >= 2;
			return default(bool?);
		}
		
		internal static int? ReadType(ElementNode node, AttributeNode attribute)
		{
			if (node == null)
			return default(int?);
			var value = node.Attributes.Get((AttributeFactory)attribute) as AttributeValue;
			if (value == null)
			return default(int?);
			return value.Type;
		}
		
		internal static double? ReadOpacity(ElementNode node, AttributeNode attribute)
		{
			if (node == null)
			return default(double?);
			var value = node.Attributes.Get((AttributeFactory)attribute) as NumericAttribute;
			if (value != null)
			{
				var opacity = value.GetLength(AttributeKind.None, null, 1.0);
				// A NaN length counts as absent, so Opacity falls back to 1.
				if (!double.IsNaN(opacity))
				return opacity;
			}
			return default(double?);
		}
		
		/// <summary>
		/// The fields are nullable or references so MergeFrom can tell unset values from set ones.
		/// </summary>
		protected bool? shadowOn;
		protected bool hasElement;
		protected double? opacityValue;
		protected ColorValue fillColor;
		protected ColorOffsetAttribute colorAttribute;
		protected Dalronia.Layout.Attributes.LengthPair offset, backOffset, alignment;
		protected ValueListAttribute transform;
		protected int? typeCode;
		
		public virtual ColorValue ShadowColor
		{
			get
			{
				// Without a second color attribute, the shadow color is a fixed sRGB gray.
				if (colorAttribute == null)
				return new ColorValue(SRgbColorSpace.Instance, new double[] { 0.796078431372549, 0.796078431372549, 0.796078431372549 });
				
				// A value whose text starts with "shadow" is an offset from FillColor. Each of its
				// components is divided by 255 and added, with no clamping; fill 0.5 plus 51 gives
				// 0.7.
				if (colorAttribute.ToString().StartsWith("shadow"))
				return new ColorValue(FillColor.ColorSpace, new double[] { FillColor.Components[0] + colorAttribute.Color.Components[0] / 255.0, FillColor.Components[1] + colorAttribute.Color.Components[1] / 255.0, FillColor.Components[2] + colorAttribute.Color.Components[2] / 255.0 });
				
				return colorAttribute.Color;
			}
		}
		
		public virtual ColorValue FillColor
		{
			get
			{
				var color = fillColor;
				if (color == null)
				color = new ColorValue(SRgbColorSpace.Instance, new double[] { 0.5019607843137255, 0.5019607843137255, 0.5019607843137255 });
				return color;
			}
		}
		
		/// <summary>
		/// A shadow child alone is not enough; its on attribute must also read true, so a missing
		/// on attribute leaves the shadow inactive.
		/// </summary>
		public bool IsActive
		{ get { return hasElement && shadowOn.GetValueOrDefault(false); } }
		
		public double Opacity
		{ get { return opacityValue.GetValueOrDefault(1); } }
		
		/// <summary>
		/// An unset type draws with scheme 3.
		/// </summary>
		public int Type
		{ get { return typeCode ?? 3; } }

		public virtual void Load(SvgRenderer renderer, ElementNode node)
		{
			ElementNode shadow;
			// The on value is read before the null check, because ReadVisible already returns null
			// when no shadow child exists.
			shadowOn = ReadVisible(shadow = node.FindChild(renderer.AttributeNames.Shadow), renderer.AttributeNames.On);
			if (shadow != null)
			{
				hasElement = true;
				typeCode = ReadType(shadow, renderer.AttributeNames.Type);
				opacityValue = ReadOpacity(shadow, renderer.AttributeNames.Opacity);
				offset = shadow.Attributes.Get((AttributeFactory)renderer.AttributeNames.Offset) as Dalronia.Layout.Attributes.LengthPair;
				backOffset = shadow.Attributes.Get((AttributeFactory)renderer.AttributeNames.Offset2) as Dalronia.Layout.Attributes.LengthPair;
				alignment = shadow.Attributes.Get((AttributeFactory)renderer.AttributeNames.Origin) as Dalronia.Layout.Attributes.LengthPair;
				fillColor = ReadColor(shadow, renderer.AttributeNames.Color);
				colorAttribute = shadow.Attributes.Get((AttributeFactory)renderer.AttributeNames.Color2) as ColorOffsetAttribute;
				transform = shadow.Attributes.Get((AttributeFactory)renderer.AttributeNames.Matrix) as ValueListAttribute;
			}
		}

		public virtual void MergeFrom(SvgRenderer renderer, ShadowEffect other)
		{
			// Values already set here win; only unset ones are taken from other. hasElement is
			// ORed, so either source can make the shadow exist.
			hasElement = hasElement || other.hasElement;
			shadowOn = shadowOn ?? other.shadowOn;
			opacityValue = opacityValue ?? other.opacityValue;
			fillColor = fillColor ?? other.fillColor;
			colorAttribute = colorAttribute ?? other.colorAttribute;
			offset = offset ?? other.offset;
			backOffset = backOffset ?? other.backOffset;
			alignment = alignment ?? other.alignment;
			transform = transform ?? other.transform;
			typeCode = typeCode ?? other.typeCode;
		}
		
		public bool Set(SvgRenderer renderer, GraphicsContext graphics, LayoutBox element)
		{
			if (!IsActive)
			return false;
			
			// Both colors are scaled by Opacity before any scheme uses them.
			var mainColor = FillColor.WithScale(Opacity);
			var secondColor = ShadowColor.WithScale(Opacity);
			int depth;
			switch (Type)
			{
				// Draws one copy in FillColor, shifted by offset with Y negated. Without an
				// offset, the shift is (2, -2). SaveState and RestoreDepth keep the shift from
				// leaking into later drawing.
				case 3:
					graphics.SetFillColor(mainColor);
					graphics.SetStrokeColor(mainColor);
					depth = renderer.Canvas.SaveState();
					renderer.Canvas.ConcatMatrix(offset == null ? new Matrix2(1, 0, 0, 1, 2, -2) : new Matrix2(1, 0, 0, 1, offset.GetXLength(renderer), -offset.GetYLength(renderer)));
					element.Render(renderer);
					renderer.Canvas.RestoreDepth(depth);
					break;
				// Draws two copies. The first uses ShadowColor, shifted by backOffset or not
				// shifted at all. The second uses FillColor, shifted as in scheme 3, so the
				// fill-colored copy lands on top.
				case 0:
					graphics.SetFillColor(secondColor);
					graphics.SetStrokeColor(secondColor);
					depth = renderer.Canvas.SaveState();
					if (backOffset != null)
					renderer.Canvas.ConcatMatrix(new Matrix2(1, 0, 0, 1, backOffset.GetXLength(renderer), -backOffset.GetYLength(renderer)));
					element.Render(renderer);
					renderer.Canvas.RestoreDepth(depth);
					graphics.SetFillColor(mainColor);
					graphics.SetStrokeColor(mainColor);
					depth = renderer.Canvas.SaveState();
					renderer.Canvas.ConcatMatrix(offset == null ? new Matrix2(1, 0, 0, 1, 2, -2) : new Matrix2(1, 0, 0, 1, offset.GetXLength(renderer), -offset.GetYLength(renderer)));
					element.Render(renderer);
					renderer.Canvas.RestoreDepth(depth);
					break;
				// Applies the six transform values about a pivot. The last two are scaled by the
				// width and height of the transformed viewport. When an offset coordinate's unit
				// is not a plain number, that dimension is replaced by 12700.
				case 2:
					depth = renderer.Canvas.SaveState();
					graphics.SetFillColor(mainColor);
					graphics.SetStrokeColor(mainColor);
					var matrix = Matrix2.Identity;
					var bounds = renderer.TransformRect(renderer.Viewport);
					var width = bounds.Width;
					var height = bounds.Height;
					if (offset != null)
					{
						if (((LengthValue)offset.X).Unit != AttributeKind.Number)
						width = 12700;
						if (((LengthValue)offset.Y).Unit != AttributeKind.Number)
						height = 12700;
					}
					if (transform != null)
					matrix = new Matrix2(((LengthValue)transform[0]).Value, ((LengthValue)transform[2]).Value, ((LengthValue)transform[1]).Value, ((LengthValue)transform[3]).Value, ((LengthValue)transform[4]).Value * width, ((LengthValue)transform[5]).Value * height);
					// The pivot is the center of the bounds, moved by alignment fractions of their
					// size; alignment x 0.5 on bounds 200 wide moves it 100 to the right.
					var centerX = (bounds.Left + bounds.Right) / 2.0;
					var centerY = (bounds.Top + bounds.Bottom) / 2.0;
					if (alignment != null)
					{
						centerX += ((LengthValue)alignment.X).Value * bounds.Width;
						centerY += ((LengthValue)alignment.Y).Value * bounds.Height;
					}
					var point = matrix.Transform(centerX, centerY);
					// Pairs the matrix with a translation of pivot minus transformed pivot, so the
					// pivot stays where it was.
					matrix = new Matrix2(1, 0, 0, 1, centerX - point.X, centerY - point.Y).Multiply(matrix);
					// Here the offset is not negated and defaults to (2, 2). The flip conjugation
					// below mirrors Y about the bounds' vertical center, which turns these into
					// the same visual direction as the other schemes.
					matrix = offset == null ? new Matrix2(1, 0, 0, 1, 2, 2).Multiply(matrix) : new Matrix2(1, 0, 0, 1, offset.GetXLength(renderer), offset.GetYLength(renderer)).Multiply(matrix);
					var flip = new Matrix2(1, 0, 0, -1, 0, bounds.Top + bounds.Bottom);
					matrix = flip.Multiply(matrix.Multiply(flip.Invert()));
					renderer.Canvas.ConcatMatrix(matrix);
					element.Render(renderer);
					renderer.Canvas.RestoreDepth(depth);
					break;
			}
			// Type values outside 0, 2 and 3 draw nothing but still return true.
			return true;
		}
		
		public ShadowEffect()
		{ }
	}
}
