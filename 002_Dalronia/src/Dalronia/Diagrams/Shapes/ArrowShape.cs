/*
 * Draws an arrow between two points by filling a small frame's guide values and replaying a shape
 * definition's children inside a transformed, saved drawing state. DrawArrow picks the definition
 * from the anchor's relation reference or else from the context's Kind, evaluates its two formula
 * lists into the context's derivedValues, then applies stroke color and width and renders the
 * children in the Inner phase.
 */
using System;
using System.Collections.Generic;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Drawing;
using Dalronia.Diagrams.Shapes.Attributes;

namespace Dalronia.Diagrams.Shapes
{
	using DocNode = Dalronia.Numbering.StyledElement;
	using AffineMatrix = Dalronia.Drawing.Matrix2;
    class ArrowShape
    {
        /// <summary>
        /// xAxisOffset is the fraction of the line length used as the frame width and as the inset
        /// from each end; yAxisOffset is the frame's height-to-width ratio.
        /// </summary>
        private const double
            xAxisOffset = 0.225;
        private const double
            yAxisOffset = 1.35;

        private DocNode anchor;
        private DocNode wrapElement;
        private ShapeContext type;
        public int Number;

        public ArrowShape(DocNode anchor, DocNode wrapElement, ShapeContext type, int number)
        {
            this.anchor = anchor;
            this.wrapElement = wrapElement;
            this.type = type;
            this.Number = number;
        }

        /// <summary>
        /// The start point is (px, dx) and the end point is (py, dy): both x coordinates come
        /// first, then both y coordinates.
        /// </summary>
        public void DrawArrow(double px, double dx, double py, double dy, ShapeRenderer convertor)
        {
            // Calculate distantion
            double distance = Math.Sqrt(
                (py - px) * (py - px) +
                (dy - dx) * (dy - dx));

            // Coordinates OS for projection formula
            double ox = py - (1 - xAxisOffset) * (py - px);
            // The point ox, oy lies 22.5% of the way from start to end, since py - 0.775 * (py -
            // px) equals px + 0.225 * (py - px); the point frx, fry lies 22.5% back from the end.
            double oy = dy - (1 - xAxisOffset) * (dy - dx);

            // Coordinates OS for start of format-process rectangle
            double frx = py - xAxisOffset * (py - px);
            double fry = dy - xAxisOffset * (dy - dx);

            // format-process rectangle
            type.derivedValues = new Dictionary<string, double>();
            // For a 100-unit line, w is 22.5 and h is 1.35 * 22.5 = 30.375.
            type.derivedValues.Add("w", distance * xAxisOffset);
            type.derivedValues.Add("h", yAxisOffset * distance * xAxisOffset);

            DocNode relation = anchor.GetElement(436212675), sourceRelation = null;
            if (relation != null)
            {
                if ((relation = relation.GetElement(620761198)) != null)
                {
                    sourceRelation = convertor.NodeMap[relation.Attributes[4203].ToString()];
                }
            }

			sourceRelation = sourceRelation ?? convertor.NodeMap[type.Kind];

            DocNode fvTags = sourceRelation.GetElement(620757346);
            if (fvTags != null)
            {
                // Each entry is written under its name attribute, overwriting w, h or an earlier
                // entry with the same name.
                foreach (IXmlNode e in fvTags.Children)
                {
                    type.derivedValues[e.Attributes[3537].ToString()] = (e.Attributes[2140] as MathFunctionAttribute).GetLength(AttributeKind.None, convertor, ShapeRenderer.ScalePhase.Inner);
                }

            }

            fvTags = sourceRelation.GetElement(620759315);
            if (fvTags != null)
            {
                foreach (IXmlNode e in fvTags.Children)
                {
                    type.derivedValues[e.Attributes[3537].ToString()] =
						(e.Attributes[2140] as MathFunctionAttribute).GetLength(AttributeKind.None, convertor, ShapeRenderer.ScalePhase.Inner);
                }
            }

            // The state saved here is restored after the children are processed, bracketing the
            // matrix change and the stroke calls.
            int state = convertor.Destination.SaveState();
            // The combined matrix flips y and offsets it by h, scales and rotates the frame to the
            // line's direction, and shifts it to a point offset perpendicular to the line from ox,
            // oy; translations are multiplied by AngleScale.
            convertor.Destination.ConcatMatrix(
                new AffineMatrix(
                    1, 0, 0, 1,
                    (ox + (yAxisOffset / 2) * (fry - oy)) * DrawingMlConverter.AngleScale,
                    (oy - (yAxisOffset / 2) * (frx - ox)) * DrawingMlConverter.AngleScale).Multiply(
                        new AffineMatrix(
                            ((frx - ox) / distance) / xAxisOffset,
                            ((fry - oy) / distance) / xAxisOffset,
                            -((fry - oy) / distance) / xAxisOffset,
                            ((frx - ox) / distance) / xAxisOffset,
                            0, 0).Multiply(
                                new AffineMatrix(
                                    1, 0, 0, -1, 0,
                                    yAxisOffset * distance * xAxisOffset * DrawingMlConverter.AngleScale))));

            convertor.ApplyStrokeColor(wrapElement, anchor, Number, ShapeRenderer.ScalePhase.Inner);
            convertor.ApplyStrokeWidth(wrapElement, anchor, Number, ShapeRenderer.ScalePhase.Inner);
            convertor.ProcessChildren(sourceRelation, ShapeRenderer.ScalePhase.Inner);
            convertor.Destination.RestoreTo(state);
        }
    }
}
