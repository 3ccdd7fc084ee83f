/*
 * Models a circle as a Point center plus a radius. It tests whether a point or a Rectangle2 lies
 * inside it, finds the angle of a tangent point seen from outside, and compares circles by value.
 * Equals and CopyFrom rely on the kind number from GetKind and on CopyFrom in the Point base.
 */
using System;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Schema;

namespace Dalronia.Core {
	internal class Circle:Point {
		protected double radius;

		public Circle(Point center, double radiusValue):base(center.X,center.Y) {
			radius = radiusValue;
		}
		public Circle(double x, double y, double radiusValue):base(x,y) {
			radius = radiusValue;
		}
		public Circle():base() {
			X=0;Y=0;radius=0;
		}
		public virtual double Radius {
			get {
				return radius;
			}
			set {
				radius = value;
			}
		}

		/// <summary>
		/// Measured from (X, Y); a point on the boundary counts as inside.
		/// </summary>
		public bool Contains(double x, double y) {
			// Squared distances are compared, so no square root is needed.
			return Radius*Radius>=(x-X)*(x-X)+(y-Y)*(y-Y);
		}

		public bool Contains(Rectangle2 rect) {
			// If the radius squared is under a millionth of the rectangle's area, the method
			// returns true at once.
			if(Radius*Radius<1e-6*rect.Width*rect.Height)
				return true;
			bool full = true;
			bool partial = false; 
			// The four corners are tested first. If all are inside, the result is true; if some
			// but not all are inside, it is false.
			if(Contains(rect.Left,rect.Bottom)) partial = true; else full = false;
			if(Contains(rect.Right,rect.Bottom)) partial = true; else full = false;
			if(Contains(rect.Left,rect.Top)) partial = true; else full = false;
			if(Contains(rect.Right,rect.Top)) partial = true; else full = false;
			if(full) return true;
			if(partial) return false;
			full = true;
			partial = false; 
			// This point is reached only when no corner is inside. The result is true only when
			// none of the circle's four extreme points lies in the rectangle.
			if(rect.Contains(X,Y-Radius)) partial = true; else full = false;
			if(rect.Contains(X,Y+Radius)) partial = true; else full = false;
			if(rect.Contains(X-Radius,Y)) partial = true; else full = false;
			if(rect.Contains(X+Radius,Y)) partial = true; else full = false;
			if(full) return false;
			if(partial) return false;
			return true;
		}	        							 
											 
		/// <summary>
		/// For a point outside the circle, returns the polar angle, about the center, of a tangent
		/// point: the point's own angle plus acos(Radius/r). Example: center (0,0), radius 1 and
		/// point (0,2) give pi/2 + pi/3 = 5pi/6. Points inside give NaN.
		/// </summary>
		public double GetExteriorAngle(double x, double y) {
			if(Contains(x, y))
				return double.NaN;
			double r = Math.Sqrt((x-X)*(x-X)+(y-Y)*(y-Y));
			if(y>Y) 
				return Math.Acos((x-X)/r)+Math.Acos(Radius/r);
			else
				return 2*Math.PI-Math.Acos((x-X)/r)+Math.Acos(Radius/r);
		}

		protected override int GetKind() {
			return 1;
		}

		public override bool Equals(object obj) {
			Circle other = obj as Circle;
			// When the other object's kind number is higher, the comparison is handed to it, so
			// the more derived type decides in both directions.
			return other!=null && (other.GetKind()<=GetKind() ? other.X == X && other.Y == Y && other.Radius == Radius : other.Equals(this));
		}

		public override int GetHashCode() {
			double t;
			t=X;
			return t.GetHashCode() ^ Y.GetHashCode() ^ Radius.GetHashCode();
		}

		public Circle CopyFrom(Circle source) {
			// Radius is set through the virtual property, so a derived setter override runs.
			// Returns this for chaining.
			base.CopyFrom(source);
			Radius = source.Radius;
			return this;
		}
	}
}
