/*
 * Turns drawing calls into PDF content-stream operators written into an in-memory stream, and
 * registers each font, color space, pattern, soft mask, optional-content group and image it
 * references with a shared resource manager. Setters compare each value with the tracked state and
 * write an operator only when it differs. Text operators open a BT block on demand, while path,
 * state and image operators close it first. An optional-content flag can silence output entirely.
 * Images are encoded once per image and resolution as palette indexes, raw samples or JPEG, with
 * 1-bit or 8-bit masks chosen from their alpha values. The finished stream is taken back through
 * GetContentStream or ToFormXObject, and both first close text and unwind every saved state.
 */
namespace Dalronia.Drawing.Document.PDF
{
using Rectangle2 = Dalronia.Core.Rectangle2;
	using System;
	using System.Globalization;
	using System.IO;

	using Dalronia.Core;
	using Dalronia.Drawing;
	using PenStyle = Dalronia.Drawing.Document.PenStyle;
	using Dalronia.Drawing.Colors;
	using Dalronia.Drawing.Document.Content;
	using Dalronia.Drawing.Fonts;
	using Dalronia.Drawing.Images;
	using Dalronia.Pdf;

	/// <summary>
	/// Every public drawing call returns this so calls can be chained, and every call that writes
	/// anything first returns early while hidden is set.
	/// </summary>
	internal class PdfContentWriter : ContentWriter
	{
		protected const byte SpaceByte = 32;
		protected const byte DotByte = (byte)'.';
		protected const byte ZeroByte = (byte)'0';

		/// <summary>
		/// Receives every resource name used by the written operators, and its ProcSets flags
		/// record whether graphics or text operators were emitted.
		/// </summary>
		protected PdfResourceManager Context;
		/// <summary>
		/// The content stream itself; it is only rewound, never truncated, so callers read it from
		/// position zero after GetContentStream or ToFormXObject.
		/// </summary>
		protected internal Stream Output;
		/// <summary>
		/// When true, every drawing and state call becomes a no-op; it is set by non-printing
		/// optional content when the conformance handler does not allow real optional content.
		/// </summary>
		bool hidden;
		/// <summary>
		/// Shared twelve-byte scratch space for integer digits (at most ten digits plus a sign),
		/// fraction digits and twelve-character slices of strings.
		/// </summary>
		protected byte[] buffer;
		/// <summary>
		/// True between a written "BT" and its matching "ET"; BeginText and EndText keep it in step
		/// with the stream.
		/// </summary>
		protected bool inText;

		public PdfContentWriter(Page2 page, OutlineLevel level, PdfResourceManager resources) :
			base(page, level)
		{
			Context = resources;
			Output = new MemoryStream();
			buffer = new byte[12];
		}

		/// <summary>
		/// Chunk size handed to every ImageStreamWriter this class creates.
		/// </summary>
		const int ChunkSize = 1024 * 2;
		/// <summary>
		/// Maps a GDI+ pixel format to the routine that extracts one alpha byte per pixel;
		/// DrawImage reads from it for alpha-capable bitmaps without a palette.
		/// </summary>
		private static System.Collections.Hashtable alphaReaders = new System.Collections.Hashtable();
		/// <summary>
		/// Premultiplied and straight formats share a reader because the alpha channel sits at the
		/// same offset in both.
		/// </summary>
		static PdfContentWriter()
		{
			alphaReaders[System.Drawing.Imaging.PixelFormat.Format16bppArgb1555] = new PixelReader(ReadAlpha1555);
			alphaReaders[System.Drawing.Imaging.PixelFormat.Format32bppArgb] = new PixelReader(ReadAlpha32);
			alphaReaders[System.Drawing.Imaging.PixelFormat.Format32bppPArgb] = new PixelReader(ReadAlpha32);
			alphaReaders[System.Drawing.Imaging.PixelFormat.Format64bppArgb] = new PixelReader(ReadAlpha64);
			alphaReaders[System.Drawing.Imaging.PixelFormat.Format64bppPArgb] = new PixelReader(ReadAlpha64);
		}
		/// <summary>
		/// Reads the alpha of the pixel at offset bytes from the start of the locked data and
		/// advances offset past that pixel.
		/// </summary>
		delegate void PixelReader(System.Drawing.Imaging.BitmapData data, ref int offset, out byte alpha);

		private static void ReadAlpha1555(System.Drawing.Imaging.BitmapData data, ref int offset, out byte alpha)
		{
			// In a 1555 pixel the alpha bit is the top bit of the little-endian 16-bit word, which
			// is the second byte, so alpha becomes 0 or 255.
			alpha = (byte)((System.Runtime.InteropServices.Marshal.ReadByte(data.Scan0, offset + 1) & 128) == 0 ? 0 : 255);
			offset += 2;
		}

		private static void ReadAlpha32(System.Drawing.Imaging.BitmapData data, ref int offset, out byte alpha)
		{
			// 32-bit ARGB pixels are stored as B, G, R, A bytes, so alpha is the fourth byte.
			alpha = System.Runtime.InteropServices.Marshal.ReadByte(data.Scan0, offset + 3);
			offset += 4;
		}

		private static void ReadAlpha64(System.Drawing.Imaging.BitmapData data, ref int offset, out byte alpha)
		{
			// The alpha word is the last of the four; GDI+ keeps 64bpp channels in 0..8192.
			int value = System.Runtime.InteropServices.Marshal.ReadInt16(data.Scan0, offset + 6) & 0xFFFF;
			// Scales to 0..255 with integer division and clamps anything at or above 8192; for
			// example 4096 gives 4096 * 255 / 8192 = 127.
			alpha = (byte)(value >= 8192 ? 255 : value * 255 / 8192);
			offset += 8;
		}

		/// <summary>
		/// Fill is skipped when hidden or when the color tracked in State.Stroke, which
		/// SetFillColor stores, is nearly transparent.
		/// </summary>
		private bool FillSkipped { get { return hidden || State.Stroke != null && State.Stroke.Alpha < 0.01; } }
		/// <summary>
		/// Stroke is skipped likewise, using State.Fill, which SetStrokeColor stores.
		/// </summary>
		private bool StrokeSkipped { get { return hidden || State.Fill != null && State.Fill.Alpha < 0.01; } }

		/// <summary>
		/// Closes an open text object; called before anything that may not appear between BT and
		/// ET, such as q/Q, path construction and image drawing.
		/// </summary>
		protected void EndText()
		{
			if (inText)
			{
				Write("ET\n");
				inText = false;
			}
		}

		/// <summary>
		/// Opening BT resets the PDF text matrix to identity, so the tracked text matrix is reset
		/// too; MoveTextPosition computes its offsets from it.
		/// </summary>
		protected void BeginText()
		{
			if (!inText)
			{
				Write("BT\n");
				State.Text.Matrix = new AffineMatrix();
				inText = true;
			}
		}

		/// <summary>
		/// Writes the decimal digits right to left into the end of buffer, then writes the filled
		/// tail in one call; for -305 the buffer ends "-305" and four bytes are written.
		/// </summary>
		protected void WriteInt(int value, bool appendSpace)
		{
			int i = 12 - 1; bool neg = value < 0;
			if (neg) value = -value;
			do
			{
				buffer[i] = (byte)((value % 10) + 48);
				--i; value /= 10;
			} while (value != 0);
			if (neg) { buffer[i] = (byte)'-'; --i; }
			// i + 1 is the first filled slot, and 12 - i - 1 is the number of bytes from there to
			// the end.
			Output.Write(buffer, i + 1, 12 - i - 1);
			if (appendSpace) Output.WriteByte(SpaceByte);
		}

