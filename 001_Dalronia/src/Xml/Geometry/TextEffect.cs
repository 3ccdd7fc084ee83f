/*
 * Lays out one line of text at a fixed size of 12 and builds the transform n0112, which fits the
 * text into the shape's box and rotates it. Init reads the text and the reversed, align-to-path
 * and fit-to-box flags from attributes, and the font family from this node's style. It then
 * measures the glyphs and writes the style angle back to the host as n336E. Paint draws only when
 * one of the two flags is set and the host has a path. For align-to-path it adds a skew derived
 * from the path's first two points, then sends every laid-out glyph through a GlyphWriter.
 * TextSegment is the single run that hands the whole string to TextLayout.
 */
using System;
using Dalronia.n0001;
using Dalronia.Drawing;
using Dalronia.Drawing.Document;
using Dalronia.Unicode;

namespace Dalronia.XML.Geometry
{
	internal class TextEffect : TextBase
	{
		public bool IsReversed { get { return isReversed; } set { isReversed = value; } }
		
		private ShapeContext host;
		private bool isReversed;
		private string text;	// text
		private string fontFamily;	// font-family
		private bool alignToPath;
		private bool fitToBox;
		private double angle;	// angle
		/// <summary>
		/// Init replaces both lists, which then hold the index and code of each glyph whose index
		/// is nonzero.
		/// </summary>
		private System.Collections.ArrayList glyphIndices = new System.Collections.ArrayList();
		private System.Collections.ArrayList glyphCodes = new System.Collections.ArrayList();

		/// <summary>
		/// ascent and descent are multiplied by hsize when the destination box is built, but
		/// totalWidth is not.
		/// </summary>
		private double totalWidth;
		private double lineHeight;
		private double ascent;

		private double descent;
		private TextLayout layout;
		
		public TextEffect(AttributeName name, ParseContext namespaceURI, PropertyParser localName) : base(name, namespaceURI, localName)
		{
		}
		public TextEffect()
		{
		}
		internal override void Init(ShapeContext shape)
		{
			host = shape;
			foreach (System.Collections.DictionaryEntry o in Attributes)
			{
				switch (((AttributeName)o.Key).n0BA5)
				{
					// A keyword of type 2 sets the flag and any other type clears it. Cases 232
					// and 233 follow the same rule.
					case 406:
						if (((KeywordValue)o.Value).Type == 2)
							isReversed = true;
						else
							isReversed = false;
						break;
					case 572:
						text = ((StyleString)o.Value).String;
						break;
					case 232:
						if (((KeywordValue)o.Value).Type == 2)
							alignToPath = true;
						else
							alignToPath = false;
						break;
					case 233:
						if (((KeywordValue)o.Value).Type == 2)
							fitToBox = true;
						else
							fitToBox = false;
						break;
				}
			}

			if (Style != null)
			{
				foreach (System.Collections.DictionaryEntry entry in Style.n336C)
				{
					switch (((AttributeName)entry.Key).n0BA5)
					{
						case 247: // font-family
							// Only the first entry of the font-family list is used.
							fontFamily = ((StyleString)((ListValue)entry.Value).Items[0]).String;
							break;
					}
				}
			}
			// The angle, in unit n336D, is copied onto the host as n336E and read back from there
			// before the rotation is applied.
			if (host.Style != null && host.Style.GetValue(PropertyIds.n336B) != null)
				angle = ((LengthValue)host.Style.GetValue(PropertyIds.n336B)).GetLength(LengthUnit.n336D, host);
			host.n336E = angle;

			// Lay out text
            TextRunList hinput = new TextRunList();
                hinput.Add(new TextSegment(text));

			// The same size of 12 is passed to both the TextStyle and the TextLayout.
			int hsize = 12;
            TextStyle houtput = new TextStyle(hsize);
				houtput.FontQuery = new Dalronia.Drawing.FontDefaults.FontSpec(new Dalronia.Drawing.FontDefaults.FontFamily[] { new Dalronia.Drawing.FontDefaults.FontFamily(fontFamily) }
					, Dalronia.Drawing.FontDefaults.FontStyle.Normal, 400, 100);

                layout = new TextLayout(hinput, houtput, host.n3287.Resources, Dalronia.n0001.Direction.n0BF3, null, hsize);
				totalWidth = 0.0;

				// Starting at negative infinity lets the first measured glyph set both values. If
				// no glyph has a nonzero index, they stay infinite and the check below returns
				// early.
				descent = double.NegativeInfinity;
				ascent = double.NegativeInfinity;
				glyphIndices = new System.Collections.ArrayList();
				glyphCodes = new System.Collections.ArrayList();
				foreach (Dalronia.Unicode.TextLayout.Glyph h in layout.n216A)
				{
					if (h.Font is Dalronia.Drawing.FontDefaults.FontWrapper)
						h.Font = ((Dalronia.Drawing.FontDefaults.FontWrapper)h.Font).Parent;
					// Glyphs with index 0 add nothing to the width or metrics, but Paint still
					// writes them.
					if (h.n216B != 0)
					{
						glyphIndices.Add(h.n216B);
						glyphCodes.Add(h.n199B);
	
						descent = Math.Max(descent, h.Font.n0212[h.n216B].n11B5);
						ascent = Math.Max(ascent, h.Font.n0212[h.n216B].n10A0);
						
						totalWidth += h.Width(false);
					}
				}
				lineHeight = ascent + descent;
		
			n0001.Bounds dest;
				// With ascent 0.8, descent 0.2 and hsize 12, alignToPath gives a box from y 0 to
				// 7.2. Otherwise the second and fourth arguments are -2.4 and 9.6.
				if (alignToPath)
					dest = new n0001.Bounds(0, 0, totalWidth, ascent*hsize - descent*hsize);
				else
					dest = new n0001.Bounds(0, -descent*hsize, totalWidth, ascent*hsize);
			
			// inner stays empty unless fitToBox is set. In that case it takes the width and height
			// from the host style properties n0173 and n0174.
			n0001.Bounds inner = new n0001.Bounds();
			if (fitToBox)
                inner = new n0001.Bounds(0, 0, ((LengthValue)host.Style.GetValue(PropertyIds.n0173)).GetLength(LengthUnit.n1C56, host), ((LengthValue)host.Style.GetValue(PropertyIds.n0174)).GetLength(LengthUnit.n1C56, host));

			// A zero width or line height, or a NaN or infinite descent, returns here, before
			// n0112 is reassigned.
			if (totalWidth * lineHeight == 0 || double.IsNaN(descent * descent) 
				|| double.IsInfinity(descent * descent))
				return;

			// Setup transform
			n0112 = Dalronia.Drawing.AffineMatrix.n0077(dest, inner);
			angle = host.n336E;
			
			// The rotation is about the centre of inner and is appended after the box-fitting
			// transform.
			n0112.Multiply(Dalronia.Drawing.AffineMatrix.n0C81(angle, 
				inner.Width / 2, inner.Height / 2), Dalronia.Drawing.AffineMatrix.n01A2.Append);
		}
		
