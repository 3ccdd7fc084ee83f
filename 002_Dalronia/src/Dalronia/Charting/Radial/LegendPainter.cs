/*
 * Lays out and draws a chart legend. It lists one entry per series or, for a single area series,
 * one entry per data point, each with a colored symbol and a word-wrapped label. The constructor
 * does the whole layout in a fixed order: it reads visibility, position and hidden entries from
 * the legend's XML element, gathers the labels, and sizes a default box as canvas fractions from
 * the measured labels. It then lets the layout element set the box and scales the result to canvas
 * units. Draw places entries top down inside that box, and the public properties expose the final
 * box, its edge and its visibility. With no legend element, the painter is disabled and Draw does
 * nothing.
 */
namespace Dalronia.Charting.Radial {
    using GraphicsContext = Dalronia.Publisher.Rendering.GraphicsContext;
    using StyledElement = Dalronia.Numbering.StyledElement;
    using NodeHelper = Dalronia.Diagrams.Shapes.PresentationHelpers;
    using Bounds = Dalronia.BoundingBox;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Dalronia.Xml;
    using Dalronia.Publisher;
    using Dalronia.Drawing;
    using Dalronia.Text;
    using System.Drawing;
    using Dalronia.Publisher.Rendering;
    
    
    internal class LegendPainter {
        
        private GraphicsContext canvas;

        private System.Collections.Generic.List<Series> series;

        /// <summary>
        /// Stays false until a visibility element is found; with no legend element at all it is set
        /// true, though the painter is then disabled.
        /// </summary>
        private bool visible;

        /// <summary>
        /// Box position and size are fractions of the canvas until ScaleToCanvas and canvas units
        /// afterward. top is measured down from the canvas's top edge, and Draw converts it to the
        /// canvas's upward y.
        /// </summary>
        private double top;

        private double left;

        private double height;

        private double width;

        /// <summary>
        /// Default box as canvas fractions, computed from the labels and passed to ReadLayout as
        /// fallback values.
        /// </summary>
        private double defaultLeft;

        private double defaultTop;

        private double defaultWidth;

        private double defaultHeight;

        /// <summary>
        /// Set only when there is no legend element, in which case Draw returns at once.
        /// </summary>
        private bool disabled;
        
        /// <summary>
        /// True for a single series drawn as an area. Entries then come from that series' point
        /// labels, and hidden entries are matched by point index.
        /// </summary>
        private bool perPointEntries;
        
        /// <summary>
        /// Label texts of the entries to be shown. They are used for sizing and for the entry
        /// count, while Draw reads the texts again from the series.
        /// </summary>
        private System.Collections.Generic.List<string> labels;
        
        /// <summary>
        /// Indices of the entries the legend element hides: series Index values, or point indices
        /// in per-point mode.
        /// </summary>
        private System.Collections.Generic.List<int> hiddenEntries;
        
        private Edge position;
        
        /// <summary>
        /// Result of NodeHelper.CountVisibleSiblings for the legend element; a value of 1 is
        /// required for per-point mode and for reversed order.
        /// </summary>
        private int seriesCount;

        private StyledElement node;
        
        private const double Margin = 5;
        
        private const double LineSymbolWidth = 12;
        
        /// <summary>
        /// Height of every symbol, the gap between a symbol and its label, and the inset of symbols
        /// from the box's left edge.
        /// </summary>
        private const double SymbolSize = 5;
        
        private const double LabelSpacing = 5;
        