		/// <summary>
		/// Integers written through this overload are always followed by a space, which separates
		/// operands from the next operator.
		/// </summary>
		protected void Write(int value) { WriteInt(value, true); }

		/// <summary>
		/// Writes the integer part, then at most three fraction digits truncated (not rounded) and
		/// with trailing zeros dropped, followed by a space.
		/// </summary>
		protected void WriteReal(double value)
		{
			// NaN cannot be written as a PDF number, so it stops the export with an exception.
			if (double.IsNaN(value)) throw new Exception("NaN");

			int i = (int)value;
			// The integer part of -0.25 is 0, which has no sign of its own, so the minus is
			// written here; -0.25 becomes "-0.25 ".
			if (i == 0 && value < 0) Output.WriteByte((byte)'-');
			WriteInt(i, false);
			// The fraction is scaled to thousandths and truncated; for 2.05 this gives 50, which
			// splits into digits 0, 5, 0 and is written as "2.05".
			i = (int)((Math.Abs(value - i)) * 1000);
			if (i > 0)
			{
				byte tenths = (byte)((i / 100) + 48); i %= 100;
				byte hundredths = (byte)((i / 10) + 48); i %= 10;
				byte thousandths = (byte)(i + 48);
				// Trailing zero digits are dropped: 500 writes ".5", 250 writes ".25", and a zero
				// fraction writes no dot at all.
				if (thousandths == 48)
				{
					if (hundredths == 48)
					{
						if (tenths != 48) { Output.WriteByte(DotByte); Output.WriteByte(tenths); }
					}
					else
					{
						Output.WriteByte(DotByte); Output.WriteByte(tenths); Output.WriteByte(hundredths);
					}
				}
				else
				{
					Output.WriteByte(DotByte); Output.WriteByte(tenths); Output.WriteByte(hundredths); Output.WriteByte(thousandths);
				}
			}
			Output.WriteByte(SpaceByte);
		}

		/// <summary>
		/// Writes a real with as many fraction digits as the document precision, truncated and with
		/// trailing zeros removed, followed by a space.
		/// </summary>
		protected void Write(double value)
		{
			// A precision of 4 goes to WriteReal, which writes at most three fraction digits.
			if (Parent.Document.Precision == 4) { WriteReal(value); return; }

			int i = (int)value;
			if (i == 0 && value < 0) Output.WriteByte((byte)'-');
			WriteInt(i, false);
			if (value < 0) value = -value;
			// Each pass shifts one more digit left of the point and takes it modulo 10; for 3.25
			// at precision 2 the values are 32.5 then 325, giving '2' and '5'.
			for (i = 0; i < Parent.Document.Precision; ++i)
			{
				value *= 10;
				buffer[i] = (byte)(((byte)(value % 10)) + ZeroByte);
			}
			while (i > 0 && buffer[i - 1] == ZeroByte) --i;
			// After the trailing zeros are trimmed, 3.50 is written "3.5 " and 3.00 is written "3
			// ".
			if (i > 0) { Output.WriteByte(DotByte); Output.Write(buffer, 0, i); }
			Output.WriteByte(SpaceByte);
		}

		/// <summary>
		/// Copies the string through buffer twelve characters at a time, narrowing each char to its
		/// low byte; no separator is appended, so operator strings carry their own spaces and
		/// newlines.
		/// </summary>
		protected void Write(string value)
		{
			int position = 0, length = value.Length;
			while (position < length)
			{
				int count = Math.Min(12, length - position);
				for (int j = 0; j < count; ++j)
					buffer[j] = (byte)value[position++];
				Output.Write(buffer, 0, count);
			}
		}

		/// <summary>
		/// Dispatches on the exact runtime type: strings, ints and doubles go to their overloads,
		/// arrays are written element by element, and any other type, including long and float,
		/// throws.
		/// </summary>
		protected void Write(params object[] values)
		{
			foreach (object item in values)
			{
				if (item.GetType() == typeof(string))
					Write((string)item);
				else if (item.GetType() == typeof(int))
					Write((int)item);
				else if (item.GetType() == typeof(double))
					Write((double)item);
				else if (item.GetType().IsSubclassOf(typeof(Array)))
					foreach (object element in (Array)item) Write(element);
				else
					throw new Exception("Invalid argument for Write method");
			}
		}

		/// <summary>
		/// Finalises the content and returns it rewound to the start for reading.
		/// </summary>
		public Stream GetContentStream()
		{
			// Hidden must be cleared first, because RestoreState returns early while hidden and
			// the loop below would then never empty StateStack.
			hidden = false;
			EndText();
			while (StateStack.Count > 0) RestoreState();
			// Each pending RestoreState above has written a "Q", so every "q" in the stream is
			// balanced before it is read.
			Output.Position = 0;
			return Output;
		}

		/// <summary>
		/// Finalises the content the same way as GetContentStream and wraps it as a form XObject.
		/// </summary>
		public PdfIndirectObject ToFormXObject()
		{
			hidden = false;
			EndText();
			while (StateStack.Count > 0) RestoreState();
			Output.Position = 0;
			Output.Position = 0;
			PdfDictionary dictionary = PdfFactory.CreateDictionary();
			dictionary["Type"] = (PdfObject)PdfFactory.CreateName("XObject");
			dictionary["Subtype"] = (PdfObject)PdfFactory.CreateName("Form");
			// The bounding box is the parent's bounds in left, bottom, right, top order.
			dictionary["BBox"] = (PdfObject)PdfFactory.CreateArray(false,
				new object[] { Parent.Bounds.Left, Parent.Bounds.Bottom, Parent.Bounds.Right, Parent.Bounds.Top });
			// The resource dictionary becomes its own indirect object, so the form refers to the
			// same names that Context handed out while writing.
			dictionary["Resources"] =
				(PdfObject)((PdfDocumentWriter)Parent.Document).Document.IndirectObjects.Add(Context.Dictionary);
			// The stream object is built from the whole of Output and added to the document's
			// indirect objects; the returned reference is what callers place in another resource
			// dictionary.
			return ((PdfDocumentWriter)Parent.Document).Document.IndirectObjects.Add(PdfFactory.CreateStream(Output, 0, Output.Length, dictionary, true));
		}

		public void DrawXObject(string name)
		{
			Write("/", name, " Do\n");
		}

		/// <summary>
		/// q and Q are not written inside a text object, so any open BT is closed first; the
		/// tracked state is then pushed by the base class.
		/// </summary>
		public override ContentWriter SaveState()
		{
			if (hidden) return this;
			EndText();
			Context.ProcSets.PDF = true;
			Write("q\n");
			return base.SaveState();
		}

		public override ContentWriter RestoreState()
		{
			if (hidden) return this;
			EndText();
			Context.ProcSets.PDF = true;
			Write("Q\n");
			return base.RestoreState();
		}

