/*
 * Lays out a MathML operator glyph that can be stretched to fit its neighbours in a row. Format
 * reads the operator's attributes and enlarges operators that have both Background and LargeOp
 * set. It re-centres a lone '+' against glyph 45, adds left and right spacing, and computes the
 * size bounds, growing the glyph at once when its height is below MinHeight. StretchToMatch runs
 * later, once the parent is measured: it rescales the glyph to the parent's extent, capped at
 * MaxHeight, and moves the later siblings by the width change. It depends on ChildIndex and
 * widthOld being set before it runs.
 */
using System;
using System.Text;

using Dalronia.Drawing;


namespace Dalronia.MathML
{
	internal class StretchBox : MathTextElement
	{
		/// <summary>
		/// Width saved by Format before the right spacing is added to End; StretchToMatch scales
		/// from it.
		/// </summary>
		private double widthOld;

		protected bool Stretchy;
		protected double MinHeight;
		protected double MaxHeight;
		protected double MinWidth;
		protected double MaxWidth;

		/// <summary>
		/// Position of this box in Parent.children; StretchToMatch moves only the children after
		/// it.
		/// </summary>
		private int childIndex;

		private bool isResized;

		public StretchBox (
			LayoutBox parent,
			OperatorElement node
			): base(parent, node)
		{
			if (node != null)
			{
				chars = new StringBuilder(node.Text);
			}
		}

		protected override void Format(FontProvider container)
		{
			OperatorElement item = this.Node;

			Stretchy = item.Stretchy.Value;

			if (item.Background.Value && item.LargeOp.Value)
			{
				scale *= 1.4;
			}

			base.Format(container);

			// Aligns the middle of the '+' with the middle of glyph 45's ink box, using that
			// glyph's top bearing and height.
			if (chars.Length == 1 && chars[0] == '+' && Font.HasGlyph(45, true))
			{
				int barID = (int)Font.Glyphs[45];
				double font_topBearing = Font.Metrics[barID].Top;
				double _fontHeight = Font.Metrics[barID].Height;
				double _offset = Descent - Height/2.0 - scale * (font_topBearing - _fontHeight/2.0);
				shift = _offset;
				Descent -= _offset;
				Ascent += _offset;
			}

			widthOld = Width;

			// The x-height times scale acts as the em unit for spacing and size lengths; with no
			// font it is 0.
			double _em = Font != null ? glyphs[0].Metrics.GetXHeight() * scale : 0.0;

			double _left = item.LeftSpace.ToDouble(scale, _em, 0.0);
			startMargin += _left;
			x += _left;

			End += item.RightSpace.ToDouble(scale, _em, 0.0);

			if (Stretchy)
			{
				// UnitType 0 is a multiplier of the natural size, e.g. Value 2 with Height 10
				// gives MinHeight 20.
				if (item.MinSize.Vertical.UnitType == 0)
				{
					MinHeight = item.MinSize.Vertical.Value * Height;
				}
				else
				{
					MinHeight = item.MinSize.Vertical.ToDouble(scale, _em, 0.0);
				}

				if (item.MinSize.Horizontal.UnitType == 0)
				{
					MinWidth = item.MinSize.Horizontal.Value * Width;
				}
				else
				{
					MinWidth = item.MinSize.Horizontal.ToDouble(scale, _em, 0.0);
				}


				if (item.MaxSize.IsInfinity)
				{
					MaxHeight = MaxWidth = Double.PositiveInfinity;
				}
				else
				{
					if (item.MaxSize.Vertical.UnitType == 0)
					{
						MaxHeight = item.MaxSize.Vertical.Value * Height;
					}
					else
					{
						MaxHeight = item.MaxSize.Vertical.ToDouble(scale, _em, 0.0);
					}

					if (item.MaxSize.Horizontal.UnitType == 0)
					{
						MaxWidth = item.MaxSize.Horizontal.Value * Width;
					}
					else
					{
						MaxWidth = item.MaxSize.Horizontal.ToDouble(scale, _em, 0.0);
					}
					
				}


				// When the bounds conflict, the minimum drops to the maximum.
				if (MinHeight > MaxHeight) MinHeight = MaxHeight;
				if (MinHeight > Height)
				{
					isResized = true;

					double _d = Descent;
					double _a = Ascent;

					if (item.Symmetric.Value)
					{
						Descent = MinHeight/2;
						Ascent = MinHeight/2;
					}
					else
					{
						// Keeps the original split, e.g. _d 3, _a 7, MinHeight 20 gives Descent 6
						// and Ascent 14.
						Descent = MinHeight*_d/(_d + _a);
						Ascent = MinHeight*_a/(_d + _a);
					}
					// Ratio of the current Height to the old extent _d + _a; scale and End grow by
					// that factor.
					double _k = Height/(_d + _a);

					scale *= _k;
					End = _k*Width;

					double _v = Descent - _d/(_d + _a)*Height;
					Descent -= _v;
					Ascent += _v;
				}
				if (MinWidth > MaxWidth) MinWidth = MaxWidth;
			}
		}

