/*
 * Turns the drawing calls of ContentWriter into a PostScript-style stream of operator tokens,
 * collected in an in-memory buffer. Numbers, strings and arrays are written as space-separated
 * tokens, and the path, colour, text and image methods build on those writers. Those methods keep
 * the inherited State in step, so a setting that has not changed is usually not written again.
 * Text calls open an implicit text block; path, state and matrix calls close it first, undoing any
 * matrix that SetTextMatrix installed. Fonts, patterns, gradients, forms and (for pattern content)
 * images are registered through the shared PostScriptResourceWriter, and FinishStream unwinds the
 * saved states and returns the buffer.
 */
using System;
using System.IO;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using Dalronia.Core;
using Dalronia.Filters;
using Dalronia.Drawing;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Document.PDF;
using Dalronia.Drawing.Fonts;
using Dalronia.Drawing.Images;

namespace Dalronia.Drawing.Document.PostScript
{
using Rectangle2 = Dalronia.Core.Rectangle2;
    using Image = System.Drawing.Image;
    internal class PdfContentWriter : ContentWriter
    {
        protected const byte SpaceChar = (byte)' ';
        protected const byte DotChar = (byte)'.';
        protected const byte ZeroChar = (byte)'0';
        /// <summary>
        /// ShowText adds this to (lead &lt;&lt; 10) + trail to combine a UTF-16 surrogate pair into
        /// a single character code.
        /// </summary>
        private const int SurrogateOffset = -56613888;
        private const int LeadSurrogateOffset = 55232;
        private const int SurrogateBlockSize = 2048;



        /// <summary>
        /// Shared registry for fonts, patterns, gradients, forms and image resources. It also
        /// supplies the Scale that ResampleImage treats as the maximum resolution, and the Report
        /// that receives downsampling warnings.
        /// </summary>
        protected PostScriptResourceWriter resources;
        /// <summary>
        /// Receives every byte this writer emits. FinishStream and GetStreamText rewind it, and
        /// FinishStream hands back this same stream rather than a copy.
        /// </summary>
        protected internal MemoryStream contentBuffer;
        /// <summary>
        /// True between BeginTextBlock and EndTextBlock. Text setters open a block, and every path,
        /// state, matrix or image call closes it before writing anything.
        /// </summary>
        protected bool inTextBlock;
        /// <summary>
        /// Shared 12-byte scratch buffer. WriteIntegerToken fills it from the end, the
        /// fractional-digit writer fills it from the start, and Write(string) copies through it in
        /// 12-byte chunks. An int needs at most 10 digits plus a sign, so 12 bytes are enough.
        /// </summary>
        protected byte[] numberBuffer = new byte[12];
        private ImageFormat imageFormat;
        /// <summary>
        /// Set by SetTextMatrix so that EndTextBlock knows it must undo the text matrix.
        /// </summary>
        private bool textMatrixChanged;
        /// <summary>
        /// SetTextMatrix stores here the transform in force before it ran, and EndTextBlock uses it
        /// to return to that transform. ApplyState also stores the matrix it concatenated.
        /// </summary>
        private AffineMatrix savedMatrix;
        /// <summary>
        /// A code from 0 to 7 chosen by SetTextRenderMode. With 0, ShowText uses plain Tj; any
        /// other value draws a charpath and paints it through PaintPath.
        /// </summary>
        private int textRenderMode;
        /// <summary>
        /// When true, DrawImage puts image data into a separate resource stream instead of writing
        /// it inline in the content.
        /// </summary>
        private bool writeImagesAsResources;




        public PdfContentWriter(Page2 canvas, OutlineLevel level, PostScriptResourceWriter resourceWriter)
            : base(canvas, level)
        {
            // Content drawn for a pattern stores its images as named resources, so the pattern
            // body refers to them instead of embedding them through currentfile.
            if (canvas is PatternContent)
                writeImagesAsResources = true;
            resources = resourceWriter;
            contentBuffer = new MemoryStream();
            textRenderMode = 0;
        }



        /// <summary>
        /// Closes the implicit text block. inTextBlock is cleared before ConcatMatrix runs, because
        /// ConcatMatrix calls back into EndTextBlock; clearing it first stops that call from
        /// recursing.
        /// </summary>
        protected void EndTextBlock()
        {
            if (inTextBlock)
            {
                inTextBlock = false;
                if (textMatrixChanged)
                {
                    // Concatenates the inverse of the current transform combined with savedMatrix.
                    // This undoes the matrix installed by SetTextMatrix, and the flag is then
                    // cleared so the undo happens only once.
                    ConcatMatrix(State.Transform.Invert().Multiply(savedMatrix));
                    textMatrixChanged = false;
                }
            }
        }


        /// <summary>
        /// Opens a text block when none is open. It starts a fresh text matrix and moves the text
        /// position to the origin.
        /// </summary>
        protected void BeginTextBlock()
        {
            if (!inTextBlock)
            {
                // The flag must be set before MoveTextPosition runs, because that method calls
                // BeginTextBlock again; with the flag already true, the second call does nothing.
                inTextBlock = true;
                State.Text.Matrix = new AffineMatrix();
                MoveTextPosition(0, 0);
            }
        }


