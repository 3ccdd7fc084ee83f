/*
 * Lays out an SVG text-content element and walks its children to compute bounds. AppendTo records
 * the cursor range its children fill. Accept builds and lays out that range when there is none
 * yet, hides leading spaces and flags where the first chunk starts. It then applies styles and
 * runs ComputeBounds with arranging set, starting from (0, 0).
 */
using System;

namespace Dalronia.Xml.Svg.Elements
{
	using LayoutNode = Dalronia.Xml.Svg.Elements.ScalableElement;
	using ISvgVisitor = Dalronia.Xml.Svg.RenderContext;
	using ISvgElement = Dalronia.Xml.Svg.XmlElementNode;
	using SvgElementContext = Dalronia.Xml.QualifiedName;
	using SvgNode = Dalronia.Xml.IXmlNode;
	using SvgDocumentContext = Dalronia.Xml.XmlTree;
	using RenderPass = Dalronia.PathCommandKind;
	internal class TextBodyContent : LayoutNode
	{
		/// <summary>
		/// Set by Accept after its own Begin, so the nested ComputeBounds skips a second Begin/End.
		/// </summary>
		bool arranging;

		protected TextBodyContent(SvgElementContext context, SvgNode parent, SvgDocumentContext document) : base(context, parent, document)
		{
		}

		internal static ISvgElement CreateElement(SvgElementContext context, SvgNode parent, SvgDocumentContext document)
		{
			return new TextBodyContent(context, parent, document);
		}

		public override void ComputeBounds(ISvgVisitor visitor,
			RenderPass pass, ref double x, ref double y, TransformTable transforms)
		{
			// Accept calls visitor.Begin itself before setting arranging, so skipping Begin and
			// End here keeps them to one pair per element.
			if (!arranging)
			{
				visitor.Begin(this);
			}
			visitor.ApplyTransform();
			visitor.RenderMarker();

			LayoutNode dims;
			// x and y are passed by ref, so each child starts where the one before it left off.
			// Children that are not LayoutNode are skipped.
			foreach (ISvgElement elem in Children)
			{
				dims = elem as LayoutNode;
				if (dims != null)
				{
					dims.ComputeBounds(visitor, pass, ref x, ref y, transforms);
				}
			}
			if (!arranging)
			{
				visitor.End(this);
			}
		}

		#region Text Members

		public override void AppendTo(Dalronia.Text.TextLayout layout)
		{
			// SourceText and Terminator bracket the cursor range filled by the children; Accept
			// reads this range back.
			SourceText = layout.Cursor;
			if (Children != null)
			{
				LayoutNode dims;
				foreach (ISvgElement elem in Children)
				{
					dims = elem as LayoutNode;
					if (dims != null)
					{
						dims.AppendTo(layout);
					}
				}
			}
			Terminator = layout.Cursor;
		}

		#endregion
		public override void Accept(ISvgVisitor visitor)
		{
			Dalronia.Text.TextLayout buf;
			// The layout is built only once. If Layout returns null, Accept returns before any
			// Begin, so nothing is rendered.
			if (SourceText == null)
			{
				buf = new Dalronia.Text.TextLayout();
				AppendTo(buf);
				if (buf.Layout(0, false, visitor.Target.Host.Resources.Resolver) == null)
				{
					return;
				}
			}

			Dalronia.Text.TextBuffer par = SourceText.Buffer;
			int pos = -2;
			// Walks from the start until the first visible element and marks each space (character
			// 32) before it hidden. For "  ab", where the spaces are not visible, both spaces are
			// marked hidden.
			while ((pos = par.Elements.NextIndex(pos)) != -1)
			{
				Dalronia.Text.TextBuffer.TextElement element = par.Elements[pos];
				if (element.IsVisible)
				{
					break;
				}
				if (par.Elements[pos].Character == 32)
				{
					par.MarkHidden(pos);
				}
			}

			PropagateScale(1, 1, visitor);
			TransformTable list = new TransformTable();
			var enm = new Dalronia.Text.FilteredCursor(SourceText);

			// Stops at the first element that has a style and is not hidden. Its index is then
			// flagged as the start of a text chunk.
			while (enm.MoveNext(Terminator, 65535))
			{
				if (enm.Element.Style != null)
				{
					if (!enm.Element.IsHidden)
					{
						break;
					}
				}
			}
			list[enm.Index].StartsChunk = true;

			visitor.Begin(this);
			arranging = true;
			ApplyStyles(list, visitor);
			double pos1 = 0, pos2 = 0;
			// Begin, ApplyStyles, ComputeBounds, FinishRender, End run in that order. The styles
			// must already be in the table before the bounds pass reads it.
			ComputeBounds(visitor, RenderPass.LeftToRight, ref pos1, ref pos2, list);
			FinishRender(visitor);
			visitor.End(this);
		}

	}
}