		/// <summary>
		/// Brings the output in line with another tracked state by calling each setter, so only
		/// values that differ from the current state produce operators.
		/// </summary>
		public override ContentWriter ApplyState(PenStyle graphicsState)
		{
			if (hidden) return this;
			SetFont(graphicsState.Text.Font, graphicsState.Text.FontSize);
			SetCharacterSpacing(graphicsState.Text.CharSpacing); SetWordSpacing(graphicsState.Text.WordSpacing);
			SetTextRenderMode(graphicsState.Text.RenderMode); SetTextRise(graphicsState.Text.Rise); SetHorizontalScale(graphicsState.Text.HorizontalScale);
			// SetFillColor is given the Stroke field and SetStrokeColor the Fill field, matching
			// where those setters store the colors they set.
			SetFillColor(graphicsState.Stroke); SetStrokeColor(graphicsState.Fill);
			SetLineWidth(graphicsState.Width); SetDashPattern(graphicsState.DashArray);
			SetLineJoin(graphicsState.LineJoin); SetLineCap(graphicsState.LineCap); SetMiterLimit(graphicsState.MiterLimit);
			SetImage(graphicsState.Image);
			// Concatenates the matrix that takes the current tracked transform to the target one;
			// an identity result writes nothing.
			ConcatMatrix(State.Transform.Invert().Multiply(graphicsState.Transform));
			return this;
		}

		public override ContentWriter SetLineWidth(double width)
		{
			// An equal width is skipped only if its Set flag is true or the parent is a PageBase;
			// otherwise it is written again. The other line and text setters follow the same rule.
			if (hidden || State.Width == width && (State.WidthSet || this.Parent is PageBase)) return this;
			State.Width = width;
			Context.ProcSets.PDF = true;
			Write(width, "w\n");
			return this;
		}

		/// <summary>
		/// Writes the dash pattern, with every element but the last inside the brackets and the
		/// last one after them.
		/// </summary>
		public override ContentWriter SetDashPattern(double[] dashArray)
		{
			if (hidden) return this;
			// A null or empty array becomes a single zero, which is written as "[] 0 d".
			if (dashArray == null || dashArray.Length == 0) dashArray = new double[1];
			// The incoming array is compared element by element, because the tracked copy is a
			// clone and never the same reference.
			bool same = dashArray.Length == State.DashArray.Length;
			if (same)
			{
				for (int i = 0; i < dashArray.Length; i++)
					if (dashArray[i] != State.DashArray[i]) { same = false; break; }
			}
			if (same && (State.DashArraySet || this.Parent is PageBase)) return this;
			State.DashArray = (double[])dashArray.Clone();
			Context.ProcSets.PDF = true;
			Write("[");
			for (int j = 0; j < dashArray.Length - 1; j++) Write(dashArray[j]);
			// For {3, 2} the output is "[3 ] 2 d".
			Write("] ", dashArray[dashArray.Length - 1], "d\n");
			return this;
		}

		public override ContentWriter SetMiterLimit(double miterLimit)
		{
			if (hidden || miterLimit == State.MiterLimit && (State.MiterLimitSet || this.Parent is PageBase)) return this;
			State.MiterLimit = miterLimit;
			Context.ProcSets.PDF = true;
			Write(miterLimit, "M\n");
			return this;
		}

		/// <summary>
		/// Round maps to 1, Bevel to 2, and every other join to 0 (miter).
		/// </summary>
		public override ContentWriter SetLineJoin(System.Drawing.Drawing2D.LineJoin lineJoin)
		{
			// The equality test uses the incoming value before it is normalised, so a join stored
			// as Miter from another value such as MiterClipped is written again on the next call.
			if (hidden || State.LineJoin == lineJoin && (State.LineJoinSet || this.Parent is PageBase)) return this;
			Context.ProcSets.PDF = true;
			switch (lineJoin)
			{
				case System.Drawing.Drawing2D.LineJoin.Round:
					Write(1, "j\n"); State.LineJoin = System.Drawing.Drawing2D.LineJoin.Round; break;
				case System.Drawing.Drawing2D.LineJoin.Bevel:
					Write(2, "j\n"); State.LineJoin = System.Drawing.Drawing2D.LineJoin.Bevel; break;
				default:
					Write(0, "j\n"); State.LineJoin = System.Drawing.Drawing2D.LineJoin.Miter; break;
			}
			return this;
		}

		/// <summary>
		/// Round and RoundAnchor map to 1, Square and SquareAnchor to 2, and every other cap to 0,
		/// which is tracked as NoAnchor.
		/// </summary>
		public override ContentWriter SetLineCap(System.Drawing.Drawing2D.LineCap lineCap)
		{
			if (hidden || State.LineCap == lineCap && (State.LineCapSet || this.Parent is PageBase)) return this;
			Context.ProcSets.PDF = true;
			switch (lineCap)
			{
				case System.Drawing.Drawing2D.LineCap.Round:
				case System.Drawing.Drawing2D.LineCap.RoundAnchor:
					State.LineCap = System.Drawing.Drawing2D.LineCap.Round; Write(1, "J\n"); break;
				case System.Drawing.Drawing2D.LineCap.Square:
				case System.Drawing.Drawing2D.LineCap.SquareAnchor:
					State.LineCap = System.Drawing.Drawing2D.LineCap.Square; Write(2, "J\n"); break;
				default:
					State.LineCap = System.Drawing.Drawing2D.LineCap.NoAnchor; Write(0, "J\n"); break;
			}
			return this;
		}

		/// <summary>
		/// Sets the stroking color and its opacity, and stores the result in State.Fill, where
		/// StrokeSkipped and later comparisons read it.
		/// </summary>
		public override ContentWriter SetStrokeColor(IColor color)
		{
			if (hidden) return this;
			// The exporter converts the color first, so every check below sees the color space
			// that is actually written.
			color = ((PdfDocumentWriter)Parent.Document).exporter.ConvertColor(color);
			Context.ProcSets.PDF = true;
			// Device colors are skipped when equal to the tracked color; patterns, gradients and
			// spot colors are written on every call.
			switch (color.ColorSpace.Name)
			{
				case "DeviceGray":
					if (State.Fill.Equals(color) && (State.FillSet || this.Parent is PageBase)) break;
					Write(color.Components[0], "G\n"); break;
				case "DeviceRGB":
					if (State.Fill.Equals(color) && (State.FillSet || this.Parent is PageBase)) break;
					Write(color.Components, "RG\n"); break;
				case "DeviceCMYK":
					if (State.Fill.Equals(color) && (State.FillSet || this.Parent is PageBase)) break;
					Write(color.Components, "K\n"); break;
				// Patterns are selected through the Pattern color space with the registered
				// pattern name as the SCN operand.
				case "PatternCS":
					Write("/Pattern CS /", Context.RegisterPattern(color.ColorSpace as PatternColor.PatternColorSpace), " SCN\n");
					break;
				case "ICCBased":
					// The ICC space is written when the color differs, or when it is equal but
					// neither Set nor under a PageBase parent.
					if (!State.Fill.Equals(color) || !State.FillSet && !(this.Parent is PageBase))
					{
						string colorSpaceName = Context.RegisterIccColorSpace((IccColor)color);
						if (colorSpaceName == null)
						{
							Parent.Document.Tracker.Warnings.Add(new Warning(
								"ICC color profile not found", "PDFP", ((IccColor.IccColorSpace)color.ColorSpace).Path));
							// When the profile cannot be registered, a warning is recorded and the
							// whole call restarts with the RGB equivalent, which also sets the
							// alpha and tracked color.
							return SetStrokeColor(color.ToRgb());
						}
						Write("/", colorSpaceName, " CS ", ((IccColor)color).Components2, "SCN\n");
					}
					break;
				case "GradientCS":
					// RegisterShading takes the color by reference and may replace it, and the
					// replaced color is the one stored in State.Fill at the end.
					Write("/Pattern CS /", Context.RegisterShading(ref color, Parent.Bounds), " SCN\n");
					break;
				case "Spot":
					// The tint is formatted with the invariant culture so the decimal point is
					// always '.', and the string gets its own leading space because strings add no
					// separator.
					Write("/", Context.RegisterSeparation(ref color), " CS ", ((SeparationColor)color).Tint.ToString(CultureInfo.InvariantCulture), " SCN\n");
					break;
				// Any other color space is converted to RGB and written through the DeviceRGB
				// case.
				default:
					color = (IColor)color.ToRgb();
					goto case "DeviceRGB";
			}
			// An opacity change is written as an ExtGState with the false flag used for stroking;
			// when the handler does not allow it, alpha below 0.1 only adds a warning and the
			// color is drawn opaque.
			if (State.Fill.Alpha != color.Alpha || !State.FillSet && !(this.Parent is PageBase))
			{
				if (Conformance.AllowsAnnotations)
				{
					Context.ProcSets.PDF = true;
					Write("/", Context.RegisterAlphaState(color.Alpha, false), " gs\n");
				}
				else if (color.Alpha < 0.1)
					Conformance.AddWarning("Some stroke operations with low opacity are skipped");
			}
			State.Fill = color;
			return this;
		}

