/*
 * Draws one trend line over a chart series. The constructor reads the trend kind and options from
 * a config element. Draw first copies the series into x and y arrays: category numbers 1..n for
 * column and bar charts, real X/Y values for marker charts. It then fits the chosen curve by least
 * squares through Slope, Intercept and LogOf, and strokes it between save and restore of the
 * canvas state. Marker charts map points through the two axis renderers, while column and bar
 * charts place them at category centres.
 */
using System;
using Dalronia.Diagrams.Shapes;
using Dalronia.PresentationExport;
using Dalronia.Publisher.Rendering;

namespace Dalronia.Charting.Radial {
	using GraphicsContext = Dalronia.Publisher.Rendering.GraphicsContext;
	using StyledElement = Dalronia.Numbering.StyledElement;
	using NodeHelper = Dalronia.Diagrams.Shapes.PresentationHelpers;
	using XmlText = Dalronia.Charting.XmlText;
	/// <summary>
	/// Тренды на графиках.
	/// </summary>
	internal class Trendline {
		#region Private Fields
		/// <summary>
		/// With the default period of 2, the moving-average loops start at index 1.
		/// </summary>
		private const int DefaultPeriod = 2;
		private const int DefaultOrder = 2;
		private StyledElement config;
		private Series series;
		private bool displayRSquared;
		private bool displayEquation;
		private int order;
		private int period;
		private double forward;
		private double backward;
		#endregion
		#region Public Properties
		/// <summary>
		/// Имя тренда.
		/// </summary>
		public string Name { get; private set; }
		#endregion
		#region Private Properties
		private ShapeKind Shape { get; set; }
		#endregion

