/*
 * A double-precision 2D point value type with vector addition, subtraction and scaling. Implicit
 * conversions let it be passed where a System.Drawing PointF or Point is expected.
 */
namespace Dalronia.Core {
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Drawing.Design;
	using System.Windows.Forms;
	using System.Runtime.Serialization.Formatters.Binary;
	using System.Runtime.Serialization.Formatters.Soap;
	using System.Runtime.CompilerServices;
	using System.Security.Cryptography;
	using System.Xml.XPath;
	using System.Xml.Schema;
	using System.Data.Common;
	using System.Data.OleDb; 
	using System.Data.SqlClient;
	using System.EnterpriseServices;

	internal struct Point2D {
		public double X, Y;
		public Point2D(double x, double y) { 
			X=x;
			Y=y;
		}
		public static Point2D operator + (Point2D a, Point2D b) {
			return new Point2D(a.X+b.X,a.Y+b.Y);
		}
		public static Point2D operator - (Point2D a, Point2D b) {
			return new Point2D(a.X-b.X,a.Y-b.Y);
		}
		public static Point2D operator * (Point2D a, double k) {
			return new Point2D(a.X*k,a.Y*k);
		}
		public static Point2D operator * (double k, Point2D a) {
			return new Point2D(a.X*k,a.Y*k);
		}
		/// <summary>
		/// Each coordinate is narrowed to float.
		/// </summary>
		public static implicit operator PointF(Point2D p) {
			return new PointF((float)p.X,(float)p.Y);
		}
		/// <summary>
		/// The int casts truncate toward zero, so (2.7, -2.7) becomes (2, -2); the conversion is
		/// implicit even though it drops the fraction.
		/// </summary>
		public static implicit operator System.Drawing.Point(Point2D p) {
			return new System.Drawing.Point((int)p.X,(int)p.Y);
		}
		public static implicit operator Point2D(PointF p) {
			return new Point2D(p.X, p.Y);
		}
	}
}
