/*
 * Gathers the named resources of a PostScript document (fonts, axial and radial gradients, tiling
 * patterns, images and forms) in one hashtable keyed by generated names, then writes them after
 * the header in Save. Each Write or Add method takes a name from a per-kind counter, stores either
 * a ready MemoryStream of PostScript or, for fonts, the font object itself, and returns the name.
 * Side tables map gradient keys and pattern spaces back to their names for later lookup. Save
 * sorts entries by name prefix (fonts by stored type), and fonts are turned into CIDFontType 2
 * dictionaries only at that point, with the TrueType data split into hex strings.
 */
using ExportOptions = Dalronia.Drawing.FontProvider;
namespace Dalronia.Drawing.Document.PostScript
{
    using StreamWriter = System.IO.StreamWriter;
using Rectangle2 = Dalronia.Core.Rectangle2;
	using System;
	using System.IO;
	using System.Reflection;
	using System.Collections;
	using System.Windows.Forms;
	using Dalronia.Core;
	using Dalronia.Fonts;
	using Dalronia.Drawing;
	using Dalronia.Drawing.Fonts;
	using Dalronia.Drawing.Colors;
	using Dalronia.Drawing.Document;
	using Dalronia.Drawing.Document.PDF;

	#region PostScriptResourceWriter
	internal class PostScriptResourceWriter
	{
		/// <summary>
		/// Each counter holds how many names of its kind have been used. The Next*Name methods
		/// preview count + 1 without moving it.
		/// </summary>
		private int formCount, imageCount, fontCount, gradientCount, patternCount;
		public double Scale = -1;

		/// <summary>
		/// Maps a resource name to a MemoryStream of finished PostScript, or to an IFont. Save
		/// walks it in Hashtable order, not in the order entries were added.
		/// </summary>
		private Hashtable resources;

		public ProgressTracker Report;

		private ExportOptions options;
		private ConfigNode config;

		private PdfExportOptions pdfOptions;

		private Hashtable gradientNames = new Hashtable();
		private Hashtable patternNames = new Hashtable();

		/// <summary>
		/// As a struct with default value equality, two keys match when both their Color and Bounds
		/// fields compare equal. GetGradientName relies on this to find the name stored by
		/// WriteGradient.
		/// </summary>
		private struct GradientKey
		{
			public IColor Color;
			public Rectangle2 Bounds;
			public GradientKey(IColor color, Rectangle2 bounds)
			{
				Color = color;
				Bounds = bounds;
			}
		}

		#region PostScriptResourceWriter
		/// <summary>
		/// All counters start at zero, so the first name of each kind ends in 01.
		/// </summary>
		public PostScriptResourceWriter(ConfigNode config, ExportOptions options, PdfExportOptions pdfOptions)
		{
			this.config = config;
			this.options = options;
			resources = new Hashtable();
			formCount = 0;
			imageCount = 0;
			fontCount = 0;
			this.pdfOptions = pdfOptions;

			gradientCount = patternCount = 0;
		}
		#endregion