		/// <summary>
		/// Mirror of SetStrokeColor using the lowercase non-stroking operators; the color is
		/// tracked in State.Stroke, which FillSkipped reads.
		/// </summary>
		public override ContentWriter SetFillColor(IColor color)
		{
			if (hidden) return this;
			color = ((PdfDocumentWriter)Parent.Document).exporter.ConvertColor(color);
			Context.ProcSets.PDF = true;
			switch (color.ColorSpace.Name)
			{
				case "DeviceGray":
					if (State.Stroke.Equals(color) && (State.StrokeSet || this.Parent is PageBase)) break;
					Write(color.Components[0], "g\n"); break;
				case "DeviceRGB":
					if (State.Stroke.Equals(color) && (State.StrokeSet || this.Parent is PageBase)) break;
					Write(color.Components, "rg\n"); break;
				case "DeviceCMYK":
					if (State.Stroke.Equals(color) && (State.StrokeSet || this.Parent is PageBase)) break;
					Write(color.Components, "k\n"); break;
				case "PatternCS":
					Write("/Pattern cs /", Context.RegisterPattern(color.ColorSpace as PatternColor.PatternColorSpace), " scn\n");
					break;
				case "ICCBased":
					if (!State.Stroke.Equals(color) || !State.StrokeSet && !(this.Parent is PageBase))
					{
						string colorSpaceName = Context.RegisterIccColorSpace((IccColor)color);
						if (colorSpaceName == null)
						{
							Parent.Document.Tracker.Warnings.Add(new Warning(
								"ICC color profile not found", "PDFP", ((IccColor.IccColorSpace)color.ColorSpace).Path));
							return SetFillColor(color.ToRgb());
						}
						Write("/", colorSpaceName, " cs ", ((IccColor)color).Components2, "scn\n");
					}
					break;
				case "GradientCS":
					Write("/Pattern cs /", Context.RegisterShading(ref color, Parent.Bounds), " scn\n");
					break;
				case "Spot":
					Write("/", Context.RegisterSeparation(ref color), " cs ", ((SeparationColor)color).Tint.ToString(CultureInfo.InvariantCulture), " scn\n");
					break;
				default:
					color = (IColor)color.ToRgb();
					goto case "DeviceRGB";
			}
			// The alpha state is registered with true here, against false for stroke colors.
			if (State.Stroke.Alpha != color.Alpha || !State.StrokeSet && !(this.Parent is PageBase))
			{
				if (Conformance.AllowsAnnotations)
				{
					Context.ProcSets.PDF = true;
					Write("/", Context.RegisterAlphaState(color.Alpha, true), " gs\n");
				}
				else if (color.Alpha < 0.1)
					Conformance.AddWarning("Some fill operations with low opacity are skipped");
			}
			State.Stroke = color;
			return this;
		}

		public override ContentWriter ConcatMatrix(AffineMatrix matrix)
		{
			if (hidden) return this;
			if (!matrix.IsIdentity)
			{
				// The matrix is composed into the tracked transform before "cm" is written, so
				// that ApplyState can compute its relative matrix from it. An identity
				// matrix writes nothing.
				State.Transform.Multiply(matrix);
				Context.ProcSets.PDF = true;
				Write(matrix.Elements, "cm\n");
			}
			return this;
		}

		/// <summary>
		/// Selects a soft mask through an ExtGState; when the conformance handler does not allow
		/// it, the mask is dropped with a warning naming the page for page renderers.
		/// </summary>
		public override ContentWriter SetImage(ImagePlacement mask)
		{
			if (hidden) return this;
			if (!Conformance.AllowsAnnotations)
			{
				Conformance.AddWarning("Opacity mask is ignored", Parent.GetType() == typeof(PdfPageRenderer) ? "on page " + Parent.PageNumber : "");
				return this;
			}
			// The change test is by reference, so an equal but distinct ImagePlacement is
			// registered and written again.
			if (State.Image != mask)
			{
				EndText();
				State.Image = mask;
				Context.ProcSets.PDF = true;
				Write("/", Context.RegisterSoftMask(mask), " gs\n");
			}
			return this;
		}

		/// <summary>
		/// Path construction may not appear inside a text object, so this and the following path
		/// operators close any open BT first.
		/// </summary>
		public override ContentWriter MoveTo(double x, double y)
		{
			if (hidden) return this;
			EndText();
			Context.ProcSets.PDF = true;
			Write(x, y, "m\n");
			return this;
		}

		public override ContentWriter LineTo(double x, double y)
		{
			if (hidden) return this;
			EndText();
			Context.ProcSets.PDF = true;
			Write(x, y, "l\n");
			return this;
		}

		public override ContentWriter AddRectangle(double x, double y, double width, double height)
		{
			if (hidden) return this;
			EndText();
			Context.ProcSets.PDF = true;
			Write(x, y, width, height, "re\n");
			return this;
		}

		public override ContentWriter CurveTo(double x1, double y1, double x2,
			double y2, double x3, double y3)
		{
			if (hidden) return this;
			EndText();
			Context.ProcSets.PDF = true;
			Write(x1, y1, x2, y2, x3, y3, "c\n");
			return this;
		}

		public override ContentWriter ClosePath()
		{
			if (hidden) return this;
			EndText();
			Context.ProcSets.PDF = true;
			Write("h\n");
			return this;
		}

