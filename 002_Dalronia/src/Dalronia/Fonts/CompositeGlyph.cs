/*
 * Represents a TrueType composite glyph, whose outline is made from other glyphs of the same
 * GlyphTable, each placed through its own affine matrix. Load parses the component records lazily
 * from the stream at dataOffset. Draw combines each component's matrix with the caller's, loads
 * the referenced glyph on demand and draws it recursively. Save writes the records back in the
 * same layout. A per-thread set of the glyphs now being drawn stops any chain of components that
 * leads back to a glyph already being drawn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Drawing.Drawing2D;

namespace Dalronia.Fonts
{
	/// <summary>
	/// Класс, описывающий составной глиф (composite glyph description).
	/// Состоит из <see cref="CompositeGlyph.Component"/>.
	/// </summary>
	///<remarks>
	/// Доки: "комбинированные описания глифов - это описания глифов, которые созданы 
	/// путём объединения частей других глифов.
	/// [...] 
	/// Компоненты, объединённые в комбинированный глиф, могут быть сами описаны 
	/// комбинированными глифами. Существует только один уровень вложенности, который может
	/// быть объединён в один глиф. Поэтому нужно избежать сложных вложений. 
	/// Воизбежание катастрофической рекурсии, не забывайте выполнить проверку на 
	/// наличие глифов, всосдержащих комбинированные глифы публичных (public) шрифтов"
	/// Цитата: Microsoft, 1997. The TrueType Font File. Document Version 1.66. - London, 1999. c.83-84.
	///</remarks>
	class CompositeGlyph : Glyph
	{
		/// <summary>
		/// This is where component glyphs come from. Its Glyphs entries are filled on demand
		/// through LoadGlyph during Draw.
		/// </summary>
		private GlyphTable glyphTable;
		/// <summary>
		/// Holds Component objects in stream order. Only Load fills it, so outside code reads it
		/// through Components.
		/// </summary>
		private ArrayList components = new ArrayList();

		/// <summary>
		/// Составные глифы, которые рисуются в данный момент в текущем потоке
		/// (для обнаружения циклических ссылок между компонентами).
		/// </summary>
		[ThreadStatic]
		private static HashSet<CompositeGlyph> glyphsInDrawing;

		/// <summary>
		///  Конструктор
		/// </summary>
		/// <param name="stream">Поток, содержащий описание глифа.</param>
		/// <param name="glyphTable">Ссылка на экземпляр <see cref="GlyphTable"/>.</param>
		public CompositeGlyph(Stream stream, GlyphTable glyphTable)
			: base(stream)
		{
			this.glyphTable = glyphTable;
		}

		/// <summary>
		/// Загружает список компонентов составного глифа.
		/// </summary>
		public override void Load()
		{
			// Parsing happens at most once; later calls keep the list built the first time.
			if (loaded)
				return;
			// dataOffset points just past the contour count and the bounding box, where the first
			// component record begins.
			stream.Seek(dataOffset, SeekOrigin.Begin);
			var transformationComponents = new Single[6];
			ushort cFlags = 0,
				glyphIndex = 0; //indicates the glyph index that is the component
			// Records repeat while the previous record's flags have bit 32 set; the last record
			// has it clear.
			do
			{
				// The matrix is reset to identity for each record, so a component without scale
				// flags gets no leftover values from the one before. The indices follow the Matrix
				// constructor order: m11, m12, m21, m22, dx, dy.
				transformationComponents[1] = transformationComponents[2] = transformationComponents[4] = transformationComponents[5] = 0.0F;
				transformationComponents[0] = transformationComponents[3] = 1.0F;
				cFlags = (ushort)FontReader.ReadUInt16(stream);
				glyphIndex = (ushort)FontReader.ReadUInt16(stream);
				Int32 nTransatX, nTransatY;
				// Here flag value 1 selects 16-bit arguments and value 2 selects signed ones: 0
				// means unsigned bytes, 1 unsigned words, 2 signed bytes and 3 signed words.
				switch (cFlags & 3) // first two bits - argument format
				{
				case 0:
					nTransatX = stream.ReadByte();
					nTransatY = stream.ReadByte();
					break;
				case 1:
					nTransatX = FontReader.ReadUInt16(stream);
					nTransatY = FontReader.ReadUInt16(stream);
					break;
				case 2:
					nTransatX = (sbyte)stream.ReadByte();
					nTransatY = (sbyte)stream.ReadByte();
					break;
				case 3:
					nTransatX = FontReader.ReadInt16(stream);
					nTransatY = FontReader.ReadInt16(stream);
					break;
				default:
					nTransatX = 0;
					nTransatY = 0;
					break;
				}
				// The arguments become the translation only when bit 2 is set. Otherwise they are
				// read only to step past them, and the offset stays zero.
				if ((cFlags & 2) != 0) // генерация действительного смещения
				{
					transformationComponents[4] = nTransatX;
					transformationComponents[5] = nTransatY;
				}
				// The scale flags are checked in this order and only one is used: 8 is one uniform
				// scale, 64 is separate x and y scales, and 128 is a full 2×2 matrix.
				if ((cFlags & 8) != 0)
				{
					transformationComponents[0] = transformationComponents[3] = (float)FontReader.n477D(stream);
				}
				else if ((cFlags & 64) != 0)
				{
					transformationComponents[0] = (float)FontReader.n477D(stream);
					transformationComponents[3] = (float)FontReader.n477D(stream);
				}
				else if ((cFlags & 128) != 0)
				{
					transformationComponents[0] = (float)FontReader.n477D(stream);
					transformationComponents[1] = (float)FontReader.n477D(stream);
					transformationComponents[2] = (float)FontReader.n477D(stream);
					transformationComponents[3] = (float)FontReader.n477D(stream);
				}
				components.Add(new CompositeGlyph.Component(glyphIndex, new Matrix(transformationComponents[0], transformationComponents[1], 
					transformationComponents[2], transformationComponents[3], 
					transformationComponents[4], transformationComponents[5])));
			}
			while ((cFlags & 32) != 0);
			loaded = true;
		}

		/// <summary>
		/// Draws each component with its own transform applied first and the caller's matrix after
		/// it.
		/// </summary>
		internal override void Draw(PathBuilder path, Matrix matrix)
		{

			Load();
			// A ThreadStatic field has no value on a thread that has not set it, so the set is
			// created lazily on each thread.
			if (glyphsInDrawing == null)
				glyphsInDrawing = new HashSet<CompositeGlyph>();
			// If this glyph is already being drawn on this thread, a chain of components has led
			// back to it. Drawing stops here instead of recursing without end.
			if (!glyphsInDrawing.Add(this))
				return;
			try
			{
				foreach (Component component in components)
				{
					// The matrix is cloned so the caller's matrix stays unchanged for the next
					// component. Multiply uses GDI+ prepend order, so the component transform is
					// applied before the caller's.
					Matrix combined = matrix.Clone();
					combined.Multiply(component.Transform);
					// Component glyphs are created in the table only when first needed.
					if (glyphTable.Glyphs[component.GlyphIndex] == null)
						glyphTable.LoadGlyph(component.GlyphIndex);
					glyphTable.Glyphs[component.GlyphIndex].Draw(path, combined);
				}
			}
			finally
			{
				// Removing the glyph in finally keeps the set correct even if drawing a component
				// throws, so a later draw of this glyph is not skipped.
				glyphsInDrawing.Remove(this);
			}
		}

		/// <summary>
		/// Рисует глиф с помощью <see cref="PathBuilder"/>.
		/// </summary>
		/// <param name="path">Объект <see cref="PathBuilder"/>, который нужно использовать для рисования глифа.</param>
		public override void Draw(PathBuilder path)
		{
			// Drawing starts from the identity matrix.
			Draw(path, new Matrix(1, 0, 0, 1, 0, 0));
		}
		
		public ArrayList Components
		{
			// Reading the components triggers parsing first.
			get { Load(); return components; }
		}

		public override bool IsEmpty
		{
			// A composite is never reported empty, even if its components draw nothing.
			get { return false; }
		}

		public override void Save(Stream stream)
		{
			Load();
			// The header is a contour count of -1, which marks the record as composite, followed
			// by the bounding box read by the constructor.
			FontWriter.WriteInt16(stream, -1);
			FontWriter.WriteInt16(stream, bounds.Left);
			FontWriter.WriteInt16(stream, bounds.Top);
			FontWriter.WriteInt16(stream, bounds.Right);
			FontWriter.WriteInt16(stream, bounds.Bottom);
			for (int i = 0; i < components.Count; i++)
			{
				Component component = (Component)components[i];
				// Starting from 3 writes every offset as a signed 16-bit x/y value.
				ushort cFlags = 3;
				float[] transfVals = component.Transform.Elements;
				// Picks the smallest scale form that holds the matrix. Any non-zero m12 or m21
				// gives 128. Otherwise, unequal diagonal values give 64, an equal diagonal other
				// than 1 gives 8, and identity adds no flag. For example, a scale of (0.5, 0.5)
				// gives flags 3|8 = 11.
				if (transfVals[1] != 0 || transfVals[2] != 0)
					cFlags |= 128;
				else if (transfVals[0] != 1 || transfVals[3] != 1)
					//переменные scale
					if (transfVals[0] != transfVals[3])
						cFlags |= 64;
					else
						cFlags |= 8;
				// Bit 32 is set on every record but the last, so Load keeps reading until the
				// final one.
				if (components.Count != i + 1)
					cFlags |= 32;
				FontWriter.WriteUInt16(stream, cFlags);
				FontWriter.WriteUInt16(stream, (uint)component.GlyphIndex);
				switch (cFlags & 3)
				{
				case 0:
					stream.WriteByte((byte)transfVals[4]);
					stream.WriteByte((byte)transfVals[5]);
					break;
				case 1:
					FontWriter.WriteUInt16(stream, (uint)transfVals[4]);
					FontWriter.WriteUInt16(stream, (uint)transfVals[5]);
					break;
				case 2:
					stream.WriteByte((byte)transfVals[4]);
					stream.WriteByte((byte)transfVals[5]);
					break;
				default:
					// The translation is truncated toward zero to an integer.
					FontWriter.WriteInt16(stream, (Int32)transfVals[4]);
					FontWriter.WriteInt16(stream, (Int32)transfVals[5]);
					break;
				}
				//матрица симметрична, три случая:
				if ((cFlags & 8) != 0)
					FontWriter.n477F(stream, transfVals[0]);
				else if ((cFlags & 64) != 0)
				{
					FontWriter.n477F(stream, transfVals[0]);
					FontWriter.n477F(stream, transfVals[3]);
				}
				else if ((cFlags & 128) != 0)
				{
					FontWriter.n477F(stream, transfVals[0]);
					FontWriter.n477F(stream, transfVals[1]);
					FontWriter.n477F(stream, transfVals[2]);
					FontWriter.n477F(stream, transfVals[3]);
				}
				//иначе матрица тождественна
			}
		}
    
		/// <summary>
		/// Вспомогательный класс, описывающий одну компоненту составного глифа
		/// </summary>
		public class Component
		{
			/// <summary>
			/// Index into the owning GlyphTable's Glyphs, used by Draw to find the glyph to draw.
			/// </summary>
			private int glyphIndex;
			private Matrix transform;

			public Component(int glyphIndex, Matrix transform)
			{
				this.glyphIndex = glyphIndex;
				// The matrix is kept as given. Draw multiplies a clone of the caller's matrix by
				// it and does not change it.
				this.transform = transform;
			}

			public int GlyphIndex
			{
				get { return glyphIndex; }
				set { glyphIndex = value; }
			}

			public Matrix Transform
			{
				get { return transform; }
			}
		} // class Component
	} // class CompositeGlyph
} // namespace Dalronia.Fonts
