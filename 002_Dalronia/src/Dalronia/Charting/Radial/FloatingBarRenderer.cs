/*
 * Draws one floating bar per column between a pair of values, coloured by whether the pair rises
 * or falls. The constructor reads colour and gap settings from a config element once, falling back
 * to the style's up and down colours. Draw then uses those stored colours and the gap ratio for
 * every column.
 */
using System;
using System.Collections.Generic;
using Dalronia.Drawing.Colors;
using Dalronia.Publisher.Rendering;

namespace Dalronia.Charting.Radial {
    using GraphicsContext = Dalronia.Publisher.Rendering.GraphicsContext;
    using StyledElement = Dalronia.Numbering.StyledElement;
	/// <summary>
	/// Настройки для Higher-Lower графика.
	/// </summary>
	internal class FloatingBarRenderer {
		#region Constructors
		/// <summary>
		/// HasCustomStyle is true only when the first config path resolves. The colour and gap
		/// lookups search deeper paths under that same first segment.
		/// </summary>
		public FloatingBarRenderer(StyledElement config, ElementStyle spec) {
			HasCustomStyle = false;
			this.spec = spec;
			var barsNode = config.SelectSingleNode(
				new[] { 318772864});
			if (barsNode != null) {
				HasCustomStyle =
					true;
			}
			var risingC =
				config.SelectSingleNode(
					new[] {
						318772864, 318772856, 318772163 });
			var fallingC =
				config.SelectSingleNode(
					new[] {
						318772864, 318768789,
						318772163 });
			StyledElement risingFillNode = null;
			StyledElement risingLineNode = null;
			StyledElement fallingLineNode = null;
			StyledElement fallingFillNode = null;
			if (risingC != null) {
				risingFillNode = risingC.GetChild(620761939);
				risingLineNode =
					risingC.SelectSingleNode(
						new[] { 620760123, 620761939 });
			}
			if (fallingC != null) {
				fallingFillNode =
					fallingC.GetChild(620761939);
				fallingLineNode = fallingC.SelectSingleNode(
					new[] {
						620760123, 620761939
					});
			}
			// Fills start from the style's up and down colours and are replaced only when the
			// config has a fill node. Strokes stay null unless a line node is found, so Draw falls
			// back to Black for them.
			risingFill = spec.Style.UpColor;
			fallingFill = spec.Style.DownColor;
			if (risingFillNode != null) {
				risingFill = spec.Style.ParseColor(risingFillNode);
			}
			if (risingLineNode != null) {
				risingStroke = spec.Style.ParseColor(risingLineNode);
			}
			if (fallingFillNode != null) {
				fallingFill = spec.Style.ParseColor(fallingFillNode);
			}
			if (fallingLineNode != null) {
				fallingStroke = spec.Style.ParseColor(fallingLineNode);
			}
			var gapNode = config.SelectSingleNode(
				new[] { 318772864, 318769424});
			// A missing gap node leaves gapWidth at 0, so the ratio is 0. An unparsable value
			// becomes 150, so the ratio is 1.5. A parsed value of 100 gives a ratio of 1.0.
			if (gapNode != null && !Double.TryParse(
				gapNode.Attributes[5856].ToString(),
				out gapWidth))
			{gapWidth = 150; }
			gapWidth /= 100;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Является ли данный тип свечей Higher-Lower.
		/// </summary>
		public bool HasCustomStyle { get; private set; }
		#endregion

		#region Public Methods
		public void Draw(List<double> highs,
			List<double> lows,
			GraphicsContext canvas, int columnCount) {
			// Each column gets an equal share of the canvas width. A zero columnCount makes w
			// infinite, but the loop below then runs no times.
			var w = canvas.Bounds.Width / columnCount;
			// bodyWidth is half the bar width. With a width of 600, 6 columns and a gap ratio of
			// 1.5: w = 100, bodyWidth = 100 / 5 = 20, so column 0, centred at x = 50, spans 30 to
			// 70.
			var bodyWidth = w / (2 * (1 + gapWidth));
			for (var i = 0; i < columnCount; i++) {
				var x = w * (i + 0.5);
				var high = highs[i];
				var low = lows[i];

				// Columns where either value is NaN are skipped. Both lists must hold at least
				// columnCount items.
				if (!Double.IsNaN(high) && !Double.IsNaN(low)) {
					// high < low selects the rising colours. Equal values fall to the falling
					// branch.
					if (high < low) {
						canvas.SetStrokeColor(
							risingStroke ??
								Black);
						canvas.SetFillColor(
							risingFill ??
								spec.Style.
									UpColor);
						canvas.LineTo(x - bodyWidth,
							high,
							x + bodyWidth,
							low);
					} else {
						canvas.SetStrokeColor(
							fallingStroke ??
								Black);
						canvas.SetFillColor(
							fallingFill ??
								spec.Style.
									DownColor);
						canvas.LineTo(x - bodyWidth,
							low,
							x + bodyWidth,
							high);
					}
				}
				// This is set on every iteration, including skipped NaN columns.
				canvas.SetFillMode(Dalronia.Drawing.PenStyle.FillStroke);
			}
		}
		#endregion
		private readonly ColorValue risingFill;
		private readonly ColorValue fallingFill;
		private readonly ColorValue risingStroke;
		private readonly ColorValue fallingStroke;
		private readonly ColorValue Black =
			new ColorValue(SRgbColorSpace.Instance, new[] { 0.0d, 0.0d, 0.0d });
		private readonly ElementStyle spec;
		private double gapWidth;
	}
}