		#region WriteFont
		/// <summary>
		/// Appends one font resource at the end of the stream. A DecoratedFont is replaced by its
		/// parent, so the same object that AddFont stored is found by GetFontName.
		/// </summary>
		private void WriteFont(IFont font, Stream stream)
		{
			stream.Seek(0, SeekOrigin.End);
			if (font is DecoratedFont)
				font = (font as DecoratedFont).Parent;

			string vTag = (font.Metrics as FontFile2).FormatName;
			if (vTag == "OpenType") options.Resolver.Warnings.Add(new Error("OpenType fonts are not supported in conversion to PS", (object)font.FamilyName));
			if (font.IsFixedPitch) options.Resolver.Warnings.Add(new Warning("Vertical fonts are not supported in conversion to PS", font.FamilyName));

			TrueTypeFont s = new TrueTypeFont();
			StreamWriter writer = new StreamWriter(stream);
			FontFile fontFile = (FontFile)font;
			s = (font.Metrics as FontFile2).GetTrueTypeFont();
			bool isInverse = fontFile.IsSubset;
			string fontName = font.FamilyName.Replace(" ", "");

			writer.Write("%%BeginResource: Font ");
			writer.WriteLine(fontName);

			// This name (e.g. /PS_F01) stays on the operand stack under everything that follows,
			// and becomes the key of the final definefont.
			writer.Write("/");
			writer.WriteLine(GetFontName(font));
			// A font that is not embedded gets no glyph data: only an Identity-H CMap and a
			// composed font that refers to the CIDFont by name. The method then returns early.
			if (!fontFile.IsEmbedded)
			{
				writer.WriteLine("/CIDInit /ProcSet findresource begin");
				writer.WriteLine("16 dict begin");
				writer.WriteLine("begincmap\n/CIDSystemInfo 3 dict dup begin\n/Registry (Adobe) def\n/Ordering (Identity) def\n/Supplement 0 def\nend def");
				writer.WriteLine("/CMapType 1 def");
				writer.WriteLine("/CMapName /Identity-H def");
				writer.WriteLine("1 begincodespacerange\n<0000> <FFFF>\nendcodespacerange\n1 begincidrange\n<0000> <ffff> 0");
				writer.WriteLine("endcidrange\nendcmap\nCMapName currentdict /CMap defineresource pop\nend\nend");

				writer.Write("/TemporaryFont /Identity-H [ (");
				writer.Write(fontName);
				writer.WriteLine(") cvn ] composefont");

				writer.WriteLine("definefont pop");

				writer.Write("%%EndResource: Font ");
				writer.WriteLine(fontName);
				writer.WriteLine();

				writer.Flush();
				stream.Seek(0, SeekOrigin.End);
				return;
			}
			// Embedded case: a CIDFontType 2 dictionary whose glyph data is the TrueType file
			// itself, carried in the sfnts array.
			writer.Write(16);
			writer.WriteLine(" dict begin");
			writer.WriteLine("/CIDFontType 2 def");
			writer.Write("/CIDFontName /");
			writer.Write(fontName);
			writer.WriteLine(" def");
			writer.WriteLine("/CIDSystemInfo <</Supplement 0 /Registry (Adobe) /Ordering (Identity) >>  def");

			Rectangle2 p = font.Metrics.Bounds;
			writer.Write("/FontBBox [");
			// ToString follows the current culture. Swapping a comma for a dot keeps the number
			// valid PostScript under comma-decimal locales, so -0,25 becomes -0.25.
			writer.Write(p.Left.ToString().Replace(',', '.'));
			writer.Write(' ');
			writer.Write(p.Bottom.ToString().Replace(',', '.'));
			writer.Write(' ');
			writer.Write(p.Right.ToString().Replace(',', '.'));
			writer.Write(' ');
			writer.Write(p.Top.ToString().Replace(',', '.'));
			writer.WriteLine("] def");
			writer.WriteLine("/FontMatrix [1 0 0 1 0 0] def");
			writer.WriteLine("/FontType 42 def");
			writer.WriteLine("/PaintType 0 def");
			// Fixed-pitch fonts are given writing mode 1 and, further down, the Identity-V CMap.
			if (font.IsFixedPitch)
				writer.WriteLine("/WMode 1 def");

			writer.Write("/CIDCount ");

			int numGlyphs;
			// For a subset, the CID count is one more than the number of mapped glyphs: 40 entries
			// give 41.
			if (isInverse)
				numGlyphs = fontFile.GlyphIndexMap.Count + 1;
			else numGlyphs = s.GlyphCount;


			writer.Write(numGlyphs);
			writer.WriteLine(" def");
			writer.WriteLine("/GDBytes 2 def");
			writer.WriteLine("/Encoding 0 array def");
			if (font.IsFixedPitch)
				writer.WriteLine("/WMode 1 def");
			writer.WriteLine("/CharStrings 1 dict dup begin");
			writer.WriteLine("/.notdef 0 def");
			writer.WriteLine("end def");
			writer.WriteLine("/CIDMap 0 def");
			writer.WriteLine("/sfnts [");

			// The font is written into memory, after subsetting if needed, and parsed again. The
			// glyph count used for the loca walk below then matches the data actually emitted.
			Stream ttf = new MemoryStream();

			if (isInverse)
				s.CreateSubset(fontFile.GlyphIndexMap);
			s.WriteToStream(ttf);
			TrueTypeFont2 parser = new TrueTypeFont2(ttf);
			numGlyphs = parser.GlyphCount;
			byte[] buf = new byte[65536];

			int chunkSize = 32768;
			int readLen;

			ttf.Seek(0, SeekOrigin.Begin);

			// A font no larger than one chunk becomes a single hex string: two digits per byte, a
			// line break after every 32 bytes, and a trailing zero byte.
			if (ttf.Length <= chunkSize)
			{
				readLen = ttf.Read(buf, 0, chunkSize);
				writer.Write('<');
				for (int i = 0; i < readLen; i++)
				{
					byte b = buf[i];
					if (b < 16)
						writer.Write('0');
					writer.Write(Convert.ToString(b, 16));
					if ((i + 1) % 32 == 0)
						writer.WriteLine();
				}
				writer.WriteLine("00>");
			}
			else
			{
				// Larger fonts are cut at table and glyph boundaries, so that no string splits a
				// glyph.
				byte[] header = new byte[20];
				char[] tag = new char[4];

				// numTables is the big-endian 16-bit value at offset 4. Skipping 6 more bytes
				// moves to offset 12, where the 16-byte table records begin (tag, checksum,
				// offset, length).
				ttf.Position = 4;
				ttf.Read(header, 0, 2);
				uint numTables = ((uint)header[0] << 8) | header[1];
				ttf.Position += 6;
				uint locaOffset = 0;
				uint glyfOffset = 0, locaLength = 0;
				ArrayList offsets = new ArrayList();
				uint offset;
				// Every table start becomes a cut point. The offset and length of the loca table
				// and the offset of the glyf table are kept for the glyph walk.
				for (int i = 0; i < (long)numTables; i++)
				{
					ttf.Read(header, 0, 4);
					for (int j = 0; j < 4; j++)
						tag[j] = (char)header[j];
					ttf.Position += 4;
					ttf.Read(header, 0, 4);
					offset = (uint)header[0] << 24 | ((uint)header[1] << 16) | ((uint)header[2] << 8) | header[3];
					offsets.Add(offset);
					if (tag[0] == 'l' && tag[1] == 'o' && tag[2] == 'c' && tag[3] == 'a')
					{
						ttf.Read(header, 0, 4);
						locaLength = (uint)header[0] << 24 | ((uint)header[1] << 16) | ((uint)header[2] << 8) | header[3];
						locaOffset = offset;
					}
					else if (tag[0] == 'g' && tag[1] == 'l' && tag[2] == 'y' && tag[3] == 'f')
					{
						glyfOffset = offset;
						ttf.Position += 4;
					}
					else
						ttf.Position += 4;
				}

				// boolean up indicating whether we use 2 or 4 byte entries.
				bool up = locaLength == 4 * (numGlyphs + 1);
				uint newLoc = 0;
				uint loc=0;
				ttf.Seek(locaOffset, SeekOrigin.Begin);
				// Each distinct glyph start inside glyf is added as a cut point. Consecutive equal
				// entries, as for empty glyphs, add nothing, and a first entry of 0 is already
				// covered by the glyf table's own offset.
				for (int i = 0; i < numGlyphs; i++)
				{
					if (up)
					{
						ttf.Read(header, 0, 4);
						loc = ((uint)header[0] << 24) | ((uint)header[1] << 16) | ((uint)header[2] << 8) | header[3];
					}
					else
					{
						ttf.Read(header, 0, 2);
						loc = ((uint)header[0] << 8) | header[1];
						// the loca table was short and the numbers represented are half
						// the length.  We have to multiply them by 2 to get the
						// right position in the glyf table.
						loc *= 2;
					}
					if (newLoc != loc)
					{
						// a new glyph entry will go from the previous loc to the new loc,
						// so set the starting points for any skipped glyphs.
						offsets.Add(loc + glyfOffset);
					}
					newLoc = loc;
				}

				// After sorting, cut points rise through the file, so a greedy pass can fill each
				// string.
				offsets.Sort();

				uint currentPos = 0;
				int cutIndex = 0;
				ttf.Position = 0;
				// A sentinel past the end of the file lets the last string run to EOF. Read then
				// returns only the bytes that exist.
				offsets.Add((uint)(ttf.Length + 1));

				// Greedy packing: each string spans from currentPos to the furthest cut no more
				// than 32768 bytes ahead. With cuts at 20000, 40000 and a sentinel at 50001, the
				// first string covers 0 to 20000, and the second covers 20000 to the end (30000
				// bytes).
				while (cutIndex < offsets.Count)
				{
					// Advances cutIndex to the first cut point more than chunkSize past the current
					// position; cutIndex - 1 is then the furthest one that fits.
					while (cutIndex < offsets.Count)
					{
						if ((uint)offsets[cutIndex] - currentPos > chunkSize)
							break;
						++cutIndex;
					}

					// When even the next cut is too far, cutIndex - 1 sits on currentPos. Stepping
					// forward makes that far cut the end of the span, which the branch below
					// writes whole.
					if ((uint)offsets[cutIndex - 1] == currentPos)
						++cutIndex;

					// A single span longer than chunkSize cannot be cut, so it is written whole
					// as one string.
					if ((uint)offsets[cutIndex - 1] - currentPos > chunkSize)
					{
						// The buffer grows to hold a span larger than 65536 bytes.
						int spanLen = (int)((uint)offsets[cutIndex - 1] - currentPos);
						if (spanLen > buf.Length)
							buf = new byte[spanLen];
						readLen = ttf.Read(buf, 0, spanLen);
						currentPos = (uint)offsets[cutIndex - 1];
						++cutIndex;
						writer.Write('<');
						for (int k = 0; k < readLen; k++)
						{
							byte b = buf[k];
							if (b < 16)
								writer.Write('0');
							writer.Write(Convert.ToString(b, 16));
							if ((k + 1) % 32 == 0)
								writer.WriteLine();
						}
						// A zero byte is added only when the byte count is even, so every string
						// written in this branch has odd length.
						if (readLen % 2 == 0)
							writer.WriteLine("00>");
						else writer.WriteLine(">");
					}
					else
					{
						readLen = ttf.Read(buf, 0, (int)((uint)offsets[cutIndex - 1] - currentPos));
						currentPos = (uint)offsets[cutIndex - 1];
						writer.Write('<');
						for (int k = 0; k < readLen; k++)
						{
							byte b = buf[k];
							if (b < 16)
								writer.Write('0');
							writer.Write(Convert.ToString(b, 16));
							if ((k + 1) % 32 == 0)
								writer.WriteLine();
						}
						if (readLen % 2 == 0)
							writer.WriteLine("00>");
						else writer.WriteLine(">");
					}
				}
			}

			// Closes sfnts and registers the CIDFont under fontName. It is then composed with the
			// identity CMap into the font that definefont stores under the name pushed earlier.
			writer.WriteLine("] def");
			writer.WriteLine("currentdict end");
			writer.Write('(');
			writer.Write(fontName);
			writer.WriteLine(") cvn exch /CIDFont defineresource pop");

			if (font.IsFixedPitch)
				writer.Write("/TemporaryFont /Identity-V [ (");
			else
				writer.Write("/TemporaryFont /Identity-H [ (");
			
			writer.Write(fontName);
			writer.WriteLine(") cvn ] composefont");

			writer.WriteLine("definefont pop");

			writer.Write("%%EndResource: Font ");
			writer.WriteLine(fontName);
			writer.WriteLine();
			writer.Flush();

			stream.Seek(0, SeekOrigin.End);
		}
		#endregion


