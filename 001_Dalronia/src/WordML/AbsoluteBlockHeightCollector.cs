/*
 * Measures the height of each region on a laid-out page and stores it in Heights as a LengthValue
 * in points, keyed by the region's name. Render does all the work and acts only when the context
 * is a Page; other contexts leave Heights as it is. A later page overwrites the entry for a region
 * name that is already present.
 */
namespace Dalronia.WordML
{
    using Dalronia.Core;
    using Dalronia.Drawing.Document;
    using Dalronia.Drawing.Document.Faces;
    using Dalronia.Xml;
    using Dalronia.Xml.FO.Core.Formatting.Backgrounds;
    using Dalronia.Xml.FO.Flow.Iterators;
    using Dalronia.Xml.FO.Layout.Columns;
    using System;
    using System.Collections;
    using FixedArea = Dalronia.Xml.FO.IndexRanges.ContentArea.LeaderArea;

    internal class AbsoluteBlockHeightCollector : ContentFormatter
    {
        public Hashtable Heights;

        public AbsoluteBlockHeightCollector(ConfigNode config, DocumentContext document) : base(new PageWriter(document, null), null, null, null)
        {
            this.Heights = new Hashtable();
        }

        public override void Render(AlignmentContext context, Point2D origin)
        {
            Page page = context as Page;
            if (page != null)
            {
                IDictionary regions = (page.RegionSet as NamedRegionSet).GetRegions();
                if (regions != null)
                {
                    foreach (DictionaryEntry entry in regions)
                    {
                        AlignmentContext area = entry.Value as AlignmentContext;
                        AlignmentContext layout = (entry.Value as Region).Layout;
                        double minimum = double.PositiveInfinity;
                        double maximum = double.NegativeInfinity;
                        double height;
                        // When this orientation test holds, the height is built from the span of
                        // the FixedArea children; otherwise it is the area's flow cross extent
                        // plus its before and after space minimums.
                        if (Orientation.Rotate(layout.BlockProgression, -layout.ChildCount).IsHorizontal == area.BlockProgression.IsHorizontal)
                        {
                            if ((area != null) && (layout.Children != null))
                            {
                                foreach (AlignmentContext child in layout.Children)
                                {
                                    if (child is FixedArea)
                                    {
                                        AreaBase block = child as AreaBase;
                                        // Each FixedArea widens the span down to its offset minus
                                        // its cross start and before space, and up to its offset
                                        // plus its cross end and after space.
                                        minimum = Math.Min(minimum, ((block.Offset - block.ContentArea.CrossStart) - block.Edges.BeforeEdge.Space.Minimum));
                                        maximum = Math.Max(maximum, ((block.Offset + block.ContentArea.CrossEnd) + block.Edges.AfterEdge.Space.Minimum));
                                    }
                                }
                            }
                            // With no FixedArea child both limits fall back to 0, so the span is 0
                            // and the layout's content extent wins the Math.Max below.
                            if (double.IsPositiveInfinity(minimum))
                            {
                                minimum = 0.0;
                            }
                            if (double.IsNegativeInfinity(maximum))
                            {
                                maximum = 0.0;
                            }
                            // Worked example: a FixedArea span from 10 to 70 gives 60, the layout
                            // content extent is 50, the area flow extent is 80, and the before and
                            // after spaces are 2 and 3, so max(60, 50) + (80 - 50 + 2 + 3) = 95
                            // points.
                            height = Math.Max(maximum - minimum, layout.ContentArea.CrossExtent) + (((area.FlowRange.CrossExtent - layout.ContentArea.CrossExtent) + area.Edges.BeforeEdge.Space.Minimum) + area.Edges.AfterEdge.Space.Minimum);
                        }
                        else
                        {
                            height = ((area.FlowRange.CrossExtent + area.Edges.BeforeEdge.Space.Minimum) + area.Edges.AfterEdge.Space.Minimum);
                        }
                        this.Heights[entry.Key.ToString()] = new LengthValue(height, LengthValue.LengthUnit.Point);
                    }
                }
            }
        }
    }
}
