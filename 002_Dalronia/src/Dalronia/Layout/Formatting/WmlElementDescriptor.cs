/*
 * Maps each descriptor's kind to the margin model its layout boxes get. BuildFormatting reads the
 * box's ContentFormatter options. Depending on the kind and on whether the box has a source node,
 * it either asks the formatter for a BoxModel with a set of flags or builds a BoxModel directly
 * from zero-length or stacked margins. The static fields are the shared descriptors, each fixing a
 * kind and the two flags given to the base constructor, and some are also marked deferred or
 * terminal.
 */
using Dalronia.Formatting;
using Dalronia.Formatting.Layout;
using Dalronia.Xml;


namespace Dalronia.Layout.Formatting
{
    using NodeBase = Dalronia.Formatting.EdgeValues;
    using FlowEmpty = Dalronia.TextData;
    using LayoutBox = Dalronia.Formatting.Layout.LayoutBox;
	/// <summary>
	/// Adds only the BuildFormatting override to the base; instances differ only by the kind and
	/// flags they are built with.
	/// </summary>
	internal class WmlElementDescriptor : ElementDescriptor
	{
		/// <summary>
		/// The arguments pass straight to the base; the third one is the Kind that BuildFormatting
		/// switches on.
		/// </summary>
		protected internal WmlElementDescriptor(bool getPossiblySplitted, bool composeContainers, ContentKind type)
			: base(getPossiblySplitted, composeContainers, type)
		{
		}

		/// <summary>
		/// With no source node, every kind except Group is formatted as a plain container straight
		/// from its options. The boxes must carry ContentFormatter options.
		/// </summary>
		protected internal override BoxModel BuildFormatting(LayoutBox box, ContextState context)
		{
			// The cast throws InvalidCastException when the options are not a ContentFormatter,
			// and it does so before any kind is looked at.
			ContentFormatter formatter = (ContentFormatter)box.Options;
			IXmlNode node = box.Source;

			// Example: a SectionBreak box (kind Frame) with no source node takes this path, not
			// the zero-margin Frame case, while a Group box with no node still reaches its Group
			// case in the switch.
			if (node == null && this.Kind != ContentKind.Group)
				return formatter.BuildFormatResult(node, (FormatElement)box, true, false, false, false, false, context);
			else
			{
				switch (Kind)
				{
					case ContentKind.Frame:
						// Frames and spacers build fixed zero margins instead of calling the
						// formatter.
						return new BoxModel(box, new NodeBase(), new SingleValue<Dalronia.Formatting.Margin>(new LengthMargin(0, false, true)));

					case ContentKind.Ancestor:
					case ContentKind.Cell:
						// The two stacked margins and two zero-length margins are laid out against
						// the box's own edges, so their placement follows the writing orientation.
						return new BoxModel(box, new NodeBase(), SideMap<Dalronia.Formatting.Margin>.FromStartEnd(box.Edges, new StackedMargin(FlowEmpty.Empty),
							new StackedMargin(FlowEmpty.Empty), new LengthMargin(0, false, true), new LengthMargin(0, false, true)));

					case ContentKind.Placeholder:
						// Unlike Image, Group and Page, only the first of the three trailing flags
						// is set here.
						return formatter.BuildFormatResult(node, (FormatElement)box, this.AcceptsChildren, this.Positioned, true, false, false, context);

					case ContentKind.Container:
						// box.Parent is read here, so a Container box with a source node must have
						// a parent.
						if (box.Parent.Style.Type == ContentKind.Placeholder)
							return formatter.BuildFormatResult(node, (FormatElement)box, this.AcceptsChildren, this.Positioned, true, true, true, context);
						return formatter.BuildFormatResult(node, (FormatElement)box, this.AcceptsChildren, this.Positioned, true, true, true, context);

					// These three kinds share one call that uses the descriptor's own
					// AcceptsChildren and Positioned and sets all three trailing flags.
					case ContentKind.Image:
					case ContentKind.Group:
					case ContentKind.Page:
						return formatter.BuildFormatResult(node, (FormatElement)box, this.AcceptsChildren, this.Positioned, true, true, true, context);

					default:
						// Kinds with no case of their own, such as Text, Tab, Inline and Block2,
						// land here. A box that accepts children goes to the formatter with
						// Positioned forced off. A positioned box gets the Ancestor/Cell margins
						// in reverse order, zero lengths first and stacked last, placed on the
						// parent's edges rather than its own. Any other box gets a single zero
						// margin.
						if (this.AcceptsChildren)
							return formatter.BuildFormatResult(node, (FormatElement)box, true, false, true, true, true, context);
						else if (this.Positioned)
							return new BoxModel(box, new NodeBase(), SideMap<Dalronia.Formatting.Margin>.FromStartEnd(box.Parent.Edges,
								new LengthMargin(0, false, true), new LengthMargin(0, false, true), new StackedMargin(FlowEmpty.Empty), new StackedMargin(FlowEmpty.Empty)));
						else return new BoxModel(box, new NodeBase(), new SingleValue<Dalronia.Formatting.Margin>(new LengthMargin(0, false, true)));
				}
			}
		}