		#region WriteHeader
		/// <summary>
		/// Writes the DSC header with the page count, then copies the procedure set from the
		/// embedded resource whose name ends in ProcSet.txt.
		/// </summary>
		private void WriteHeader(Stream stream, int PageCount)
		{
			stream.Seek(0, SeekOrigin.End);
			StreamWriter writer = new StreamWriter(stream);
			writer.WriteLine("%!PS-Adobe-3.0");
			writer.Write("%%Pages: ");
			writer.WriteLine(PageCount.ToString());
			writer.Flush();
			Stream procSet = null;
			foreach (string name in Assembly.GetExecutingAssembly().GetManifestResourceNames())
				if (name.EndsWith("ProcSet.txt"))
				{
					procSet = Assembly.GetExecutingAssembly().GetManifestResourceStream(name);
					break;
				}
			byte[] b = new byte[3000];
			// One Read call with a 3000-byte buffer, so at most 3000 bytes of the procedure set
			// are copied.
			int bytesRead = procSet.Read(b, 0, b.Length);
			stream.Write(b, 0, bytesRead);
		}
		#endregion

		/// <summary>
		/// Returns the stored stream or font for a name, or null when the name is not present.
		/// </summary>
		public object this [string name]
		{
			get { return resources[name]; }
		}

		#region GetResources
		public Hashtable GetResources()
		{
			return resources;
		}
		#endregion

