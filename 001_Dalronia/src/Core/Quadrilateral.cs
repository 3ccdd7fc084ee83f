/*
 * Holds four corner points in public fields, built directly or from a Rectangle2. It converts back
 * to an axis-aligned Rectangle2 when the corners allow it, or gives a bounding Rectangle2
 * otherwise. NaN coordinates mark an undefined shape.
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
	// Quadrilateral - represents deformed rectangle
	// point order for each side is clock-wise
	internal class Quadrilateral {
		/// <summary>
		/// A shared instance whose coordinates are all NaN, which IsNaN reports as undefined.
		/// </summary>
		public static readonly Quadrilateral NaN = new Quadrilateral(double.NaN,double.NaN,double.NaN,double.NaN,double.NaN,double.NaN,double.NaN,double.NaN);	
		
		public double X1, X2, X3, X4;
		public double Y1, Y2, Y3, Y4;
		public Quadrilateral(double x1, double y1, double x2, double y2, double x3, double y3, double x4, double y4) {
			X1 = x1;
			Y1 = y1;
			X2 = x2;
			Y2 = y2;
			X3 = x3;
			Y3 = y3;
			X4 = x4;
			Y4 = y4;
		}
		public Quadrilateral(Rectangle2 rect) {
			if(rect!=null) {
				// The corners run (Left, Bottom), (Left, Top), (Right, Top), (Right, Bottom). A
				// null rectangle gives all-NaN corners.
				X1 = X2 = rect.Left;
				Y1 = Y4 = rect.Bottom;
				Y2 = Y3 = rect.Top;
				X3 = X4 = rect.Right;
			} else
				X1 = Y1 = X2 = Y2 = X3 = Y3 = X4 = Y4 = double.NaN;
		}
		public static bool IsNaN(Quadrilateral q) {
			return (
				double.IsNaN(q.X1) ||
				double.IsNaN(q.Y1) ||
				double.IsNaN(q.X2) ||
				double.IsNaN(q.Y2) ||
				double.IsNaN(q.X3) ||
				double.IsNaN(q.Y3) ||
				double.IsNaN(q.X4) ||
				double.IsNaN(q.Y4)
				);
		}
		public Rectangle2 ToRect() {
			// Two corner layouts are accepted within 1e-5: edges 1-2 and 3-4 horizontal with 1-4
			// and 2-3 vertical, or the layout the Rectangle2 constructor produces, checked next.
			// Any other shape returns null, including one turned by a non-right angle or one with
			// NaN coordinates, since NaN comparisons are false.
			if(
				Math.Abs(X1-X4)<1e-5 && 
				Math.Abs(X2-X3)<1e-5 && 
				Math.Abs(Y1-Y2)<1e-5 && 
				Math.Abs(Y3-Y4)<1e-5)
				return new Rectangle2(X1,Y1,X2,Y3);
			if(
				Math.Abs(X1-X2)<1e-5 && 
				Math.Abs(X3-X4)<1e-5 && 
				Math.Abs(Y1-Y4)<1e-5 && 
				Math.Abs(Y2-Y3)<1e-5)
				return new Rectangle2(X1,Y1,X4,Y2);
			return null;
		}
		public Rectangle2 GetBounds() {
			// Math.Min and Math.Max return NaN when either argument is NaN, so any NaN corner
			// makes the bounds NaN.
			return new Rectangle2(
				Math.Min(Math.Min(X1,X2),Math.Min(X3,X4)),
				Math.Min(Math.Min(Y1,Y2),Math.Min(Y3,Y4)),
				Math.Max(Math.Max(X1,X2),Math.Max(X3,X4)),
				Math.Max(Math.Max(Y1,Y2),Math.Max(Y3,Y4))
				);
		}
	}
}
