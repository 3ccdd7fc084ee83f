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
				// Any parent kind other than these two falls back to the generic separator region.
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

            if (isElementTooLarge)
			{
			    styleContext.Settings.Warnings.Add (new Warning ("Too large separator region.", "FO", ErrorLocation.Create (cursor.Element)));
				
				children.Clear ();
				offsets.Start = -offsets.End;
			}
			else
			{
				SpaceSpecifier followingSpace = new SpaceSpecifier ();
				double mostRightX = 0;
					
				// Walk backwards: trailing children whose spaces fit in the accumulated following
				// space are flagged and merged, and the first that does not fit fixes the right
				// edge. If none stops the loop, mostRightX stays 0.
				for (int i = children.Count - 1; i >= 0; i--)
				{
					AreaBase flowObject = children[i] as AreaBase;

					if (flowObject != null && flowObject.Behavior.TryToConsumeSpaceAtRightSide)
					{
						if (flowObject.FitsInSpace (followingSpace.IsConditional, followingSpace.Value, false))
						{
							flowObject.IsOutOfRectsReported = true;
                            followingSpace.MergeLengths (new FuzzyNumber[] { flowObject.Spaces.Start.Value, flowObject.Spaces.End.Value });
						}
						else
						{
							flowObject.CalculateRectsForAlignment (followingSpace, false);
							mostRightX = flowObject.ContentEnd + flowObject.Indents.Start + FuzzyNumber.Combine (followingSpace.Value, flowObject.Spaces.Start.Value, followingSpace.IsConditional).Minimum;
							break;
						}						
					}
				}

				// For example, mostRightX 120 and End 200 give Start -80.
				offsets.Start = mostRightX - offsets.End;
			}
			return result;
		}

		public override void Process (AreaRenderer renderer, Point2D offset)
		{
			if (parent is FootnoteArea)
			{
				// Footnote separators move forward along the content direction by the end-indent
				// difference, and before-float separators move back by the start-indent
				// difference.
				offset = offset + (formattingContext.ContentDirection * (offsets.ResolvedOuterArea.End - parent.ContentIndents.End));
			}
			
			if (parent is BeforeFloatArea)
			{
				offset = offset - (formattingContext.ContentDirection * (offsets.ResolvedOuterArea.Start - parent.ContentIndents.Start));
			}

			base.Process (renderer, offset);
		}
#endregion
	}
}