		#region WritePattern
		/// <summary>
		/// Numbering pads to two digits: the 3rd pattern is PS_Patt03 and the 12th is PS_Patt12.
		/// The space is mapped to its name first, for GetPatternName.
		/// </summary>
		public string WritePattern(PatternColor.PatternColorSpace space)
		{
			patternCount++;
			string name = patternCount.ToString();
			if (patternCount < 10)
				name = '0' + name;
			name = "PS_Patt" + name;
			
			patternNames[space] = name;

			// The space's document must be a PatternContent whose combined stream is a
			// MemoryStream.
			MemoryStream pattern = (space.Document as PatternContent).GetContentStream() as MemoryStream;
			MemoryStream temp = new MemoryStream();
			StreamWriter writer = new StreamWriter(temp);
			Rectangle2 position = space.Document.Bounds;

			writer.Write('/');
			writer.WriteLine(name);

			// A colored tiling pattern. XStep and YStep equal the bounds' width and height, so
			// tiles meet edge to edge.
			writer.Write("<<");
			writer.WriteLine("/PatternType 1");
			writer.WriteLine("/PaintType 1");
			writer.WriteLine("/TilingType 1");
			
			writer.Write("/BBox [");
			writer.Write(position.Left.ToString().Replace(',', '.')); writer.Write(' ');
			writer.Write(position.Bottom.ToString().Replace(',', '.')); writer.Write(' ');
			writer.Write(position.Right.ToString().Replace(',', '.')); writer.Write(' ');
			writer.Write(position.Top.ToString().Replace(',', '.')); writer.WriteLine("]");
			
			writer.Write("/XStep ");
			writer.WriteLine(position.Width.ToString().Replace(',', '.'));
			
			writer.Write("/YStep ");
			writer.WriteLine(position.Height.ToString().Replace(',', '.'));
			
			// PaintProc is called with the pattern dictionary on the operand stack. begin makes it
			// the current dictionary while the tile content runs.
			writer.WriteLine("/PaintProc\n{\nbegin");
			writer.Flush();
			
			// WriteTo copies the whole buffer no matter where the source's Position is. A new
			// StreamWriter then appends the tail after the copied bytes, since the first one was
			// already flushed.
			pattern.WriteTo(temp);
			temp.Seek(0, SeekOrigin.End);
			writer = new StreamWriter(temp);
			writer.WriteLine("end\n}bind\n>>\n/Pattern defineresource pop");
			writer.Flush();
			
			// Hashtable.Add throws on a duplicate key. The counter only rises, so pattern names do
			// not repeat within one instance.
			resources.Add(name, temp);
			return name;
		}
		#endregion

