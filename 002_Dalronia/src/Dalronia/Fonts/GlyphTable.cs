/*
 * Holds a font's glyph outlines and decodes each one lazily from a shared stream, between
 * consecutive entries of an offset list. Subset keeps only the requested glyphs, in the order
 * given, and renumbers composite components through the glyph map. Save then writes every glyph,
 * pads each to an even length, and replaces the offset list with the new positions.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;

namespace Dalronia.Fonts {
	internal class GlyphTable : IFontWriter {
		private System.IO.Stream stream;
		private List<int> offsets = new List<int>();
		private List<Glyph> glyphs = new List<Glyph>();

		public GlyphTable() {
		}

		public GlyphTable(System.IO.Stream stream, List<int> offsets) {
			this.stream = stream;
			this.offsets = offsets;
			// There is one slot per glyph, because N+1 offsets bound N glyphs; each slot stays
			// null until LoadGlyph decodes it.
			for (int i = 0; i < offsets.Count - 1; i++) {
				glyphs.Add(null);
			}
		}

		internal void AddGlyph(Glyph glyph) {
			glyphs.Add(glyph);
		}

		[CffMember]
		public List<Dalronia.Fonts.Glyph> Glyphs {
			get { return glyphs; }
		}

		public void LoadGlyph(int glyphIndex) {
			if (glyphs[glyphIndex] == null) {
				glyphs[glyphIndex] = Dalronia.Fonts.Glyph.Create(
					Dalronia.IO.SubStream.Create(stream, Offsets[glyphIndex], Offsets[glyphIndex + 1] - Offsets[glyphIndex]),
					this);
			}
		}

		public Rectangle GetBBox(int glyphIndex) {
			LoadGlyph(glyphIndex);
			return glyphs[glyphIndex].BBox;
		}

		public List<int> Offsets {
			get {
				return offsets;
			}
		}

		/**
		 * @return 1 if glyphs have 4-byte adressation
		 */
		public int IndexToLocFormat {
			get {
				// Empty or missing offsets give 0; otherwise a final offset of 70000 gives 1 and
				// one of 60000 gives 0.
				if (offsets == null || offsets.Count == 0) {
					return 0;
				}
				// Check compatibility with loca table
				return offsets[offsets.Count - 1] > 65525 ? 1 : 0;
			}
		}

		public void Subset(List<int> glyphIds, List<int> glyphMap) {
			List<Glyph> newGlyphs = new List<Glyph>();
			foreach (int i in glyphIds) {
				LoadGlyph(i);
				newGlyphs.Add(glyphs[i]);
			}
			glyphs = newGlyphs;

			foreach (object obj in glyphs) {
				CompositeGlyph cg = obj as CompositeGlyph;
				if (cg != null) {
					for (int i = 0; i < cg.Components.Count; i++) {
						CompositeGlyph.Component comp = cg.Components[i] as CompositeGlyph.Component;
						// glyphMap takes an old glyph index to its new position, so component
						// references must be remapped after subsetting.
						comp.GlyphIndex = glyphMap[comp.GlyphIndex];
					}
				}
			}
		}

		public void Save(System.IO.Stream stream, IFontStamp stamp) {
			List<int> newOffsets = new List<int>();
			newOffsets.Add(0);

			int offset = (int)stream.Position;

			for (int i = 0; i < glyphs.Count; i++) {
				LoadGlyph(i);
				glyphs[i].Save(stream);
				// Positions are relative to where writing began; a 37-byte first glyph is padded
				// to 38, which becomes the second offset.
				int offset2 = (int)stream.Position - offset;
				if (offset2 % 2 == 1) {
					stream.WriteByte(0); // pad to word boundary
					offset2++;
				}
				newOffsets.Add(offset2);
			}

			offsets = newOffsets;
		}

		public double Version {
			get { return 0; }
		}
	}
}