		/// <summary>
		/// Maps the paint flags to a painting operator after removing fill or stroke bits that are
		/// currently skipped.
		/// </summary>
		public override ContentWriter PaintPath(PageFlags mode)
		{
			if (hidden) return this;
			// If both fill and stroke are skipped, mode becomes None and the path is still ended
			// with "n", so it does not carry into the next paint.
			AdjustPaintMode(ref mode);
			Context.ProcSets.PDF = true;
			// Left strokes, Right fills nonzero, Center fills even-odd and Hidden closes first;
			// for example Left | Right | Hidden writes "b".
			switch (mode)
			{
				case PageFlags.None: Write("n\n"); break;
				case PageFlags.Left: Write("S\n"); break;
				case PageFlags.Left | PageFlags.Hidden: Write("s\n"); break;
				case PageFlags.Right: Write("f\n"); break;
				case PageFlags.Center: Write("f*\n"); break;
				case PageFlags.Left | PageFlags.Right: Write("B\n"); break;
				case PageFlags.Left | PageFlags.Center: Write("B*\n"); break;
				case PageFlags.Left | PageFlags.Right | PageFlags.Hidden: Write("b\n"); break;
				case PageFlags.Left | PageFlags.Center | PageFlags.Hidden: Write("b*\n"); break;
				default:
					// Clip flags are written as "W" or "W*" before the painting operator. The flag
					// bits are then masked away to pick the paint operator, and any combination
					// left unmatched ends the path with "n".
					if ((mode & PageFlags.Hidden) != 0) Write("h\n");
					if ((mode & PageFlags.Bordered) != 0) Write("W\n");
					if ((mode & PageFlags.Shaded) != 0) Write("W*\n");
					switch (mode & ~(PageFlags.Bordered | PageFlags.Shaded | PageFlags.Hidden))
					{
						case PageFlags.None: Write("n\n"); break;
						case PageFlags.Left: Write("S\n"); break;
						case PageFlags.Right: Write("f\n"); break;
						case PageFlags.Center: Write("f*\n"); break;
						case PageFlags.Left | PageFlags.Right: Write("B\n"); break;
						case PageFlags.Left | PageFlags.Center: Write("B*\n"); break;
						default: Write("n\n"); break;
					}
					break;
			}
			return this;
		}

		/// <summary>
		/// A null font is ignored, and an unchanged font and size follow the same skip rule as the
		/// other setters.
		/// </summary>
		public override ContentWriter SetFont(IFont font, double fontSize)
		{
			if (hidden || font == null ||
				State.Text.Font == font && State.Text.FontSize == fontSize && (State.Text.FontSet || this.Parent is PageBase)) return this;
			// Font selection opens a text object, which also resets the tracked text matrix.
			BeginText();
			Context.ProcSets.Text = true;
			State.Text.Font = font; State.Text.FontSize = fontSize;
			Write("/", Context.RegisterFont(font), " ", fontSize, "Tf\n");
			return this;
		}

		public override ContentWriter SetTextMatrix(AffineMatrix matrix)
		{
			if (hidden) return this;
			BeginText();
			// The matrix is cloned so later changes to the caller's object do not alter the
			// tracked text matrix.
			State.Text.Matrix = matrix.Clone();
			Context.ProcSets.Text = true;
			Write(matrix.Elements, "Tm\n");
			return this;
		}

		/// <summary>
		/// Takes an absolute position and writes "Td" with the difference from the tracked text
		/// offset; from offset (10, 20), a move to (15, 20) writes "5 0 Td".
		/// </summary>
		public override ContentWriter MoveTextPosition(double x, double y)
		{
			if (hidden) return this;
			BeginText();
			Context.ProcSets.Text = true;
			Write(x - State.Text.Matrix.OffsetX, y - State.Text.Matrix.OffsetY, "Td\n");
			// The same difference is appended as a translation to the tracked text matrix, so the
			// next call measures from the new position.
			State.Text.Matrix.Multiply(new AffineMatrix(1, 0, 0, 1,
				x - State.Text.Matrix.OffsetX, y - State.Text.Matrix.OffsetY), AffineMatrix.MatrixOrder2.Append);
			return this;
		}

		/// <summary>
		/// Translates the paint flags of the render mode into a PDF text render mode number.
		/// </summary>
		public override ContentWriter SetTextRenderMode(PageFlags mode)
		{
			if (hidden || State.Text.RenderMode == mode && (State.Text.RenderModeSet || this.Parent is PageBase)) return this;
			Context.ProcSets.Text = true;
			State.Text.RenderMode = mode;
			// Only the bits in Mixed are looked at; Left strokes (1), Left | Right fills and
			// strokes (2), None is invisible (3), Bordered adds clipping (4 to 7), and any other
			// combination, such as Right alone, fills (0).
			switch (mode & PageFlags.Mixed)
			{
				case PageFlags.Left: Write(1, "Tr\n"); break;
				case PageFlags.Left | PageFlags.Right: Write(2, "Tr\n"); break;
				case PageFlags.None: Write(3, "Tr\n"); break;
				case PageFlags.Right | PageFlags.Bordered: Write(4, "Tr\n"); break;
				case PageFlags.Left | PageFlags.Bordered: Write(5, "Tr\n"); break;
				case PageFlags.Mixed: Write(6, "Tr\n"); break;
				case PageFlags.Bordered: Write(7, "Tr\n"); break;
				default:
					Write(0, "Tr\n"); break;
			}
			return this;
		}

		/// <summary>
		/// The scale is a fraction written as a truncated percentage: 0.5 writes "50 Tz" and 0.999
		/// writes "99 Tz".
		/// </summary>
		public override ContentWriter SetHorizontalScale(double scale)
		{
			if (hidden || State.Text.HorizontalScale == scale && (State.Text.HorizontalScaleSet || this.Parent is PageBase)) return this;
			State.Text.HorizontalScale = scale;
			Context.ProcSets.Text = true;
			Write((int)(scale * 100), "Tz\n");
			return this;
		}

		public override ContentWriter SetWordSpacing(double spacing)
		{
			if (hidden || State.Text.WordSpacing == spacing && (State.Text.WordSpacingSet || this.Parent is PageBase)) return this;
			State.Text.WordSpacing = spacing;
			Context.ProcSets.Text = true;
			Write(spacing, "Tw\n");
			return this;
		}

		public override ContentWriter SetCharacterSpacing(double spacing)
		{
			if (hidden || State.Text.CharSpacing == spacing && (State.Text.CharSpacingSet || this.Parent is PageBase)) return this;
			State.Text.CharSpacing = spacing;
			Context.ProcSets.Text = true;
			Write(spacing, "Tc\n");
			return this;
		}

		public override ContentWriter SetTextRise(double rise)
		{
			if (hidden || State.Text.Rise == rise && (State.Text.RiseSet || this.Parent is PageBase)) return this;
			State.Text.Rise = rise;
			Context.ProcSets.Text = true;
			Write(rise, "Ts\n");
			return this;
		}

		/// <summary>
		/// Text whose render mode reduces to None after skipping is not written at all, so
		/// invisible-mode text produces no operators.
		/// </summary>
		public override ContentWriter ShowText(string text)
		{
			if (hidden) return this;
			PageFlags mode = State.Text.RenderMode;
			if (AdjustPaintMode(ref mode))
			{
				// The reduced mode is written before the text, so a skipped fill or stroke also
				// changes the tracked render mode.
				SetTextRenderMode(mode);
				if (State.Text.Font != null)
				{
					BeginText();
					Context.ProcSets.Text = true;
					// PdfTextWriter writes the encoded string operand for the current font
					// directly into Output, and "Tj" is appended after it.
					PdfTextWriter.WriteText(State.Text.Font, text, null, Output, null);
					Write("Tj\n");
				}
			}
			return this;
		}