		#region WriteGradient
		public string WriteGradient(GradientFill gradient, Rectangle2 bounds)
		{
			gradientCount++;
			string name = gradientCount.ToString();
			if (gradientCount < 10)
				name = '0' + name;
			name = "PS_Grad" + name;
			
			gradientNames[new GradientKey(gradient, bounds)] = name;

			// The gradient's color space is used as its geometry: a Circle end gives a radial
			// shading (type 3) starting at radius 0, and any other end gives an axial one (type
			// 2).
			GradientFill.GradientGeometry axialShader = gradient.ColorSpace as GradientFill.GradientGeometry;

			MemoryStream temp = new MemoryStream();
			StreamWriter writer = new StreamWriter(temp);

			writer.Write('/');
			writer.WriteLine(name);

			writer.Write("<<");
			if (axialShader.End is Circle)
			{
				writer.WriteLine("/ShadingType 3");

				writer.Write("/Coords [");
				writer.Write(axialShader.Start.X.ToString().Replace(',', '.')); writer.Write(' ');
				writer.Write(axialShader.Start.Y.ToString().Replace(',', '.'));
				writer.Write(" 0 ");
				writer.Write(axialShader.End.X.ToString().Replace(',', '.')); writer.Write(' ');
				writer.Write(axialShader.End.Y.ToString().Replace(',', '.')); writer.Write(' ');
				writer.Write((axialShader.End as Circle).Radius.ToString().Replace(',', '.')); writer.WriteLine("] ");
			}
			else
			{
				writer.WriteLine("/ShadingType 2");

				writer.Write("/Coords [");
				writer.Write(axialShader.Start.X.ToString().Replace(',', '.')); writer.Write(' ');
				writer.Write(axialShader.Start.Y.ToString().Replace(',', '.')); writer.Write(' ');
				writer.Write(axialShader.End.X.ToString().Replace(',', '.')); writer.Write(' ');
				writer.Write(axialShader.End.Y.ToString().Replace(',', '.')); writer.WriteLine("] ");
			}

			// Builds a stitching function with one linear piece per pair of adjacent stops. Each
			// piece runs from stop i's Out color to stop i+1's Color. Stops at 0, 0.4 and 1 give
			// two pieces, Bounds [0.4] and Encode [0 1 0 1].
			IList list = axialShader.MergeStops();
			// Color components are written exactly as stored, under DeviceRGB.
			writer.WriteLine("/ColorSpace /DeviceRGB");
			writer.WriteLine("/Function <</FunctionType 3");
			writer.WriteLine("/Domain [0 1]");
			writer.Write("/Functions [");
			
			for (int i=0; i<list.Count-1; i++)
			{
				writer.WriteLine("<</FunctionType 2");
				writer.WriteLine("/Domain [0 1]");
				writer.Write("/C0 [");
				for (int j=0; j<((GradientFill.GradientStop)list[i]).Out.Components.Length; j++)
				{
					writer.Write(((GradientFill.GradientStop)list[i]).Out.Components[j].ToString().Replace(',', '.')); writer.Write(' ');
				}
				writer.WriteLine("]");

				writer.Write("/C1 [");
				for (int j=0; j<((GradientFill.GradientStop)list[i+1]).Color.Components.Length; j++)
				{
					writer.Write(((GradientFill.GradientStop)list[i+1]).Color.Components[j].ToString().Replace(',', '.')); writer.Write(' ');
				}
				writer.WriteLine("]");

				writer.WriteLine("/N 1");
				writer.Write(">>");
			}
			writer.WriteLine(" ]");
			
			writer.Write("/Bounds [");
			for (int i=1; i<list.Count-1; i++)
			{
				writer.Write(((GradientFill.GradientStop)list[i]).Position.ToString().Replace(',', '.'));
				writer.Write(' ');
			}
			writer.WriteLine("]");

			writer.Write("/Encode [");
			for (int i=0; i<list.Count-1; i++)
			{
				writer.Write("0 1 ");
			}
			writer.WriteLine("]");
			
			writer.WriteLine(">> >>");
			// The shading dictionary on the stack is placed as /Shading in a PatternType 2
			// dictionary. That dictionary is then defined as a Pattern resource under the name
			// pushed at the top.
			writer.WriteLine("2 dict dup begin /PatternType 2 def exch/Shading exch def end /Pattern defineresource pop");
			writer.Flush();

			resources.Add(name, temp);
			return name;
		}
		#endregion

