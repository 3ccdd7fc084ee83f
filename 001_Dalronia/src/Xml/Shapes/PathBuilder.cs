/*
 * Builds a path of straight and cubic Bézier segments and finds the point and slope at a given
 * arc-length distance along it. Each Add method records the path length so far on the new segment
 * as its StartDistance, then adds that segment's length to the total, so offsets rise in insertion
 * order. GetPointAtDistance clamps the distance to the total and takes the last segment whose
 * offset is not above it. It throws ArgumentOutOfRangeException for a negative distance or an
 * empty path. ArcToCurves appends cubic approximations of elliptical arcs to a given builder and
 * returns it.
 */
using System;
using Dalronia.Core;
namespace Dalronia.XML.Shapes{internal abstract class PathSegment{internal double StartDistance;
public abstract double Length{get;}public abstract Point2D GetPointAtDistance(double distance,
out double slope);}}
namespace Dalronia.XML.Shapes{internal class PathBuilder{private PathSegment[] segments;private
int count;private double length;private void EnsureCapacity(){if(segments==null){segments=new
PathSegment[4];return;}if(segments.Length==count){PathSegment[] old=segments;segments=new
PathSegment[2*count];old.CopyTo(segments,0);}}public void AddLine(Point2D start,Point2D end){
// EnsureCapacity must run first: it allocates four slots on first use and doubles the array when
// full. For example, lines of length 3 then 4 get offsets 0 and 3 and a total of 7, so distance 5
// resolves to the second line at local distance 2.
EnsureCapacity();segments[count]=new LineSegment(start,end);segments[count].StartDistance=length;
length+=segments[count++].Length;}public void AddLine(double x1,double y1,double x2,double y2){
EnsureCapacity();segments[count]=new LineSegment(new Point2D(x1,y1),new Point2D(x2,y2));
segments[count].StartDistance=length;length+=segments[count++].Length;}public void AddCubicCurve(
Point2D p0,Point2D p1,Point2D p2,Point2D p3){EnsureCapacity();segments[count]=new CubicCurveSegment
(p0,p1,p2,p3);segments[count].StartDistance=length;length+=segments[count++].Length;}public
void AddCubicCurve(double x0,double y0,double x1,double y1,double x2,double
y2,double x3,double y3){EnsureCapacity();segments[count]=new CubicCurveSegment(new Point2D(x0,
y0),new Point2D(x1,y1),new Point2D(x2,y2),new Point2D(x3,y3));segments[count].StartDistance=length;
// Angles are in radians around the centre (cx, cy), and width and height are full axis lengths.
// The angle overload first wraps both angles into (-π, π).
length+=segments[count++].Length;}public static PathBuilder ArcToCurves
(double cx,double cy,double width,double height,double startAngle,double endAngle,PathBuilder
path){double rx=width/2;double ry=height/2;while(endAngle<=-Math.PI)endAngle+=2*Math.PI;
// An arc that fails either range test is split into two recursive calls. The inner call runs
// first, so its piece is appended to path before the outer call's piece.
while(endAngle>=Math.PI)endAngle-=2*Math.PI;while(startAngle<=-Math.PI)startAngle+=2*Math.PI;while(
startAngle>=Math.PI)startAngle-=2*Math.PI;if(startAngle<0&&endAngle>startAngle&&endAngle<startAngle+Math.PI){return
ArcToCurves(cx,cy,width,height,(startAngle/2)+(endAngle/2),endAngle+Math.PI,ArcToCurves(cx,cy,
width,height,startAngle,(startAngle/2)+(endAngle/2)+Math.PI,path));}if(startAngle>0){if(!(endAngle>startAngle-
Math.PI&&endAngle<startAngle)){return ArcToCurves(cx,cy,width,height,(startAngle/2)+(endAngle/2)+Math.PI
,endAngle,ArcToCurves(cx,cy,width,height,startAngle,(startAngle/2)+(endAngle/2)+Math.PI,path));}}
// For a single curve, the control points are the endpoints moved along the tangent (-rx·sinθ,
// ry·cosθ) by k1. For a unit circle from 0 to π/2, k1 = (√7−1)/3 ≈ 0.549, giving the points (1,0),
// (1,0.549), (0.549,1) and (0,1).
double startX=rx*Math.Cos(startAngle);double startY=ry*Math.Sin(startAngle);double endX=rx*Math.Cos
(endAngle);double endY=ry*Math.Sin(endAngle);double k1=Math.Sin(endAngle-startAngle)/3*(Math.Sqrt(4+
3*Math.Tan(endAngle/2-startAngle/2)*Math.Tan(endAngle/2-startAngle/2))-1);double k2=k1;double c1x=
startX-k1*rx*Math.Sin(startAngle);double c1y=startY+k1*ry*Math.Cos(startAngle);double c2x=endX+k2*rx
*Math.Sin(endAngle);double c2y=endY-k2*ry*Math.Cos(endAngle);path.AddCubicCurve(cx+startX,cy+startY
,cx+c1x,cy+c1y,cx+c2x,cy+c2y,cx+endX,cy+endY);return path;}public static
PathBuilder ArcToCurves(double cx,double cy,double width,double height,double startX,double
startY,double endX,double endY,PathBuilder path){double rx=width/2;double ry=height/2;
// Here the angles come from Atan2 of the given points relative to the centre, so they need no
// wrapping. The curve starts and ends exactly at those points, and rx and ry only scale the
// tangents.
double startAngle=Math.Atan2(startY-cy,startX-cx);double endAngle=Math.Atan2(endY-cy,
endX-cx);if(startAngle<0&&endAngle>startAngle&&endAngle<startAngle+Math.PI){return ArcToCurves(cx,cy,width,height
,(startAngle/2)+(endAngle/2),endAngle+Math.PI,ArcToCurves(cx,cy,width,height,startAngle,(startAngle/2)+(endAngle/2)+Math
.PI,path));}if(startAngle>0){if(!(endAngle>startAngle-Math.PI&&endAngle<startAngle)){return ArcToCurves(cx,cy,width
,height,(startAngle/2)+(endAngle/2)+Math.PI,endAngle,ArcToCurves(cx,cy,width,height,startAngle,(startAngle/2)+(endAngle/2)+
Math.PI,path));}}double dx1=startX-cx;double dy1=startY-cy;double dx2=endX-cx
;double dy2=endY-cy;double k1=Math.Sin(endAngle-startAngle)/3*(Math.Sqrt(4+3*Math.Tan(endAngle/2-
startAngle/2)*Math.Tan(endAngle/2-startAngle/2))-1);double k2=k1;double c1x=dx1-k1*rx*Math.Sin(startAngle);
double c1y=dy1+k1*ry*Math.Cos(startAngle);double c2x=dx2+k2*rx*Math.Sin(endAngle);double c2y=dy2-k2*
ry*Math.Cos(endAngle);path.AddCubicCurve(cx+dx1,cy+dy1,cx+c1x,cy+c1y,cx+c2x,cy+c2y,
cx+dx2,cy+dy2);return path;}public double Length{get{return length;}}public
Point2D GetPointAtDistance(double dist,out double slope){if(dist>length){dist=length;}PathSegment
segment=null;for(int i=0;i<count;i++){if(!(dist>=segments[i].StartDistance)){break;}segment=segments
[i];}if(segment==null){throw new ArgumentOutOfRangeException("dist");}return segment.GetPointAtDistance(
dist-segment.StartDistance,out slope);}}}
namespace Dalronia.XML.Shapes{internal class LineSegment:PathSegment{private Point2D start;
private Point2D end;private double length;public LineSegment(Point2D start,Point2D end){this.start=start;
// Length is computed once, e.g. (0,0) to (3,4) gives 5. GetPointAtDistance interpolates by
// distance/length, reports dy/dx as the slope and throws when distance exceeds the length.
this.end=end;length=Math.Pow(Math.Pow(start.X
-end.X,2)+Math.Pow(start.Y-end.Y,2),0.5);}public override double Length
{get{return length;}}public override Point2D GetPointAtDistance(double distance,out double slope)
{if(distance>length){throw new Exception();}double x=start.X+(end.X-start.X
)*distance/length;double y=start.Y+(end.Y-start.Y)*distance/length;slope=(end
.Y-start.Y)/(end.X-start.X);return new Point2D(x,y);}}}
namespace Dalronia.XML.Shapes{internal class CubicCurveSegment:PathSegment{private Point2D p0;
private Point2D p1;private Point2D p2;private Point2D p3;private
double length;public CubicCurveSegment(Point2D p0,Point2D p1,Point2D p2,
Point2D p3){this.p0=p0;this.p1=p1;this.p2=p2;this.p3=p3;
// GetLength forms a through e as the coefficients, from t⁴ down to t⁰, of the squared speed
// |B'(t)|². The divisor base a+16e+8d+2b+4c equals 16·|B'(½)|², raised to the 3.5 power.
length=GetLength(p0.X,p0.Y,p1.X,p1.Y,p2.X,p2.Y
,p3.X,p3.Y);}private double GetLength(double x0,double y0,double
x1,double y1,double x2,double y2,double x3,double y3){double a=
Math.Pow(9*x1-3*x0-9*x2+3*x3,2)+Math.Pow(9*y1-3*y0-9*y2+3*y3
,2);double b=2*(6*y0-12*y1+6*y2)*(9*y1-3*y0-9*y2+3*y3)+2*(6*
x0-12*x1+6*x2)*(9*x1-3*x0-9*x2+3*x3);double c=2*(-3*y0+3*
y1)*(9*y1-3*y0-9*y2+3*y3)+Math.Pow(6*y0-12*y1+6*y2,2)+2*(-3*
x0+3*x1)*(9*x1-3*x0-9*x2+3*x3)+Math.Pow(6*x0-12*x1+6*x2,
2);double d=2*(-3*x0+3*x1)*(6*x0-12*x1+6*x2)+2*(-3*y0+3*y1)*
(6*y0-12*y1+6*y2);double e=Math.Pow(-3*x0+3*x1,2)+Math.Pow(-3*y0+3*
y1,2);double a2=a*a;double a3=a2*a;double b2=b*b;double b3=b2*b;double
c2=c*c;double c3=c2*c;double d2=d*d;double d3=d2*d;double e2=e*e;
double e3=e2*e;double scale=0.0020833333333333333;double sum=884224*a*e*d*b+956416*
d3*c+7864320*e3*e+12124160*e2*d*c+3100672*c2*e2+524288*c3*e+729088*c2*d2
+245760*c3*d+3055616*c2*e*d+8192000*e3*c+15728640*e3*d+4423680*e3*b+11714560
*e2*d2+3850240*e*d3+5957632*d2*c*e+224256*a2*e*d+2506752*a*e3+281600*
a*d3+4572*a*b3+34560*a*c3+11840*a3*e+5216*a3*d+1240*a3*b+2480*a3*c+212992
*a2*e2+54528*a2*d2+3580*a2*b2+13840*a2*c2+160*a3*a+2169*b3*b+467200*d3*d+829440
*b2*e2+76992*b3*e+198880*b2*d2+34896*b3*d;double total=sum+17008*b3*c+49600*b2
*c2+64000*b*c3+508160*d3*b+1761280*a*e*d*c+466432*a*e*b*c+214976*a*
d*b*c+3224576*b*c*e*d+29472*a2*d*b+56064*a2*d*c+65920*a2*e*
b+121600*a2*e*c+14192*a2*b*c+27064*a*b2*c+52928*a*b*c2+55840*a*d*
b2+419712*a*d2*c+209920*a*d*c2+212160*a*d2*b+3629056*a*e2*d+866304*a*
e2*b+1773568*a*e2*c+1766400*a*e*d2+123840*a*e*b2+451072*a*e*c2+834048*
b2*e*d+435840*b2*e*c+200960*b2*d*c+3256320*b*c*e2+830464*b*c2*e+
767744*b*c*d2+386560*b*c2*d+6488064*d*b*e2+30720*c3*c+3177472*d2*b*e;double factor=
Math.Pow(a+16*e+8*d+2*b+4*c,-3.5);double product=total*factor;return scale*product;}public override
double Length{get{return length;}}private static readonly double Tolerance=0.000000001;
/// <summary>
/// A distance beyond the curve returns default(Point2D) with a NaN slope instead of throwing.
/// </summary>
public override Point2D GetPointAtDistance(double distance,out double slope){slope=double.NaN;
// The working sub-curve q0 to q3 starts as the whole curve and is halved at t = ½ by de Casteljau
// subdivision, for at most 100 passes.
if(distance>length){return default(Point2D);}Point2D q0=p0;Point2D q1=p1
;Point2D q2=p2;Point2D q3=p3;Point2D m01,m012,split=default(Point2D);
Point2D m12,m23,m123;for(int i=0;i<100;i++){m01=.5*(q0+q1);m12=.5*(q1+q2);
// Each pass rescales distance by (left+right)/whole, so it is on the same scale as the half
// lengths. A result within Tolerance of leftLength returns the split point with the slope of
// m012→split. Otherwise the search keeps the left half, or moves into the right half after
// subtracting leftLength.
m23=.5*(q2+q3);m012=.5*(m01+m12);m123=.5*(m12+m23);split=.5*(m012+m123);double leftLength=GetLength(q0
.X,q0.Y,m01.X,m01.Y,m012.X,m012.Y,split.X,split.Y);double
rightLength=GetLength(split.X,split.Y,m123.X,m123.Y,m23.X,m23.Y,q3.X,q3.Y
);double totalLength=GetLength(q0.X,q0.Y,q1.X,q1.Y,q2.X,q2.Y,q3.X
,q3.Y);distance*=(leftLength+rightLength)/totalLength;if(Math.Abs(distance-leftLength)<Tolerance){slope=(split.Y-m012.Y)/
(split.X-m012.X);return split;}if(distance<leftLength){q1=m01;q2=m012;q3=split;}else{distance-=leftLength;
// When no pass matches, the last split point is returned with the slope of the remaining
// sub-curve's first control leg.
q0=split;q1=m123;q2=m23;}}slope=(q1.Y-q0.Y)/(q1.X-q0.X);return split;}}}