        /// <summary>
        /// Reads one pixel from locked bitmap memory at row y (offset y * Stride) and column x
        /// (offset x * bytes per pixel). It returns red in bits 0–7, green in bits 8–15 and blue in
        /// bits 16–23. Pixel formats not listed, such as indexed formats, return 0, which is black.
        /// </summary>
        private static int ReadPixelRgb(BitmapData data, PixelFormat pixelFormat, int x, int y)
        {
            switch (pixelFormat)
            {
                // In 555 format the five blue bits are the low bits of the first byte. Green is
                // split across the two bytes, and red sits in bits 2–6 of the second byte.
                case PixelFormat.Format16bppRgb555:
                    {
                        int low = System.Runtime.InteropServices.Marshal.ReadByte(data.Scan0, y * data.Stride + x * 2); //bbbbbggg
                        int high = System.Runtime.InteropServices.Marshal.ReadByte(data.Scan0, y * data.Stride + x * 2 + 1); //0rrrrrgg
                        // Scales a 5-bit value to the 0–255 range: 31 becomes 255 and 16 becomes
                        // 16 * 255 / 31 = 131.
                        int blue = (low & 0x1f) * 255 / 31;
                        int green = (((high << 3) & 0x18) | ((low >> 5) & 7)) * 255 / 31;
                        int red = ((high >> 2) & 0x1f) * 255 / 31;
                        return red | (green << 8) | (blue << 16);
                    }
                case PixelFormat.Format16bppRgb565:
                    {
                        int low = System.Runtime.InteropServices.Marshal.ReadByte(data.Scan0, y * data.Stride + x * 2); //bbbbbggg
                        int high = System.Runtime.InteropServices.Marshal.ReadByte(data.Scan0, y * data.Stride + x * 2 + 1);
                        int blue = (low & 0x1f) * 255 / 31;
                        // In 565 format green has six bits (three from each byte), so it is scaled
                        // by 63 instead of 31. For example, 63 becomes 255.
                        int green = (((high << 3) & 0x38) | ((low >> 5) & 7)) * 255 / 63;
                        int red = ((high >> 3) & 0x1f) * 255 / 31;
                        return red | (green << 8) | (blue << 16);
                    }
                // GDI+ stores 24-bit pixels as B, G, R, so red is at offset +2.
                case PixelFormat.Format24bppRgb:
                    {
                        int red = System.Runtime.InteropServices.Marshal.ReadByte(data.Scan0, y * data.Stride + x * 3 + 2);
                        int green = System.Runtime.InteropServices.Marshal.ReadByte(data.Scan0, y * data.Stride + x * 3 + 1);
                        int blue = System.Runtime.InteropServices.Marshal.ReadByte(data.Scan0, y * data.Stride + x * 3);
                        return red | (green << 8) | (blue << 16);
                    }
                case PixelFormat.Format32bppArgb:
                    {
                        int blue = System.Runtime.InteropServices.Marshal.ReadByte(data.Scan0, y * data.Stride + x * 4 + 0);
                        int green = System.Runtime.InteropServices.Marshal.ReadByte(data.Scan0, y * data.Stride + x * 4 + 1);
                        int red = System.Runtime.InteropServices.Marshal.ReadByte(data.Scan0, y * data.Stride + x * 4 + 2);
                        return red | (green << 8) | (blue << 16);
                    }
                case PixelFormat.Format32bppRgb:
                    {
                        int red = System.Runtime.InteropServices.Marshal.ReadByte(data.Scan0, y * data.Stride + x * 4 + 2);
                        int green = System.Runtime.InteropServices.Marshal.ReadByte(data.Scan0, y * data.Stride + x * 4 + 1);
                        int blue = System.Runtime.InteropServices.Marshal.ReadByte(data.Scan0, y * data.Stride + x * 4 + 0);
                        return red | (green << 8) | (blue << 16);
                    }
                // For premultiplied formats, each stored component is divided by alpha to get the
                // straight colour. For example, a stored 64 with alpha 128 gives 64 * 255 / 128 =
                // 127. A fully transparent pixel returns black, which also avoids dividing by
                // zero.
                case PixelFormat.Format32bppPArgb:
                    {
                        int alpha = System.Runtime.InteropServices.Marshal.ReadByte(data.Scan0, y * data.Stride + x * 4 + 3);
                        if (alpha == 0)
                            return 0;
                        int red = (byte)(System.Runtime.InteropServices.Marshal.ReadByte(data.Scan0, y * data.Stride + x * 4 + 2) * 255 / alpha);
                        int green = (byte)(System.Runtime.InteropServices.Marshal.ReadByte(data.Scan0, y * data.Stride + x * 4 + 1) * 255 / alpha);
                        int blue = (byte)(System.Runtime.InteropServices.Marshal.ReadByte(data.Scan0, y * data.Stride + x * 4 + 0) * 255 / alpha);
                        return red | (green << 8) | (blue << 16);
                    }
                // For 16-bit-per-channel formats, only the high byte of each little-endian channel
                // is kept. That is why the offsets are +1, +3 and +5.
                case PixelFormat.Format64bppArgb:
                    {
                        int blue = System.Runtime.InteropServices.Marshal.ReadByte(data.Scan0, y * data.Stride + x * 8 + 1);
                        int green = System.Runtime.InteropServices.Marshal.ReadByte(data.Scan0, y * data.Stride + x * 8 + 3);
                        int red = System.Runtime.InteropServices.Marshal.ReadByte(data.Scan0, y * data.Stride + x * 8 + 5);
                        return red | (green << 8) | (blue << 16);
                    }
                case PixelFormat.Format64bppPArgb:
                    {
                        int alpha = System.Runtime.InteropServices.Marshal.ReadByte(data.Scan0, y * data.Stride + x * 8 + 7);
                        if (alpha == 0)
                            return 0;
                        int blue = (byte)(System.Runtime.InteropServices.Marshal.ReadByte(data.Scan0, y * data.Stride + x * 8 + 1) * 255 / alpha);
                        int green = (byte)(System.Runtime.InteropServices.Marshal.ReadByte(data.Scan0, y * data.Stride + x * 8 + 3) * 255 / alpha);
                        int red = (byte)(System.Runtime.InteropServices.Marshal.ReadByte(data.Scan0, y * data.Stride + x * 8 + 5) * 255 / alpha);
                        return red | (green << 8) | (blue << 16);
                    }
                case PixelFormat.Format48bppRgb:
                    {
                        int blue = System.Runtime.InteropServices.Marshal.ReadByte(data.Scan0, y * data.Stride + x * 6 + 1);
                        int green = System.Runtime.InteropServices.Marshal.ReadByte(data.Scan0, y * data.Stride + x * 6 + 3);
                        int red = System.Runtime.InteropServices.Marshal.ReadByte(data.Scan0, y * data.Stride + x * 6 + 5);
                        return red | (green << 8) | (blue << 16);
                    }
                // 16-bit grey keeps its high byte and copies it into all three channels.
                case PixelFormat.Format16bppGrayScale:
                    {
                        byte gray = System.Runtime.InteropServices.Marshal.ReadByte(data.Scan0, y * data.Stride + x * 2 + 1);
                        return gray | (gray << 8) | (gray << 16);
                    }
            }
            return 0;
        }