		/// <summary>
		/// Clears the fill bits (Right, Center) or the stroke bit (Left) when that paint is
		/// skipped, and returns whether anything is left to paint.
		/// </summary>
		private bool AdjustPaintMode(ref PageFlags mode)
		{
			if (FillSkipped) mode = mode & ~(PageFlags.Right | PageFlags.Center);
			if (StrokeSkipped) mode = mode & ~PageFlags.Left;
			return mode != PageFlags.None;
		}
		public override ContentWriter ShowText(System.Collections.ArrayList codes, System.Collections.ArrayList widths)
		{
			if (hidden) return this;
			PageFlags mode = State.Text.RenderMode;
			if (AdjustPaintMode(ref mode))
			{
				SetTextRenderMode(mode);
				if (State.Text.Font != null)
				{
					BeginText();
					Context.ProcSets.Text = true;
					PdfTextWriter.WriteCharCodes(State.Text.Font.IsBold, codes, Output);
					Write("Tj\n");
				}
			}
			return this;
		}

		/// <summary>
		/// Draws an image scaled into rect, building and caching its image XObject on first use. A
		/// rectangle with zero or negative size draws nothing.
		/// </summary>
		public override ContentWriter DrawImage(System.Drawing.Image image, Rectangle2 rect)
		{
			if (hidden) return this;
			if (rect.Width > 0 && rect.Height > 0)
			{
				// Resolution is pixels per 72 units of the target; a 300-pixel image drawn 72
				// units wide gives 300 dpi on that axis.
				double dpiX = image.Width * 72.0 / rect.Width;
				double dpiY = image.Height * 72.0 / rect.Height;
				PdfExportOptions options = ((PdfDocumentWriter)Parent.Document).OutputOptions;
				// The options may lower the resolutions to their maximum and report whether the
				// image must then be resampled.
				bool resample = options.ClampToMaxSize(image, ref dpiX, ref dpiY);
				// The document writer caches image objects by image and resolution, so an image
				// drawn again at the same size reuses its earlier stream.
				PdfIndirectObject imageObject = ((PdfDocumentWriter)Parent.Document).FindImageLink(image, dpiX, dpiY);
				if (imageObject == null)
				{
					System.Drawing.Bitmap bitmap;
					// Resampling builds a new bitmap whose size follows from the clamped
					// resolutions; at 150 dpi and 72 units wide it is 150 pixels wide.
					if (resample)
						bitmap = new System.Drawing.Bitmap(image, (int)(dpiX * rect.Width / 72.0), (int)(dpiY * rect.Height / 72.0));
					else if (image is System.Drawing.Bitmap)
						bitmap = image as System.Drawing.Bitmap;
					else
						bitmap = new System.Drawing.Bitmap(image, image.Width, image.Height);
					Dalronia.Pdf.Document pdfDocument = ((PdfDocumentWriter)Parent.Document).Document;
					PdfDictionary dictionary = PdfFactory.CreateDictionary();
					dictionary["Type"] = (PdfObject)PdfFactory.CreateName("XObject");
					dictionary["Subtype"] = (PdfObject)PdfFactory.CreateName("Image");
					dictionary["Width"] = (PdfObject)PdfFactory.CreateNumber(bitmap.Width);
					dictionary["Height"] = (PdfObject)PdfFactory.CreateNumber(bitmap.Height);
					// writeColors stays true until indexed samples have been written, and then
					// stops the generic color pass further down.
					bool hasTransparent = false, hasTranslucent = false, writeColors = true;
					int width = bitmap.Width, height = bitmap.Height;
					ImageStreamWriter imageWriter = null;
					// Palette images are handled here except for CMYK output or when image opacity
					// is ignored; those cases fall through to the generic pass.
					if (bitmap.Palette.Entries.Length > 0 && !Conformance.IsCmykOutput && !options.IgnoreImageOpacity)
					{
						ImageStreamWriter paletteWriter = null;
						System.Collections.Hashtable colorIndexes = null;
						// In the indexed case the palette is written as an RGB lookup stream and
						// each palette color is mapped back to its index for the per-pixel pass.
						bool indexed = options.ShouldIgnoreBitmap(bitmap);
						if (indexed)
						{
							paletteWriter = new ImageStreamWriter(PdfLineCap.FlateDecode, bitmap, ChunkSize);
							colorIndexes = new System.Collections.Hashtable();
						}
						for (int index = 0; index < bitmap.Palette.Entries.Length; ++index)
						{
							System.Drawing.Color entry = bitmap.Palette.Entries[index];
							if (indexed)
							{
								paletteWriter.WriteColor(entry);
								colorIndexes[entry] = index;
							}
							if (entry.A == 0) hasTransparent = true;
							else if (entry.A != 255)
							{
								hasTranslucent = true;
								// Without indexing, one translucent entry already decides the mask
								// type, so the scan can stop; with indexing every entry must still
								// be written to the lookup.
								if (!indexed) break;
							}
						}
						// The Indexed color space holds the base space, the highest index and the
						// palette stream, in that order.
						if (indexed)
						{
							PdfArray colorSpace = PdfFactory.CreateArray();
							colorSpace.Add(PdfFactory.CreateName("Indexed"));
							colorSpace.Add(PdfFactory.CreateName("DeviceRGB"));
							colorSpace.Add(PdfFactory.CreateNumber(bitmap.Palette.Entries.Length - 1));
							colorSpace.Add(paletteWriter.CreateStreamObject(pdfDocument, null));
							dictionary["ColorSpace"] = (PdfObject)colorSpace;
						}
						// Translucent entries need an 8-bit soft mask; if the handler does not
						// allow it, a warning is recorded and no mask is written.
						if (hasTranslucent)
						{
							if (!Conformance.AllowsAnnotations)
								Conformance.AddWarning("Image transparency is ignored");
							else
							{
								ImageStreamWriter alphaWriter = new ImageStreamWriter(options.GetFallbackColorSpace(bitmap), bitmap, ChunkSize);
								if (indexed)
								{
									if (writeColors)
									{
										imageWriter = new ImageStreamWriter(options.GetBitmapColorSpace(bitmap), bitmap, ChunkSize);
									}
								}
								// Alpha bytes and palette indexes are written in the same pass,
								// and the index stream is flushed at the end of each row.
								for (int y = 0; y < height; ++y)
								{
									for (int x = 0; x < width; ++x)
									{
										System.Drawing.Color pixel = bitmap.GetPixel(x, y);
										alphaWriter.WriteByte(pixel.A);
										if (indexed)
										{
											if (writeColors)
											{
												imageWriter.WritePixel((int)colorIndexes[pixel], bitmap.PixelFormat);
											}
										}
									}
									if (indexed)
									{
										if (writeColors)
										{
											imageWriter.FlushBits();
										}
									}
								}
								PdfDictionary maskDictionary = PdfFactory.CreateDictionary();
								maskDictionary["Type"] = (PdfObject)PdfFactory.CreateName("XObject");
								maskDictionary["Subtype"] = (PdfObject)PdfFactory.CreateName("Image");
								maskDictionary["Width"] = (PdfObject)PdfFactory.CreateNumber(bitmap.Width);
								maskDictionary["Height"] = (PdfObject)PdfFactory.CreateNumber(bitmap.Height);
								maskDictionary["ColorSpace"] = (PdfObject)PdfFactory.CreateName("DeviceGray");
								maskDictionary["BitsPerComponent"] = (PdfObject)PdfFactory.CreateNumber(8L);
								dictionary["SMask"] = (PdfObject)
									alphaWriter.CreateStreamObject(pdfDocument, maskDictionary);
							}
						}
						else if (hasTransparent)
						{
							if (!Conformance.AllowsAnnotations)
								Conformance.AddWarning("Image transparency is ignored");
							else
							{
								// Fully transparent entries only need a 1-bit image mask, with the
								// bit set for each pixel whose alpha is zero.
								ImageStreamWriter maskWriter = new ImageStreamWriter(PdfLineCap.FlateDecode, bitmap, ChunkSize);
								if (indexed)
								{
									if (writeColors)
									{
										imageWriter = new ImageStreamWriter(options.GetBitmapColorSpace(bitmap), bitmap, ChunkSize);
									}
								}
								for (int y = 0; y < height; ++y)
								{
									for (int x = 0; x < width; ++x)
									{
										System.Drawing.Color pixel = bitmap.GetPixel(x, y);
										maskWriter.WriteBit(pixel.A == 0);
										if (indexed)
										{
											if (writeColors)
											{
												imageWriter.WritePixel((int)colorIndexes[pixel], bitmap.PixelFormat);
											}
										}
									}
									// Each mask row is flushed separately, so each row starts on a
									// byte boundary.
									maskWriter.FlushBits();
									if (indexed)
									{
										if (writeColors)
										{
											imageWriter.FlushBits();
										}
									}
								}
								PdfDictionary maskDictionary = PdfFactory.CreateDictionary();
								maskDictionary["Type"] = (PdfObject)PdfFactory.CreateName("XObject");
								maskDictionary["Subtype"] = (PdfObject)PdfFactory.CreateName("Image");
								maskDictionary["Width"] = (PdfObject)PdfFactory.CreateNumber(bitmap.Width);
								maskDictionary["Height"] = (PdfObject)PdfFactory.CreateNumber(bitmap.Height);
								maskDictionary["BitsPerComponent"] = (PdfObject)PdfFactory.CreateNumber(1L);
								maskDictionary["ImageMask"] = (PdfObject)PdfFactory.CreateBoolean(true);
								dictionary["Mask"] = (PdfObject)maskWriter.CreateStreamObject(pdfDocument, maskDictionary);
							}
						}
						else if (indexed)
						{
							if (writeColors)
							{
								imageWriter = new ImageStreamWriter(options.GetBitmapColorSpace(bitmap), bitmap, ChunkSize);
								for (int y = 0; y < height; ++y)
								{
									for (int x = 0; x < width; ++x)
									{
										imageWriter.WritePixel((int)colorIndexes[bitmap.GetPixel(x, y)], bitmap.PixelFormat);
									}
									imageWriter.FlushBits();
								}
							}
						}
						// The bit depth of the index samples follows the palette format: 1-bit and
						// 4-bit formats keep their width, and any other format uses 8 bits.
						if (indexed)
						{
							if (writeColors)
							{
								switch (bitmap.PixelFormat)
								{
									case System.Drawing.Imaging.PixelFormat.Format1bppIndexed:
										dictionary["BitsPerComponent"] = (PdfObject)PdfFactory.CreateNumber(1L);
										break;
									case System.Drawing.Imaging.PixelFormat.Format4bppIndexed:
										dictionary["BitsPerComponent"] = (PdfObject)PdfFactory.CreateNumber(4L);
										break;
									default:
										dictionary["BitsPerComponent"] = (PdfObject)PdfFactory.CreateNumber(8L);
										break;
								}
								// Once index samples are in place, the generic color pass below is
								// skipped.
								if (imageWriter != null) writeColors = false;
							}
						}
					}
					else if (System.Drawing.Image.IsAlphaPixelFormat(bitmap.PixelFormat) && !options.IgnoreImageOpacity)
					{
						// Bitmaps without a palette read their alpha straight from locked memory
						// through the reader for their pixel format.
						PdfContentWriter.PixelReader readAlpha = alphaReaders[bitmap.PixelFormat] as PixelReader;
						ImageStreamWriter maskWriter = new ImageStreamWriter(PdfLineCap.FlateDecode, bitmap, ChunkSize);
						const int rowBufferSize = 1024 * 2;
						// Rows are locked in groups of about 2048 pixels; a width of 500 gives 4
						// rows per lock, and widths above 2048 give one row per lock.
						int rowsPerChunk = rowBufferSize / width;
						if (rowsPerChunk == 0) rowsPerChunk = 1;
						for (int top = 0; top < bitmap.Height; top += rowsPerChunk)
						{
							int rows = Math.Min(rowsPerChunk, height - top);
							System.Drawing.Imaging.BitmapData data = bitmap.LockBits(
								new System.Drawing.Rectangle(0, top, bitmap.Width, rows), System.Drawing.Imaging.ImageLockMode.ReadOnly, bitmap.PixelFormat);
							int offset = 0;
							// The first pass builds a 1-bit mask on the assumption that every
							// alpha is 0 or 255, and stops reading at the first pixel in between.
							for (int row = 0; row < rows && !hasTranslucent; ++row)
							{
								for (int x = 0; x < width; ++x)
								{
									byte alpha;
									readAlpha(data, ref offset, out alpha);
									if (alpha == 0)
									{
										maskWriter.WriteBit(true);
										hasTransparent = true;
									}
									else if (alpha == 255)
									{
										maskWriter.WriteBit(false);
									}
									else
									{
										// The break leaves the pixel loop, and the row test then
										// stops the rows; the remaining row groups are still
										// locked and unlocked without being read.
										hasTranslucent = true; break;
									}
								}
								maskWriter.FlushBits();
							}
							bitmap.UnlockBits(data);
						}
						// With translucency the 1-bit mask is abandoned and a second pass reads
						// every alpha into an 8-bit soft mask.
						if (hasTranslucent)
						{
							if (!Conformance.AllowsAnnotations)
								Conformance.AddWarning("Image transparency is ignored");
							else
							{
								maskWriter = new ImageStreamWriter(PdfLineCap.FlateDecode, bitmap, ChunkSize);
								for (int top = 0; top < bitmap.Height; top += rowsPerChunk)
								{
									int rows = Math.Min(rowsPerChunk, height - top);
									System.Drawing.Imaging.BitmapData alphaData = bitmap.LockBits(
										new System.Drawing.Rectangle(0, top, bitmap.Width, rows), System.Drawing.Imaging.ImageLockMode.ReadOnly, bitmap.PixelFormat);
									int offset = 0;
									for (int row = 0; row < rows; ++row)
									{
										for (int x = 0; x < width; ++x)
										{
											byte alpha;
											readAlpha(alphaData, ref offset, out alpha);
											maskWriter.WriteByte(alpha);
										}
									}
									bitmap.UnlockBits(alphaData);
								}
								PdfDictionary maskDictionary = PdfFactory.CreateDictionary();
								maskDictionary["Type"] = (PdfObject)PdfFactory.CreateName("XObject");
								maskDictionary["Subtype"] = (PdfObject)PdfFactory.CreateName("Image");
								maskDictionary["Width"] = (PdfObject)PdfFactory.CreateNumber(bitmap.Width);
								maskDictionary["Height"] = (PdfObject)PdfFactory.CreateNumber(bitmap.Height);
								maskDictionary["ColorSpace"] = (PdfObject)PdfFactory.CreateName("DeviceGray");
								maskDictionary["BitsPerComponent"] = (PdfObject)PdfFactory.CreateNumber(8L);
								dictionary["SMask"] = (PdfObject)
									maskWriter.CreateStreamObject(pdfDocument, maskDictionary);
							}
						}
						else if (hasTransparent)
						{
							// Without translucency, the 1-bit mask built by the first pass becomes
							// the image's Mask.
							if (!Conformance.AllowsAnnotations)
								Conformance.AddWarning("Image transparency is ignored");
							else
							{
								PdfDictionary maskDictionary = PdfFactory.CreateDictionary();
								maskDictionary["Type"] = (PdfObject)PdfFactory.CreateName("XObject");
								maskDictionary["Subtype"] = (PdfObject)PdfFactory.CreateName("Image");
								maskDictionary["Width"] = (PdfObject)PdfFactory.CreateNumber(bitmap.Width);
								maskDictionary["Height"] = (PdfObject)PdfFactory.CreateNumber(bitmap.Height);
								maskDictionary["BitsPerComponent"] = (PdfObject)PdfFactory.CreateNumber(1L);
								maskDictionary["ImageMask"] = (PdfObject)PdfFactory.CreateBoolean(true);
								dictionary["Mask"] = (PdfObject)
									maskWriter.CreateStreamObject(pdfDocument, maskDictionary);
							}
						}
					}

					// CMYK output always forces the color pass, and so does every case that did
					// not write palette indexes.
					bool cmyk = this.Conformance.IsCmykOutput;
					if (writeColors || cmyk)
					{
						// Images flagged as gray are written as one averaged byte per pixel in
						// DeviceGray.
						bool gray = (image.Flags & (int)System.Drawing.Imaging.ImageFlags.ColorSpaceGray) != 0;
						// Color images that the options class as JPEG are re-encoded as JPEG and
						// embedded as a DCTDecode stream instead of raw samples.
						if (options.IsNonIndexedJpeg(image, bitmap) && !Conformance.IsCmykOutput && !gray)
						{
							System.IO.MemoryStream jpeg = new System.IO.MemoryStream();
							bitmap.Save(jpeg, System.Drawing.Imaging.ImageFormat.Jpeg);
							jpeg.Position = 0;
							imageWriter = new ImageStreamWriter(PdfLineCap.DctDecode, bitmap, jpeg);
						}
						else
						{
							// Otherwise the pixels are read one by one with GetPixel and
							// compressed as 8-bit samples.
							imageWriter = new ImageStreamWriter(PdfLineCap.FlateDecode, bitmap, ChunkSize);
							for (int y = 0; y < height; y++)
							{
								for (int x = 0; x < width; x++)
								{
									System.Drawing.Color pixel = bitmap.GetPixel(x, y);
									if (gray)
									{
										// Gray is the plain average of the three channels,
										// truncated; for example 30, 60 and 90 give 60.
										imageWriter.WriteByte((byte)((pixel.R + pixel.G + pixel.B) / 3.0));
									}
									else if (cmyk)
									{
										// Each pixel is converted through the color library's RGB
										// to CMYK conversion and every component is scaled to
										// 0..255 with truncation.
										RgbColor rgb = (RgbColor)pixel;
										CmykColor cmykColor = rgb.ToCmyk();
										imageWriter.WriteByte((byte)(cmykColor.Cyan * 255));
										imageWriter.WriteByte((byte)(cmykColor.Magenta * 255));
										imageWriter.WriteByte((byte)(cmykColor.Yellow * 255));
										imageWriter.WriteByte((byte)(cmykColor.Black * 255));
									}
									else
									{
										imageWriter.WriteByte(pixel.R);
										imageWriter.WriteByte(pixel.G);
										imageWriter.WriteByte(pixel.B);
									}
								}
							}
						}
						// This overwrites any Indexed color space set earlier, which is why the
						// pass only runs when no index samples were written or CMYK output is
						// forced.
						dictionary["ColorSpace"] = (PdfObject)
							PdfFactory.CreateName(gray ? "DeviceGray" : (cmyk ? "DeviceCMYK" : "DeviceRGB"));
						dictionary["BitsPerComponent"] = (PdfObject)PdfFactory.CreateNumber(8L);
					}
					((PdfDocumentWriter)Parent.Document).AddImageLink(image, dpiX, dpiY, imageObject = imageWriter.CreateStreamObject(pdfDocument, dictionary));
					// Only a bitmap created here is disposed; the caller's own Bitmap is left
					// alone.
					if (!ReferenceEquals(image, bitmap)) bitmap.Dispose();
				}
				// The "cm" maps the unit image square onto the target rectangle: it scales by the
				// width and height and moves to the bottom-left corner. It is enclosed in q/Q,
				// so it does not stay in effect for whatever is drawn next.
				EndText();
				// For a rectangle 100 by 50 at left 10 and bottom 20 this writes "q 100 0 0 50 10
				// 20 cm /name Do Q".
				Write(
					"q ", rect.Width, "0 0 ", rect.Height, rect.Left, rect.Bottom, "cm ",
					"/", Context.RegisterXObject(imageObject), " Do Q\n"
				);
			}
			return this;
		}

