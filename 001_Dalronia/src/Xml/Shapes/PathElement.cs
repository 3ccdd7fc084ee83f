/*
 * Renders a path element as a rectangle outline covering its extent and sizes it during
 * arrangement. OnRendering replaces the path data with that outline each time it runs. Arrange
 * reads width and height from the behavior's style first, then from the element's own style and
 * from the Hr attribute, which override it. Arrange only ever enlarges the given bounds with the
 * result.
 */
using System;
using System.IO;

namespace Dalronia.XML.Shapes
{
    internal class PathElement : GeometryShape
    {
        #region .ctor

        public PathElement(QualifiedName name, IXmlNode node, ElementInfo info) : base(name, node, info)
        {

        }

        #endregion

        #region Path

        public override void OnRendering()
        {
            // Each segment carries one coordinate. A command segment opens a point and the None
            // segment after it supplies the second coordinate, so pairs read as x then y.
            System.Collections.ArrayList args = new System.Collections.ArrayList();
            double w = Extent.GetXLength();
            double h = Extent.GetYLength();

            // With w 100 and h 50, the points run (0,0), (0,50), (100,50), (100,0) and back to
            // (0,0), closing the outline.
            args.Add(new PathSegment2(new NumberLength(0), PathCommand.MoveTo));
            args.Add(new PathSegment2(new NumberLength(0), PathCommand.None));
            args.Add(new PathSegment2(new NumberLength(0), PathCommand.LineTo));
            args.Add(new PathSegment2(new NumberLength(h), PathCommand.None));
            args.Add(new PathSegment2(new NumberLength(w), PathCommand.None));
            args.Add(new PathSegment2(new NumberLength(h), PathCommand.None));
            args.Add(new PathSegment2(new NumberLength(w), PathCommand.None));
            args.Add(new PathSegment2(new NumberLength(0), PathCommand.None));
            args.Add(new PathSegment2(new NumberLength(0), PathCommand.None));
            args.Add(new PathSegment2(new NumberLength(0), PathCommand.None));
            args.Add(new PathSegment2(null, PathCommand.End));

            this.Path.PathData = new PathData2(args);
        }

        #endregion

        #region Measure

        public override void Arrange(Dalronia.Core.Rectangle2 bounds)
        {
            // NaN marks a dimension that no source has set, and such a dimension leaves the bounds
            // untouched at the end.
            double width = double.NaN;
            double height = double.NaN;

            if (this.Behavior != null)
            {
                if (this.Behavior.Style.GetValue(VmlSchema.Width) != null)
                    width = ((UnitLength)this.Behavior.Style.GetValue(VmlSchema.Width)).GetLength(LengthUnit.Pica, this);
                if (this.Behavior.Style.GetValue(VmlSchema.Height) != null)
                    height = ((UnitLength)this.Behavior.Style.GetValue(VmlSchema.Height)).GetLength(LengthUnit.Pica, this);
            }

            // Values found here replace those taken from the behavior's style.
            if (this.Style != null && !this.Style.IsEmpty)
            {
                UnitLength rw = this.Style.GetValue(VmlSchema.Width) as UnitLength;
                UnitLength rh = this.Style.GetValue(VmlSchema.Height) as UnitLength;
                if (rw != null)
                {
                    switch (rw.Unit)
                    {
                        // A unitless value is multiplied by 0.7443, so 100 gives 74.43.
                        case LengthUnit.None:
                            width = rw.Value * 0.7443;
                            break;
                        case LengthUnit.Pica:
                            {
                                // Inside an element that contains a link target, a pica value
                                // above 1 is truncated, so 12.7 becomes 12. Values of 1 or less go
                                // through GetLength.
                                if (DrawingElement.ContainsLinkTarget(this) && rw.Value > 1)
                                    width = (int)rw.Value;
                                else
                                    width = rw.GetLength(LengthUnit.Pica, null);

                                break;
                            }
                        default:
                            width = rw.GetLength(LengthUnit.Pica, null);
                            break;
                    }
                }
                if (rh != null)
                {
                    switch (rh.Unit)
                    {
                        case LengthUnit.None:
                            height = rh.Value * 0.7443;
                            break;
                        case LengthUnit.Pica:
                            {
                                if (DrawingElement.ContainsLinkTarget(this) && rh.Value > 1)
                                    height = (int)rh.Value;
                                else
                                    height = rh.GetLength(LengthUnit.Pica, null);

                                break;
                            }
                        default:
                            height = rh.GetLength(LengthUnit.Pica, null);
                            break;
                    }
                }
            }

            // When Hr holds the true keyword, the width comes from the parent group's Width
            // attribute and replaces any style width.
            if (this.Attributes[VmlSchema.Hr] != null && ((Token)this.Attributes[VmlSchema.Hr]).Type == BooleanParser.KeywordTrue)
                width = ((ILengthValue)this.ParentGroup.Attributes[VmlSchema.Width]).GetLength(LengthUnit.Pica, null);

            // Bounds only grow: a width of 120 against bounds 100 wide moves Right to Left + 120,
            // while a width of 80 changes nothing.
            if (!double.IsNaN(width) && width > bounds.Width)
                bounds.Right = bounds.Left + width;

            // Height extends Top upward from Bottom, so Top ends above Bottom.
            if (!double.IsNaN(height) && height > bounds.Height)
                bounds.Top = bounds.Bottom + height;
        }
        #endregion
    }
}