        /// <summary>
        /// Returns a new Bitmap, which the caller owns and must dispose. If both the horizontal and
        /// vertical density of the image over bounds exceed resources.Scale by more than 0.5, the
        /// image is shrunk. Otherwise it is copied unchanged. The bounds are in points, at 72 per
        /// inch.
        /// </summary>
        private Bitmap ResampleImage(Image image, Rectangle2 bounds)
        {
            double areaWidth = bounds.Width, areaHeight = bounds.Height;
            double imageWidth = image.Width, imageHeight = image.Height;
            if (imageWidth > 0 || imageHeight > 0)
            {
                double maxResolution = resources.Scale;//max rezolution
                double tolerance = 0.5;
                // Converts the target area from points to inches so that pixels divided by inches
                // gives dots per inch.
                double widthInches = areaWidth / 72;//ширина области в дюймах
                double heightInches = areaHeight / 72;//высота области в дюймах
                int maxDpi = Convert.ToInt32(maxResolution);
                // A zero-size area gives 0 dpi, so the resampling test below fails and the image
                // is only copied.
                int horizontalDpi = widthInches != 0 ? Convert.ToInt32(imageWidth / widthInches) : 0;
                int verticalDpi = heightInches != 0 ? Convert.ToInt32(imageHeight / heightInches) : 0;
                // Resampling happens only when both axes are too dense. If just one axis exceeds
                // the limit, the image is kept at full size.
                if (maxDpi > tolerance && horizontalDpi > maxResolution + tolerance && verticalDpi > maxResolution + tolerance)
                {
                    if (imageWidth > 0 && imageHeight > 0)
                    {
                        double newWidth = imageWidth;
                        double newHeight = imageHeight;
                        double horizontalFactor = (imageWidth / widthInches) / maxResolution;
                        double verticalFactor = (imageHeight / heightInches) / maxResolution;
                        // The smaller of the two factors is used, so the less dense axis lands
                        // exactly on the limit and the aspect ratio is kept. Example: a 1200×400
                        // image over 144×72 pt (2×1 in) with Scale 300 gives 600 and 400 dpi and
                        // factors 2 and 1.333. The image becomes 900×300, which is 450×300 dpi.
                        double factor = horizontalFactor < verticalFactor ? horizontalFactor : verticalFactor;
                        int newHorizontalDpi = Convert.ToInt32(horizontalDpi / factor);
                        int newVerticalDpi = Convert.ToInt32(verticalDpi / factor);
                        if (imageWidth / widthInches > (maxResolution + tolerance))
                        {
                            string horizontalMessage = "Horizontal image rezolution is downsampled from " + horizontalDpi.ToString() + " to " + newHorizontalDpi.ToString();
                            resources.Report.Warnings.Add(new Warning(horizontalMessage, "FO"));
                            newWidth = imageWidth / factor;
                        }
                        if (imageHeight / heightInches > (maxResolution + tolerance))
                        {
                            string verticalMessage = "Vertical image rezolution is downsampled from " + verticalDpi.ToString() + " to " + newVerticalDpi.ToString();
                            resources.Report.Warnings.Add(new Warning(verticalMessage, "FO"));
                            newHeight = imageHeight / factor;
                        }
                        // Each axis is divided only if it still exceeds the limit. With the shared
                        // factor both usually do, and truncating to int drops fractions of a
                        // pixel.
                        return new Bitmap(image, new Size((int)newWidth, (int)newHeight));
                    }

                }
            }
            // The image is copied even when nothing changes, so the caller's `using` block never
            // disposes the original.
            return new Bitmap(image);
        }


        /// <summary>
        /// Writes the decimal digits of value into numberBuffer from index 11 backwards, then
        /// writes the filled tail. Example: -305 puts '3','0','5' at indices 9–11 and '-' at 8,
        /// leaving i at 7, so 4 bytes are written from index 8. A zero still gives one digit,
        /// because the loop is a do/while.
        /// </summary>
        protected void WriteIntegerToken(int value, bool appendSpace)
        {
            int i = 11;
            bool neg = value < 0;
            if (neg)
                value = -value;
            do
            {
                numberBuffer[i] = (byte)(value % 10 + ZeroChar);
                --i;
                value /= 10;
            } while (value != 0);
            if (neg)
            {
                numberBuffer[i] = (byte)'-';
                --i;
            }
            // Writes from i + 1 to the end of the buffer, which is 12 - i - 1 bytes.
            contentBuffer.Write(numberBuffer, i + 1, 12 - i - 1);
            if (appendSpace)
                contentBuffer.WriteByte(SpaceChar);
        }


        protected void Write(int value)
        {
            WriteIntegerToken(value, true);
        }


        /// <summary>
        /// Writes a number with at most three fractional digits. The digits are truncated rather
        /// than rounded, trailing zeros are dropped, and a space follows. Example: 1.5 gives a
        /// fraction of 500, the zeros are dropped, and the output is "1.5 ". NaN throws.
        /// </summary>
        protected void WriteFixedDecimal(double value)
        {
            if (Double.IsNaN(value))
                throw new System.Exception("NaN");
            // Casting to int truncates toward zero. Because of that, -0.25 has an integer part of
            // 0, and its sign has to be written by hand on the next line.
            int iValue = (int)value;
            if (iValue == 0 && value < 0)
                contentBuffer.WriteByte((byte)'-');
            WriteIntegerToken(iValue, false);
            // The first three fractional digits as an integer, for example 0.25 gives 250. A
            // fraction below 0.001 gives 0, and no decimal point is written.
            iValue = (int)Math.Abs(((double)value - iValue) * 1000);
            if (iValue > 0)
            {
                byte hundreds = (byte)(iValue / 100 + ZeroChar);
                iValue %= 100;
                byte tens = (byte)(iValue / 10 + ZeroChar);
                iValue %= 10;
                byte units = (byte)(iValue + ZeroChar);
                // The nested tests drop trailing zeros: 250 is written as ".25" and 200 as ".2",
                // while 205 keeps all three digits.
                if (units == ZeroChar)
                {
                    if (tens == ZeroChar)
                    {
                        if (hundreds != ZeroChar)
                        {
                            contentBuffer.WriteByte(DotChar);			// .
                            contentBuffer.WriteByte(hundreds);
                        }
                    }
                    else
                    {
                        contentBuffer.WriteByte(DotChar);		// .
                        contentBuffer.WriteByte(hundreds);
                        contentBuffer.WriteByte(tens);
                    }
                }
                else
                {
                    contentBuffer.WriteByte(DotChar);			// .
                    contentBuffer.WriteByte(hundreds);
                    contentBuffer.WriteByte(tens);
                    contentBuffer.WriteByte(units);
                }
            }
            contentBuffer.WriteByte(SpaceChar);
        }


        /// <summary>
        /// Writes a number followed by a space, with up to Parent.Document.Precision fractional
        /// digits, which are truncated. A Precision of 4 switches to the three-digit
        /// WriteFixedDecimal path instead.
        /// </summary>
        protected void Write(double value)
        {
            if (Parent.Document.Precision == 4)
            {
                WriteFixedDecimal(value);
                return;
            }

            // The integer part is written first, together with the '-' that truncation loses for
            // values between -1 and 0. After that the value is made positive, so the digit loop
            // never sees a negative remainder.
            int iValue = (int)value;
            if (iValue == 0 && value < 0)
                contentBuffer.WriteByte((byte)'-');
            WriteIntegerToken(iValue, false);
            if (value < 0)
                value = -value;
            // Multiplying by ten moves the next fractional digit into the units place, and %10
            // reads it. Example with Precision 2 and 12.5: 125 gives '5', then 1250 gives '0'. The
            // zero is then trimmed, and the output is "12.5 ". Precision must not exceed the
            // 12-byte buffer.
            int i = 0;
            for (; i < Parent.Document.Precision; ++i)
            {
                value *= 10;
                numberBuffer[i] = (byte)((byte)(value % 10) + ZeroChar);
            }
            // Drops trailing zero digits. If none are left, neither the point nor any digits are
            // written.
            for (; i > 0 && numberBuffer[i - 1] == ZeroChar; ) --i;
            if (i > 0)
            {
                contentBuffer.WriteByte(DotChar);
                contentBuffer.Write(numberBuffer, 0, i);
            }
            contentBuffer.WriteByte(SpaceChar);
        }