		internal override void Paint(PathBuilder builder)
		{
			// This reads as (!alignToPath && !fitToBox) || host.Path == null. Drawing happens only
			// if a flag is set and a path exists.
			if (!alignToPath && !fitToBox || host.Path == null)
				return;
			
			double x = 0;
			
			if (alignToPath && host.Path != null && host.Path.n0C2A != null)
			{
				ShapePath path = host.Path.n0C2A;
				
				// The first four values of path n0C2A form two points, which are mapped through
				// host.n0112.
				n0001.Point a = new Dalronia.n0001.Point(path.GetValue(0, host), path.GetValue(1, host));
				n0001.Point b = new Dalronia.n0001.Point(path.GetValue(2, host),path.GetValue(3, host));

				a = host.n0112.Transform(a);
				b = host.n0112.Transform(b);

				double h = ((LengthValue)host.Style.GetValue(PropertyIds.n0174)).GetLength(LengthUnit.n1C56, host);
				double w = ((LengthValue)host.Style.GetValue(PropertyIds.n0173)).GetLength(LengthUnit.n1C56, host);
				
				// Example: h=100, a.Y=10, b.Y=60 gives offset 50. With w=200 the appended matrix
				// is (1, 0.25, 0, 0.5, 0, 0).
				double offset = h - (b.Y - a.Y);
				
				n0112.Multiply(new AffineMatrix(1, (h-offset)/w, 0, offset/h, 0, 0), AffineMatrix.n01A2.Append);
			}
            builder.n0625(n0112);

			builder.n0607(host.n330F);
            // x is still 0 here, and that value is passed as the pen argument and the writer's
            // start position.
            GlyphWriter curr = GlyphWriter.Create(builder, Dalronia.n0001.PenStyle.Create(x, 1, false)
				, Dalronia.n0001.PenStyle.None, x, 0);
			curr.n109A(Dalronia.n0001.Direction.n0BF3
					, n0112.Transform(new n0001.Point2D(0, 0)));
            // Every glyph is written here, including those with index 0 that Init left out of the
            // measurements.
            foreach (Dalronia.Unicode.TextLayout.Glyph appc in layout.n216A)
				curr.n109C(appc.n199B, appc.n216B, appc.n1C28, appc.Font, appc.FontSize, appc.n0D4C, 0);
			curr.Flush();
		}
		
		/// <summary>
		/// A single text run over the whole string. It has no parent, contents or properties, no
		/// spacing or tracking, is always breakable, and AdjustFont returns the style unchanged.
		/// </summary>
		internal class TextSegment : Dalronia.Unicode.TextRunBase
		{
			int start = 0;
			int length = 0;
			string text; // buffer
			Dalronia.Drawing.FontDefaults.FontFace font;

            internal TextSegment(string value) { text = value; }
            public Dalronia.Unicode.TextRunBase Parent { get { return null; } }
			public Dalronia.Unicode.TextRunKind Type { get { return Dalronia.Unicode.TextRunKind.Text; } }
			public System.Collections.IList Contents { get { return null; } }

			/// <summary>
			/// start and length stay 0 unless they are changed through these setters.
			/// </summary>
			public int StartIndex { get { return start; } set { start = value; } }
			public int Length { get { return length; } set { length = value; } }
			public string Text { get { return text; } }
			public Dalronia.Drawing.FontDefaults.FontFace Font
			{
				get { return font; }
				set { font = value; }
			}

            public Dalronia.Unicode.TextStyle AdjustFont(Dalronia.Unicode.TextStyle style, double size)
			{
				return style;
			}

			public int SpaceBefore { get { return 0; } }
			public int SpaceAfter { get { return 0; } }
			public int Tracking { get { return 0; } }
			public bool IsBreakable { get { return true; } }
			public System.Collections.Hashtable GetProperties()
			{
				return null;
			}
			
			public byte GetBreakClass(Dalronia.n0001.Direction direction, Dalronia.Unicode.TextLayout.Glyph glyph)
			{
				return 0;
			}

            TextSpacing spacing;
			public Dalronia.Unicode.TextSpacing Spacing
			{
				get { return spacing; }
				set { spacing = value; }
			}
			public void Reset(){}
			public void Attach(Dalronia.Unicode.TextLayout textLayout) {}
		}
		public void RenderGlyph(Dalronia.Unicode.TextLayout.Glyph glyph, PathBuilder builder, Dalronia.n0001.Point origin, double rotation)
		{
			
		}
	}
}