		#region fields

		/// <summary>
		///     Represents an image in document.
		/// </summary>
		public static WmlElementDescriptor Image = new WmlElementDescriptor(false, true, ContentKind.Image);

		/// <summary>
		/// Same kind as Image, but with the second constructor flag off and marked deferred.
		/// </summary>
		public static WmlElementDescriptor ImageDeferred = new WmlElementDescriptor(false, false, ContentKind.Image) { IsDeferred = true };

		public static WmlElementDescriptor Text = new WmlElementDescriptor(false, true, ContentKind.Text);
		/// <summary>
		/// ContentKind.Block2 has no case in BuildFormatting, so this descriptor takes the default
		/// branch.
		/// </summary>
		public static WmlElementDescriptor InlineShape = new WmlElementDescriptor(true, false, ContentKind.Block2);
		public static WmlElementDescriptor DeferredContainer = new WmlElementDescriptor(true, false, ContentKind.Container) { IsDeferred = true, IsTerminal = true };
		public static WmlElementDescriptor InlineGroup = new WmlElementDescriptor(true, false, ContentKind.Group);
		/// <summary>
		/// InlineGroup and FloatingGroup share kind Group and differ only in the two constructor
		/// flags.
		/// </summary>
		public static WmlElementDescriptor FloatingGroup = new WmlElementDescriptor(false, true, ContentKind.Group);
		/// <summary>
		/// Kind Frame: with a source node it gets the fixed zero margin, and without one it goes to
		/// the formatter.
		/// </summary>
		public static WmlElementDescriptor SectionBreak = new WmlElementDescriptor(false, false, ContentKind.Frame);
		/// <summary>
		/// SpacerStart (Ancestor) and SpacerEnd (Cell) both take the orientation-dependent stacked
		/// margins when they have a source node.
		/// </summary>
		public static WmlElementDescriptor SpacerStart = new WmlElementDescriptor(false, false, ContentKind.Ancestor);
		public static WmlElementDescriptor SpacerEnd = new WmlElementDescriptor(true, false, ContentKind.Cell);
		/// <summary>
		/// Kind Page shares the Image and Group call when a source node is present.
		/// </summary>
		public static WmlElementDescriptor Page = new WmlElementDescriptor(false, false, ContentKind.Page);
		/// <summary>
		/// Kind Inline, so BuildFormatting handles this descriptor in the default branch, not in
		/// the Placeholder case.
		/// </summary>
		public static WmlElementDescriptor Placeholder = new WmlElementDescriptor(true, false, ContentKind.Inline);
		/// <summary>
		/// Kind Placeholder, so this descriptor reaches the Placeholder case.
		/// </summary>
		public static WmlElementDescriptor NoContent = new WmlElementDescriptor(true, false, ContentKind.Placeholder);
		/// <summary>
		/// Kind Container, so with a source node its box must have a parent for the Container case
		/// to read.
		/// </summary>
		public static WmlElementDescriptor InlineContainer = new WmlElementDescriptor(true, false, ContentKind.Container);
		/// <summary>
		/// Deferred but set to not terminal, while sharing its kind with DeferredContainer.
		/// </summary>
		public static WmlElementDescriptor DeferredFrame = new WmlElementDescriptor(false, false, ContentKind.Container) { IsDeferred = true, IsTerminal = false };
		/// <summary>
		/// Kind Tab has no case of its own and goes through the default branch.
		/// </summary>
		public static WmlElementDescriptor Tab = new WmlElementDescriptor(false, true, ContentKind.Tab);


		/// <summary>
		/// These fixed descriptors are both terminal and deferred, unlike the deferred variants
		/// above.
		/// </summary>
		public static WmlElementDescriptor FixedImage = new WmlElementDescriptor(false, false, ContentKind.Image) { IsTerminal = true, IsDeferred = true };
		public static WmlElementDescriptor FixedPlaceholder = new WmlElementDescriptor(true, false, ContentKind.Placeholder) { IsTerminal = true, IsDeferred = true };
		
		public static WmlElementDescriptor FixedContainer = new WmlElementDescriptor(true, false, ContentKind.Container) { IsTerminal = true, IsDeferred = true };

		#endregion
	}
}