        /// <summary>
        /// Writes each character as one byte, keeping only its low 8 bits, through numberBuffer in
        /// chunks of at most 12 bytes. Unlike the number writers, it adds no trailing space, so
        /// callers put spaces inside the strings themselves.
        /// </summary>
        protected void Write(string value)
        {
            int k = 0;
            int j = value.Length;
            while (k < j)
            {
                int l = Math.Min(12, j - k);
                for (int i = 0; i < l; ++i, ++k)
                    numberBuffer[i] = (byte)value[k];
                contentBuffer.Write(numberBuffer, 0, l);
            }
        }


        /// <summary>
        /// Dispatches each argument on its exact runtime type: string, int and double use their own
        /// writers. Any array is written element by element by calling this method again with a
        /// reused one-element array, so nested arrays work too. Any other type, such as float,
        /// throws.
        /// </summary>
        protected void Write(params object[] values)
        {
            foreach (object item in values)
                if (item.GetType() == typeof(string))
                    Write((string)item);
                else
                    if (item.GetType() == typeof(int))
                        Write((int)item);
                    else
                        if (item.GetType() == typeof(double))
                            Write((double)item);
                        else
                            if (item.GetType().IsSubclassOf(typeof(Array)))
                            {
                                object[] p = new object[1];
                                foreach (object element in (Array)item)
                                {
                                    p[0] = element;
                                    Write(p);
                                }
                            }
                            else
                                throw new Exception("Invalid argument for Write method");
        }


        /// <summary>
        /// Emits Q for every state still saved, so each q has a matching Q. It then rewinds the
        /// buffer and returns it. Call it only after drawing has finished.
        /// </summary>
        public Stream FinishStream()
        {
            while (StateStack.Count > 0)
                RestoreState();
            contentBuffer.Position = 0;
            return (Stream)contentBuffer;
        }


        /// <summary>
        /// Rewinds the buffer and hands it to resources.WriteForm with the parent bounds, under a
        /// newly reserved form name. The name it returns can be passed to WriteExecForm.
        /// </summary>
        public string GetStreamText()
        {
            contentBuffer.Position = 0;
            string formName = resources.NextFormName();
            resources.WriteForm(contentBuffer, Parent.Bounds);
            return formName;
        }