        /// <summary>
        /// The call order matters. CollectLabels needs the hidden entries and per-point mode,
        /// ComputeDefaultLayout needs the labels and position, ReadLayout needs the defaults, and
        /// ScaleToCanvas needs the final fractions.
        /// </summary>
        public LegendPainter(StyledElement node, GraphicsContext canvas, System.Collections.Generic.List<Series> series) {
            this.canvas = canvas;
            this.series = series;
            this.node = node;
            this.hiddenEntries = new System.Collections.Generic.List<int>();
            this.labels = new System.Collections.Generic.List<string>();
            this.seriesCount = NodeHelper.CountVisibleSiblings(node);
            this.perPointEntries = (this.seriesCount == 1)
                        && (series[0].Appearance.Kind == AxisKind.Area);
            this.SymbolWidth = 5;
            if ((node != null)) {
                StyledElement visibilityNode;
                visibilityNode = node.FindChild(318770972);
                if ((visibilityNode != null)) {
                    this.ReadVisibility(visibilityNode);
                }
            }
            if ((node != null)) {
                StyledElement positionNode;
                positionNode = node.FindChild(318770109);
                if ((positionNode != null)) {
                    this.ReadPosition(positionNode);
                }
            }
            if ((node != null)) {
                this.ReadHiddenEntries(node);
            }
            this.CollectLabels();
            this.ComputeDefaultLayout();
            if ((node != null)) {
                StyledElement layoutNode;
                layoutNode = node.FindChild(318770049);
                // ReadLayout runs even when the layout child is missing, passing null to
                // OffsetCalculator along with the defaults.
                this.ReadLayout(layoutNode);
            }
            this.ScaleToCanvas();
            if ((node == null)) {
                this.visible = true;
                this.disabled = true;
            }
        }
        
        /// <summary>
        /// Width of each entry's symbol. It is 5 until CollectLabels sets 12 for line-like series
        /// with a visible line and no stacked fill, or 5 for other kinds.
        /// </summary>
        private double SymbolWidth {
            get;
            set;
        }
        
        /// <summary>
        /// Horizontal room before the label text, matching where Draw places it: the symbol inset
        /// of SymbolSize, plus the symbol, plus the gap. With a 12-wide line symbol, that is 12 + 5
        /// + 5 = 22.
        /// </summary>
        private double LabelIndent {
            get {
                return (SymbolWidth + (SymbolSize + LabelSpacing));
            }
        }
        
        /// <summary>
        /// Any visibility element turns the legend on. Only the values off, 0 and false, compared
        /// case-insensitively, turn it off; a missing or unknown value leaves it on.
        /// </summary>
        private void ReadVisibility(StyledElement visibilityNode) {
            if ((visibilityNode != null)) {
                this.visible = true;
            }
            if (((visibilityNode != null) 
                        && (visibilityNode.Attributes[5856] != null))) {
                string value;
                value = visibilityNode.Attributes[5856].ToString().ToLower();
                switch (value) {
                    case "off":
                        this.visible = false;
                        return;
                    case "0":
                        this.visible = false;
                        return;
                    case "false":
                        this.visible = false;
                        return;
                    case "on":
                        this.visible = true;
                        return;
                    case "1":
                        this.visible = true;
                        return;
                    case "true":
                        this.visible = true;
                        return;
                }
                this.visible = true;
            }
        }
        