		public void StretchToMatch (LayoutBox previous, LayoutBox next, bool insertion)
		{
			// Stretching only applies inside a row (AlignedRowBox) or an ErrorBox, and it is skipped when
			// a neighbour is itself a stretchy box with Background set.
			if (!(Parent is AlignedRowBox) && !(Parent is ErrorBox)) return;
			OperatorElement _c = this.Node;
			StretchBox _s = previous as StretchBox;
			if (_s != null && _s.Node.Background.Value && _s.Node.Stretchy.Value)
			{
				return;
			}
			_s = next as StretchBox;
			if (_s != null && _s.Node.Background.Value && _s.Node.Stretchy.Value)
			{
				return;
			}
			// Both neighbours are read directly, so previous and next must not be null.
			double _prevDescent = previous.Descent;
			double _nextAscent = next.Ascent;

			bool _spaced =
				next is FractionBox ||
				previous is FractionBox ||
				next is MathTextElement ||
				previous is MathTextElement ||
				next is SequenceBox ||
				previous is SequenceBox ||
				next is AlignedRowBox ||
				previous is AlignedRowBox;

			// A symmetric operator beside plain content sets both parent extents to the larger of
			// the two neighbour values.
			if (!_spaced && _c.Symmetric.Value)
			{
				Parent.Descent = Parent.Ascent = System.Math.Max(_prevDescent, _nextAscent);
			}

			double _th = Parent.Descent;
			double _bh = Parent.Ascent;

			// The stretch is capped at MaxHeight; a non-symmetric operator keeps its own
			// Descent/Height proportion.
			if (Parent.Height > MaxHeight)
			{
				if (_c.Symmetric.Value)
				{
					_th = _bh = MaxHeight/2.0;
				}
				else
				{
					_th = (Descent/Height)*MaxHeight;
					_bh = (Ascent/Height)*MaxHeight;
				}
			}

			// E.g. Height 10 and a target of 25 give _k 2.5; a widthOld of 4 becomes 10, so each
			// later sibling and Parent.End move by 6.
			double _k = (_th + _bh)/Height;
			scale *= _k;

			double _w = _k*widthOld;
			double _delta = _w - widthOld;

			int i;
			LayoutBox _e;
			for (i=childIndex+1; i<Parent.children.Count; i++)
			{
				_e = Parent.children[i];
				_e.X += _delta;
			}
			End = _w;
			Parent.End += _delta;

			// Shifts the glyph so its Descent share of the new extent lines up with _th.
			double _deltaT = _th - Descent/Height*(_th + _bh);
			shift -= _deltaT;
			Descent = _th - _deltaT;
			Ascent = _bh + _deltaT;
		}

		public bool IsStretchy
		{
			get { return this.Stretchy; }
		}


		public double MinHeightValue
		{
			get { return this.MinHeight; }
		}


		public double MaxHeightValue
		{
			get { return this.MaxHeight; }
		}


		public double MinWidthValue
		{
			get { return this.MinWidth; }
		}


		public double MaxWidthValue
		{
			get { return this.MaxWidth; }
		}


		/// <summary>
		/// The owner must set this before calling StretchToMatch, or the wrong siblings are moved.
		/// </summary>
		public int ChildIndex
		{
			get { return this.childIndex; }
			set { this.childIndex = value; }
		}


		public bool IsResized
		{
			get { return this.isResized; }
		}


		/// <summary>
		/// Null when the node is not an OperatorElement.
		/// </summary>
		public OperatorElement Node
		{
			get { return this.node as OperatorElement; }
		}
	}
}
