/*
 * Three Selectable operations that hold parameters decoded from a metafile and, when Activate is
 * called, push them into the WmfParser given to their constructor. One sets a fill colour, one a
 * stroke width and colour, and one a text font. Constructing an operation only stores values;
 * parser.Canvas and parser.TextFont change only in Activate. Colours come from
 * DrawingHelpers.CreateColor, and the mode forces alpha to 1 or 0 for the Opaque and Transparent
 * cases.
 */
using System;
using System.Text;

namespace Dalronia.Drawing.Codes
{
    internal class AlphaColorOperation : Selectable
    {
        private WmfParser parser;
        public AlphaMode Mode;
        public int color;
        public int Sequence;

        public AlphaColorOperation(int mode, int color, int sequence, WmfParser parser)
        {
            this.Mode = (AlphaMode)mode;
            this.color = color;
            this.Sequence = sequence;
            this.parser = parser;
        }

        /// <summary>
        /// Sets the canvas fill colour from the packed colour integer; later fills use it until the
        /// canvas state changes.
        /// </summary>
        public override void Activate()
        {
            Dalronia.Drawing.Colors.ColorValue fillColor = Dalronia.Drawing.Metafiles.Utils.DrawingHelpers.CreateColor(color);
            // Any mode other than Opaque or Transparent leaves the alpha that CreateColor
            // produced.
            switch (Mode)
            {
                case AlphaMode.Opaque:
                    fillColor.Alpha = 1;
                    break;
                case AlphaMode.Transparent:
                    fillColor.Alpha = 0;
                    break;
            }
            parser.Canvas.SetFillColor(fillColor);
        }
    }

    internal class ScaledColorOperation : Selectable
    {
        public OpacityMode Mode;
        public int color;
        public int Size;
        private WmfParser parser;

        public ScaledColorOperation(int mode, int size, int color, WmfParser parser)
        {
            this.Mode = (OpacityMode)mode;
            this.color = color;
            this.Size = size;
            this.parser = parser;
        }

        /// <summary>
        /// Sets both line width and stroke colour. The width is Size converted to points with the
        /// parser's twipsPerInch: for example, Size 20 at 1440 units per inch gives 20 / 1440 * 72
        /// = 1 point.
        /// </summary>
        public override void Activate()
        {
            parser.Canvas.SetLineWidth(Dalronia.Drawing.Metafiles.Utils.DrawingHelpers.ToPoints(Size, parser.twipsPerInch));
            Dalronia.Drawing.Colors.ColorValue strokeColor = Dalronia.Drawing.Metafiles.Utils.DrawingHelpers.CreateColor(color);
            switch (Mode)
            {
                case OpacityMode.Opaque:
                    strokeColor.Alpha = 1;
                    break;
                case OpacityMode.Transparent:
                    strokeColor.Alpha = 0;
                    break;
            }
            parser.Canvas.SetStrokeColor(strokeColor);
        }
    }

    /// <summary>
    /// Font parameters from a metafile record. Activate reads only the face name, weight, italic
    /// flag, width and height.
    /// </summary>
    internal class FontSetOperation : Selectable
    {
        private int height;
        private int width;
        private int escapement;
        private int orientation;
        private int weight;
        private bool italic;
        private bool underline;
        private bool strikeOut;
        private int charSet;
        private int outPrecision;
        private int clipPrecision;
        private int quality;
        private int pitchAndFamily;
        private string faceName;
        private WmfParser parser;

        public FontSetOperation(int height, int width, int escapement, int orientation, int weight, bool italic, bool underline, bool strikeOut, int charSet, int outPrecision, int clipPrecision, int quality, int pitchAndFamily, byte[] faceName, WmfParser parser)
        {
            this.height = height;
            this.width = width;
            this.escapement = escapement;
            this.orientation = orientation;
            this.weight = weight;
            this.italic = italic;
            this.underline = underline;
            this.strikeOut = strikeOut;
            this.charSet = charSet;
            this.outPrecision = outPrecision;
            this.clipPrecision = clipPrecision;
            this.quality = quality;
            this.pitchAndFamily = pitchAndFamily;
            // Each byte becomes the char with the same code value, one byte per char, so no
            // multi-byte decoding takes place.
            Char[] chars = Array.ConvertAll<byte, Char>(faceName, this.ToChar);
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < chars.Length; i++)
            {
                // The name ends at the first zero byte; any bytes after it are dropped.
                if (chars[i] == 0)
                {
                    break;
                }
                builder.Append(chars[i]);
            }
            this.faceName = builder.ToString();
            this.parser = parser;
        }

        private Char ToChar(byte value)
        {
            return Convert.ToChar(value);
        }

        public override void Activate()
        {
            new Dalronia.Fonts.FontFamilyList(faceName);
            // The family list holds just the decoded face name. Italic picks FontStyle.Italic,
            // otherwise Regular; the width is converted with parser.ToLength.
            Dalronia.Fonts.FontDescriptor descriptor = new Dalronia.Fonts.FontDescriptor(
                new Dalronia.Fonts.FontFamilyList(faceName), weight, italic ? Dalronia.Fonts.FontStyle.Italic : Dalronia.Fonts.FontStyle.Regular,
                parser.ToLength(width), Dalronia.Fonts.FontSmoothing.Normal, Dalronia.Fonts.FontFamilyKind.Normal, false);
            // Replaces the parser's current text style. Later text output reads parser.TextFont,
            // so this must run before the text it should affect.
            parser.TextFont = new Dalronia.Text.TextStyle(descriptor, parser.ToLength(height - 40));
        }
    }
}
