/*
 * Draws text in a styled variant of an existing font without a separate font file, faking slant,
 * boldness and width on top of the base font. DecorationSettings holds the slant angles, the bold
 * size ratio and the expanded flag. DecoratedFont wraps an IFont and passes most queries to it,
 * but when writing text it adds a shear matrix, an outline stroke in the fill colour and a
 * horizontal scale around the base font's text, then restores the writer state. ScaledMetrics
 * wraps the base font's metrics and applies the same width scale and stroke thickness to them.
 * DecoratedFont builds its ScaledMetrics in its constructor and builds it again in Subset.
 */
using System;
using Dalronia.Core;
using Dalronia.Drawing.Document;

namespace Dalronia.Drawing.Fonts
{
    /// <summary>
    /// Carries the slant angles, the bold size ratio and the expanded and filled flags that
    /// DecoratedFont and ScaledMetrics read.
    /// </summary>
    internal class DecorationSettings
    {
        private double slopeA; 
        private double slopeB; 
        private double size;
        private bool expanded;
        private float thickness;
        private bool filled;
        public DecorationSettings(double size, double slopeA, double slopeB, bool expanded, bool filled)
        {
            Size = size;
            SlopeA = slopeA;
            SlopeB = slopeB;
            this.expanded = expanded;
            // Thickness is set once here to 2% of size, so size 10 gives 0.2; setting Size later
            // does not change Thickness, so set both if either changes.
            thickness = (float) (Size * 0.02);
            this.filled = filled;
        }
        /// <summary>
        /// Both slopes go through Math.Tan, so they are angles in radians: SlopeA is used when the
        /// style difference is 1, SlopeB when it is 2, and SlopeB doubled when it is 3.
        /// </summary>
        public double SlopeA
        {
            get {return slopeA;}
            set {slopeA = value;}
        }
        public double SlopeB
        {
            get {return slopeB;}
            set {slopeB = value;}
        }
        public double Size 
        {
            get {return size;}
            set {size = value;}
        }
        public bool Expanded
        {
            get {return expanded;}
            set {expanded = value;}
        }
        public float Thickness
        {
            get {return thickness;}
            set {thickness = value;}
        }
        public bool Filled
        {
            get {return filled;}
            set {filled = value;}
        }
    }

