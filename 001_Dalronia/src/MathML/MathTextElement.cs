/*
 * Lays out and draws a run of MathML text. Format walks the characters once: it picks a font for
 * each one, measures width, ascent and descent, and turns spacing entries into x offsets. Paint
 * then walks the same characters again and draws each group of neighbouring characters that share
 * a font as one text run. Format must run before Paint, because Paint reads the glyphs array and
 * the numeric offsets that Format writes back into the element's Spacings list. A character with
 * no font is replaced by a substitute sequence or by '?'; the '?' case makes the whole box paint
 * red.
 */
namespace Dalronia.MathML
{
	using RgbColor = Dalronia.Drawing.Colors.RgbColor;
	using System;
	using System.Drawing;
	using System.Collections;

	using Dalronia.Core;
	using Dalronia.Drawing;
	using Dalronia.Drawing.Document;
	using Dalronia.Drawing.Colors;
	using Dalronia.Drawing.Fonts;
	using Dalronia.Xml;

	internal class MathTextElement : LayoutBox
	{
		/// <summary>
		/// Characters to lay out. Format edits them in place when it substitutes missing
		/// characters, so this can grow longer than the source text.
		/// </summary>
		protected System.Text.StringBuilder chars;
		protected double scale;
	
		/// <summary>
		/// Runs parallel to chars: the font chosen for each position, or null where the position is
		/// a spacing entry.
		/// </summary>
		protected IFont[] glyphs;
		public MathTextElement(LayoutBox parent, AttributeHelper attributes) : base(parent, attributes)
		{
			if (attributes != null)
			{
				chars = new System.Text.StringBuilder(attributes.Text);
			}

			// Computed once from the node; every font metric is multiplied by it.
			scale = FontDescriptor.ComputeScale(this.Node);
		}

		protected override void Format(FontProvider fonts)
		{
			double width = 0;
			AttributeHelper element = this.Node as AttributeHelper;
			double descent = double.NegativeInfinity;
			double ascent = double.NegativeInfinity;

			FontDescriptor descriptor = new FontDescriptor(this.Node.Variant, this.Node.Direction,
				this.Node.FontStyle, this.Node.FontFamily, this.Node.Context.Config);

			glyphs = new IFont[chars.Length];

			bool resources = true;
			bool needAdditional = false;
			for(int i = 0; i < chars.Length; ++i)
			{
				// After a substitution has changed the descriptor's style and weight, later
				// characters start again from a descriptor built from the node's own settings.
				if(needAdditional)
				{
					descriptor = new FontDescriptor(this.Node.Variant, this.Node.Direction,
						this.Node.FontStyle, this.Node.FontFamily, element.Context.Config);
				}

				if(element.Spacings != null)
				{
					// A string at position i marks a spacing instead of a glyph. It is either
					// "widthOf:" plus a character whose extent is borrowed, or a length parsed by
					// LengthAttribute.
					string xmlUnits = element.Spacings[i] as string;
					if(xmlUnits != null)
					{
						if(xmlUnits.StartsWith("widthOf:"))
						{
							// The reference character follows the eight-character prefix, so
							// "widthOf:m" measures 'm'.
							char cc = xmlUnits[8];
							IFont font = fonts.FindFont(descriptor, cc, false, ref resources);
							if(font != null)
							{
								int font_i = (int) font.Glyphs[(int)cc];
								width += scale*(font.Metrics[font_i].Left + font.Metrics[font_i].Right);
							}
						}
						else 
						{
							width += (new LengthAttribute(null, xmlUnits)).ToDouble(scale, 0, 0);
						}
						glyphs[i] = null;
						// The string is replaced by the running width so far, a double that Paint
						// uses as the x offset from the box's left edge.
						element.Spacings[i] = width;
						continue;
					}
				}

				glyphs[i] = fonts.FindFont(descriptor, chars[i], false, ref resources);
				if(glyphs[i] != null)
				{
					int glyphIndex = (int) glyphs[i].Glyphs[(int)chars[i]];
					// Advance is the larger of the advance width and the extent Left+Right; for
					// example, Width 500 and Left+Right 520 at scale 0.01 adds 5.2.
					width += scale*System.Math.Max(glyphs[i].Metrics[glyphIndex].Width, 
						glyphs[i].Metrics[glyphIndex].Left + 
						glyphs[i].Metrics[glyphIndex].Right);
					// Keeps the largest scaled Top and Bottom seen over all measured glyphs.
					descent = System.Math.Max(descent, scale * glyphs[i].Metrics[glyphIndex].Top);
					ascent = System.Math.Max(ascent, scale * glyphs[i].Metrics[glyphIndex].Bottom);				
				}
				else 
				{
					MathAlphabetEntry xmlReader = this.Node.Context.XmlReader.GetGlyph(chars[i]);
					if(xmlReader != null)
					{
						this.Node.Context.Log.Warnings.Add(new Warning("Character wasn't found in fonts ( charCode=" + (int)chars[i] + " ): appropriate substitution used", "Dalronia.MathML", MathElement.CreateSource(this.Node)));

						// The substitute's first character takes this position and the rest is
						// inserted after it, which shifts the later source characters right.
						chars[i] = xmlReader.Text[0];
						if(xmlReader.Text.Length > 0)
						{
							chars.Insert(i + 1, xmlReader.Text.Substring(1, xmlReader.Text.Length - 1));
						}

						if(xmlReader.Text.Length > 1)
						{
							// Grows glyphs so it stays as long as chars after the insertion.
							IFont[] extFonts = glyphs;
							glyphs = new IFont[glyphs.Length + xmlReader.Text.Length - 1];
							for(int j = 0; j < i; ++j)
							{
								glyphs[j] = extFonts[j];
							}
							for(int j = i + xmlReader.Text.Length; j < extFonts.Length; ++j)
							{
								glyphs[j] = extFonts[j];
							}
						}

						// Substitute characters are looked up with the style and weight from the
						// alphabet entry.
						descriptor.Style = xmlReader.Style;
						descriptor.UnitsPerEm = (ushort)xmlReader.Weight;
						needAdditional = true;

						for(int j = i; j < i + xmlReader.Text.Length; ++j)
						{
							glyphs[j] = fonts.FindFont(descriptor, chars[j], false, ref resources);
							if(glyphs[j] != null)
							{
								int glyphIndex = (int) glyphs[j].Glyphs[(int)chars[j]];
								width += scale*System.Math.Max(glyphs[j].Metrics[glyphIndex].Width, 
									glyphs[j].Metrics[glyphIndex].Left + 
									glyphs[j].Metrics[glyphIndex].Right);
								descent = System.Math.Max(descent, scale * glyphs[j].Metrics[glyphIndex].Top);
								ascent = System.Math.Max(ascent, scale * glyphs[j].Metrics[glyphIndex].Bottom);				
							}
							else
							{
								// No font for the substitute either: write '?' and step back so
								// this position is measured again as '?'.
								chars[j] = '?';
								--j;
								isSpacer = true;
							} 
						}

						// Skips past the inserted substitute characters.
						i = i + xmlReader.Text.Length - 1;
					}
					else
					{
						this.Node.Context.Log.Warnings.Add(new Warning("Character wasn't found in fonts ( charCode=" + (int)chars[i] + " )", "Dalronia.MathML", MathElement.CreateSource(this.Node)));
						chars[i] = '?';
						// Steps back so the '?' is measured on the next pass; isSpacer makes Paint
						// use red.
						--i;
						isSpacer = true;
					}
				}
			}
			// If no glyph was measured (empty text or only spacings), ascent and descent get a
			// small positive value instead of negative infinity.
			if(descent == double.NegativeInfinity)
			{
				descent = 0.001;
			}
			if(ascent == double.NegativeInfinity) 
			{
				ascent = 0.001;
			}

			double shift = 0;
			this.Descent = (double)descent + shift;
			this.Ascent = (double)ascent + shift;
			            
			Start = 0;
			End = width;

			if(glyphs.Length > 0)
			{
				// Null when position 0 is a spacing entry.
				Font = glyphs[0];
			}
		}

