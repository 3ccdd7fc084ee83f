/*
 * Draws one glyph outline onto a Graphics as charstring commands arrive. It tracks the current
 * point in font units, adds lines and curves in device pixels to a winding-fill GraphicsPath, and
 * fills and outlines that path on EndChar. Calls run Begin, then path commands, then EndChar.
 */
using System.Drawing;

namespace Dalronia.Fonts
{
	internal class GlyphPathBuilder : CharStringSink
	{
		private Graphics g;
		private Point location;
		private double k;

		public bool Flipped
		{
			get
			{
				return _gdiPlus;
			}
			set
			{
				_gdiPlus = value;
			}
		}

		private System.Drawing.Drawing2D.GraphicsPath gp;

		private bool _gdiPlus = false;
		
		public GlyphPathBuilder(Graphics g, double rateDpi, Point location, Color crFill, Color crDraw)
		{
			this.g = g;
			this.k = rateDpi;
			this.location = location;
			gp = new System.Drawing.Drawing2D.GraphicsPath();
			gp.FillMode = System.Drawing.Drawing2D.FillMode.Winding;

			pnDraw = new System.Drawing.Pen(crDraw, 0.5f);
			brFill = new System.Drawing.SolidBrush(crFill);
		}

		/// <summary>
		/// Font units to pixels: scale by k, truncate, add the origin; T negates y because font y
		/// grows upward. With k 0.5 and origin (100,200), (40,40) maps to (120,180).
		/// </summary>
		private int L(int x)
		{
			return (int) (x*k) + location.X;
		}
		private int T(int y)
		{
			return (int) (-y*k) + location.Y;
		}

		/// <summary>
		/// Affects only points added after this call.
		/// </summary>
		public void SetOrigin(System.Drawing.Point l)
		{
			location = l;
		}
		#region CharStringSink Members

		public override void RMoveTo(int x, int y)
		{
			CurrentX+=x; CurrentY+=y;
		}

		public override void MoveTo(int x, int y)
		{
			CurrentX=x; CurrentY=y;
		}

		public override void RLineTo(int x, int y)
		{
			gp.AddLine(L(CurrentX), T(CurrentY), L(CurrentX+x), T(CurrentY+y));
			CurrentX+=x; CurrentY+=y;
		}

		public override void RCurveTo(int x1, int y1, int x2, int y2, int x3, int y3)
		{
			gp.AddBezier(L(CurrentX), T(CurrentY),
				L(CurrentX+x1), T(CurrentY+y1),
				L(CurrentX+x1+x2), T(CurrentY+y1+y2),
				L(CurrentX+x1+x2+x3), T(CurrentY+y1+y2+y3));
			CurrentX+=(x1+x2+x3); CurrentY+=(y1+y2+y3);
		}

		/// <summary>
		/// Converts a quadratic (control delta x,y, end delta w,h) to a cubic using 2/3 and 1/3
		/// weights. x1 and y1 carry the truncation remainder into the last delta so the endpoint is
		/// exact: x 4, w 5 gives deltas 2, 3, 4, summing to 9.
		/// </summary>
		public override void CurveTo(int x, int y, int w, int h)
		{
			int x1 = x + w - (int)(0.6666667f * x) - (int)((x+w)/3.0f) - (int)(0.6666667f * w);
			int y1 = y + h - (int)(0.6666667f * y) - (int)((y+h)/3.0f) - (int)(0.6666667f * h);
			RCurveTo((int)((0.6666667f * x)), (int)((0.6666667f * y)),
				(int)(((x+w)/3.0f)), (int)(((y+h)/3.0f)),
				(int)(0.6666667f * w + x1), 
				(int)(0.6666667f * h + y1));
		}

		public override void ClosePath()
		{
			gp.StartFigure();
			firstPos = new Point(CurrentX, CurrentY);
		}

		public override void ClosePathMarker()
		{
			gp.CloseFigure();
		}

		public override void Begin()
		{
			CurrentX = 0; CurrentY = 0;
		}

		public override void Begin(int times, int[] mat)
		{
			CurrentX = 0; CurrentY = 0;
		}

		public override void Begin(int center)
		{
			CurrentX = 0; CurrentY = 0;
		}

		public override void EndChar()
		{
			gp.CloseFigure();
			// Fill comes first so the 0.5-pixel outline is drawn on top.
			g.FillPath(brFill, gp);
			g.DrawPath(pnDraw, gp);
		}

		public override void HintMask(byte[] imageData, byte cs)
		{
		}
		public override void CounterMask(byte[] imageData, byte cs)
		{
		}
		public override void HStem(int y, int dy)
		{
		}

		public override void VStem(int x, int dx)
		{
		}
		#endregion

		Pen pnDraw = new Pen(Color.Black, 0.5f);
		SolidBrush brFill = new SolidBrush(Color.Black);
		Point firstPos = new Point();

	}
}
