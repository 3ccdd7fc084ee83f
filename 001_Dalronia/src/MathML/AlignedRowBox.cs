/*
 * Lays out a row of children side by side and sizes any stretchy StretchBox members to match the
 * rest of the row. Format first measures the non-stretchy children, keeping the largest Descent
 * and Ascent and remembering which box set each. It then pads and possibly scales the row for the
 * deferred stretchy boxes before calling StretchToMatch on them, and finally adds 1 to both
 * extents.
 */
using System;
using System.Collections;

namespace Dalronia.MathML {
	internal class AlignedRowBox : LayoutBox {


		public AlignedRowBox(LayoutBox parent, InferredRow element) : base(parent, element) { }

		protected override void Format(Dalronia.Drawing.FontProvider fonts) {
			InferredRow element = (InferredRow) Node;
			// Starting at negative infinity lets the first measured child set both extents.
			Descent = Ascent = double.NegativeInfinity;
			ArrayList al = new ArrayList();

			LayoutBox maxAbove = null, maxBelow = null;

			for (int i=0; i<element.Contents.Count; i++) {
				MathElement item = element.Contents[i] as MathElement;
				LayoutBox _ret = CreateChild(item, fonts);
				if (_ret != null) {
					StretchBox stretch = _ret as StretchBox;
					// Stretchy boxes are set aside with their position, so they can be sized once
					// the row's extents are known.
					if (stretch != null && stretch.IsStretchy) {
						stretch.ChildIndex = i;
						al.Add(stretch);
					}
					else {
						if (Descent < _ret.Descent) {
							Descent = _ret.Descent;
							maxAbove = _ret;
							// When the child that set the maximum is a SequenceBox, the reference
							// moves down through nested SequenceBox and AlignedRowBox children to
							// the deepest box with the largest Descent. If a level has no
							// children, the reference falls back to the child itself.
							if (maxAbove is SequenceBox) {
								while ((maxAbove is SequenceBox || maxAbove is AlignedRowBox) &&
									maxAbove != null) {
									double maxx = double.NegativeInfinity;
									LayoutBox t = null;
									foreach (LayoutBox box in maxAbove.children) {
										if (box.Descent > maxx) {
											maxx = box.Descent;
											t = box;
										}
									}
									maxAbove = t;
								}
								if (maxAbove == null) {
									maxAbove = _ret;
								}
							}
						}

						if (Ascent < _ret.Ascent) {
							Ascent = _ret.Ascent; 
							maxBelow = _ret;
							if (maxBelow is SequenceBox) {
								while ((maxBelow is SequenceBox || maxBelow is AlignedRowBox) &&
									maxBelow != null) {
									double maxx = double.NegativeInfinity;
									LayoutBox t = null;
									foreach (LayoutBox box in maxBelow.children) {
										if (box.Ascent > maxx) {
											maxx = box.Ascent;
											t = box;
										}
									}
									maxBelow = t;
								}
								if (maxBelow == null) {
									maxBelow = _ret;
								}
							}
						}
					}
					this.End += _ret.Width;
				} 
				else {
					// A null child resets both extents to zero, dropping the maxima gathered so
					// far.
					Descent = Ascent = 0;
				} 
			}


			if (al.Count > 0) {
				Descent += Height * 0.1;
				Ascent += Height * 0.1;

				foreach (StretchBox c in al) {
					// Example: a MinHeightValue of 12 against a Height of 8 gives del 0.5. Descent
					// and Ascent each grow by half, and this stretchy box becomes the reference
					// for both sides.
					if (c.MinHeightValue > Height && !double.IsNegativeInfinity(Height)) {
						double del = c.MinHeightValue / Height - 1;
						Descent += Descent * del;
						Ascent += Ascent * del;
						maxAbove = c;
						maxBelow = c;
					}
				}

				bool fl = true;

				// Only the first StretchToMatch call receives true. Without both references, the
				// row instead widens to fit the stretchy boxes' own extents.
				if (maxAbove != null && maxBelow != null) {

					foreach (StretchBox c in al) {
						c.StretchToMatch(maxAbove, maxBelow, fl);
						fl = false;
					}
				}
				else {
					foreach (StretchBox c in al) {
						Descent = Math.Max(Descent, c.Descent);
						Ascent = Math.Max(Ascent, c.Ascent);
					}
				} 
				double offsetter = 1;
				Descent += offsetter;
				Ascent += offsetter;
			}

			// Если контейнер пустой, считаем контейнер
			// занимающим минимальную площадь =0.001d

			if (children.Count > 0) Font = children[0].Font;
			else { Descent = Ascent = Start = End = 0.001d; }
		}

	}
}