        public void WriteExecForm(string formName)
        {
            Write(formName, " execform\n");
        }
        /// <summary>
        /// The text block is closed before q, so any cm that undoes a text matrix is written
        /// outside the saved state it belongs to. RestoreState closes it before Q for the same
        /// reason.
        /// </summary>
        public override ContentWriter SaveState()
        {
            EndTextBlock();
            Write("q\n");
            return base.SaveState();
        }
        public override ContentWriter RestoreState()
        {
            EndTextBlock();
            Write("Q\n");
            return base.RestoreState();
        }
        /// <summary>
        /// Applies every attribute of a style by calling the setters, each of which writes only
        /// what has changed. It then concatenates the matrix that takes the current transform to
        /// style.Transform. That matrix is kept in savedMatrix, and the flag is cleared so no text
        /// block undoes it.
        /// </summary>
        public override ContentWriter ApplyState(PenStyle style)
        {
            this.SetFont(style.Text.Font, style.Text.FontSize);
            this.SetCharacterSpacing(style.Text.CharSpacing);
            this.SetWordSpacing(style.Text.WordSpacing);
            this.SetTextRenderMode(style.Text.RenderMode);
            this.SetTextRise(style.Text.Rise);
            this.SetHorizontalScale(style.Text.HorizontalScale);
            this.SetFillColor(style.Stroke);
            this.SetStrokeColor(style.Fill);
            this.SetLineWidth(style.Width);
            this.SetDashPattern(style.DashArray);
            this.SetLineJoin(style.LineJoin);
            this.SetLineCap(style.LineCap);
            this.SetMiterLimit(style.MiterLimit);
            this.SetImage(style.Image);

            savedMatrix = State.Transform.Invert().Multiply(style.Transform);
            ConcatMatrix(savedMatrix);
            textMatrixChanged = false;
            return this;
        }
        /// <summary>
        /// The pattern shared by all setters: write when the value differs from State, or when the
        /// setting was never written and the parent is not a PageBase. Content such as forms and
        /// patterns therefore always sets its first values explicitly. Example: width 1 on a page
        /// that is already at 1 writes nothing.
        /// </summary>
        public override ContentWriter SetLineWidth(double width)
        {
            if (State.Width != width
                || (!State.WidthSet && !(Parent is PageBase))
                )
            {
                State.Width = width;
                Write(width, "w\n");
            }
            return this;
        }
        /// <summary>
        /// A null dash array becomes {0, 0, 0}. The last element is written after the bracketed
        /// array as the phase, so [3, 2, 0] gives "[3 2 ] 0 d".
        /// </summary>
        public override ContentWriter SetDashPattern(double[] dashArray)
        {
            if (dashArray == null)
                dashArray = new double[] { 0, 0, 0 };
            // Compares element by element, because the arrays are different objects even when
            // their values are the same.
            bool same = dashArray.Length == State.DashArray.Length;
            if (same)
                for (int i = 0; i < dashArray.Length; ++i)
                    if (dashArray[i] != State.DashArray[i])
                        same = false;
            if (!same
                || (!State.DashArraySet && !(Parent is PageBase))
                )
            {
                // Checks every entry except the phase. An empty array, or one whose dash lengths
                // are all at most 0, returns before anything is written or stored in State.
                bool allZero = true;
                for (int i = 0; i < dashArray.Length - 1; ++i)
                    if (dashArray[i] > 0) allZero = false;
                if (allZero) return this;
                // Stores a clone, so later changes to the caller's array do not change State.
                State.DashArray = (double[])dashArray.Clone();
                Write("[");
                for (int k = 0; k < dashArray.Length - 1; ++k)
                    Write(dashArray[k]);
                Write("] ");
                Write(dashArray[dashArray.Length - 1], "d\n");
            }
            return this;
        }
        public override ContentWriter SetMiterLimit(double miterLimit)
        {
            if (miterLimit != State.MiterLimit
                || (!State.MiterLimitSet && !(Parent is PageBase))
                )
            {
                State.MiterLimit = miterLimit;
                Write(miterLimit, "M\n");
            }
            return this;
        }
        /// <summary>
        /// Maps Round to 1, Bevel to 2 and every other value to 0, writing the code with the "J"
        /// token. Any value other than Round or Bevel is stored in State as Miter.
        /// </summary>
        public override ContentWriter SetLineJoin(LineJoin lineJoin)
        {
            if (lineJoin != State.LineJoin
                || (!State.LineJoinSet && !(Parent is PageBase))
                )
            {
                switch (lineJoin)
                {
                    case LineJoin.Round:
                        Write(1, "J\n");
                        State.LineJoin = LineJoin.Round;
                        break;
                    case LineJoin.Bevel:
                        Write(2, "J\n");
                        State.LineJoin = LineJoin.Bevel;
                        break;
                    default:
                        Write(0, "J\n");
                        State.LineJoin = LineJoin.Miter;
                        break;
                }
            }
            return this;
        }
        /// <summary>
        /// Folds the Anchor variants into their base value, using codes 1 for Round and 2 for
        /// Square, and 0 otherwise with NoAnchor stored. Because the folded value is what gets
        /// stored, passing RoundAnchor again still differs from State and writes once more.
        /// </summary>
        public override ContentWriter SetLineCap(LineCap lineCap)
        {
            if (State.LineCap != lineCap
                || (!State.LineCapSet && !(Parent is PageBase))
                )
            {
                switch (lineCap)
                {
                    case LineCap.Round:
                    case LineCap.RoundAnchor:
                        State.LineCap = LineCap.Round;
                        Write(1, "j\n");
                        break;
                    case LineCap.Square:
                    case LineCap.SquareAnchor:
                        State.LineCap = LineCap.Square;
                        Write(2, "j\n");
                        break;
                    default:
                        State.LineCap = LineCap.NoAnchor;
                        Write(0, "j\n");
                        break;
                }
            }
            return this;
        }
        public override ContentWriter SetStrokeColor(Dalronia.Drawing.Colors.IColor color)
        {
            // State.Fill holds the stroke colour and State.Stroke holds the fill colour; the
            // setters, PaintPath and ApplyState all use this crossed naming consistently, so
            // changing one side alone swaps stroke and fill.
            State.Fill = color;
            return this;
        }
        /// <summary>
        /// Writes the colour held in State.Fill, which is the stroke colour, using the same
        /// operators as SetFillColor. The stream has one current colour, so after this call the
        /// fill colour has to be set again, which PaintPath does.
        /// </summary>
        public ContentWriter ApplyStrokeColor()
        {
            IColor color = State.Fill;
            switch (color.ColorSpace.Name)
            {
                case "DeviceGray":
                    Write(color.Components[0], "g\n");
                    break;
                case "DeviceCMYK":
                    Write(color.Components, "k\n");
                    break;
                // A pattern is written as a resource only on first use and found by name after
                // that. It is built under gsave with the default matrix and the pattern's own
                // transform. grestore undoes that matrix change, while the pattern dictionary
                // stays on the operand stack for setcolor.
                case "PatternCS":
                    {
                        string patternName;
                        PatternColor.PatternColorSpace patternSpace = color.ColorSpace as PatternColor.PatternColorSpace;
                        if ((patternName = resources.GetPatternName(patternSpace)) == null)
                            patternName = resources.WritePattern(patternSpace);

                        Write("/Pattern setcolorspace\n");
                        Write("gsave\n");
                        Write("Ptrn_", patternName, " matrix _defaultmatrix setmatrix [", patternSpace.Transform.Elements, "] concat makepattern\n");

                        Write("grestore\n");
                        Write("setcolor\n");
                    }
                    break;
                case "GradientCS":
                    {
                        string shadingName;
                        // GetGradientName takes the colour by ref and may replace it, so the
                        // geometry and the WriteGradient argument are both taken from the possibly
                        // updated colour. Shadings are placed against Parent.Bounds.
                        if ((shadingName = resources.GetGradientName(ref color, Parent.Bounds)) == null)
                            shadingName = resources.WriteGradient(color as GradientFill, Parent.Bounds);
                        GradientFill.GradientGeometry geometry = color.ColorSpace as GradientFill.GradientGeometry;

                        Write("/Pattern setcolorspace\n");
                        Write("gsave\n");
                        Write("Shd_", shadingName, " matrix _defaultmatrix setmatrix [", geometry.Transform.Elements, "] concat makepattern\n");

                        Write("grestore\n");
                        Write("setcolor\n");
                    }
                    break;
                default:
                    Write(color.ToRgb().Components, "rg\n");
                    break;
            }
            return this;
        }
        /// <summary>
        /// Writes the colour immediately, with no comparison against State, and records it in
        /// State.Stroke, which is the fill slot under the crossed naming. Grey uses g, CMYK uses k,
        /// patterns and gradients are built as in ApplyStrokeColor, and anything else is converted
        /// to RGB for rg.
        /// </summary>
        public override ContentWriter SetFillColor(IColor color)
        {
            switch (color.ColorSpace.Name)
            {
                case "DeviceGray":
                    Write(color.Components[0], "g\n");
                    break;
                case "DeviceCMYK":
                    Write(color.Components, "k\n");
                    break;
                case "PatternCS":
                    {
                        string patternName;
                        PatternColor.PatternColorSpace patternSpace = color.ColorSpace as PatternColor.PatternColorSpace;
                        if ((patternName = resources.GetPatternName(patternSpace)) == null)
                            patternName = resources.WritePattern(patternSpace);

                        Write("/Pattern setcolorspace\n");
                        Write("gsave\n");
                        Write("Ptrn_", patternName, " matrix _defaultmatrix setmatrix [", patternSpace.Transform.Elements, "] concat makepattern\n");

                        Write("grestore\n");
                        Write("setcolor\n");
                    }
                    break;
                case "GradientCS":
                    {
                        string shadingName;
                        if ((shadingName = resources.GetGradientName(ref color, Parent.Bounds)) == null)
                            shadingName = resources.WriteGradient(color as GradientFill, Parent.Bounds);
                        GradientFill.GradientGeometry geometry = color.ColorSpace as GradientFill.GradientGeometry;

                        Write("/Pattern setcolorspace\n");
                        Write("gsave\n");
                        Write("Shd_", shadingName, " matrix _defaultmatrix setmatrix [", geometry.Transform.Elements, "] concat makepattern\n");

                        Write("grestore\n");
                        Write("setcolor\n");
                    }
                    break;
                default:
                    Write(color.ToRgb().Components, "rg\n");
                    break;
            }
            State.Stroke = color;
            return this;
        }
        /// <summary>
        /// An identity matrix writes nothing. Otherwise the text block is closed, State.Transform
        /// is updated in place, and the matrix is written as "[a b c d e f ] cm".
        /// </summary>
        public override ContentWriter ConcatMatrix(AffineMatrix matrix)
        {
            if (!matrix.IsIdentity)
            {
                EndTextBlock();
                Write("[");
                State.Transform.Multiply(matrix);
                Write(matrix.Elements, "] cm\n");
            }
            return this;
        }
        /// <summary>
        /// Only records the placement. The text block is closed when the placement changes, even
        /// though nothing else is written here.
        /// </summary>
        public override ContentWriter SetImage(ImagePlacement placement)
        {
            if (State.Image != placement)
            {
                EndTextBlock();
                State.Image = placement;
            }
            return this;
        }
        public override ContentWriter MoveTo(double x, double y)
        {
            EndTextBlock();
            Write(x, y, "m\n");
            return this;
        }
        public override ContentWriter LineTo(double x, double y)
        {
            EndTextBlock();
            Write(x, y, "l\n");
            return this;
        }
        /// <summary>
        /// Traces the rectangle as (x,y), (x,y+h), (x+w,y+h), (x+w,y) and closes it with h. For
        /// example, 0,0,10,5 gives "0 0 m", "0 5 l", "10 5 l", "10 0 l", "h".
        /// </summary>
        public override ContentWriter AddRectangle(double x, double y, double width, double height)
        {
            EndTextBlock();
            MoveTo(x, y);
            LineTo(x, y + height);
            LineTo(x + width, y + height);
            LineTo(x + width, y);
            Write("h\n");
            return this;
        }
        public override ContentWriter CurveTo(double x1, double y1, double x2, double y2, double x3, double y3)
        {
            EndTextBlock();
            Write(x1, y1, x2, y2, x3, y3, "c\n");
            return this;
        }
        public override ContentWriter ClosePath()
        {
            EndTextBlock();
            Write("h\n");
            return this;
        }
        /// <summary>
        /// The flags choose the painting: Left strokes, Right fills with f, Center fills with f*,
        /// Hidden closes with h first, Bordered clips with W and Shaded clips with W*. A colour
        /// whose alpha is 0 is not painted. Every branch ends with n to discard the path.
        /// </summary>
        public override ContentWriter PaintPath(PageFlags flags)
        {
            EndTextBlock();
            switch (flags)
            {
                case PageFlags.None: Write("h\n"); break;
                // Stroking switches the single current colour to the stroke colour.
                // SetFillColor(State.Stroke) then puts the fill colour back for later fills.
                case PageFlags.Left: ApplyStrokeColor(); if (State.Fill.Alpha != 0) Write("S\n"); SetFillColor(State.Stroke); break;
                case PageFlags.Left | PageFlags.Hidden: ApplyStrokeColor(); if (State.Fill.Alpha != 0) Write("h\nS\n"); else Write("h\n"); SetFillColor(State.Stroke); break;
                case PageFlags.Right: if (State.Stroke.Alpha != 0) Write("f\n"); break;
                case PageFlags.Center: if (State.Stroke.Alpha != 0) Write("f*\n"); break;
                // The fill runs inside q…Q so the following S can still use the path. The stroke
                // colour is applied only after the fill has been written.
                case PageFlags.Left | PageFlags.Right: if (State.Stroke.Alpha != 0) Write("q\nf\nQ\n"); ApplyStrokeColor(); if (State.Fill.Alpha != 0) Write("S\n"); SetFillColor(State.Stroke); break;
                case PageFlags.Left | PageFlags.Center: if (State.Stroke.Alpha != 0) Write("q\nf*\nQ\n"); ApplyStrokeColor(); if (State.Fill.Alpha != 0) Write("S\n"); SetFillColor(State.Stroke); break;
                case PageFlags.Left | PageFlags.Right | PageFlags.Hidden: if (State.Stroke.Alpha != 0) Write("h\nq\nf\nQ\n"); else Write("h\n"); ApplyStrokeColor(); if (State.Fill.Alpha != 0) Write("S\n"); SetFillColor(State.Stroke); break;
                case PageFlags.Left | PageFlags.Center | PageFlags.Hidden: if (State.Stroke.Alpha != 0) Write("h\nq\nf*\nQ\n"); else Write("h\n"); ApplyStrokeColor(); if (State.Fill.Alpha != 0) Write("S\n"); SetFillColor(State.Stroke); break;
                // Handles the clip flags and any leftover combination. For example, Right|Bordered
                // writes W, then f if the fill is visible, then the final n. Paint combinations
                // the inner switch does not know only discard the path.
                default:
                    if ((flags & PageFlags.Hidden) != 0)
                        Write("h\n");
                    if ((flags & PageFlags.Bordered) != 0)
                        Write("W\n");
                    if ((flags & PageFlags.Shaded) != 0)
                        Write("W*\n");
                    // The clip and close bits are masked out of the flags so the remaining paint
                    // bits can be matched as in the outer switch.
                    switch (flags & ~(PageFlags.Bordered | PageFlags.Shaded | PageFlags.Hidden))
                    {
                        case PageFlags.None: Write("h\n"); break;
                        case PageFlags.Left: ApplyStrokeColor(); if (State.Fill.Alpha != 0) Write("S\n"); SetFillColor(State.Stroke); break;
                        case PageFlags.Right: if (State.Stroke.Alpha != 0) Write("f\n"); break;
                        case PageFlags.Center: if (State.Stroke.Alpha != 0) Write("f*\n"); break;
                        case PageFlags.Left | PageFlags.Right: if (State.Stroke.Alpha != 0) Write("q\nf\nQ\n"); ApplyStrokeColor(); if (State.Fill.Alpha != 0) Write("S\n"); SetFillColor(State.Stroke); break;
                        case PageFlags.Left | PageFlags.Center: if (State.Stroke.Alpha != 0) Write("q\nf*\nQ\n"); ApplyStrokeColor(); if (State.Fill.Alpha != 0) Write("S\n"); SetFillColor(State.Stroke); break;
                        default: Write("n\n"); break;
                    }
                    break;
            }
            Write("n\n");
            return this;
        }
        /// <summary>
        /// A null font is ignored. Bold fonts are selected directly by FamilyName. Other fonts are
        /// looked up in resources and registered on first use, and either way "/Name ff size scf
        /// sef" is written.
        /// </summary>
        public override ContentWriter SetFont(IFont font, double fontSize)
        {
            if (font != null)
            {
                if (
                    State.Text.Font != font
                    || State.Text.FontSize != fontSize
                    || (!State.Text.FontSet && !(Parent is PageBase))
                    )
                {
                    BeginTextBlock();
                    State.Text.Font = font;
                    State.Text.FontSize = fontSize;
                    if (font.IsBold)
                        Write("/", font.FamilyName, " ff ", fontSize, " scf sef\n");
                    else
                    {
                        string fontName;
                        if ((fontName = resources.FindFontName(font)) == null)
                            fontName = resources.AddFont(font);
                        Write("/", fontName, " ff ", fontSize, " scf sef\n");
                    }
                }
            }
            return this;
        }
        /// <summary>
        /// Keeps a copy of the current transform in savedMatrix, then installs a clone of matrix as
        /// State.Transform and writes it with cm. Setting textMatrixChanged makes EndTextBlock
        /// concatenate the undo matrix when the block closes.
        /// </summary>
        public override ContentWriter SetTextMatrix(AffineMatrix matrix)
        {
            BeginTextBlock();
            textMatrixChanged = true;
            savedMatrix = new AffineMatrix(State.Transform.Elements);
            State.Transform = matrix.Clone();
            Write(matrix.Elements, "cm\n");
            return this;
        }
        /// <summary>
        /// Writes "x y m". It then translates the text matrix by the difference between the target
        /// and its current offset, so an offset of (10,0) moved to (25,5) is translated by (15,5).
        /// </summary>
        public override ContentWriter MoveTextPosition(double x, double y)
        {
            BeginTextBlock();
            Write(x, y, "m\n");
            State.Text.Matrix.Multiply(new AffineMatrix(1, 0, 0, 1, x - State.Text.Matrix.OffsetX, y - State.Text.Matrix.OffsetY));
            return this;
        }
        /// <summary>
        /// Reduces the flags with the Mixed mask and maps them to a code from 0 to 7. For example,
        /// Left gives 1, Left|Right gives 2 and Bordered gives 7. Nothing is written here; ShowText
        /// reads the code.
        /// </summary>
        public override ContentWriter SetTextRenderMode(PageFlags renderMode)
        {
            BeginTextBlock();
            if (State.Text.RenderMode != renderMode
                || (!State.Text.RenderModeSet && !(Parent is PageBase))
                )
            {
                State.Text.RenderMode = renderMode;
                switch (renderMode & PageFlags.Mixed)
                {
                    case PageFlags.Left: textRenderMode = 1; break;
                    case PageFlags.Left | PageFlags.Right: textRenderMode = 2; break;
                    case PageFlags.None: textRenderMode = 3; break;
                    case PageFlags.Right | PageFlags.Bordered: textRenderMode = 4; break;
                    case PageFlags.Left | PageFlags.Bordered: textRenderMode = 5; break;
                    case PageFlags.Mixed: textRenderMode = 6; break;
                    case PageFlags.Bordered: textRenderMode = 7; break;
                    default: textRenderMode = 0; break;
                }
            }
            return this;
        }
        /// <summary>
        /// Writes the ratio between the new and old scale, because scale multiplies the existing
        /// one. Going from 1 to 1.2 writes "1.2 1 scale". A change under 1%, such as 1 to 1.005,
        /// writes nothing but is still stored.
        /// </summary>
        public override ContentWriter SetHorizontalScale(double scale)
        {
            BeginTextBlock();
            if (State.Text.HorizontalScale != scale
                || (!State.Text.HorizontalScaleSet && !(Parent is PageBase))
                )
            {
                if (Math.Abs((scale / State.Text.HorizontalScale) - 1) >= 0.01)
                    Write((scale / State.Text.HorizontalScale), " 1 ", "scale\n");
                State.Text.HorizontalScale = scale;
            }
            return this;
        }
        /// <summary>
        /// Word and character spacing are only stored. ShowText writes them on each call that has a
        /// non-zero value.
        /// </summary>
        public override ContentWriter SetWordSpacing(double spacing)
        {
            BeginTextBlock();
            if (State.Text.WordSpacing != spacing
                || (!State.Text.WordSpacingSet && !(Parent is PageBase))
                )
                State.Text.WordSpacing = spacing;
            return this;
        }
        public override ContentWriter SetCharacterSpacing(double spacing)
        {
            BeginTextBlock();
            if (State.Text.CharSpacing != spacing
                || (!State.Text.CharSpacingSet && !(Parent is PageBase))
                )
                State.Text.CharSpacing = spacing;
            return this;
        }
        /// <summary>
        /// Rise is written as a relative move by the difference: going from 2 to 5 writes "0 3
        /// rmoveto".
        /// </summary>
        public override ContentWriter SetTextRise(double rise)
        {
            if (State.Text.Rise != rise
                || (!State.Text.RiseSet && !(Parent is PageBase))
                )
            {
                Write(0, rise - State.Text.Rise, "rmoveto");
                State.Text.Rise = rise;
            }
            return this;
        }
        /// <summary>
        /// Builds two parallel lists, one entry per character: the code, and the glyph width if the
        /// font has that glyph, otherwise 0. It then hands both lists to the list overload.
        /// </summary>
        public override ContentWriter ShowText(string text)
        {
            ArrayList glyphs = new ArrayList();
            ArrayList charCodes = new ArrayList();
            for (int i = 0; i < text.Length; ++i)
            {
                int code = text[i];
                // A lead surrogate (0xD800–0xDBFF) consumes the next char as well, producing one
                // code from the pair.
                if (code >= 0xd800 && code < 0xdc00)
                    code = (code << 10) + text[++i] + SurrogateOffset;
                charCodes.Add(code);
                if (State.Text.Font != null && State.Text.Font.HasGlyph(code, true))
                    glyphs.Add(State.Text.Font.GetGlyphWidth((int)State.Text.Font.Glyphs[code]));
                else
                    glyphs.Add(0);
            }
            return this.ShowText(glyphs, charCodes);
        }
        /// <summary>
        /// Does nothing without a current font. With non-zero word or character spacing, the
        /// encoded glyphs go through aTj and the render mode is not used. Otherwise mode 0 uses Tj,
        /// and any other mode turns the text into a charpath and paints it through PaintPath.
        /// </summary>
        public override ContentWriter ShowText(System.Collections.ArrayList glyphs, System.Collections.ArrayList charCodes)
        {
            if (State.Text.Font != null)
            {
                BeginTextBlock();
                if (State.Text.WordSpacing != 0 || State.Text.CharSpacing != 0)
                {
                    // The word-spacing value written is WordSpacing minus CharSpacing. For
                    // example, 2 and 0.5 write 1.5 before the space code and 0.5 after it.
                    Write(State.Text.WordSpacing - State.Text.CharSpacing, 0, "8#040 ", State.Text.CharSpacing, 0, " ");
                    Dalronia.Drawing.Document.PDF.PdfTextWriter.WriteCharCodes(State.Text.Font.IsBold, glyphs, contentBuffer);
                    Write(" aTj\n");
                }
                else
                {
                    Dalronia.Drawing.Document.PDF.PdfTextWriter.WriteCharCodes(State.Text.Font.IsBold, glyphs, contentBuffer);
                    if (textRenderMode == 0)
                        Write(" Tj\n");
                    else
                    {
                        // Adds the glyph outlines to the current path instead of showing them.
                        // PaintPath then strokes, fills or clips them according to the bits of
                        // textRenderMode.
                        Write(" false charpath\n");
                        switch ((PageFlags)(textRenderMode & 11))
                        {
                            case PageFlags.Left:
                                PaintPath(PageFlags.Left);
                                break;
                            case PageFlags.Right:
                                PaintPath(PageFlags.Left | PageFlags.Right);
                                break;
                            case PageFlags.Center:
                                PaintPath(PageFlags.Right | PageFlags.Bordered);
                                break;
                            case PageFlags.Left | PageFlags.Center:
                                PaintPath(PageFlags.Left | PageFlags.Bordered);
                                break;
                            case PageFlags.Horizontal:
                                PaintPath(PageFlags.Mixed);
                                break;
                            case PageFlags.All:
                                PaintPath(PageFlags.Bordered);
                                break;
                        }
                    }
                }
            }
            return this;
        }
        /// <summary>
        /// Closes any text block and writes the centre and radius followed by the arc operands.
        /// </summary>
        public override ContentWriter AddCircle(double x, double y, double radius)
        {
            EndTextBlock();
            Write(x, y, radius, " 0 370 a\n");
            return this;
        }
        /// <summary>
        /// Draws the image into bounds as 8-bit RGB. Inside a saved state, the unit square is
        /// scaled to bounds. JPEG sources are encoded again as JPEG for DCTDecode; all other
        /// sources are reduced to raw RGB bytes, then Flate-compressed and ASCII85-encoded. The
        /// data goes inline between %%BeginData and %%EndData, or into a named resource for pattern
        /// content.
        /// </summary>
        public override ContentWriter DrawImage(Image image, Rectangle2 bounds)
        {
            // The encoding is chosen from the format of the original image, not from the resampled
            // bitmap.
            imageFormat = image.RawFormat;

            using (Bitmap bitmap = ResampleImage(image, bounds))
            {
                // Maps the unit square to bounds: x scaled by Width, y by Height, and the origin
                // moved to (Left, Bottom). Only bounds of exactly 1×1 at the origin give the
                // identity, and in that case no save or restore is needed.
                AffineMatrix matrix = new AffineMatrix(bounds.Width, 0, 0, bounds.Height, bounds.Left, bounds.Bottom);

                if (!matrix.IsIdentity)
                {
                    SaveState();
                    ConcatMatrix(matrix);
                }
                Write("/DeviceRGB setcolorspace\n");
                Write("<<\n");
                Write("/ImageType 1\n");
                Write("/Width ", bitmap.Width, "\n/Height ", bitmap.Height, "\n/BitsPerComponent ", 8, "\n");
                Write("/Decode [0 1 0 1 0 1]\n");
                // Maps pixel rows from top to bottom. A 100×50 bitmap gives [100 0 0 -50 0 50], so
                // row 0 lands at the top of the unit square.
                Write("/ImageMatrix [", bitmap.Width, " 0 0 ", -bitmap.Height, " 0 ", bitmap.Height, "]\n");
                string dataSource = "currentfile ";
                // An image resource is read by name after rewinding it with setfileposition 0, so
                // it can be read each time the pattern runs. Inline data is read from currentfile.
                if (writeImagesAsResources)
                {
                    dataSource = resources.NextImageName();
                    dataSource += " dup 0 setfileposition ";
                }
                if (imageFormat.Equals(ImageFormat.Jpeg))
                    Write("/DataSource ", dataSource, "/DCTDecode filter\n");
                else
                    Write("/DataSource ", dataSource, "/ASCII85Decode filter /FlateDecode filter\n");
                Write(">>\n");
                if (!writeImagesAsResources)
                    Write("%%BeginData\n");
                Write("image\n");
                byte[] imageData = null;
                MemoryStream dataStream = new MemoryStream();
                if (imageFormat.Equals(ImageFormat.Jpeg))
                {
                    bitmap.Save(dataStream, ImageFormat.Jpeg);
                }
                else
                {
                    // Locks a copy of the bitmap and converts it pixel by pixel with ReadPixelRgb.
                    // Each row starts at bit offset row * 3 * Width * 8 of imageData, and bytes
                    // are written in R, G, B order.
                    using (Bitmap source = new Bitmap(bitmap))
                    {
                        BitPacker packer = null;
                        int bitsPerComponent = 0;
                        int rowBytes = 0;
                        Rectangle rect = new Rectangle(0, 0, source.Width, source.Height);
                        BitmapData bits = source.LockBits(rect, ImageLockMode.ReadOnly, source.PixelFormat);
                        imageData = new byte[3 * source.Width * source.Height];
                        bitsPerComponent = 8;
                        rowBytes = 3 * source.Width;
                        for (int row = 0; row < source.Height; ++row)
                        {
                            int index = 0;
                            packer = new BitPacker(imageData, row * rowBytes * 8, bitsPerComponent, false);
                            for (int column = 0; column < source.Width; ++column)
                            {
                                int rgb = ReadPixelRgb(
                                    bits, source.PixelFormat, column, row);
                                packer[index++] = (byte)(rgb & 0xff);
                                packer[index++] = (byte)((rgb >> 8) & 0xff);
                                packer[index++] = (byte)((rgb >> 16) & 0xff);
                            }
                        }
                        source.UnlockBits(bits);
                    }
                }
                MemoryStream resourceStream = new MemoryStream();
                MemoryStream flateBuffer = new MemoryStream(bitmap.Width * bitmap.Height * 3);
                FlateEncodeStream flate = new FlateEncodeStream(flateBuffer, null);
                Ascii85Encoder ascii85;
                if (writeImagesAsResources)
                    ascii85 = new Ascii85Encoder(resourceStream);
                else
                    ascii85 = new Ascii85Encoder(contentBuffer);

                // JPEG bytes are copied to the target without ASCII85 encoding. The content buffer
                // is then moved to its end so that later writes append after the data.
                if (imageFormat.Equals(ImageFormat.Jpeg))
                {
                    if (writeImagesAsResources)
                        dataStream.WriteTo(resourceStream);
                    else
                        dataStream.WriteTo(contentBuffer);
                    contentBuffer.Seek(0, SeekOrigin.End);
                }
                else
                {
                    // Compresses all the RGB bytes into flateBuffer, then ASCII85-encodes the
                    // compressed bytes into the target. Both encoders are flushed so their output
                    // is complete before the closing marker.
                    flate.Write(imageData, 0, imageData.Length);
                    flate.Flush();
                    flateBuffer.Position = 0;
                    ascii85.Write(flateBuffer.ToArray(), 0, flateBuffer.ToArray().Length);
                    ascii85.Flush();
                }

                // Inline data is closed with %%EndData. For pattern content, the collected stream
                // is instead handed to resources under the name reserved above.
                if (!writeImagesAsResources)
                    Write("\n%%EndData\n");
                else
                    resources.WriteImage(resourceStream);
                // Matches the SaveState above, which only happened for a non-identity matrix.
                if (!matrix.IsIdentity)
                    RestoreState();
            }
            return this;
        }

    }

}
