using System;
using Dalronia.CodeMarkers;


namespace Dalronia.Formatting.Layout
{
	using Buffer = Dalronia.CodeMarkers.TrackedAttribute;
	/// <summary>
	/// Describes how one kind of element is laid out: whether it takes children, whether it is
	/// positioned, and its content kind.
	/// </summary>
	internal class ElementDescriptor
	{
		protected internal ElementDescriptor(bool getPossiblySplitted, bool composeContainers, ContentKind type)
		{
			AcceptsChildren = getPossiblySplitted;
			Positioned = composeContainers;
			Kind = type;
		}

		[Buffer]
		protected internal virtual BoxModel BuildFormatting([Buffer] LayoutBox box, [Buffer] ContextState context)
		{
			// The base type cannot build formatting; each subtype must override this.
			throw new InvalidOperationException();
		}

		[Buffer]
		protected internal virtual ChildCollection2 CreateContentHandler([Buffer] LayoutBox box)
		{
			switch (Kind)
			{
				case ContentKind.Text:
				case ContentKind.Image:
					return ChildCollection2.Empty;

				case ContentKind.Inline:
				case ContentKind.Block2:
				case ContentKind.Container:
				case ContentKind.Group:
				case ContentKind.Frame:
				case ContentKind.Ancestor:
				case ContentKind.Cell:
				case ContentKind.Tab:
				case ContentKind.Section:
					return new ChildCollection();

				case ContentKind.Page:
					return new PageLayout2();

				// Placeholders get no child collection at all, which is different from the shared
				// Empty one.
				case ContentKind.Placeholder:
					return null;

				default:
					throw new InvalidOperationException("Invalid type.");
			}
		}

		public bool IsContainer
		{
			get
			{
				return AcceptsChildren;
			}
		}

		public bool IsPositioned
		{
			get
			{
				return Positioned;
			}
		}

		public ContentKind Type
		{
			get
			{
				return Kind;
			}
		}

		/// <summary>
		/// The flags under the names the placement (Solver.ApplyPlacements) and the row layout
		/// (LayoutBox.RowGroups) read them by; the twins in BaseMarginFormatter are IsFlow (withMargins),
		/// IsSplittable/BalanceRows (the first constructor flag), IsFixed (clipped) and IsTransparent
		/// (the anonymous kind, made around loose content).
		/// </summary>
		public bool Repeats
		{
			get { return IsTerminal; }
		}

		public bool TailContent
		{
			get { return AcceptsChildren; }
		}

		public bool IsBreakable
		{
			get { return AcceptsChildren; }
		}

		public bool IsFixed
		{
			get { return IsDeferred; }
		}

		public bool IsAnonymous
		{
			get { return Kind == ContentKind.Unknown; }
		}

		/// <summary>
		/// The first constructor flag under the name the Word margins read it by (SectionFormatter.8:
		/// the flow-axis sides stack); its twin is BaseMarginFormatter.IsBlock, which ReportFormatter's
		/// GetZeroMargin/GetDrawingMargin pass where SectionFormatter.8 passes IsVertical.
		/// </summary>
		public bool IsVertical
		{
			get { return AcceptsChildren; }
		}

		protected internal bool AcceptsChildren;
		protected internal bool Positioned;
		protected internal bool IsDeferred;
		protected internal bool IsTerminal;
		protected internal ContentKind Kind;
	}
}
