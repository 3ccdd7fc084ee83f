/*
 * Base for SVG text elements that position and stretch their glyphs. ApplyStyles walks the
 * renderable text elements of this element and writes per-glyph entries into a shared
 * TransformTable from the x, y, dx, dy and rotate lists, then recurses into child
 * ScalableElements. For textLength, MeasureSpacing sums the fixed widths of a subtree,
 * ComputeScale turns them into horizontal and vertical scale factors against a target length, and
 * PropagateScale pushes those factors down. A child with its own textLength recomputes its own
 * factors instead. Subclasses supply AppendTo and ComputeBounds.
 */
using System;
using Dalronia.Text;
using Dalronia.Formatting;
using Dalronia.Xml.Layout.SvgAttributes;
using Dalronia.Xml.Svg;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Svg.Elements
{
	using ListAttribute = Dalronia.Xml.Attributes.ListAttribute;
	using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;
	abstract class ScalableElement : ContainerElement
	{
		public abstract void AppendTo(TextLayout layout);
		public abstract void ComputeBounds(RenderContext context, PathCommandKind command, ref double x, ref double y, TransformTable table);

		/// <summary>
		/// SourceText and Terminator bound the text this element covers. Each pass in ApplyStyles
		/// starts the cursor at SourceText and lets MoveNext stop at Terminator.
		/// </summary>
		protected internal TextCursor SourceText;
		protected internal TextCursor Terminator;
		protected ScalableElement(QualifiedName name, IXmlNode parent, XmlTree tree): base(name, parent, tree)
		{
		}

		/// <summary>
		/// Both scales start at 1 until ComputeScale or PropagateScale sets them.
		/// </summary>
		protected double HorizontalScale = 1;
		protected double VerticalScale = 1;
		protected bool HasExplicitScale;

		public static double Get(IAttribute attribute, RenderContext context, object property)
		{
			return ((LengthAttribute) attribute).GetLength(AttributeKind.Absolute2, context, property);
		}

		public void ApplyStyles(TransformTable table, RenderContext context)
		{
			FilteredCursor dr = new FilteredCursor(SourceText);

			// n counts only renderable elements, so the k-th list item goes to the k-th renderable
			// element. The loop ends when either the text or the list runs out. For example, x="10
			// 20" over three renderable glyphs sets the first two and leaves the third unchanged.
			ListAttribute values = Attributes[Schema.XList] as ListAttribute;
			int n;
			if (values != null)
				for (n = 0; dr.MoveNext(Terminator, 65535) && (n < values.Items.Count);)
				{
					TextBuffer.TextElement r = dr.Element;
					if (r.IsRenderable)
					{
						table[dr.Index].OffsetX = Get(values.Items[n], context, Drawing.UnitResolverBase.LengthProperty.X);
						table[dr.Index].IsDefined = true;
						++n;
					}
				}

			values = Attributes[Schema.YList] as ListAttribute;
			if (values != null)
			{
				n = 0;
				// The cursor is rewound to SourceText because the x pass left it at the end of the
				// range. Each later list pass does the same.
				dr.SetTo(SourceText);
				while (dr.MoveNext(Terminator, 65535) && (n < values.Items.Count))
				{
					TextBuffer.TextElement r = dr.Element;
					if (r.IsRenderable)
					{
						table[dr.Index].OffsetY = Get(values.Items[n], context, Drawing.UnitResolverBase.LengthProperty.Y);
						++n;
					}
				}
			}

			// dx and dy values are stored in the table's ScaleX and ScaleY fields, measured along
			// Width and Height. Unlike the x pass, the y, dx and dy passes do not set IsDefined.
			if ((values = Attributes[Schema.Dx] as ListAttribute) != null)
			{
				n = 0;
				dr.SetTo(SourceText);
				while (dr.MoveNext(Terminator, 65535) && (n < values.Items.Count))
				{
					TextBuffer.TextElement r = dr.Element;
					if (r.IsRenderable)
					{
						table[dr.Index].ScaleX = Get(values.Items[n], context, Drawing.UnitResolverBase.LengthProperty.Width);
						++n;
					}
				}
			}
			if ((values = Attributes[Schema.Dy] as ListAttribute) != null)
			{
				n = 0;
				dr.SetTo(SourceText);
				while (dr.MoveNext(Terminator, 65535) && (n < values.Items.Count))
				{
					TextBuffer.TextElement r = dr.Element;
					if (r.IsRenderable)
					{
						table[dr.Index].ScaleY = Get(values.Items[n], context, Drawing.UnitResolverBase.LengthProperty.Height);
						++n;
					}
				}
			}
			if ((values = Attributes[Schema.Rotate] as ListAttribute) != null)
			{
				n = 0;
				dr.SetTo(SourceText);
				while (dr.MoveNext(Terminator, 65535) && (n < values.Items.Count))
				{
					TextBuffer.TextElement r = dr.Element;
					if (r.IsRenderable)
					{
						// Angles are read as Radian. n advances only when the list has more than
						// one item, so rotate="30" applies the same angle to every renderable
						// glyph in the range. A longer list stops once its items are used up.
						table[dr.Index].Rotate = ((LengthAttribute) values.Items[n]).GetLength(AttributeKind.Radian, context, Drawing.UnitResolverBase.LengthProperty.Auto);
						if (values.Items.Count > 1)
							++n;
					}
				}
			}
			// Children write into the same table, each over its own SourceText to Terminator
			// range.
			foreach(XmlElementNode child in Children)
			{
				ScalableElement element = child as ScalableElement;
				if (element != null)
					element.ApplyStyles(table, context);
			}
		}
		#region Ограничение размера
		/// <summary>
		/// A missing WordSpacing attribute, or one whose Type is 1, gives 0; otherwise its length
		/// is returned in Absolute2 units along Width. GetTrailingSpace does the same for
		/// LetterSpacing.
		/// </summary>
		protected double GetLeadingSpace(RenderContext context)
		{
			IAttribute attribute = Attributes[Schema.WordSpacing];
			if (attribute == null || attribute.Type == 1)
				return 0;
			return ((LengthAttribute) attribute).GetLength(AttributeKind.Absolute2, context, Drawing.UnitResolverBase.LengthProperty.Width);
		}
		protected double GetTrailingSpace(RenderContext context)
		{
			IAttribute attribute = Attributes[Schema.LetterSpacing];
			if (attribute == null || attribute.Type == 1)
				return 0;
			return ((LengthAttribute) attribute).GetLength(AttributeKind.Absolute2, context, Drawing.UnitResolverBase.LengthProperty.Width);
		}
		/// <summary>
		/// Every dx item is added to fixedWidth. A child with its own textLength adds that length
		/// to fixedWidth and is marked HasExplicitScale, without being descended into; other
		/// children are measured recursively. This base version never changes spacing or textWidth
		/// itself and only threads them through to overrides.
		/// </summary>
		protected virtual void MeasureSpacing(ref double spacing, ref double textWidth, ref double fixedWidth, RenderContext context)
		{
			ListAttribute widths = Attributes[Schema.Dx] as ListAttribute;
			if (widths != null)
				for (int i = 0; i < widths.Items.Count; ++i)
				{
					fixedWidth += ((LengthAttribute) widths.Items[i]).GetLength(AttributeKind.Absolute2, context, Drawing.UnitResolverBase.LengthProperty.Width);
				}

			if (Children != null)
				foreach (XmlElementNode child in Children)
				{
					ScalableElement element = child as ScalableElement;
					if (element != null)
					{
						LengthAttribute length = element.Attributes[Schema.TextLength] as LengthAttribute;
						if (length == null)
							element.MeasureSpacing(ref spacing, ref textWidth, ref fixedWidth, context);
						else
						{
							fixedWidth += length.GetLength(AttributeKind.Absolute2, context, Drawing.UnitResolverBase.LengthProperty.Width);
							element.HasExplicitScale = true;
						}
					}
				}
		}
		/// <summary>
		/// Worked example for a LengthAdjust Type of 1: with target 120, fixed 20, spacing 0 and
		/// textWidth 50, HorizontalScale = 1/((120-20-0)/50) = 0.5 and VerticalScale stays 1. In
		/// the other branch both scales equal (textWidth+spacing)/(target-fixed); with textWidth
		/// 80, spacing 20, target 120 and fixed 20 that gives 100/100 = 1. Only the first branch
		/// checks for a zero textWidth.
		/// </summary>
		protected void ComputeScale(double spacing, double textWidth, double fixedWidth, double targetLength, RenderContext context)
		{
			if (Attributes[Schema.LengthAdjust].Type == 1)
			{
				VerticalScale = 1;
				if (textWidth == 0)
					HorizontalScale = 1;
				else
					HorizontalScale = 1 / ((targetLength - fixedWidth - spacing) / textWidth);
			}
			else
				VerticalScale = HorizontalScale = 1 / ((targetLength - fixedWidth) / (textWidth + spacing));
			// Both factors are then handed to each ScalableElement child.
			if (Children != null)
				foreach (XmlElementNode child in Children)
				{
					ScalableElement element = child as ScalableElement;
					if (element != null)
						element.PropagateScale(VerticalScale, HorizontalScale, context);
				}
		}
		/// <summary>
		/// A node without textLength adopts the factors it is given and passes them on unchanged. A
		/// node with textLength ignores them and computes its own from its subtree and its own
		/// length, so a nested textLength overrides the one above it.
		/// </summary>
		protected virtual void PropagateScale(double verticalScale, double horizontalScale, RenderContext context)
		{
			LengthAttribute lengthAttribute = Attributes[Schema.TextLength] as LengthAttribute;
			if (lengthAttribute == null)
			{
				VerticalScale = verticalScale;
				HorizontalScale = horizontalScale;
				foreach (XmlElementNode child in Children)
					if (child is ScalableElement)
						(child as ScalableElement).PropagateScale(VerticalScale, HorizontalScale, context);
			}
			else
			{
				// The accumulators start at zero so that only this node's subtree is measured.
				double spacing = 0, textWidth = 0, fixedWidth = 0;
				MeasureSpacing(ref spacing, ref textWidth, ref fixedWidth, context);
				ComputeScale(spacing, textWidth, fixedWidth, lengthAttribute.GetLength(AttributeKind.Absolute2, context, Drawing.UnitResolverBase.LengthProperty.Width), context);
			}
		}
		#endregion
	}
}