		#region Public Methods
		/// <summary>
		/// ReadShape runs first, then each option is read from its own child node. A missing name
		/// node leaves Name null.
		/// </summary>
		public Trendline(StyledElement config, Series series) {
			this.config = config;
			this.series = series;
			ReadShape();
			displayRSquared =
				NodeHelper.ReadToggle(config.GetChild(318768653));
			displayEquation =
				NodeHelper.ReadToggle(config.GetChild(318768684));
			period =
				NodeHelper.ReadIntAttribute(config.GetChild(318771103),
					DefaultPeriod);
			order =
				NodeHelper.ReadIntAttribute(config.GetChild(318770932),
					DefaultOrder);
			var nameNode =
				config.GetChild(318770641) as XmlText;
			if (nameNode != null) {
				Name = nameNode.Text;
			}
			forward = NodeHelper.ReadDoubleAttribute(config.GetChild(318767489),0);
			backward = NodeHelper.ReadDoubleAttribute(
				config.GetChild(318769378),0);
		}
		public void Draw(ElementRenderer renderer, GraphicsContext canvas) {
			// Both arrays have one slot per series point. For chart kinds not listed below, they
			// stay all zeros.
			var x = new Double[series.LastIndex + 1];
			var y = new Double[series.LastIndex + 1];

			switch (renderer.Style.Kind) {
				case AxisKind.Column:
				case AxisKind.Bar:
				case AxisKind.BarOutlined:
					for (var i = 0; i <= series.LastIndex;
						i++) {
						x[i] = i + 1;
						y[i] = series[i];
					}
					break;
				case AxisKind.LineMarked:
				case AxisKind.Marker:
					for (var i = 0; i <= series.LastIndex;
						i++) {
						x[i] = series.GetX(i);
						y[i] =
							series.GetY(i);
					}
					break;
			}
			var state = canvas.SaveState();
			ApplyStroke(renderer, canvas);

			// Polynomial has no case here, so nothing is stroked for it. Every case passes each
			// segment's start point to SetOrigin and its end point to MoveTo, then calls
			// StrokePath once.
			switch (Shape) {
				case ShapeKind.Linear:
					double slope;
					double intercept;
					double minX;
					double maxX;
					double yAtMin;
					double yAtMax;
					double left;
					double right;
					double yFirst;
					double yLast;
					#region Линейная
					// This is an ordinary least-squares line y = slope * x + intercept.
					slope = Slope(y, x);
					intercept = Intercept(y, x);
					switch (renderer.Style.Kind) {
						case AxisKind.LineMarked:
						case AxisKind.Marker:
							var hor =
								renderer.First as AxisRenderer;
							var vert =
								renderer.Second as AxisRenderer;
							if (hor != null && vert != null) {
								minX =
									series.MinX;
								maxX =
									series.MaxX;
								yAtMin = slope * minX +
									intercept;
								yAtMax = slope * maxX + intercept;
								canvas.
									SetOrigin(hor.ValueToX(minX),
										vert.ValueToY(yAtMin));
								canvas.MoveTo(
									hor.ValueToX(maxX),
									vert.ValueToY(yAtMax));
								canvas.StrokePath();
							}
							break;

						case AxisKind.Column:
						case AxisKind.Bar:
						case AxisKind.BarOutlined:
							// left and right are the centres of the first and last categories.
							// With a width of 400 and 4 points, each category is 100 wide, so the
							// line runs from Left + 50 to Right - 50.
							left = canvas.Bounds.Left +
								canvas.Bounds.Width /
								(series.LastIndex + 1) / 2;
							right = canvas.Bounds.Right -
								canvas.Bounds.Width /
								(series.LastIndex + 1) / 2;

							// Category x values start at 1, so the line is evaluated at x = 1 and
							// x = n to match left and right.
							yFirst = slope * 1 + intercept;

							yLast = slope *
								(series.LastIndex + 1) + intercept;
							canvas.SetOrigin(left,
								renderer.Scale.ValueToY(yFirst));
							canvas.MoveTo(right,
								renderer.Scale.ValueToY(yLast));
							canvas.StrokePath();
							break;
					}
					#endregion
					break;

				case ShapeKind.Exponential:
				case ShapeKind.Logarithmic:
				case ShapeKind.Power:
					switch (this.Shape) {
						case ShapeKind.Exponential:
							#region Экспоненциальная
							// The exponential fit y = A * e^(B * x) comes from fitting ln y
							// linearly against x. A is e raised to that intercept and B is its
							// slope. Any y <= 0 gives a NaN or infinite log.
							var expA =
								Math.Exp(Intercept(LogOf(y),
									x));
							var expB =
								Slope(LogOf(y), x);
							switch (
								renderer.Style.Kind) {
								case AxisKind.LineMarked:
								case AxisKind.Marker:
									var hor =
										renderer.First as
											AxisRenderer;
									var vert =
										renderer.Second as
											AxisRenderer;
									if (hor != null && vert != null) {
										var from =
											series.MinX;
										var to =
											series.MaxX;
										// The range is split into 100 short segments. step > 0
										// stops the loop when MinX equals MaxX. Floating-point
										// accumulation can drop the last segment.
										var step =
											(to - from) / 100;
										for (var t = from;
											step > 0 && t + step <= to;
											t += step) {
											var tn =
												t +
												step;
											var yn =
												expA *
												Math.Exp(expB *
													t);
											var yt =
												expA *
												Math.Exp(expB *
													tn);
											canvas.SetOrigin(
												hor.ValueToX(t),
												vert.ValueToY(yn));
											canvas.MoveTo(
												hor.ValueToX(tn),
												vert.ValueToY(yt));
										}
										canvas.StrokePath();
									}
									break;

								case AxisKind.Column:
								case AxisKind.Bar:
								case AxisKind.BarOutlined:
									var firstCategory = 1d;
									double lastCategory = series.LastIndex + 1;
									var categoryStep = (lastCategory - firstCategory) / 100;
									for (var t = firstCategory;
										categoryStep > 0 && t + categoryStep <= lastCategory;
										t += categoryStep) {
										var tn =
											t + categoryStep;
										var yn =
											expA *
											Math.Exp(expB *
												t);
										var yt = expA *
											Math.Exp(expB *
												tn);
										// Category t maps to Left + W / n / 2 * (2t - 1), the
										// centre of category t. With W = 400 and n = 4: t = 1
										// gives Left + 50, and t = 4 gives Left + 350.
										canvas.SetOrigin(
											canvas.Bounds.Left +
												canvas.Bounds.Width /
												(series.LastIndex + 1) /
												2 *
												(2 * t - 1),
											renderer.Scale.ValueToY(yn));
										canvas.MoveTo(
											canvas.Bounds.Left +
												canvas.Bounds.Width /
												(series.LastIndex + 1) /
												2 *
												(2 * tn - 1),
											renderer.Scale.ValueToY(yt));
									}
									canvas.StrokePath();
									break;
							}
							#endregion
							break;

						case ShapeKind.Logarithmic:
							#region Логарифмическая
							// The logarithmic fit y = a * ln x + b regresses y against ln x. Here
							// logA is the slope and logB the intercept, so any x <= 0 gives a NaN
							// or infinite term.
							var logA = Slope(y,
								LogOf(x));
							var logB = Intercept(y,
								LogOf(x));
							switch (
								renderer.Style.Kind) {
								case AxisKind.LineMarked:
								case AxisKind.Marker:
									var from =
										series.MinX;
									var to =
										series.MaxX;
									var step =
										(to -
											from)
											/
											100;
									var hor =
										renderer.First as
											AxisRenderer;
									var vert =
										renderer.Second as
											AxisRenderer;
									if (hor != null && vert != null) {
										for (var t =
												from;
											step > 0 &&
											t + step
												<=
												to;
											t += step)
										{
											var tn =
												t +
												step;
											var yn =
												logA *
												Math.Log(
													t) +
												logB;
											var yt =
												logA *
												Math.Log(
													tn) +
												logB;
											canvas.SetOrigin(
												hor.ValueToX(t),
												vert.ValueToY(yn));
											canvas.MoveTo(
												hor.ValueToX(tn),
												vert.ValueToY(yt));
										}
										canvas.StrokePath();
									}
									break;

								case AxisKind.Column:
								case AxisKind.Bar:
								case AxisKind.BarOutlined:
									var firstCategory = 1d;
									double lastCategory = series.LastIndex + 1;
									var categoryStep = (lastCategory - firstCategory) / 100;
									for (var t = firstCategory;
										categoryStep > 0 && t + categoryStep <= lastCategory;
										t += categoryStep) {
										var tn =
											t + categoryStep;
										var yn =
											logA *
											Math.Log(t) +
											logB;
										var yt =
											logA *
											Math.Log(tn) +
											logB;
										canvas.SetOrigin(
											canvas.Bounds.Left +
												canvas.Bounds.Width /
												(series.LastIndex + 1) /
												2 *
												(2 * t - 1),
											renderer.Scale.ValueToY(yn));
										canvas.MoveTo(
											canvas.Bounds.Left +
												canvas.Bounds.Width /
												(series.LastIndex + 1) /
												2 *
												(2 * tn - 1),
											renderer.Scale.ValueToY(yt));
									}
									canvas.StrokePath();
									break;
							}
							#endregion
							break;

						case ShapeKind.Power:
							#region Степенная
							// The power fit y = A * x^B fits ln y against ln x. A is e raised to
							// that intercept and B is the slope, so both x and y must be positive.
							var powerA =
								Math.Exp(Intercept(LogOf(y),
									LogOf(x)));
							var powerB =
								Slope(LogOf(y), LogOf(x));
							switch (
								renderer.Style.Kind) {
								case AxisKind.LineMarked:
								case AxisKind.Marker:
									var from =
										series.MinX;
									var to =
										series.MaxX;
									var step =
										(to -
											from)
											/
											100;
									var hor =
										renderer.First as
											AxisRenderer;
									var vert =
										renderer.Second as
											AxisRenderer;
									if (hor != null && vert != null) {
										for (var t =
												from;
											step > 0 &&
											t + step
												<=
												to;
											t += step)
										{
											var tn =
												t +
												step;
											var yn =
												powerA *
												Math.Pow(
													t,
													powerB);
											var yt =
												powerA *
												Math.Pow(
													tn,
													powerB);
											canvas.SetOrigin(
												hor.ValueToX(t),
												vert.ValueToY(yn));
											canvas.MoveTo(
												hor.ValueToX(tn),
												vert.ValueToY(yt));
										}
										canvas.StrokePath();
									}
									break;

								case AxisKind.Column:
								case AxisKind.Bar:
								case AxisKind.BarOutlined:
									var firstCategory = 1d;
									double lastCategory = series.LastIndex + 1;
									var categoryStep = (lastCategory - firstCategory) / 100;
									for (var t = firstCategory;
										categoryStep > 0 && t + categoryStep <= lastCategory;
										t += categoryStep) {
										var tn =
											t + categoryStep;
										var yn =
											powerA *
											Math.Pow(t,
												powerB);
										var yt =
											powerA *
											Math.Pow(tn,
												powerB);
										canvas.SetOrigin(
											canvas.Bounds.Left +
												canvas.Bounds.Width /
												(series.LastIndex + 1) /
												2 *
												(2 * t - 1),
											renderer.Scale.ValueToY(yn));
										canvas.MoveTo(
											canvas.Bounds.Left +
												canvas.Bounds.Width /
												(series.LastIndex + 1) /
												2 *
												(2 * tn - 1),
											renderer.Scale.ValueToY(yt));
									}
									canvas.StrokePath();
									break;
							}
							#endregion
							break;
					}
					break;

				case ShapeKind.MovingAverage:
					switch (renderer.Style.Kind) {
						case AxisKind.LineMarked:
						case AxisKind.Marker:
							var horizontal =
								renderer.First as AxisRenderer;
							var vertical =
								renderer.Second as AxisRenderer;
							if (horizontal != null && vertical != null) {
								// The loop starts at period - 1 and stops one short of the end, so
								// index i + 1 stays valid. Each plotted value averages two
								// neighbouring points. period only changes the starting index.
								for (var i =
										1 + period - 2;
									i < x.Length - 1;
									i++) {
									var x1 =
										x[i];
									var x2 =
										x[i + 1];
									// With y = [2, 4, 6] and period 2: i = 1 gives y1 = 3 and y2 =
									// 5, drawn from x[1] to x[2].
									var y1 =
										(y[i - 1]
											+
											y[i])
											/
											2;
									var y2 =
										(y[i] +
											y[i + 1])
											/
											2;
									canvas.SetOrigin(
										horizontal.ValueToX(x1),
										vertical.ValueToY(y1));
									canvas.MoveTo(
										horizontal.ValueToX(x2),
										vertical.ValueToY(y2));
								}
								canvas.StrokePath();
							}
							break;

						case AxisKind.Column:
						case AxisKind.Bar:
						case AxisKind.BarOutlined:
							for (var i =
									1 + period - 2;
								i < x.Length - 1;
								i++) {
								var y1 =
									(y[i] +
										y[i - 1])
										/
										2;
								var y2 =
									(y[i + 1] +
										y[i])
										/
										2;
								// (2i + 1) and (2i + 3) half-widths are the centres of zero-based
								// categories i and i + 1.
								canvas.SetOrigin(
									canvas.Bounds.Left +
										canvas.Bounds.Width /
										(series.LastIndex + 1) /
										2 *
										(2 * i + 1),
									renderer.Scale.ValueToY(
										y1));
								canvas.MoveTo(
									canvas.Bounds.Left +
										canvas.Bounds.Width /
										(series.LastIndex + 1) /
										2 *
										(2 * i + 3),
									renderer.Scale.ValueToY(
										y2));
							}
							canvas.StrokePath();
							break;
					}
					break;
			}
			// Restoring the state keeps the trend line's stroke settings from leaking into later
			// drawing.
			canvas.RestoreTo(state);
		}
		#endregion