		public override void Paint(Dalronia.Drawing.Document.Faces.PageOutput output, double baseline)
		{
			PaintBackground(output, baseline);
			AttributeHelper element = this.Node as AttributeHelper;
			if(this.Text.Length > 0)
			{
				output.CurrentDocument.SetCharacterSpacing(0);
				IColor color;

				if(!isSpacer)
				{
					color = this.Node.Size.ToColor(output.Resources);
				}
				else
				{
					color = (RgbColor)System.Drawing.Color.Red;
				}
				output.CurrentDocument.SetFillColor(color);

				double x_pos = this.AbsoluteX;
				output.CurrentDocument.MoveTextPosition(x_pos, baseline - this.AbsoluteShift);
				
				ArrayList gls = new ArrayList();
				ArrayList x_pos_arr = new ArrayList();

				// The loop body advances i: past a whole run of same-font characters, or by one
				// for a spacing position.
				for(int i = 0; i < this.chars.Length; )
				{
					if(this.glyphs[i] != null)
					{
						output.CurrentDocument.SetFont(glyphs[i], scale);

						int j = i;
						// Gathers neighbouring characters that share this font into one ShowText
						// call.
						for(; j < this.chars.Length && glyphs[i] == glyphs[j]; ++j)
						{
							char s = this.chars[j];
							int unic = s;
							int x = (int)glyphs[i].Glyphs[unic];
							gls.Add(glyphs[i].GetGlyphWidth(x));
							x_pos_arr.Add(unic);
							// Here the pen moves by the plain advance Width, while Format measured
							// max(Width, Left+Right).
							x_pos += glyphs[i].Metrics[x].Width * scale;
						}
					
						output.CurrentDocument.ShowText(gls, x_pos_arr);
						// Moves the pen to the end of the run just shown.
						output.CurrentDocument.MoveTextPosition(x_pos, baseline - this.AbsoluteShift);
						
						gls.Clear();
						x_pos_arr.Clear();
						i = j;
					}
					else 
					{
						if(element.Spacings != null && element.Spacings[i] != null)
						{
							// The stored value is the cumulative width Format recorded, so the pen
							// jumps to that offset from the box's left edge.
							double offset = (double) element.Spacings[i];
							output.CurrentDocument.MoveTextPosition(this.AbsoluteX + offset, baseline - this.AbsoluteShift);
						}
						++i;
					}
				}
			}
		}

		public System.Text.StringBuilder Text
		{
			get 
			{
				// Returns the live builder, so changes made through it change what Format lays
				// out.
				return chars;
			}
			set 
			{
				chars = value;
			}
		}
	}
}
