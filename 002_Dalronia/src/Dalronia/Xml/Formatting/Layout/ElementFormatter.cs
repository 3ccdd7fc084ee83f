/*
 * Decides, per element kind, which flags a layout cell passes to its table formatter when building
 * margins. Each instance fixes a kind and two spacing flags at construction, and the static fields
 * provide ready-made instances. CreateMargins reads the cell's source node and formatter and
 * derives first and second from the block, inline and absolute flags. A switch on Kind then
 * forwards a fixed mix of those values and constants to BuildBoxFormat. The n221B kind is the
 * exception and builds zero margins directly.
 */
using System;
using Dalronia.Xml.Formatting;
using Dalronia.Xml.Dom;
using Dalronia.Formatting;
using Dalronia.Formatting.Layout;

namespace Dalronia.Xml.Formatting.Layout
{
	using TreeNode2 = Dalronia.Xml.IXmlNode;
	using Vector = Dalronia.Formatting.EdgeValues;
	public class ElementFormatter : Dalronia.Formatting.Layout.BaseMarginFormatter
	{
		protected internal ElementFormatter(bool disableSpaceAfter, bool disableSpaceBefore, Dalronia.Formatting.Layout.ElementKind type)
			: base(disableSpaceAfter, disableSpaceBefore, type)
		{
		}

		protected internal override Dalronia.Formatting.ContentMargins CreateMargins(Dalronia.Formatting.Layout.CellLayout schema, Dalronia.Formatting.LayoutState position)
		{
			TreeNode2 node = schema.xmlSource;
			// The cell's style is cast to TableFormatter before the switch, so a cell with any
			// other style throws InvalidCastException for every kind, n221B included.
			TableFormatter formatter = (TableFormatter)schema.style;
			// hasSource is true for any non-null node except a ContentElement whose SourceNode is
			// null. Only the Page and Field cases use it.
			bool hasSource = node != null && (!(node is Dalronia.Formatting.Contents.ContentElement) || ((Dalronia.Formatting.Contents.ContentElement)node).SourceNode != null);
			bool first = IsBlock;
			bool second = IsInline;
			// When IsAbsolute is set, both first and second are cleared, whatever the flags say.
			if (IsAbsolute)
				first = second = false;
			switch (Kind)
			{
				case Dalronia.Formatting.Layout.ElementKind.n221B:
					// Builds margins without calling the formatter, using an empty edge vector and
					// a single zero length margin.
					return new Dalronia.Formatting.ContentMargins(schema, new Vector(), new SingleValue<Dalronia.Formatting.Margin>(new Dalronia.Formatting.LengthMargin(0d, false, true)));
				case Dalronia.Formatting.Layout.ElementKind.Wrapper:
					// Wrapper ignores first and second, passing false for both and true for the
					// last three flags.
					return formatter.BuildBoxFormat(node, (FormattedBlock)schema, false, false, true, true, true, position);
				case Dalronia.Formatting.Layout.ElementKind.Block:
				case Dalronia.Formatting.Layout.ElementKind.Root:
					// Block and Root always pass true for first and clear everything else,
					// whatever IsAbsolute says.
					return formatter.BuildBoxFormat(node, (FormattedBlock)schema, true, false, false, false, false, position);
				case Dalronia.Formatting.Layout.ElementKind.Page:
				case Dalronia.Formatting.Layout.ElementKind.Field:
					// Page and Field never pass second, and their last three flags follow
					// hasSource, so a ContentElement without a SourceNode gets all three false.
					return formatter.BuildBoxFormat(node, (FormattedBlock)schema, first, false, hasSource, hasSource, hasSource, position);
				case Dalronia.Formatting.Layout.ElementKind.Container:
					// A Container whose parent definition type is Fixed passes false for the third
					// and fourth flags; otherwise all three trailing flags are true. schema.Parent
					// is dereferenced here, so a null parent throws NullReferenceException.
					if (schema.Parent.Definition.Type != Dalronia.Formatting.Layout.ElementKind.Fixed)
						return formatter.BuildBoxFormat(node, (FormattedBlock)schema, first, second, true, true, true, position);
					return formatter.BuildBoxFormat(node, (FormattedBlock)schema, first, second, false, false, true, position);
				case Dalronia.Formatting.Layout.ElementKind.Image:
				case Dalronia.Formatting.Layout.ElementKind.Row:
					return formatter.BuildBoxFormat(node, (FormattedBlock)schema, first, second, true, true, true, position);
				case Dalronia.Formatting.Layout.ElementKind.Fixed:
					return formatter.BuildBoxFormat(node, (FormattedBlock)schema, first, second, true, false, false, position);
				default:
					// Any other kind, Text among them, passes a null node instead of the cell's
					// source and sets every trailing flag to false.
					return formatter.BuildBoxFormat(null, (FormattedBlock)schema, first, second, false, false, false, position);
			}
		}

		/// <summary>
		/// Each field fixes the kind the switch dispatches on. For example, Section uses Field, so
		/// its margins depend on hasSource, and Table and TableFloat share Row and differ only in
		/// the two constructor flags.
		/// </summary>
		public static ElementFormatter ImageInline = new ElementFormatter(false, true, Dalronia.Formatting.Layout.ElementKind.Image);
		public static ElementFormatter ImageBlock = new ElementFormatter(true, false, Dalronia.Formatting.Layout.ElementKind.Image);
		public static ElementFormatter Text = new ElementFormatter(false, true, Dalronia.Formatting.Layout.ElementKind.Text);
		public static ElementFormatter Section = new ElementFormatter(true, false, Dalronia.Formatting.Layout.ElementKind.Field);
		public static ElementFormatter Table = new ElementFormatter(true, false, Dalronia.Formatting.Layout.ElementKind.Row);
		public static ElementFormatter TableFloat = new ElementFormatter(false, true, Dalronia.Formatting.Layout.ElementKind.Row);
		public static ElementFormatter Plain = new ElementFormatter(false, false, Dalronia.Formatting.Layout.ElementKind.Wrapper);
		public static ElementFormatter Span = new ElementFormatter(false, false, Dalronia.Formatting.Layout.ElementKind.Block);
		public static ElementFormatter Anchor = new ElementFormatter(true, false, Dalronia.Formatting.Layout.ElementKind.Root);
		public static ElementFormatter Root = new ElementFormatter(false, false, Dalronia.Formatting.Layout.ElementKind.n221B);
		public static ElementFormatter Item = new ElementFormatter(true, false, Dalronia.Formatting.Layout.ElementKind.Page);
		public static ElementFormatter Cell = new ElementFormatter(true, false, Dalronia.Formatting.Layout.ElementKind.Fixed);
		public static ElementFormatter Wrapper = new ElementFormatter(true, false, Dalronia.Formatting.Layout.ElementKind.Container);
		public static ElementFormatter WrapperFloat = new ElementFormatter(false, true, Dalronia.Formatting.Layout.ElementKind.Container);
	}
}
