/*
 * Lays out and places the separator region of a footnote or before-float reference area. Format
 * runs the base column layout, then either drops the content with a warning on a clearing result
 * or sets the start offset from the last in-flow block with content. Process shifts the render
 * origin by the parent's kind before calling the base.
 */
using Dalronia.Core;
using Dalronia.Xml.FO.Core.Formatting.Backgrounds;
using Dalronia.Xml.FO.Core.PageMasters;
using Dalronia.Xml.FO.Flow.Iterators;
using Dalronia.Xml.FO.Formatting;
namespace Dalronia.Xml.FO.Layout.Columns
{
    using AreaKind = Dalronia.Xml.PropertyName;
	internal class SeparatorArea : ColumnArea
	{
		public SeparatorArea (AlignmentContext alignmentContext, FoDocumentRenderer documentRenderer) : base (alignmentContext, documentRenderer, null)
		{
		}

		#region Properties
		public override AreaKind Display
		{
			get
			{
				// Names other than the two reference kinds fall through to the generic separator
				// region class.
				switch (parent.Display.Name)
				{
					case "footnote-reference": return AreaClasses.FootnoteSeparator;
					case "before-float-reference": return AreaClasses.BeforeFloatSeparator;
					default: return AreaClasses.SeparatorRegion;
				}
			}
		}

		public override bool IsRelative
		{
			get
			{
				return true;
			}
		}

        #endregion

        #region Methods
		public override BreakFlag Format (LayoutState layoutState, ContentCursor cursor)
		{
			BreakFlag result = base.Format (layoutState, cursor);

            // A clearing break means the content did not fit, so the children are dropped and
            // Start is set so that Start plus End is zero.
            if (result.IsClearing)
			{
			    tracker.Diagnostics.Warnings.Add (new Warning ("Too large separator region.", "FO", ErrorLocation.Create (cursor.Element)));
				
				children.Clear ();
				offsets.Start = -offsets.End;
			}
			else
			{
				// Collects the merged spaces of trailing dirty blocks so they are applied to the
				// last block with content.
				SpaceSpecifier followingSpace = new SpaceSpecifier ();
				double mostRightX = 0;
					
				// Walk backwards: trailing in-flow children that hold no content only merge their
				// spaces into the following space, and the first with content fixes the end edge.
				// If none stops the loop, mostRightX stays 0.
				for (int i = children.Count - 1; i >= 0; i--)
				{
					AreaBase flowObject = children[i] as AreaBase;

					if (flowObject != null && flowObject.Behavior.IsBlock)
					{
						if (flowObject.IsDirty)
						{
							flowObject.IsDirty = true;
                            followingSpace.MergeLengths (new FuzzyNumber[] { flowObject.Edges.Start.Space, flowObject.Edges.End.Space });
						}
						else
						{
							flowObject.ApplySpace (followingSpace, false);
							mostRightX = flowObject.ContentArea.End + flowObject.Offset + FuzzyNumber.Combine (followingSpace.Value, flowObject.Edges.Start.Space, followingSpace.IsConditional).Minimum;
							break;
						}						
					}
				}

				// Start plus End equals mostRightX; for example, mostRightX 30 and End 10 give
				// Start 20.
				offsets.Start = mostRightX - offsets.End;
			}
			return result;
		}

		public override void Process (AreaRenderer renderer, Point2D offset)
		{
			if (parent is FootnoteArea)
			{
				// Inside a footnote area, the origin moves along the start vector by the gap
				// between the resolved outer end and the parent flow end.
				offset = offset + (writingMode.StartVector * (offsets.ResolvedOuterArea.End - parent.FlowRange.End));
			}
			
			if (parent is BeforeFloatArea)
			{
				// Inside a before-float area, the origin moves back by the gap between the
				// resolved outer start and the parent flow start.
				offset = offset - (writingMode.StartVector * (offsets.ResolvedOuterArea.Start - parent.FlowRange.Start));
			}

			base.Process (renderer, offset);
		}
#endregion
	}
}