        /// <summary>
        /// Collects hidden entries from direct children with local name id 3002. An entry counts
        /// only when its index setting parses as an integer and its flag is exactly 1, on or true,
        /// compared case-sensitively, unlike the visibility value. Duplicates can be added, and
        /// callers only test membership.
        /// </summary>
        private void ReadHiddenEntries(StyledElement parent) {
            foreach (IXmlNode child in parent.Children) {
                StyledElement entry;
                entry = (child as StyledElement);
                if (((entry != null) 
                            && (entry.Name.LocalName.Id == 3002))) {
                    StyledElement setting;
                    setting = entry.FindChild(318769731);
                    if (((setting != null) 
                                && (setting.Attributes[5856] != null))) {
                        int entryIndex;
                        if (int.TryParse(setting.Attributes[5856].ToString(), out entryIndex)) {
                            setting = entry.FindChild(318768570);
                            if (((setting != null) 
                                        && (setting.Attributes[5856] != null))) {
                                string flag;
                                flag = setting.Attributes[5856].ToString();
                                if ((((flag == "1") 
                                            || (flag == "on")) 
                                            || (flag == "true"))) {
                                    hiddenEntries.Add(entryIndex);
                                }
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Maps the codes r, b, l, t and tr, compared case-insensitively, to edges. An unknown code
        /// falls back to Right, and a missing attribute leaves the position unchanged.
        /// </summary>
        private void ReadPosition(StyledElement positionNode) {
            if (((positionNode != null) 
                        && (positionNode.Attributes[5856] != null))) {
                string value;
                value = positionNode.Attributes[5856].ToString().ToLower();
                switch (value) {
                    case "r":
                        position = Edge.Right;
                        return;
                    case "b":
                        position = Edge.Bottom;
                        return;
                    case "l":
                        position = Edge.Left;
                        return;
                    case "t":
                        position = Edge.Top;
                        return;
                    case "tr":
                        position = Edge.TopRight;
                        return;
                }
                position = Edge.Right;
            }
        }
        
        private void ReadLayout(StyledElement layoutNode) {
            // Fills the four box fields from the layout element, with the computed defaults passed
            // in for OffsetCalculator to fall back on.
            OffsetCalculator.ComputeOffsets(layoutNode, out left, out top, out width, out height, defaultLeft, defaultTop, defaultWidth, defaultHeight);
        }
        
        /// <summary>
        /// Clamps the left and top fractions to be non-negative, then converts all four values to
        /// canvas units; width and height are not clamped. On a 400 by 300 canvas, left 0.77 and
        /// top 0.45 become 308 and 135.
        /// </summary>
        private void ScaleToCanvas() {
            left = Math.Max(left, 0);
            top = Math.Max(top, 0);
            width = (width * canvas.Bounds.Width);
            height = (height * canvas.Bounds.Height);
            left = (left * canvas.Bounds.Width);
            top = (top * canvas.Bounds.Height);
        }
        
        /// <summary>
        /// Sizes the default box from the labels in canvas fractions, then places it by position,
        /// 0.03 in from the chosen edge.
        /// </summary>
        private void ComputeDefaultLayout() {
            defaultLeft = 0.5;
            defaultTop = 0.5;
            defaultHeight = 0.3;
            defaultWidth = 0.1;
            double ratio;
            string[] words;
            System.Drawing.SizeF lineSize;
            int index;
            string text;
            string word;
            System.Drawing.SizeF size;
            foreach (string label in labels) {
                float labelWidth;
                size = NodeHelper.MeasureText(label, series[0].Appearance.FontFamily, series[0].Appearance.FontSize);
                labelWidth = size.Width;
                // A whole label widens the box only while it needs under a quarter of the canvas
                // width, but every single word widens it, so the longest word fits unless the 0.3
                // cap applies. On a 400-wide canvas with LabelIndent 22, a label 58 wide gives (58
                // + 22) / 400 = 0.2.
                ratio = ((labelWidth + LabelIndent) 
                            / canvas.Bounds.Width);
                if ((ratio < 0.25)) {
                    defaultWidth = Math.Max(defaultWidth, ratio);
                }
                words = label.Split(new char[] {
                            ' '});
                for (int i = 0; (i < words.Length); i = (i + 1)) {
                    float wordWidth;
                    word = words[i];
                    size = NodeHelper.MeasureText(word, series[0].Appearance.FontFamily, series[0].Appearance.FontSize);
                    wordWidth = size.Width;
                    defaultWidth = Math.Max(defaultWidth, ((wordWidth + LabelIndent) 
                                    / canvas.Bounds.Width));
                }
            }
            defaultWidth = Math.Min(defaultWidth, 0.3);
            // Height is rebuilt from zero by wrapping each label at the chosen width in the same
            // way as Draw, adding each line's height. Each label counts at least the height of a
            // line holding the letter z, and the total is capped at 0.5.
            defaultHeight = 0;
            foreach (string label in labels) {
                lineSize = new System.Drawing.SizeF(0, 0);
                double labelHeight;
                index = 0;
                text = label;
                labelHeight = 0;
                while ((index < text.Length)) {
                    string line;
                    line = "";
                    // One leading space is skipped at the start of each line, so a wrapped line
                    // does not begin with the space it broke at.
                    if (((index < text.Length) 
                                && (text[index] == 32))) {
                        index = (index + 1);
                    }
                    while ((index < text.Length)) {
                        size = NodeHelper.MeasureText((line + text[index]), series[0].Appearance.FontFamily, series[0].Appearance.FontSize);
                        lineSize = size;
                        if ((((size.Width + LabelIndent) 
                                    / canvas.Bounds.Width) > defaultWidth)) {
                            break;
                        }
                        line = (line + text[index]);
                        index = (index + 1);
                    }
                    // A line that cannot take even one character ends the label, which keeps the
                    // loop from spinning on text too wide for the box.
                    if ((line == "")) {
                        break;
                    }
                    labelHeight = (labelHeight + (lineSize.Height / canvas.Bounds.Height));
                }
                defaultHeight = (defaultHeight + Math.Max(labelHeight, (NodeHelper.MeasureText("z", series[0].Appearance.FontFamily, series[0].Appearance.FontSize).Height / canvas.Bounds.Height)));
            }
            defaultHeight = Math.Min(defaultHeight, 0.5);
            // Right is the default case. A width of 0.2 and height of 0.1 give left 1 - 0.2 - 0.03
            // = 0.77 and top 0.5 - 0.05 = 0.45.
            switch (position) {
                case Dalronia.Charting.Radial.Edge.Bottom:
                    defaultLeft = (0.5 
                                - (defaultWidth / 2));
                    defaultTop = ((1 
                                - defaultHeight) - 0.03);
                    break;
                case Dalronia.Charting.Radial.Edge.Left:
                    defaultLeft = 0.03;
                    defaultTop = (0.5 
                                - (defaultHeight / 2));
                    break;
                case Dalronia.Charting.Radial.Edge.Top:
                    defaultTop = 0.03;
                    defaultLeft = (0.5 
                                - (defaultWidth / 2));
                    break;
                case Dalronia.Charting.Radial.Edge.TopRight:
                    defaultLeft = ((1 
                                - defaultWidth) - 0.03);
                    defaultTop = 0.03;
                    break;
                default:
                    defaultLeft = ((1 
                                - defaultWidth) - 0.03);
                    defaultTop = (0.5 
                                - (defaultHeight / 2));
                    break;
            }
        }
        
        /// <summary>
        /// Each series may overwrite SymbolWidth, so the last series that assigns it decides the
        /// symbol width for all entries.
        /// </summary>
        private void CollectLabels() {
            for (int i = 0; (i < series.Count); i = (i + 1)) {
                switch (series[i].Appearance.Kind) {
                    case AxisKind.Bar:
                    case AxisKind.BarOutlined:
                    case AxisKind.Line:
                    case AxisKind.LineMarked:
                        if (((series[i].LineHidden == false) 
                                    && (series[i].Appearance.Fill != FillMode2.Stacked))) {
                            SymbolWidth = Math.Max(LineSymbolWidth, LineSymbolWidth);
                        }
                        break;
                    default:
                        SymbolWidth = Math.Max(SymbolSize, SymbolSize);
                        break;
                }
            }
            // Labels are taken in point or series order, leaving out hidden entries and, in point
            // mode, points with no label.
            if ((perPointEntries == true)) {
                for (int i = 0; (i <= series[0].LastIndex); i = (i + 1)) {
                    if (((series[0].GetPointLabel(i) != null) 
                                && (hiddenEntries.Contains(i) == false))) {
                        labels.Add(series[0].GetPointLabel(i));
                    }
                }
            }
            else {
                foreach (Series entry in series) {
                    if ((hiddenEntries.Contains(entry.Index) == false)) {
                        labels.Add(entry.Text);
                    }
                }
            }
        }
        
        /// <summary>
        /// Entries are listed last to first for a single series shaded as a percent or stacked
        /// area.
        /// </summary>
        private bool IsReversed() {
            return ((this.seriesCount == 1) 
                        && ((series[0].Appearance.Shading == DefaultMode.PercentArea) 
                            || (series[0].Appearance.Shading == DefaultMode.StackedArea)));
        }

        public void Draw() {
            if ((this.disabled == true)) {
                return;
            }
            // Nothing is drawn when every entry was left out of the labels.
            if ((labels.Count == 0)) {
                return;
            }
            double entryCount;
            entryCount = labels.Count;
            int state;
            state = canvas.SaveState();
            Bounds area;
            // The box is converted from top-down offsets to the canvas's upward y. With a canvas
            // height of 300, top 45 and height 60, it spans y 195 to 255, and entries start at its
            // top.
            area = new Bounds(left, ((canvas.Bounds.Height - top) 
                            - height), (left + width), (canvas.Bounds.Height - top));
            double y;
            y = area.Top;
            double x;
            // Symbols are inset by SymbolSize; the text starts SymbolWidth + SymbolSize further
            // right, which makes the total LabelIndent, as used in sizing.
            x = (area.Left + SymbolSize);
            int last;
            last = (this.perPointEntries ? series[0].LastIndex : (series.Count - 1));
            int drawn;
            drawn = 0;
            for (int i = 0; (i <= last); i = (i + 1)) {
                ElementStyle style;
                style = (this.perPointEntries ? series[0].Appearance : series[i].Appearance);
                int index;
                index = i;
                // index picks the series or point to show; with reversal, i = 0 shows the last
                // one.
                if ((this.IsReversed() == true)) {
                    index = (last - i);
                }
                // In point mode, hidden entries are matched by point index.
                // Otherwise they are matched by the series Index.
                if (((this.perPointEntries == false) 
                            && hiddenEntries.Contains(series[index].Index))) {
                    continue;
                }
                if (((this.perPointEntries == true) 
                            && (hiddenEntries.Contains(index) 
                                || (series[0].GetPointLabel(index) == null)))) {
                    continue;
                }
                // An entry whose symbol would fall below the box is skipped; y does not move, so
                // every later entry is skipped too.
                if (((y - SymbolSize) 
                            < area.Bottom)) {
                    continue;
                }
                // The symbol is one of four shapes. Stacked fills, areas and unlisted kinds get a
                // filled SymbolWidth by SymbolSize box, other line-like kinds a short line with a
                // marker, and markers a dot; None2 gets no symbol. Each color starts as the
                // style's palette color and is replaced by the series' own color when that is set.
                switch (style.Kind) {
                    case AxisKind.Bar:
                    case AxisKind.BarOutlined:
                    case AxisKind.Line:
                    case AxisKind.LineMarked:
                        if ((style.Fill == FillMode2.Stacked)) {
                            canvas.LineTo(x, y, (x + SymbolWidth), (y + SymbolSize));
                            canvas.SetFillColor(series[index].Style.GetColor(series[index].Index, series.Count));
                            if ((series[index].Color != null)) {
                                canvas.SetFillColor(series[index].Color);
                            }
                            canvas.FillPath();
                            break;
                        }
                        // The line runs through the symbol's vertical middle at y + 2.5, and the
                        // marker is centered on it even when the line is hidden.
                        if ((series[index].LineHidden == false)) {
                            canvas.SetOrigin(x, (y + 2.5));
                            canvas.MoveTo((x + SymbolWidth), (y + 2.5));
                            canvas.SetLineWidth(1.5);
                            canvas.SetLineJoin(Dalronia.Drawing.LineCap2.Round);
                            canvas.SetStrokeColor(series[index].Style.GetColor(series[index].Index, series.Count));
                            if ((series[index].LineColor != null)) {
                                canvas.SetStrokeColor(series[index].LineColor);
                            }
                            canvas.StrokePath();
                        }
                        series[index].Marker.Draw((x + (SymbolWidth / 2)), (y + 2.5), 0, index, canvas, series.Count, 5);
                        break;
                    case AxisKind.Area:
                        canvas.LineTo(x, y, (x + SymbolWidth), (y + SymbolSize));
                        // In point mode, the palette color is chosen by point index, and a point's
                        // own color overrides the series color, which in turn overrides the
                        // palette.
                        if ((this.perPointEntries == true)) {
                            canvas.SetFillColor(series[0].Style.GetColor(index, series[0].LastIndex));
                            if ((series[0].Color != null)) {
                                canvas.SetFillColor(series[0].Color);
                            }
                            if ((series[0].GetColor(index) != null)) {
                                canvas.SetFillColor(series[0].GetColor(index));
                            }
                        }
                        else {
                            canvas.SetFillColor(series[index].Style.GetColor(series[index].Index, series.Count));
                            if ((series[index].Color != null)) {
                                canvas.SetFillColor(series[index].Color);
                            }
                        }
                        canvas.FillPath();
                        break;
                    case AxisKind.Marker:
                        canvas.AddCircle((x + 2.5), (y + 2.5), 2.5);
                        canvas.SetFillColor(series[index].Style.GetColor(series[index].Index, series.Count));
                        if ((series[index].Color != null)) {
                            canvas.SetFillColor(series[index].Color);
                        }
                        canvas.FillPath();
                        break;
                    case AxisKind.None2:
                        break;
                    default:
                        canvas.LineTo(x, y, (x + SymbolWidth), (y + SymbolSize));
                        canvas.SetFillColor(series[index].Style.GetColor(series[index].Index, series.Count));
                        if ((series[index].Color != null)) {
                            canvas.SetFillColor(series[index].Color);
                        }
                        canvas.FillPath();
                        break;
                }
                // Label text is filled black whatever the series colors are.
                canvas.SetFillColor(new Dalronia.Drawing.Colors.ColorValue(Dalronia.Drawing.Colors.SRgbColorSpace.Instance, new double[] {
                                0,
                                0,
                                0}));
                Dalronia.Text.TextLayoutBuilder builder;
                builder = new TextLayoutBuilder();
                Dalronia.Text.TextStyle textStyle;
                textStyle = series[0].Appearance.Formatter;
                string text;
                text = (this.perPointEntries ? 
                            series[0].GetPointLabel(index) : 
                                series[index].Text);
                int pos;
                pos = 0;
                // Wraps the label like ComputeDefaultLayout, but against the box's right edge in
                // canvas units. Drawing stops when no character fits or y has moved below the box,
                // and each drawn line lowers y by its measured height.
                while ((pos < text.Length)) {
                    string line;
                    line = "";
                    if (((pos < text.Length) 
                                && (text[pos] == 32))) {
                        pos = (pos + 1);
                    }
                    while ((pos < text.Length)) {
                        float lineWidth;
                        lineWidth = NodeHelper.MeasureText((line + text[pos]), style.FontFamily, style.FontSize).Width;
                        if (((((x + SymbolWidth) 
                                        + SymbolSize) 
                                        + lineWidth) 
                                        > area.Right)) {
                            break;
                        }
                        line = (line + text[pos]);
                        pos = (pos + 1);
                    }
                    if (((line == "") 
                                || (y < area.Bottom))) {
                        break;
                    }
                    Dalronia.Text.TextCursor start;
                    start = builder.Cursor;
                    builder.AppendText(line, textStyle);
                    Dalronia.Text.TextCursor end;
                    end = builder.Cursor;
                    System.Drawing.SizeF lineSize;
                    lineSize = NodeHelper.MeasureText(line, style.FontFamily, style.FontSize);
                    canvas.DrawText(new TextRange(start, end), (x + (SymbolWidth + SymbolSize)), y, (Dalronia.PathCommandKind)Dalronia.Justification.Unspecified);
                    builder.Build(0, false, this.canvas.Resources.Resolver);
                    y = (y - lineSize.Height);
                }
                // Each entry gets at least an equal share of the box height. With height 60 and 3
                // labels, y is at most area.Top - 20 after the first entry, while a label wrapping
                // onto more lines pushes later entries further down.
                drawn = (drawn + 1);
                y = Math.Min(y, (area.Top - ((drawn 
                                * (height / entryCount)))));
            }
            canvas.RestoreTo(state);
        }

        /// <summary>
        /// True when the visibility element turns the legend on, or when there is no legend
        /// element.
        /// </summary>
        public bool IsVisible {
            get {
                return this.visible;
            }
        }

        public Edge Position {
            get {
                return this.position;
            }
        }
        
        /// <summary>
        /// Canvas units, measured down from the canvas's top edge.
        /// </summary>
        public double Top {
            get {
                return this.top;
            }
        }
        
        /// <summary>
        /// Canvas units from the left edge, clamped to at least zero before scaling.
        /// </summary>
        public double Left {
            get {
                return this.left;
            }
        }
        
        public double Height {
            get {
                return this.height;
            }
        }
        
        public double Width {
            get {
                return this.width;
            }
        }
    }
}
