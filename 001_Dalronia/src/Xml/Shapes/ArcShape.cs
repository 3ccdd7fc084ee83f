/*
 * Builds path data for two simple shapes from their attributes. `ArcShape` turns start and end
 * angles into an arc across its extent box, and `CurveShape` turns four coordinate pairs into one
 * cubic curve. In each class, `Init` first overrides the field defaults with any attributes that
 * are present. `OnRendering` then writes an `ArrayList` of `PathSegment2` items into
 * `Path.PathData`. Each segment carries one number; a command is tagged on the first number of its
 * group, and the list is closed by an `End` segment.
 */
namespace Dalronia.XML.Shapes {
    using System;
    using System.Collections;
    using Dalronia.Core;
    using Dalronia.Drawing.Document;
    
    
    internal class ArcShape : GeometryShape {
        
        private  double startAngle;
        
        /// <summary>
        /// Angles are read in degrees. With neither attribute present, the arc runs from 0 to 90, a
        /// quarter turn.
        /// </summary>
        private  double endAngle = 90;
        
        /// <summary>
        /// Each attribute is read only when present, so a missing one keeps the field default. Only
        /// the numeric `Value` of the `UnitLength` is used; its unit is ignored.
        /// </summary>
        internal override void Init() {
            base.Init();
            if (this.Attributes.Contains(VmlSchema.StartAngle)) {
                this.startAngle = ((UnitLength)(this.Attributes[VmlSchema.StartAngle])).Value;
            }
            if (this.Attributes.Contains(VmlSchema.EndAngle)) {
                this.endAngle = ((UnitLength)(this.Attributes[VmlSchema.EndAngle])).Value;
            }
        }
        
        public ArcShape(QualifiedName name, IXmlNode parent, ElementInfo info) : 
                base(name, parent, info) {
        }
        
        public override void OnRendering() {
            ArrayList list = new ArrayList();
            // Converts both angles from degrees to radians. The rest of the method works only in
            // radians.
            this.startAngle = ((this.startAngle / 180) * 3.1415926535897931);
            this.endAngle = ((this.endAngle / 180) * 3.1415926535897931);
            // Taking `Min` and `Max` makes the result the same whichever angle is larger. Each
            // angle is shifted back a quarter turn and negated to give a direction.
            double startDirection = -Math.Min((this.startAngle - 1.5707963267948966), (this.endAngle 
                            - 1.5707963267948966));
            double endDirection = -Math.Max((this.startAngle - 1.5707963267948966), (this.endAngle 
                            - 1.5707963267948966));
            double left = 0;
            double width = this.Extent.GetXLength();
            double height = this.Extent.GetYLength();
            double top = 0;
            Point2D origin = new Point2D(left, top);
            Point2D corner = new Point2D(width, height);
            // Adding pi to the direction, then mapping cos and sin from [-1,1] to [0,1], places
            // the point on the ellipse inscribed in the box (0,0)-(width,height). For the 0 to 90
            // default, `startDirection` is pi/2, so `startPoint` is (width/2, 0). `endDirection`
            // is 0, so `endPoint` is (0, height/2).
            Point2D startPoint = new Point2D(((width - left) 
                            * ((Math.Cos((startDirection + 3.1415926535897931)) + 1) / 2)), ((height 
                            - top) * ((Math.Sin((startDirection + 3.1415926535897931)) + 1) / 2)));
            Point2D endPoint = new Point2D(((width - left) 
                            * ((Math.Cos((endDirection + 3.1415926535897931)) + 1) / 2)), ((height 
                            - top) * ((Math.Sin((endDirection + 3.1415926535897931)) + 1) / 2)));
            // Eight numbers follow the clockwise relative arc command: the box origin, the far
            // corner, the start point and the end point, one number per segment. A null-valued
            // `End` segment then closes the list.
            list.Add(new PathSegment2(new NumberLength(origin.X), PathCommand.ClockwiseArcRelative));
            list.Add(new PathSegment2(new NumberLength(origin.Y), PathCommand.None));
            list.Add(new PathSegment2(new NumberLength(corner.X), PathCommand.None));
            list.Add(new PathSegment2(new NumberLength(corner.Y), PathCommand.None));
            list.Add(new PathSegment2(new NumberLength(startPoint.X), PathCommand.None));
            list.Add(new PathSegment2(new NumberLength(startPoint.Y), PathCommand.None));
            list.Add(new PathSegment2(new NumberLength(endPoint.X), PathCommand.None));
            list.Add(new PathSegment2(new NumberLength(endPoint.Y), PathCommand.None));
            list.Add(new PathSegment2(null, PathCommand.End));
            this.Path.PathData = new PathData2(list);
        }
    }
    
    internal class CurveShape : GeometryShape {
        
        /// <summary>
        /// Defaults used when the matching attribute is absent: start (0,0), end (10,10), and
        /// controls (20,0) and (30,20).
        /// </summary>
        private  CoordinatePair from = new CoordinatePair(new NumberLength(0), new NumberLength(0));
        
        private  CoordinatePair to = new CoordinatePair(new NumberLength(10), new NumberLength(10));
        
        private  CoordinatePair control1 = new CoordinatePair(new NumberLength(20), new NumberLength(0));
        
        private  CoordinatePair control2 = new CoordinatePair(new NumberLength(30), new NumberLength(20));
        
        internal override void Init() {
            base.Init();
            if (this.Attributes.Contains(VmlSchema.From)) {
                this.from = ((CoordinatePair)(this.Attributes[VmlSchema.From]));
            }
            if (this.Attributes.Contains(VmlSchema.To)) {
                this.to = ((CoordinatePair)(this.Attributes[VmlSchema.To]));
            }
            if (this.Attributes.Contains(VmlSchema.Control1)) {
                this.control1 = ((CoordinatePair)(this.Attributes[VmlSchema.Control1]));
            }
            if (this.Attributes.Contains(VmlSchema.Control2)) {
                this.control2 = ((CoordinatePair)(this.Attributes[VmlSchema.Control2]));
            }
        }
        
        public CurveShape(QualifiedName name, IXmlNode parent, ElementInfo info) : 
                base(name, parent, info) {
        }
        
        public override void OnRendering() {
            ArrayList list = new ArrayList();
            // Move to `from`, then the curve command over six numbers: `control1`, `control2` and
            // the end point `to`. The list is closed with `End`.
            list.Add(new PathSegment2(this.from.X, PathCommand.MoveTo));
            list.Add(new PathSegment2(this.from.Y, PathCommand.None));
            list.Add(new PathSegment2(this.control1.X, PathCommand.CurveControl));
            list.Add(new PathSegment2(this.control1.Y, PathCommand.None));
            list.Add(new PathSegment2(this.control2.X, PathCommand.None));
            list.Add(new PathSegment2(this.control2.Y, PathCommand.None));
            list.Add(new PathSegment2(this.to.X, PathCommand.None));
            list.Add(new PathSegment2(this.to.Y, PathCommand.None));
            list.Add(new PathSegment2(null, PathCommand.End));
            this.Path.PathData = new PathData2(list);
        }
    }
}