		#region WriteImage
		/// <summary>
		/// Takes the previewed name, then moves the counter so that name is used up. The image
		/// bytes are wrapped in a ReusableStreamDecode filter that reads currentfile up to
		/// %%EndData, and the filter is bound to the name so the data can be read more than once.
		/// </summary>
		public string WriteImage(MemoryStream ImageStream)
		{
			string name = NextImageName();
			imageCount++;
			
			MemoryStream temp = new MemoryStream();
			StreamWriter writer = new StreamWriter(temp);
			writer.WriteLine("\ncurrentfile <</EODCount 0 /EODString (%%EndData) >> /SubFileDecode filter\n/ReusableStreamDecode\n%%BeginData\nfilter");
			writer.Flush();
			
			temp.Seek(0, SeekOrigin.End);
			ImageStream.WriteTo(temp);
			temp.Seek(0, SeekOrigin.End);
			
			writer = new StreamWriter(temp);
			writer.Write("\n%%EndData\n/");
			writer.Write(name);
			writer.WriteLine(" exch def");
			writer.Flush();
			
			resources.Add(name, temp);
			return name;
		}
		#endregion

		#region WriteForm
		/// <summary>
		/// Writes only the inner entries of the form dictionary, with the content as the PaintProc
		/// body. Save adds the /name &lt;&lt; ... &gt;&gt; def wrapper around it.
		/// </summary>
		public string WriteForm(MemoryStream content, Rectangle2 bounds)
		{
			string name = NextFormName();
			formCount++;
			
			MemoryStream temp = new MemoryStream();
			StreamWriter writer = new StreamWriter(temp);
			writer.WriteLine("/FormType 1");
			writer.WriteLine("/Matrix [1 0 0 1 0 0]");
			writer.Write("/BBox [");
			writer.Write(bounds.Left.ToString().Replace(',', '.')); writer.Write(' ');
			writer.Write(bounds.Bottom.ToString().Replace(',', '.')); writer.Write(' ');
			writer.Write(bounds.Right.ToString().Replace(',', '.')); writer.Write(' ');
			writer.Write(bounds.Top.ToString().Replace(',', '.')); writer.WriteLine(']');
			writer.WriteLine("/PaintProc");
			writer.Write('{');
			writer.Flush();
			
			temp.Seek(0, SeekOrigin.End);
			content.WriteTo(temp);
			temp.WriteByte((byte)'\n');
			temp.WriteByte((byte)'}');
			
			resources.Add(name, temp);
			return name;
		}
		#endregion

