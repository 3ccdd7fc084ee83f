using System;

namespace Dalronia.Diagrams.Shapes
{
    /// <summary>
    /// The cycle layout of a diagram (ShapeRenderer reads its start and span angles, constraints 42
    /// and 43, in radians): the nodes of the shape context (its guides, ShapeDefinition) are placed
    /// in turn on a circle in the middle of the drawing, clockwise from the start angle (0 is the
    /// top), and each connector (its paths, ArrowShape) is drawn along the circle from one node
    /// towards the next. Coordinates are in EMU, as ShapeDefinition.Render and ArrowShape.DrawArrow
    /// take them (the drawing's box divided by DrawingMlConverter.AngleScale). Written from its
    /// callers: no class of either generation lays out a cycle.
    /// </summary>
    internal class Rotation : ElementProcessor
    {
        private readonly double startAngle;
        private readonly double spanAngle;

        public Rotation( double startAngle, double spanAngle )
        {
            this.startAngle = startAngle;
            this.spanAngle = spanAngle;
        }

        public override void Process( ShapeRenderer convertor, ShapeContext pp )
        {
            int count = pp.GuideCount;
            if ( count == 0 )
                return;

            BoundingBox box = convertor.Destination.Bounds;
            double width = box.Width / DrawingMlConverter.AngleScale;
            double height = box.Height / DrawingMlConverter.AngleScale;
            double centerX = width / 2;
            double centerY = height / 2;
            double size = Math.Min( width, height );

            // A missing angle (NaN) is the full circle from the top.
            double start = Double.IsNaN( startAngle ) ? 0 : startAngle;
            double span = Double.IsNaN( spanAngle ) || spanAngle == 0 ? Math.PI * 2 : spanAngle;
            // On the full circle the last node leaves a gap to the first; on an arc the nodes
            // take both ends.
            double step = ( Math.Abs( span ) >= Math.PI * 2 - 1e-9 || count == 1 ) ? span / count : span / ( count - 1 );

            // Node size: neighbours keep a gap of half a node between them for the connector.
            double chord = Math.Abs( Math.Sin( step / 2 ) );
            double node = count == 1 ? size / 2 : size * chord / ( 1.5 + chord );
            double radius = count == 1 ? 0 : ( size - node ) / 2;

            int found = 0;
            for ( int number = 0; found < count && number <= count; number++ )
            {
                if ( !pp.HasGuide( number ) )
                    continue;
                double angle = start + found * step;
                pp.GetGuide( number ).Render( centerX + radius * Math.Sin( angle ), centerY + radius * Math.Cos( angle ), node, node, convertor );
                found++;
            }

            // Connector k runs from node k towards node k + 1 (the last back to the first on the
            // full circle), from the edge of one node to the edge of the next.
            double margin = radius > 0 ? Math.Min( Math.Abs( step ) / 2, ( node * 0.75 ) / radius ) * Math.Sign( step ) : 0;
            found = 0;
            for ( int number = 0; found < pp.PathCount && number <= pp.PathCount; number++ )
            {
                if ( !pp.HasPath( number ) )
                    continue;
                double from = start + found * step + margin;
                double to = start + ( found + 1 ) * step - margin;
                pp.GetPath( number ).DrawArrow(
                    centerX + radius * Math.Sin( from ), centerY + radius * Math.Cos( from ),
                    centerX + radius * Math.Sin( to ), centerY + radius * Math.Cos( to ), convertor );
                found++;
            }
        }
    }
}