		#region Private Methods
		private void ReadShape() {
			var typeNode = config.GetChild(318772767);
			// The type node and its attribute are read without null checks. Unlisted type strings
			// leave Shape at its default value.
			var type = typeNode.Attributes[5856].ToString();
			switch (type) {
				case "exp":
					Shape = ShapeKind.Exponential;
					break;
				case "linear":
					Shape = ShapeKind.Linear;
					break;
				case "log":
					Shape = ShapeKind.Logarithmic;
					break;
				case "movingAvg":
					Shape = ShapeKind.MovingAverage;
					break;
				case "poly":
					Shape = ShapeKind.Polynomial;
					break;
				case "power":
					Shape = ShapeKind.Power;
					break;
			}
		}

		private double Mean(double[] values) {
			var sum = 0.0;
			foreach (var value in values) {
				sum += value;
			}
			// An empty array gives 0 / 0, which is NaN.
			sum /= values.Length;
			return sum;
		}

		/// <summary>
		/// slope = Σ(x - mx)(y - my) / Σ(x - mx)². For x = [1, 2, 3] and y = [2, 4, 6]: 4 / 2 = 2.
		/// When all x values are equal the denominator is 0, giving NaN or infinity.
		/// </summary>
		private double Slope(double[] ys, double[] xs) {
			var numerator = 0.0;
			var denominator = 0.0;
			var meanX = Mean(xs);
			var meanY = Mean(ys);
			for (var i = 0; i < xs.Length; i++) {
				numerator += (xs[i] - meanX) * (ys[i] - meanY);
			}
			for (var i = 0; i < xs.Length; i++) {
				denominator += Math.Pow(xs[i] - meanX, 2);
			}
			return numerator / denominator;
		}