		#region NextImageName
		/// <summary>
		/// Previews the next image name without using it up: with 9 images used it returns
		/// PS_FormImage10. Two previews in a row give the same name.
		/// </summary>
		public string NextImageName()
		{
			imageCount++;
			string numberText;
			if (imageCount < 10)
				numberText = '0' + imageCount.ToString();
			else
				numberText = imageCount.ToString();

			string name = "PS_FormImage" + numberText;
			imageCount--;
			return name;
		}
		#endregion

		#region NextFormName
		public string NextFormName()
		{
			formCount++;
			string numberText;
			if (formCount < 10)
				numberText = '0' + formCount.ToString();
			else
				numberText = formCount.ToString();

			string name = "PS_Form" + numberText;
			formCount--;
			return name;
		}
		#endregion

		#region AddFont
		/// <summary>
		/// Each call adds a new entry. FindFontName matches fonts by Path, and GetFontName by
		/// reference.
		/// </summary>
		public string AddFont(IFont font)
		{
			if (font is DecoratedFont)
				font = (font as DecoratedFont).Parent;

			string name = NextFontName();
			fontCount++;
			
			resources.Add(name, font);
			return name;
		}
		#endregion

		#region NextFontName
		public string NextFontName()
		{
			fontCount++;
			string numberText;
			if (fontCount < 10)
				numberText = '0' + fontCount.ToString();
			else
				numberText = fontCount.ToString();

			string name = "PS_F" + numberText;
			fontCount--;
			return name;
		}
		#endregion

		#region FindFontName
		/// <summary>
		/// Returns the first entry, in Hashtable order, whose font has the same Path, or null.
		/// </summary>
		public string FindFontName(IFont font)
		{
			foreach (DictionaryEntry de in resources)
				if (de.Value is IFont && ((IFont)de.Value).Path == font.Path)
					return de.Key as string;
			return null;
		}
		#endregion

		#region GetFontName
		public string GetFontName(IFont font)
		{
			if (font is DecoratedFont)
				font = (font as DecoratedFont).Parent;

			foreach (string key in resources.Keys)
				if (resources[key] == font)
					return key;
			return null;
		}
		#endregion

		#region GetGradientName
		/// <summary>
		/// The caller's color is replaced through ref by the gradient clipped to bounds, even when
		/// no name is found. The lookup key is built from that clipped gradient.
		/// </summary>
		public string GetGradientName(ref IColor color, Rectangle2 bounds)
		{
			color = (color as GradientFill).ClipTo(bounds, GradientFill.Mapper);
			if (gradientNames[new GradientKey(color, bounds)] == null)
				return null;
			else return (string)gradientNames[new GradientKey(color, bounds)];
		}
		#endregion