		/// <summary>
		/// The conformance handler is the exporter held by the document writer; it decides whether
		/// opacity, soft masks and optional content may be written.
		/// </summary>
		private ConformanceHandler Conformance { get { return ((PdfDocumentWriter)Parent.Document).exporter; } }

		/// <summary>
		/// When the handler allows it, content is wrapped in a marked-content block tied to a
		/// registered optional-content group; otherwise non-printing content is suppressed through
		/// hidden.
		/// </summary>
		public override ContentWriter BeginOptionalContent(IVisibilityRule rule)
		{
			if (Conformance.AllowsTransparency)
			{
				Write("/OC /", Context.RegisterOptionalContent(rule), " BDC\n");
			}
			else if (rule != null && !rule.Print) hidden = true;
			return base.BeginOptionalContent(rule);
		}

		public override ContentWriter EndOptionalContent(IVisibilityRule rule)
		{
			if (Conformance.AllowsTransparency)
			{
				// "EMC" is written only when the rule on top of Operations is this one, checked
				// before the base call handles Operations.
				if (Operations.Peek() as IVisibilityRule == rule) Write("EMC\n");
				return base.EndOptionalContent(rule);
			}
			// After the base call handles Operations, hidden is recomputed from the rules still
			// listed, so content stays suppressed while any enclosing non-printing rule remains.
			base.EndOptionalContent(rule);
			hidden = false;
			foreach (IVisibilityRule visibility in Operations)
				if (visibility != null && !visibility.Print) hidden = true;
			return this;
		}
	}
}