		/// <summary>
		/// The fitted line passes through the point of means. For the example above, 4 - 2 * 2 = 0.
		/// </summary>
		private double Intercept(double[] ys, double[] xs) {
			var meanX = Mean(xs);
			var meanY = Mean(ys);
			return meanY - Slope(ys, xs) * meanX;
		}

		/// <summary>
		/// Math.Log of 0 gives negative infinity, and of a negative value gives NaN. Either
		/// propagates into the fit.
		/// </summary>
		private double[] LogOf(double[] values) {
			var result = new double[values.Length];
			for (var i = 0; i < values.Length; i++) {
				result[i] = Math.Log(values[i]);
			}
			return result;
		}

		/// <summary>
		/// The colour is applied only when ParseColor returns one. The line style is then applied
		/// from the same node, even when that node is null.
		/// </summary>
		private void ApplyStroke(ElementRenderer renderer, GraphicsContext canvas) {
			var lineNode = config.SelectSingleNode(new[] { 318772163, 620760123 });
			var color = renderer.Style.Style.ParseColor(
				lineNode != null ? lineNode.GetChild(620761939) : null);
			if (color != null) {
				canvas.SetStrokeColor(color);
			}
			StrokedShape.ApplyLineStyle(lineNode, canvas);
		}
		#endregion
	}
}