		#region GetPatternName
		public string GetPatternName(PatternColor.PatternColorSpace space)
		{
			if (patternNames[space] == null)
				return null;
			else return (string)patternNames[space];
		}
		#endregion

		#region IsFormImageName
		/// <summary>
		/// The marker may appear anywhere in the name. Because image names also contain PS_Form,
		/// IsFormName is true for them as well.
		/// </summary>
		public bool IsFormImageName(string name)
		{
			return (name.IndexOf("PS_FormImage") != -1);
		}
		#endregion

		#region IsFormName
		public bool IsFormName(string name)
		{
			return (name.IndexOf("PS_Form") != -1);
		}
		#endregion

		#region IsFontName
		public bool IsFontName(string name)
		{
			if (resources[name] is IFont)
				return true;
			return false;
		}
		#endregion

		#region IsPatternName
		public bool IsPatternName(string name)
		{
			return (name.IndexOf("PS_Patt") != -1);
		}
		#endregion

		#region IsGradientName
		public bool IsGradientName(string name)
		{
			return (name.IndexOf("PS_Grad") != -1);
		}
		#endregion

		#region AppendGradientShadings
		/// <summary>
		/// For each gradient, adds a line that fetches its Pattern resource and binds it under a
		/// Shd_ name, e.g. /PS_Grad01 /Pattern findresource  /Shd_PS_Grad01 exch def.
		/// </summary>
		public void AppendGradientShadings(ref string text)
		{
			foreach (string name in GetResources().Keys)
			{
				if (IsGradientName(name))
					text += '/' + name + " /Pattern findresource  /Shd_"+name+" exch def\n";
			}
		}
		#endregion

		#region AppendPatternResources
		/// <summary>
		/// Same as for gradients, binding each tiling pattern under a Ptrn_ name.
		/// </summary>
		public void AppendPatternResources(ref string text)
		{
			foreach (string name in GetResources().Keys)
			{
				if (IsPatternName(name))
					text += '/' + name + " /Pattern findresource  /Ptrn_"+name+" exch def\n";
			}
		}
		#endregion

		#region Save
		/// <summary>
		/// The header must come first. The resources then follow in Hashtable order.
		/// </summary>
		public void Save(Stream stream, int PageCount)
		{
			WriteHeader(stream, PageCount);
			// The image test comes before the form test, because image names also match the
			// PS_Form marker. Fonts are recognised by stored type, not by prefix.
			foreach (string name in GetResources().Keys)
				if (IsFontName(name))
					WriteFont(resources[name] as IFont, stream);
				else if (IsGradientName(name))
					((MemoryStream)resources[name]).WriteTo(stream);
				else if (IsPatternName(name))
					((MemoryStream)resources[name]).WriteTo(stream);
				else if (IsFormImageName(name))
					((MemoryStream)resources[name]).WriteTo(stream);
				else if (IsFormName(name))
				{
					MemoryStream tStream = new MemoryStream();
					tStream = (MemoryStream)resources[name];
					// Casts each character to a byte, so form names are written as single-byte
					// text.
					byte[] fName = new byte[name.Length];
					for (int i=0; i<name.Length; i++)
						fName[i] = (byte)name[i];
					stream.WriteByte((byte)'\n');
					stream.WriteByte((byte)'/');
					stream.Write(fName, 0, fName.Length);
					stream.WriteByte((byte)'\n');
					stream.WriteByte((byte)'<');
					stream.WriteByte((byte)'<');
					stream.WriteByte((byte)'\n');
					tStream.WriteTo(stream);
					stream.Seek(0, SeekOrigin.End);
					byte[] end = {(byte)'\n', (byte)'>', (byte)'>', (byte)'\n',
									 (byte)'d', (byte)'e', (byte)'f', (byte)'\n', (byte)'\n'};
					stream.Write(end, 0, end.Length);
				}
			stream.Seek(0, SeekOrigin.End);
		}
		#endregion
	}
	#endregion
}