    /// <summary>
    /// Wraps a base font and forwards naming, glyph, embedding and subsetting calls to it; style,
    /// weight, width scale and metrics are its own.
    /// </summary>
    internal class DecoratedFont : IFont
    {
        private IFont baseFont;
        private IFontMetrics metrics;
        private System.Drawing.FontStyle style;	// style given
        private float weight;
        private float widthScale;
        private DecorationSettings settings;
        /// <summary>
        /// Signed difference between the requested style and the base font's style, from -3 to 3;
        /// its size picks the slant angle and its sign the slant direction.
        /// </summary>
        private int styleDelta;
        private bool isSubset;
        private bool isEmbedded;
        public DecoratedFont(IFont font, System.Drawing.FontStyle style, float weight, float width, DecorationSettings settings)
        {
            this.settings = settings;
            baseFont = font;
            this.style = style;
            this.weight = weight;
            // Weights below 1 are raised to 1, and weight 1 adds no outline, so a weight under 1
            // draws like a regular weight.
            if (this.weight < 1f)
                this.weight = 1f;
            widthScale = width;

            // Parent and Settings are usable here because baseFont and settings were assigned
            // above.
            metrics = new ScaledMetrics(Parent.Metrics, width, Settings.Expanded, Settings.Thickness);
            // Each style's numeric value is turned into a rank: 0 stays 0, 3 becomes -2, and any
            // other positive value becomes 1; for example base 3 and requested 1 give styleDelta 1
            // - (-2) = 3, and base 1 and requested 0 give -1.
            int baseStyle = (int)font.Style;
            if (baseStyle == 3)
                baseStyle = -2;
            if (baseStyle > 0)
                baseStyle = 1;

            int newStyle = (int)style;
            if (newStyle == 3)
                newStyle = -2;
            if (newStyle > 0)
                newStyle = 1;

            styleDelta = newStyle - baseStyle;
            isSubset = font.IsSubset;
            isEmbedded = font.IsEmbedded;
        }
        public DecorationSettings Settings
        {
            get {return settings;}
            set {settings = value;}
        }
        public IFont Parent
        {
            get {return baseFont;}
        }
        public bool IsEmbedded
        {
            get {return isEmbedded;}
            set {isEmbedded = value;}
        }
        public bool IsSubset
        {
            get {return isSubset;}
            set {isSubset = value;}
        }
        public string Description
        {
            get {return baseFont.Description;}
        }
        public string FamilyName
        {
            get {return baseFont.FamilyName;}                                              
        }
        public string PostScriptName
        {
            get {return baseFont.PostScriptName;}
        }
        public System.Collections.Hashtable Tables
        {
            get {return baseFont.Tables;}
        }
        public bool IsFixedPitch
        {
            get {return baseFont.IsFixedPitch;}
            set {baseFont.IsFixedPitch = value;}
        }
        public System.Drawing.FontStyle Style
        {
            get {return style;}
            set {style = value;}
        }
        FontStyle IFont.Style
        {
            // IFont counts Italic as 1 and Bold as 2; System.Drawing counts Bold as 1 and Italic as 2.
            get {return (FontStyle)((((int)style & 1) << 1) | (((int)style & 2) >> 1));}
            // Only the two low bits survive either conversion, so other flags such as Underline
            // are lost in a set and get round trip.
            set {style = (System.Drawing.FontStyle)((((int)value & 1) << 1) | (((int)value & 2) >> 1));}
        }
        public ushort UnitsPerEm
        {
            // Multiplies units per em by weight and truncates to ushort, so 1000 at weight 1.5
            // gives 1500.
            get {return (ushort) (weight * baseFont.UnitsPerEm);}
        }
        public float Size
        {
            // Width scale times the base size, so 0.8 and 12 give 9.6.
            get {return widthScale * baseFont.Size;}
        }
        public IFontMetrics Metrics 
        {
            get {return metrics;}
            set {metrics = value;}
        }
        public System.Collections.Hashtable Glyphs
        {
            get {return baseFont.Glyphs;}
        }
        public int GetGlyphWidth(int glyph)
        {
            return baseFont.GetGlyphWidth(glyph);
        }
        public bool HasGlyph(int code, bool strict)
        {
            return baseFont.HasGlyph(code, strict);
        }
        public bool Compare(IFontQuery query)
        {
            return baseFont.Compare(query);
        }
        public bool IsBold
        {
            get {return baseFont.IsBold;}
        }
        public bool IsItalic
        {
            get {return true;}
        }
        public string Path
        {
            get {return baseFont.Path;}
        }
        /// <summary>
        /// Selects the base font, wraps one ShowText in outline, slant and width changes, and then
        /// undoes each change in reverse so the writer is left as it was found.
        /// </summary>
        public void WriteText(double x, double y, Document.ContentWriter output, string text, double fontSize)
        {
            output.SetFont(baseFont, fontSize);

            // Saved values for the restore step; an unset width falls back to 1 and an unset
            // render mode to PageFlags.Right.
            double fontSigma = output.State.Width;
            if (!output.State.WidthSet)
                fontSigma = 1;
            PageFlags fontRendering = output.State.Text.RenderMode;
            if (!output.State.Text.RenderModeSet)
                fontRendering = PageFlags.Right;

            Colors.IColor fontStrokeColor = null;

            // Emboldening runs only when weight differs from 1 by at least 0.01: it saves the
            // stroke colour, sets the render mode to the combined Left and Right flags, and
            // strokes in the current fill colour so the added outline matches the glyph.
            if (Math.Abs(weight - 1) >= 0.01)
            {
                fontStrokeColor = output.State.Stroke;
                // Stroke width grows with font size, Settings.Size (the bold thickness, a ratio of
                // the font size) and weight: at fontSize 12, Size 0.02, weight 1.75 it is
                // 2*12*4*0.02*1.75/7, 0.48.
                float strokeWidth = (float)(2 * fontSize * 4 * Settings.Size * weight / 7);
                output.SetLineWidth(strokeWidth);

                output.SetTextRenderMode(PageFlags.Left | PageFlags.Right);
                output.SetStrokeColor(output.State.Fill);
            }
            
            // The slant is the tangent of the chosen angle, 0 when styleDelta is 0. A negative
            // delta slants the other way, and a current transform with a negative determinant (a
            // mirrored one) flips it again, so the slant keeps its direction on the page.
            double skew = 0;
            switch(Math.Abs(styleDelta))
            {
                case 1: { skew = Math.Tan(Settings.SlopeA); break; }
                case 2: { skew = Math.Tan(Settings.SlopeB); break; }
                case 3: { skew = Math.Tan(Settings.SlopeB + Settings.SlopeB); break; }
                default: break;
            }

            if (styleDelta < 0)
                skew = -skew;
            if (output.State.Transform.Determinant < 0)
                skew = -skew;
            // With a slant, the shear and the move to (x, y) go into one matrix, so the text
            // starts at that matrix's origin; without one a plain text move is enough.
            if (styleDelta != 0)
            {
                output.MoveTo(0, 0);
                output.ConcatMatrix(new AffineMatrix(1, 0, skew, 1, x, y));
            }
            else
                output.MoveTextPosition(x, y);

            // The current horizontal scale is multiplied, not replaced, and set back after
            // drawing: 100 with widthScale 0.8 draws at 80 and returns to 100.
            double horizontalScaling = output.State.Text.HorizontalScale;
            if (Math.Abs(1 - widthScale) >= 0.01)
            {
                output.SetHorizontalScale(horizontalScaling * widthScale);
            }
            output.ShowText(text);
            if (Math.Abs(1 - widthScale) >= 0.01)
            {
                output.SetHorizontalScale(horizontalScaling);
            }

            // Restores the saved line width, render mode and stroke colour; fontStrokeColor is
            // non-null only when the matching emboldening step above ran.
            if (Math.Abs(weight - 1) >= 0.01)
            {
                output.SetLineWidth(fontSigma);
                output.SetTextRenderMode(fontRendering);
                output.SetStrokeColor(fontStrokeColor);
            }

            // Concatenates the inverse of the slant matrix: (u, v) mapped to (u + skew*v + x, v +
            // y) is undone by (1, 0, -skew, 1, -x + skew*y, -y), so content drawn later sees the
            // earlier transform.
            if (styleDelta != 0)
                output.ConcatMatrix(new AffineMatrix(1, 0, -skew, 1, -x + skew * y, -y));
        }  
        /// <summary>
        /// Same steps as WriteText, but shows a glyph list with explicit positions; the two methods
        /// need matching setup and restore steps.
        /// </summary>
        public void WriteGlyphs(double x, double y, Document.ContentWriter output, System.Collections.ArrayList glyphs, System.Collections.ArrayList positions, double fontSize)
        {
            output.SetFont(baseFont, fontSize);

            double fontSigma = output.State.Width;
            if (!output.State.WidthSet)
                fontSigma = 1;
            PageFlags fontRendering = output.State.Text.RenderMode;
            if (!output.State.Text.RenderModeSet)
                fontRendering = PageFlags.Right;

            Colors.IColor fontStrokeColor = null;

            if (Math.Abs(weight - 1) >= 0.01)
            {
                fontStrokeColor = output.State.Stroke;
                output.SetStrokeColor(output.State.Fill);
                float strokeWidth = (float)(2 * fontSize * 4 * Settings.Size * weight / 7);

                output.SetLineWidth(strokeWidth);
                output.SetTextRenderMode(PageFlags.Left | PageFlags.Right);
            }

            double skew = 0;
            switch (Math.Abs(styleDelta))
            {
                case 1: {skew = Math.Tan(Settings.SlopeA); break; }
                case 2: {skew = Math.Tan(Settings.SlopeB); break; }
                case 3: { skew = Math.Tan(Settings.SlopeB + Settings.SlopeB); break; }
                default: break;
            }

            if (styleDelta < 0)
                skew = -skew;
            if (output.State.Transform.Determinant < 0)
                skew = -skew;
            if (styleDelta != 0)
            {
                output.MoveTo(0, 0);
                output.ConcatMatrix(new AffineMatrix(1, 0, skew, 1, x, y));
            }
            else
                output.MoveTextPosition(x, y);

            double horizontalScaling = output.State.Text.HorizontalScale;
            if (Math.Abs(1 - widthScale) >= 0.01)
                output.SetHorizontalScale(horizontalScaling * widthScale);

            output.ShowText(glyphs, positions);

            if (Math.Abs(1 - widthScale) >= 0.01)
            {
                output.SetHorizontalScale(horizontalScaling);
            }
            if (Math.Abs(weight - 1) >= 0.01)
            {
                output.SetLineWidth(fontSigma);
                output.SetTextRenderMode(fontRendering);
                output.SetStrokeColor(fontStrokeColor);
            }

            if (styleDelta != 0)
                output.ConcatMatrix(new AffineMatrix(1, 0, -skew, 1, -x + skew * y, -y));
        }
        /// <summary>
        /// After the base font is subset, the metrics are rebuilt from the base font's metrics,
        /// with Size as the scale.
        /// </summary>
        public void Subset(int code)
        {
            baseFont.Subset(code);

            metrics = new ScaledMetrics(Parent.Metrics, Size, Settings.Expanded, Settings.Thickness);
        }

