/*
 * Parses an SVG-style transform list into one affine matrix. Each handler reads its numbers from
 * the front of the shared string through nextNumber and appends one matrix to arList; the loop
 * then multiplies them into the public combined field, which stays identity if nothing parses.
 */
using System;
using System.Collections;

namespace Dalronia.SVG
{
	internal class Transform
	{
		private ArrayList arList = new ArrayList();
		public Drawing.AffineMatrix combined = new Dalronia.Drawing.AffineMatrix();

		public Transform(string st)
		{
			string strType = "";

			try
			{
				while(st.Length != 0)
				{
					int pos = st.IndexOf('(');
					if(pos == -1)
						break;
					strType = st.Substring(0, pos);
					st = st.Remove(0, pos);

					// The prefix still holds what the last handler left, such as ") ", so names
					// are matched by containment. An unknown name drops only the '(' and the
					// search moves on.
					if(strType.IndexOf("matrix") != -1)
						matrix(ref st);
					else if(strType.IndexOf("translate") != -1)
						translate(ref st);
					else if(strType.IndexOf("scale") != -1)
						scale(ref st);
					else if(strType.IndexOf("skewX") != -1)
						skewX(ref st);
					else if(strType.IndexOf("skewY") != -1)
						skewY(ref st);
					else if(strType.IndexOf("rotate") != -1)
						rotate(ref st);
					else
						st = st.Remove(0, 1);
				}
			}
			catch
			{
				// Matrices added before the failure stay in arList and are still combined below.
				combined = new Dalronia.Drawing.AffineMatrix();
			}

			if(arList.Count != 0)
			{
				// The last function goes in first: "translate(10) scale(2)" gives
				// Multiply(Multiply(identity, scale), translate).
				arList.Reverse();

				foreach(Dalronia.Drawing.AffineMatrix m in arList)
				{
					combined = Drawing.AffineMatrix.Multiply(combined, m);
				}
			}
		}

		private double nextNumber(ref string str)
		{
			// Skips separators up to a character that can start a number; ':' also passes the
			// range test.
			while((str[0] >= '0' && str[0] <= ':') == false &&
				str[0] != '.' &&
				str[0] != '-' &&
				str[0] != '+')
			{
				str = str.Remove(0, 1);
			}

			// The first character is always taken, keeping a leading sign or dot. For "(10.5, 3)"
			// the scan stops at the comma, leaving ", 3)".
			int pos = 1;

			while((str[pos] >= '0' && str[pos] <= ':') || 
				str[pos] == '.' ||
				str[pos] == 'e' || str[pos] == 'E' ||
				str[pos] == '-' || str[pos] == '+')
			{
				pos++;

				if(str.Length == pos)
					break;
			}

			string strNumber = str.Substring(0, pos);

			// разбираемся с точками и запятыми
			System.Globalization.NumberFormatInfo formatInfo = System.Globalization.NumberFormatInfo.CurrentInfo;
			strNumber = strNumber.Replace(".", formatInfo.NumberDecimalSeparator);
			strNumber = strNumber.Replace(",", formatInfo.NumberDecimalSeparator);

			double num = double.Parse(strNumber);
			
			str = str.Remove(0, pos);

			return num;
		}

		private void translate(ref string st)
		{
			double x = nextNumber(ref st);
			double y = 0;
			int pos = st.IndexOfAny(new char[]{'0','1','2','3','4','5','6','7','8','9'});
			// A digit past ')' belongs to the next function, so a single argument leaves y at 0.
			if(pos != -1 && pos < st.IndexOf(')'))
				y = nextNumber(ref st);

			arList.Add(new Dalronia.Drawing.AffineMatrix(1, 0, 0, 1, x, y));
		}

		private void skewY(ref string st)
		{
			arList.Add(new Dalronia.Drawing.AffineMatrix(1,
				Math.Tan(nextNumber(ref st) * Math.PI / 180),
				0,
				1,
				0,
				0));
		}

		private void skewX(ref string st)
		{
			arList.Add(new Dalronia.Drawing.AffineMatrix(1,
				0,
				Math.Tan(nextNumber(ref st) * Math.PI / 180),
				1,
				0,
				0));
		}

		private void scale(ref string st)
		{
			double x = nextNumber(ref st);

			// A single argument means uniform scale; a digit past ')' belongs to the next
			// function.
			int pos = st.IndexOfAny(new char[]{'0','1','2','3','4','5','6','7','8','9'});
			if(pos > st.IndexOf(')') ||
				pos == -1)
			{
				arList.Add(new Dalronia.Drawing.AffineMatrix(x, 0, 0, x, 0, 0));
				return;
			}

			arList.Add(new Dalronia.Drawing.AffineMatrix(x, 0, 0,
				nextNumber(ref st), 0, 0));
		}

		private void rotate(ref string st)
		{
			// A center is read only when a digit precedes ')'; otherwise it stays at the origin.
			double g = nextNumber(ref st) * Math.PI / 180;
			double x = 0;
			double y = 0;

			int pos = st.IndexOfAny(new char[]{'0','1','2','3','4','5','6','7','8','9'});
			if(pos != -1 && pos < st.IndexOf(')'))
			{
				x = nextNumber(ref st);
				y = nextNumber(ref st);
			}

			arList.Add(Dalronia.Drawing.AffineMatrix.CreateRotation(-g, x, y));
		}

		private void matrix(ref string st)
		{
			// C# evaluates arguments left to right, so the six numbers are passed in written
			// order.
			arList.Add(new Dalronia.Drawing.AffineMatrix(nextNumber(ref st),
				nextNumber(ref st),
				nextNumber(ref st),
				nextNumber(ref st),
				nextNumber(ref st),
				nextNumber(ref st)));
		}
	}
}
