/*
 * Computes the value range and tick step of a chart's value axis from its series, then draws the
 * matching grid lines and tick labels, either as a rectangular grid or as nested polygons around
 * the area's centre. OnDataChanged calls InitValues, which gets raw extremes from GetRange and
 * passes them to CalcStep. CalcStep picks a rounded step and a padded range, then applies any
 * overrides from the axis node. The results are held in mutStep, mutMinRange and mutMaxRange,
 * which PaintGrid, PaintLabels and the ValueToY/ValueToX conversions all read, so those only give
 * sensible output after data has been set. The kind of the current axis decides whether the
 * rectangular or the polar drawers run.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;

using Dalronia.Drawing.Colors;
using Dalronia.Publisher.Rendering;
using Dalronia.Text;
using Dalronia.Xml.Attributes;

namespace Dalronia.Charting.Radial {
    using GraphicsContext = Dalronia.Publisher.Rendering.GraphicsContext;
    using StyledElement = Dalronia.Numbering.StyledElement;
    using NodeHelper = Dalronia.Diagrams.Shapes.PresentationHelpers;

    /// <summary>
    /// Represents axis for chart with vertical ruler.
    /// </summary>
    class AxisRenderer : ChartPart {
        /// <summary>
        /// Grid line colour read in the constructor; it stays null when the axis node has no grid
        /// child, and drawing then falls back to mutGridDefColor.
        /// </summary>
        private ColorValue mutGridColor;
        /// <summary>
        /// Distance between grid lines in axis units, set by CalcStep; every drawer divides the
        /// range by it to count lines.
        /// </summary>
        private double mutStep;
        /// <summary>
        /// Lower and upper ends of the axis after rounding and overrides; CalcStep keeps them
        /// unequal so the conversions never divide by zero.
        /// </summary>
        private double mutMinRange;
        private double mutMaxRange;
        /// <summary>
        /// Mid-grey fallback used both for grid lines and for the axis line when no colour was
        /// given.
        /// </summary>
        private ColorValue mutGridDefColor = new ColorValue(SRgbColorSpace.Instance, new double[] { 0.5, 0.5, 0.5 });

        /// <summary>
        /// Creates a new instance of <see cref="AxisRenderer"/>.
        /// </summary>
        /// <param name="node">Specifies the axis node.</param>
        /// <param name="owner">Specifies the axis owner.</param>
        public AxisRenderer(StyledElement node, ChartArea owner)
            : base(node, owner) {
            // Walks a fixed path of child ids below the axis node; only a node found at the end of
            // that path supplies the grid colour.
            StyledElement gridNode = node.SelectSingleNode(new int[] { 318770326, 318772163, 620760123, 620761939 });

            if (gridNode != null) {
                mutGridColor = owner.Host.ExtractColor(gridNode);
            }
        }

        /// <summary>
        /// Rounds value up to the next multiple of coef, e.g. (104.5, 20) gives 120 and (100, 20)
        /// stays 100.
        /// </summary>
        private double GetRoundValue(double value, double coef) {
            // The int cast truncates toward zero, so for negative values a*coef can already be at
            // or above value and is returned as is.
            int a = (int)(value / coef);
            if (a * coef >= value) {
                return a * coef;
            } else {
                return coef * (a + 1);
            }
        }

        /// <summary>
        /// Rounds value down to a multiple of coef, e.g. (-13, 5): a is -2, -10 is above -13, so
        /// the result is -15.
        /// </summary>
        private double GetLowRoundValue(double value, double coef) {
            int a = (int)(value / coef);
            if (a * (double)coef <= value) {
                return a * (double)coef;
            } else {
                return coef * (a - 1);
            }
        }

        /// <summary>
        /// Finds the data extremes for the axis, using the first series' style to choose between
        /// stacked sums, percentages and plain per-series extremes; an empty list yields 0 and 0.
        /// </summary>
        private void GetRange(List<Series> list, out double minValue, out double maxValue) {
            minValue = double.MaxValue;
            maxValue = double.MinValue;
            // All series are assumed to share the first series' style; with no series the default
            // style is used.
            ElementStyle settings = list.Count > 0 ? list[0].Appearance : ElementStyle.Default;

            // The highest vertex count over all series; the loops below run j up to and including
            // it.
            int vertical = 0;

            for (int i = 0; i < list.Count; i++) {
                vertical = Math.Max(vertical, list[i].VerticesCount);
            }

            // Stacked and percent columns: positives and negatives at each index are summed apart,
            // so e.g. 30, -10, 60 give 90 and -10; in percent mode these are divided by 100 and
            // scaled back, giving 90 and -10 again.
            if ((settings.Kind == AxisKind.Column) &&
                (settings.Shading == DefaultMode.StackedArea || settings.Shading == DefaultMode.PercentArea)) {
                for (int j = 0; j <= vertical; ++j) {
                    double positiveSum = 0;
                    double negativeSum = 0;
                    for (int i = 0; i < list.Count; i++) {
                        double value = list[i][j];
                        if (!double.IsNaN(value) && value < 0) {
                            negativeSum += value;
                        }
                        if (!double.IsNaN(value) && value > 0) {
                            positiveSum += value;
                        }
                    }
                    if (settings.Shading == DefaultMode.PercentArea) {
                        double div = (Math.Abs(positiveSum) + Math.Abs(negativeSum));
                        // An index where every value is zero or NaN would divide by zero, so the
                        // divisor becomes 1 and both percentages are 0.
                        if (div.Equals(0)) {
                            div = 1;
                        }
                        double percentage = positiveSum / div;
                        double negPercentage = negativeSum / div;
                        minValue = Math.Min(minValue, negPercentage * 100);
                        maxValue = Math.Max(maxValue, percentage * 100);
                    } else {
                        minValue = Math.Min(minValue, negativeSum);
                        maxValue = Math.Max(maxValue, positiveSum);
                    }
                }
            } else if ((settings.Kind == AxisKind.Bar) &&
                       (settings.Shading == DefaultMode.StackedArea || settings.Shading == DefaultMode.PercentArea)) {
                // Start values for the percent extremes: a running share starting from 0 never
                // exceeds these bounds unless the data does.
                double maxPercent = -1;
                double minPercent = 1;
                for (int j = 0; j <= vertical; ++j) {
                    double sum = 0;
                    double sumabs = 0;
                    double value;
                    for (int i = 0; i < list.Count; i++) {
                        value = list[i][j];
                        if (!double.IsNaN(value)) {
                            sum += value;
                            sumabs += Math.Abs(value);

                        }
                        // The range is updated after each series, so partial running sums count
                        // too: values 5, -8, 4 give sums 5, -3, 1, so -3 and 5 are the extremes.
                        minValue = Math.Min(minValue, sum);
                        maxValue = Math.Max(maxValue, sum);
                    }
                    if (sumabs.Equals(0)) {
                        sumabs = 1;
                    }
                    // The same running sum taken as a share of the absolute total at this index,
                    // kept for percent mode.
                    double percSum = 0;
                    for (int i = 0; i < list.Count; i++) {
                        double val = list[i][j];
                        if (!double.IsNaN(val)) {
                            percSum += val / sumabs;
                        }
                        maxPercent = Math.Max(percSum, maxPercent);
                        minPercent = Math.Min(percSum, minPercent);
                    }
                }
                // Percent bars replace the plain sums with the percent extremes found above.
                if (settings.Shading == DefaultMode.PercentArea) {
                    minValue = minPercent * 100;
                    maxValue = maxPercent * 100;
                }
            }

            // Marker kinds use one coordinate of each point: Y values for a left or right axis, X
            // values for a top or bottom one; any other position leaves the range unset here, and
            // it becomes 0 below.
            if (settings.Kind == AxisKind.LineMarked || settings.Kind == AxisKind.Marker) {
                switch (startAxisPosition) {
                    case "l":
                    case "r":
                        for (int i = 0; i < list.Count; i++) {
                            for (int j = 0; j <= vertical; j++) {
                                double value = list[i].GetYValue(j);
                                if (!double.IsNaN(value)) {
                                    minValue = Math.Min(minValue, value);
                                    maxValue = Math.Max(maxValue, value);
                                }
                            }
                        }
                        break;
                    case "t":
                    case "b":
                        for (int i = 0; i < list.Count; i++) {
                            for (int j = 0; j <= vertical; j++) {
                                double value = list[i].GetXValue(j);
                                if (!double.IsNaN(value)) {
                                    minValue = Math.Min(minValue, value);
                                    maxValue = Math.Max(maxValue, value);
                                }
                            }
                        }
                        break;
                }
            } else if (settings.Shading != DefaultMode.PercentArea) {
                // The extremes of every series are merged in as well. For stacked kinds they widen
                // the range found above, but never narrow it. Percent charts keep their percent range.
                foreach (Series item in list) {
                    minValue = Math.Min(minValue, item.MinValue);
                    maxValue = Math.Max(maxValue, item.MaxValue);
                }
            }

            // The starting sentinels survive only when nothing was found, e.g. no series or all
            // NaN, and are reset to zero.
            if (minValue.Equals(double.MaxValue)) {
                minValue = 0;
            }

            if (maxValue.Equals(double.MinValue)) {
                maxValue = 0;
            }

            // Percent ranges always include zero: a range wholly above zero starts at 0, one
            // wholly below ends at 0.
            if (settings.Shading == DefaultMode.PercentArea) {
                if (minValue > 0 && maxValue > 0) {
                    minValue = 0;
                }
                if (minValue < 0 && maxValue < 0) {
                    maxValue = 0;
                }
            }
        }

        /// <summary>
        /// Turns the data extremes into mutStep, mutMinRange and mutMaxRange: a step near a tenth
        /// of the span snapped to 2, 5 or 10 times a power of ten, then a range padded and rounded
        /// to that step, then overrides from the axis node.
        /// </summary>
        private void CalcStep(double minValue, double maxValue) {
            // Reads the style from mutPoints, the same series list InitValues passed to GetRange.
            ElementStyle settings = mutPoints.Count > 0 ? mutPoints[0].Appearance : ElementStyle.Default;


            // The span is measured from zero when positive data spreads over more than a sixth of
            // its maximum; e.g. 10 to 100 spans 90, more than 16.7, so 0 is used.
            double vertRange = minValue;
            if (minValue > 0 && maxValue > 0 && ((Math.Abs(maxValue) - Math.Abs(minValue)) > (0.1666666666666 * Math.Abs(maxValue)))) {
                vertRange = 0;
            }
            // The same test mirrored for all-negative data, measuring the span up to zero.
            double baseValue = maxValue;
            if (minValue < 0 && maxValue < 0 && ((Math.Abs(minValue) - Math.Abs(maxValue))) > (0.1666666666666 * Math.Abs(minValue))) {
                baseValue = 0;
            }

            double diffArea = baseValue - vertRange;
            double coef = diffArea;

            // ReSharper disable CompareOfFloatsByEqualityOperator
            if (vertRange.Equals(0) || baseValue.Equals(0)) {
                // The raw step is about a tenth of the span; e.g. span 100 from zero gives coef
                // 10.5.
                coef = 0.105 * (double)coef;
            } else {
                coef = 0.11 * (double)coef;
            }
            // ReSharper restore CompareOfFloatsByEqualityOperator

            if (coef.Equals(0)) {
                // A zero span, as for all-zero data, would give no usable step, so a tiny positive
                // coefficient is used.
                coef = 0.0001;
            }
            double tmp;
            // Scales coef by 10^15 and formats it so the first two characters are its leading
            // digits; e.g. 10.5 gives "10", which is parsed as 10.
            double.TryParse(string.Format("{0:00.0}", Math.Pow(10, 15) * coef).Substring(0, 2),
                         NumberStyles.Float,
                         CultureInfo.InvariantCulture,
                         out tmp);
            // Snaps the leading digits to 2, 5 or 10; e.g. 10 is below 20, so 2.
            if (tmp < 20) {
                tmp = 2;
            } else if (tmp < 50) {
                tmp = 5;
            } else {
                tmp = 10;
            }
            double exp;
            // For coef of at least 1 the exponent is the rounded integer's digit count minus one;
            // 10.5 rounds to 10, two digits, exponent 1.
            if (coef >= 1) {
                exp = Math.Round(coef, 0).ToString().Length - 1;
            } else {
                exp = Math.Round(coef, -(int)Math.Log10(Math.Abs(coef))).ToString().Length - 2;
            }
            // E.g. 2 times 10^1 gives a step of 20.
            mutStep = tmp * Math.Pow(10, exp);

            // A length attribute on one child of the axis node replaces the computed step; in
            // percent mode it is taken as a fraction and scaled by 100.
            if (mutAxisNode != null) {
                StyledElement majorNode = mutAxisNode.FindChild(318770329);

                if (majorNode != null && majorNode.Attributes[5856] != null) {
                    mutStep = ((LengthAttribute)majorNode.Attributes[5856]).GetLength(AttributeKind.None, null, null);
                    if (settings.Shading == DefaultMode.PercentArea) {
                        mutStep *= 100;
                    }
                }
            }

            // Positive data: the top gets 5% of the span as padding, rounded up; e.g. 10 to 100
            // with step 20 gives 104.5, rounded to 120, and since 90 exceeds a sixth of 100 the
            // bottom is 0.
            if (minValue >= 0 && maxValue >= 0) {
                mutMaxRange = GetRoundValue(maxValue + 0.05 * (maxValue - minValue), mutStep);
                if (maxValue - minValue > 0.16667 * maxValue) {
                    mutMinRange = 0;
                } else {
                    mutMinRange = GetLowRoundValue(minValue - ((maxValue - minValue) / 2), mutStep);
                }
            } else if (minValue <= 0 && maxValue <= 0) {
                // Negative data mirrors that: the bottom is padded and rounded down, and the top
                // is 0 unless the data is narrow.
                mutMinRange = GetLowRoundValue(minValue + 0.05 * (minValue - maxValue), mutStep);
                if (Math.Abs(minValue - maxValue) > 0.16667 * Math.Abs(minValue)) {
                    mutMaxRange = 0;
                } else {
                    mutMaxRange = GetRoundValue(maxValue - ((minValue - maxValue) / 2), mutStep);
                }
            } else {
                // Data crossing zero is padded by 5% of the span at both ends and rounded outward.
                mutMaxRange = GetRoundValue(maxValue + 0.05 * (maxValue - minValue), mutStep);
                mutMinRange = GetLowRoundValue(minValue + 0.05 * (minValue - maxValue), mutStep);
            }

            // Percent axes drop a whole step of padding at either end when the data still fits
            // without it.
            if (settings.Shading == DefaultMode.PercentArea) {
                if (mutMaxRange - mutStep >= maxValue) {
                    mutMaxRange -= mutStep;
                }
                if (mutMinRange + mutStep <= minValue) {
                    mutMinRange += mutStep;
                }
            }


            // Explicit bounds under another child of the axis node replace the computed ends,
            // scaled by 100 for percent axes.
            StyledElement minMaxNode = null;
            if (mutAxisNode != null) {
                minMaxNode = mutAxisNode.FindChild(318771691);
            }

            if (minMaxNode != null) {
                StyledElement minNode = minMaxNode.FindChild(318770496);
                if (minNode != null && minNode.Attributes[5856] != null) {
                    mutMinRange = ((LengthAttribute)minNode.Attributes[5856]).GetLength(AttributeKind.None, null, null);
                    if (settings.Shading == DefaultMode.PercentArea) {
                        mutMinRange *= 100;
                    }
                }
            }

            if (minMaxNode != null) {
                StyledElement maxNode = minMaxNode.FindChild(318770407);
                if (maxNode != null && maxNode.Attributes[5856] != null) {
                    mutMaxRange = ((LengthAttribute)maxNode.Attributes[5856]).GetLength(AttributeKind.None, null, null);
                    if (settings.Shading == DefaultMode.PercentArea) {
                        mutMaxRange *= 100;
                    }
                }
            }

            // Equal ends, e.g. both 0 for all-zero data, are pushed one step apart so the span
            // used for division is never zero.
            if (mutMinRange.Equals(mutMaxRange)) {
                mutMaxRange += mutStep;
            }
        }

        /// <summary>
        /// Recomputes the axis from mutPoints; a range of a single value is widened to include
        /// zero, so 7 and 7 become 0 and 7.
        /// </summary>
        private void InitValues() {
            double minValue;
            double maxValue;

            GetRange(mutPoints, out minValue, out maxValue);

            if (minValue.Equals(maxValue)) {
                if (minValue > 0) {
                    minValue = 0;
                } else if (maxValue < 0) {
                    maxValue = 0;
                }
            }

            CalcStep(minValue, maxValue);
        }

        /// <summary>
        /// Draws the polar grid: one closed polygon per step around the centre of the area plus
        /// spokes from the centre to the outermost polygon's corners.
        /// </summary>
        private void DrawPolarGrid(GraphicsContext output) {
            int tmp = output.SaveState();
            output.SetLineWidth(0.7);
            output.SetStrokeColor(mutGridColor ?? this.mutGridDefColor);




            // Ring spacing chosen so the whole range spans half the area height, the radius; e.g.
            // height 300, step 20, range 0 to 120 gives 25 per ring.
            double step = Owner.Height * mutStep / (2 * (mutMaxRange - mutMinRange));


            // Index of the outermost ring; the loop below draws rings 0 to y inclusive, ring 0
            // having zero radius.
            int y = (int)((mutMaxRange - mutMinRange) / mutStep);


            // One corner per value index: the highest vertex count plus one.
            int count = 0;
            for (int i = 0; i < mutPoints.Count; i++) {
                count = Math.Max(count, mutPoints[i].VerticesCount + 1);
            }
            double angle2 = Math.PI * 2 / count;
            double angle = -Math.PI;
            // Each ring starts at angle -π, where sine is 0, so its first corner lies on the
            // vertical line through the centre, j*step from it.
            for (int j = 0; j <= y; ++j) {
                angle = -Math.PI;
                double positionX = 0;
                double positionY = 0;
                for (int i = 0; i < count; i++) {
                    // Corners are placed by sine and cosine of the angle, scaled by the ring
                    // radius and offset to the area centre.
                    double x = (j * step * Math.Sin(angle)) + (Owner.Bounds.Left) + Owner.Width / 2;
                    double yy = (-j * step * Math.Cos(angle)) + (Owner.Bounds.Bottom) + Owner.Height / 2;

                    if (i == 0) {
                        output.SetOrigin(x, yy);
                        positionX = x;
                        positionY = yy;
                    } else {
                        output.MoveTo(x, yy);
                    }
                    angle -= angle2;
                }
                // Returns to the first corner so the stroked polygon is closed.
                output.MoveTo(positionX, positionY);
                output.StrokePath();
            }
            // diagonal lines
            for (int i = 0; i < count; ++i) {
                // After the ring loop the angle has gone a full turn past -π, so spokes start at
                // the same direction as the ring corners.
                double x = (y * step * Math.Sin(angle)) + Owner.Bounds.Left + Owner.Width / 2;
                double yy = (-y * step * Math.Cos(angle)) + Owner.Bounds.Bottom + Owner.Height / 2;
                output.SetOrigin(Owner.Width / 2 + Owner.Bounds.Left, Owner.Height / 2 + Owner.Bounds.Bottom);
                output.MoveTo(x, yy);
                angle -= angle2;
                output.StrokePath();

            }
            output.RestoreTo(tmp);
        }


        /// <summary>
        /// Draws the rectangular grid: with direction true, lines across the width at every step up
        /// the height, otherwise lines across the height at every step along the width; then the
        /// axis line on the side named by startAxisPosition.
        /// </summary>
        private void DrawGrid(GraphicsContext output, bool direction) {
            int state = output.SaveState();
            output.SetLineWidth(0.7);
            // Grid lines are drawn only when the axis node has the grid child; the axis line below
            // does not depend on it.
            if (mutAxisNode.FindChild(318770326) != null) {
                output.SetStrokeColor(mutGridColor ?? this.mutGridDefColor);

                //Поперек...
                double step = mutStep / (mutMaxRange - mutMinRange) * (direction ? Owner.Height : Owner.Width);
                int y = (int)((mutMaxRange - mutMinRange) / mutStep);
                for (int i = 0; i <= y; ++i) {
                    if (direction == true) {
                        output.SetOrigin(Owner.Bounds.Left, Owner.Bounds.Bottom + i * step);
                        output.MoveTo(Owner.Bounds.Right, Owner.Bounds.Bottom + i * step);
                    } else {
                        output.SetOrigin(Owner.Bounds.Left + i * step, Owner.Bounds.Bottom);
                        output.MoveTo(Owner.Bounds.Left + i * step, Owner.Bounds.Top);
                    }
                    output.StrokePath();
                }

            }
            // The axis line is skipped when the axis is marked deleted.
            if (!isDeleted) {
                output.SetStrokeColor(mutAxisColor ?? this.mutGridDefColor);
                //Вдоль...
                switch (startAxisPosition) {
                    case "t":
                        output.SetOrigin(Owner.Bounds.Left, Owner.Bounds.Top);
                        output.MoveTo(Owner.Bounds.Right, Owner.Bounds.Top);
                        break;
                    case "b":
                        output.SetOrigin(Owner.Bounds.Left, Owner.Bounds.Bottom);
                        output.MoveTo(Owner.Bounds.Right, Owner.Bounds.Bottom);
                        break;
                    case "l":
                        output.SetOrigin(Owner.Bounds.Left, Owner.Bounds.Top);
                        output.MoveTo(Owner.Bounds.Left, Owner.Bounds.Bottom);
                        break;
                    case "r":
                        output.SetOrigin(Owner.Bounds.Right, Owner.Bounds.Top);
                        output.MoveTo(Owner.Bounds.Right, Owner.Bounds.Bottom);
                        break;
                }
                output.SetFillMode(Dalronia.Drawing.PenStyle.FillStroke);
            }
            output.RestoreTo(state);
        }

        /// <summary>
        /// Draws the label for tick i at its position along the axis; prepend puts vertical labels
        /// left of offsetx.
        /// </summary>
        private void DrawValues(GraphicsContext output, ElementRenderer tev, int i, double offsetx, double offsety, bool direction, bool prepend) {
            // Screen distance between ticks, the same spacing DrawGrid uses.
            double positionStep = mutStep / (mutMaxRange - mutMinRange) * (direction ? Owner.Height : Owner.Width);

            // Polar axes run from the centre, half the height, so the label spacing is halved to
            // match DrawPolarGrid.
            if (tev.Style.Kind == AxisKind.Line) {
                positionStep /= 2;
            }
            // The label is the value at tick i, e.g. min 0, step 20, i 3 gives "60", with "%"
            // added on percent axes.
            string text = (mutMinRange + (mutStep * i)).ToString();
            if (tev.Style.Shading == DefaultMode.PercentArea) {
                text += "%";
            }
            // The measured size centres the label on its tick and sets how far a prepended label
            // sits from the axis.
            SizeF size = NodeHelper.MeasureText(text, tev.Style.FontFamily, tev.Style.FontSize);
            TextLayoutBuilder metrics = new TextLayoutBuilder();
            TextStyle fnt = tev.Style.Formatter;
            TextCursor header_cursor = metrics.Cursor;
            metrics.AppendText(text, fnt);
            TextCursor footer_cursor = metrics.Cursor;

            // Vertical labels sit 5 units outside offsetx; horizontal labels are centred on their
            // tick.
            double xpos = direction ? offsetx + (prepend ? -(size.Width + 5) : 5) : offsetx + i * positionStep - size.Width / 2;
            // For horizontal labels offsety is ignored: y is the area's bottom minus the label
            // height minus 2.
            double ypos = direction ? offsety + i * positionStep - size.Height / 2 : Owner.Bounds.Bottom - size.Height - 2;
            output.DrawText(new TextRange(header_cursor, footer_cursor), xpos, ypos, (Dalronia.PathCommandKind)Justification.Unspecified);

            metrics.Build(0, false, output.Resources.Resolver);

        }


        /// <summary>
        /// Draws one value label per grid line, placed by startAxisPosition; an unknown position is
        /// treated like "l".
        /// </summary>
        private void DrawHorStandardAxis(GraphicsContext output, ElementRenderer chartTextAttributes) {
            int state = output.SaveState();
            // i holds the last tick index and j counts up to it, matching the lines DrawGrid
            // draws.
            for (int i = (int)((mutMaxRange - mutMinRange) / mutStep), j = 0; j <= i; ++j) {
                switch (startAxisPosition) {
                    case "l":
                        DrawValues(output, chartTextAttributes, j, Owner.Bounds.Left, Owner.Bounds.Bottom, true, true);
                        break;
                    case "r":
                        DrawValues(output, chartTextAttributes, j, Owner.Bounds.Right, Owner.Bounds.Bottom, true, false);
                        break;
                    case "t":
                        DrawValues(output, chartTextAttributes, j, Owner.Bounds.Left, Owner.Bounds.Top, false, true);
                        break;
                    case "b":
                        DrawValues(output, chartTextAttributes, j, Owner.Bounds.Left, Owner.Bounds.Bottom, false, true);
                        break;
                    default:
                        DrawValues(output, chartTextAttributes, j, Owner.Bounds.Left, Owner.Bounds.Bottom, true, true);
                        break;
                }
            }

            output.RestoreTo(state);
        }
        /// <summary>
        /// Draws polar labels from the area centre outward along the vertical, one per ring.
        /// </summary>
        private void DrawPolarStandardAxis(GraphicsContext output, ElementRenderer chartTextAttributes) {
            int state = output.SaveState();
            for (int i = (int)((mutMaxRange - mutMinRange) / mutStep), j = 0; j <= i; ++j) {
                DrawValues(output, chartTextAttributes, j, Owner.Bounds.Left + Owner.Bounds.Width / 2, Owner.Bounds.Bottom + Owner.Height / 2, true, true);
            }

            output.RestoreTo(state);
        }

        /// <summary>
        /// Draws nothing when the base reports no data or there is no current axis; kinds not
        /// listed also draw no grid.
        /// </summary>
        public override void PaintGrid(GraphicsContext output) {
            base.PaintGrid(output);
            if (NoData)
                return;

            ElementRenderer axis = mutCurrentAxis;
            if (axis == null)
                return;

            switch (axis.Style.Kind) {
                case AxisKind.Column:
                case AxisKind.Bar:
                case AxisKind.BarOutlined:
                case AxisKind.LineMarked:
                case AxisKind.Marker:
                    // A horizontal flow passes false, so grid lines run across the height and
                    // values are spread along the width.
                    DrawGrid(output, !(axis.Style.Flow == AxisOrientation.Horizontal));
                    break;
                case AxisKind.Line:
                    DrawPolarGrid(output);
                    break;

            }

        }

        /// <summary>
        /// Labels follow the same kind split as PaintGrid, so rectangular labels line up with
        /// rectangular grid lines and polar labels with rings.
        /// </summary>
        public override void PaintLabels(GraphicsContext output) {
            base.PaintLabels(output);
            if (NoData)
                return;

            ElementRenderer axis = mutCurrentAxis;
            if (axis == null)
                return;

            switch (axis.Style.Kind) {
                case AxisKind.Column:
                case AxisKind.Bar:
                case AxisKind.BarOutlined:
                case AxisKind.LineMarked:
                case AxisKind.Marker:
                    DrawHorStandardAxis(output, axis);
                    break;
                case AxisKind.Line:
                    DrawPolarStandardAxis(output, axis);
                    break;
            }
        }

        /// <summary>
        /// Recalculates range and step after the base has processed the new data; painting and the
        /// conversions read the fields set here.
        /// </summary>
        public override void OnDataChanged(ElementRenderer axis) {
            base.OnDataChanged(axis);
            InitValues();
        }

        /// <summary>
        /// Max y ruler value.
        /// </summary>
        public double AxisMax {
            get { return mutMaxRange; }
        }

        /// <summary>
        /// Min y ruler value.
        /// </summary>
        public double AxisMin {
            get { return mutMinRange; }
        }

        /// <summary>
        /// Gets height of pixels a bit similar y ruler data.
        /// </summary>
        /// <param name="value">Value of y ruler.</param>
        /// <returns></returns>
        public double ValueToY(double value) {
            // Maps a value linearly onto the height, measured from AxisMin; e.g. range 0 to 120
            // and height 300 put 60 at 150, and the area's bounds are not added.
            return ((value - AxisMin) / Math.Abs(AxisMin - AxisMax) * Owner.Height);
        }

        /// <summary>
        /// The name the area renderers use for ValueToY.
        /// </summary>
        public double ToCoordinate(double value) {
            // Same result as ValueToY.
            return ValueToY(value);
        }

        /// <summary>
        /// Gets width of pixels a bit similar y ruler data.
        /// </summary>
        /// <param name="value">Value of y ruler.</param>
        /// <returns></returns>
        public double ValueToX(double value) {
            // Same linear mapping as ValueToY but onto the area width, e.g. range 0 to 120 and
            // width 240 put 30 at 60.
            return ((value - AxisMin) / Math.Abs(AxisMin - AxisMax) * Owner.Width);
        }
    }
}