        public bool IsReadOnly
        {
            get {return baseFont.IsReadOnly;}
        }
        public bool Embed(int code, bool subset, bool compress)
        {
            return baseFont.Embed(code, subset, compress);
        }
        public void WriteTo(System.IO.Stream dest, bool compress)
        {
            baseFont.WriteTo(dest, compress);
        }
        /// <summary>
        /// Hashes only the base font; Equals also requires the same base font, so equal instances
        /// get the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            return baseFont.GetHashCode();
        }

        /// <summary>
        /// Compares base font, width scale, style and weight exactly; settings and metrics are not
        /// compared, so fonts that differ only in slopes count as equal.
        /// </summary>
        public override bool Equals(object o2)
        {
            DecoratedFont fd = o2 as DecoratedFont;
            if (fd == null)
                return false;
            return baseFont.Equals(fd.baseFont) &&
                widthScale == fd.widthScale && style == fd.style && weight == fd.weight;
        }
    }

    /// <summary>
    /// Wraps base metrics: when expanded it widens boxes and vertical measures by the stroke
    /// thickness, and it multiplies horizontal measures by the scale.
    /// </summary>
    internal class ScaledMetrics : IFontMetrics
    {
        private IFontMetrics baseMetrics;
        private float scale;
        private bool expanded;
        private float thickness;
        public ScaledMetrics(IFontMetrics baseMetrics, float scale, bool expanded, float thickness)
        {
            this.baseMetrics = baseMetrics;
            this.scale = scale;
            // A scale within 0.01 of 1 is set to exactly 1.
            if (Math.Abs(this.scale - 1) < 0.01)
                this.scale = 1;

            this.expanded = expanded;
            this.thickness = thickness;
        }
        public GlyphBox this[int glyph]
        {
            get
            {
                double factor = scale;
                GlyphBox box = new GlyphBox(0, 0, 0, 0, 0, 0);
                box = baseMetrics[glyph];

                // When expanded, each edge value grows by thickness and width and height by twice
                // it; after that only the horizontal values are scaled, so Left 10, Right 500,
                // Width 490, thickness 2 and scale 0.8 give 9.6, 401.6 and 395.2.
                if (expanded)
                {
                    box.Left += thickness;
                    box.Right += thickness;
                    box.Width += thickness * 2;
                    box.Top += thickness;
                    box.Bottom += thickness;
                    box.Height += thickness * 2;
                }
                box.Left *= factor;
                box.Right *= factor;
                box.Width *= factor;
                return box;
            }
        }
        public MetricKey GetBox(BaselineMode mode, bool scaled)
        {
            return baseMetrics.GetBox(mode, scaled);
        }

        public GlyphMetrics GetPosition(MetricKey key, bool scaled)
        {
            // Unscaled requests go straight to the base metrics.
            if (!scaled)
            {
                return  baseMetrics.GetPosition(key, scaled);
            }

            GlyphMetrics metrics = new GlyphMetrics();
            double factor = scale / 100;
            metrics.None *= factor;
            metrics.Ascender *= factor;
            metrics.Descender *= factor;
            metrics.LineGap *= factor;
            metrics.CapHeight *= factor;
            metrics.XHeight *= factor;
            metrics.StemV *= factor;
            metrics.StemH *= factor;
            return metrics;
        }

        public double GetDistance(MetricKey key, BaselineMode mode, bool scaled)
        {
            if (!scaled)
            {
                return baseMetrics.GetDistance(key, mode, scaled);
            }

            // Scaled distances are multiplied by scale/100, so 500 at scale 80 gives 400.
            return baseMetrics.GetDistance(key, mode, scaled) * scale / 100;
        }

        public double GetKerning(int first, int second)
        {   
            return baseMetrics.GetKerning(first, second) * scale / 100;
        }
        /// <summary>
        /// When expanded, ascent, descent, line gap and cap height each grow by twice the
        /// thickness; none of them is scaled.
        /// </summary>
        public double GetAscent()
        {
            if (!expanded)
                return baseMetrics.GetAscent();

            return baseMetrics.GetAscent() + thickness * 2;
        }
        public double GetDescent()
        {
            if (!expanded)
                return baseMetrics.GetDescent();
            return baseMetrics.GetDescent() + thickness * 2;
        }
        public double GetLineGap()
        {
            if (!expanded)
                return baseMetrics.GetLineGap();
            return baseMetrics.GetLineGap() + thickness * 2;
        }
        public double GetCapHeight()
        {
            if (!expanded)
                return baseMetrics.GetCapHeight();
            return baseMetrics.GetCapHeight() + thickness * 2;
        }
        /// <summary>
        /// X-height and horizontal stem are always multiplied by scale/100, while the vertical stem
        /// and the italic angle pass through unchanged.
        /// </summary>
        public double GetXHeight()
        {
            return baseMetrics.GetXHeight() * scale / 100;
        }
        public double GetStemV()
        {
            return baseMetrics.GetStemV();
        }
        public double GetStemH()
        {
            return baseMetrics.GetStemH() * scale / 100;
        }
        public double GetItalicAngle()
        {
            return baseMetrics.GetItalicAngle();
        }
        public double GetTop(bool scaled)
        {
            if (!scaled)
            {
                return baseMetrics.GetTop(scaled);
            }
            return baseMetrics.GetTop(scaled) * scale / 100;
        }
        public double GetBottom(bool scaled)
        {
            if (!scaled)
            {
                return baseMetrics.GetBottom(scaled);
            }
            return baseMetrics.GetBottom(scaled) * scale / 100;
        }
        public double GetBaseline(bool scaled)
        {
            if (!scaled)
            {
                return baseMetrics.GetBaseline(scaled);
            }
            return baseMetrics.GetBaseline(scaled) * scale / 100;
        }
        /// <summary>
        /// Only left and right are multiplied by scale/100, and bottom and top stay in base units;
        /// expanded bounds move each edge outward by thickness before scaling, so Left 0, Right
        /// 1000, thickness 5 and scale 50 give -2.5 and 502.5.
        /// </summary>
        public Dalronia.Core.Rectangle2 Bounds
        {
            get 
            {
                Dalronia.Core.Rectangle2 bbox;
                if (!expanded)
                {
                    bbox = new Dalronia.Core.Rectangle2(baseMetrics.Bounds.Left * scale / 100, baseMetrics.Bounds.Bottom, baseMetrics.Bounds.Right * scale / 100, baseMetrics.Bounds.Top);
                }
                else
                {
                    bbox = new Dalronia.Core.Rectangle2((baseMetrics.Bounds.Left - thickness) * scale / 100, baseMetrics.Bounds.Bottom - thickness, (baseMetrics.Bounds.Right + thickness) * scale / 100, 
                        baseMetrics.Bounds.Top + thickness);
                }
                return bbox;
            }
        }
    }
}
