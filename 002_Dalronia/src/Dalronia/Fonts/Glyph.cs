/*
 * Abstract base for glyph outlines read from a TrueType glyph record. Create reads the contour
 * count and returns either an empty SimpleGlyph, a stream-backed SimpleGlyph or a CompositeGlyph.
 * The stream-backed constructor then reads the bounding box and records where the body starts.
 * Subclasses seek there in Load to parse the body, and draw it through PathBuilder.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;

namespace Dalronia.Fonts
{
	/// <summary>
	/// Класс, описывающий описание глифа (symbolic glyph description)
	/// Базовый класс для простых и составных глифов
	/// </summary>
	abstract class Glyph
	{
		/// <summary>
		/// Поток, с которым связан этот глиф
		/// </summary>
		protected Stream stream;

		/// <summary>
		/// После вызова метода <see cref="Glyph.Load"/> это поле
		/// устанавливается в <see langword="true"/>.
		/// </summary>
		protected bool loaded;

		/// <summary>
		/// Записывает описание глифа в поток.
		/// </summary>
		public abstract void Save(Stream stream);

		/// <summary>
		/// Загружает описание глифа из связанного потока.
		/// </summary>
		public abstract void Load();

		/// <summary>
		/// Сообщает, что глиф пустой.
		/// </summary>
		public abstract bool IsEmpty
		{
			get;
		}

		/// <summary>
		/// Ограничивающий прямоугольник описания глифа.
		/// </summary>
		public Rectangle BBox
		{
			get { return bounds; }
		}

		/// <summary>
		/// Stream position just after the bounding box; subclass Load seeks here before parsing the
		/// body.
		/// </summary>
		protected int dataOffset;
		/// <summary>
		/// Holds the box as X/Y plus Width/Height, so Left, Top, Right and Bottom give back the
		/// four values read from the stream.
		/// </summary>
		protected Rectangle bounds = new Rectangle();

		public int Left
		{
			get
			{
				return bounds.Left;
			}
		}

		public int Top
		{
			get
			{
				// Top is Rectangle.Y, which is the minimum y read from the stream. Bottom is Y +
				// Height, which is the maximum.
				return bounds.Top;
			}
		}

		public int Right
		{
			get
			{
				return bounds.Right;
			}
		}

		public int Bottom
		{
			get
			{
				return bounds.Bottom;
			}
		}

		/// <summary>
		/// Конструктор без параметров, вызываемый из метода <see cref="Create"/>
		/// в случае, если количество контуров, описывающих этот глиф меньше 1
		/// </summary>
		protected Glyph()
		{ }

		/// <summary>
		/// Конструктор с параметрами, вызываемый из метода <see cref="Create"/>
		/// </summary>
		/// <param name="stream"></param>
		protected Glyph(Stream stream)
		{
			// Expects the stream to sit just after the contour count that Create has read. The
			// four Int16 values are xMin, yMin, xMax and yMax; for example, 10, 0, 50, 70 gives X
			// 10, Width 40 and Right 50.
			bounds.X = FontReader.ReadInt16(stream);
			bounds.Y = FontReader.ReadInt16(stream);
			bounds.Width = FontReader.ReadInt16(stream) - bounds.X;
			bounds.Height = FontReader.ReadInt16(stream) - bounds.Y;
			this.stream = stream;
			// Recorded so Load can seek back here later, even if the stream has been moved in the
			// meantime.
			dataOffset = (int)stream.Position;
		}

		/// <summary>
		/// Создает экземпляр либо класса <see cref="SimpleGlyph"/>, описывающего простой глиф,
		/// либо <see cref="CompositeGlyph"/>, описывающего составной.
		/// </summary>
		/// <param name="stream">Поток, содержащий описание глифа.</param>
		/// <param name="glyphTable">Ссылка на экземпляр <see cref="GlyphTable"/>.</param>
		/// <returns>Созданный экземпляр одного из классов-наследников, описанных выше.</returns>
		public static Glyph Create(Stream stream, GlyphTable glyphTable)
		{
			// Missing data, empty data and a zero contour count all give an empty SimpleGlyph with
			// no stream, whose IsEmpty is true.
			if (stream == null)
			{
				return new SimpleGlyph();
			}
			if (stream.Length <= 0)
			{
				return new SimpleGlyph();
			}
			int contourCount;
			// Reads from the current position, so the stream must be at the start of the glyph
			// record.
			if ((contourCount = FontReader.ReadInt16(stream)) == 0)
			{
				return new SimpleGlyph();
			}
			if (contourCount > 0)
			{
				return new SimpleGlyph(stream, contourCount);
			}
			// A negative contour count marks a composite record.
			return new CompositeGlyph(stream, glyphTable);
		}

		/// <summary>
		/// Рисует глиф с помощью <see cref="PathBuilder"/>.
		/// </summary>
		/// <param name="path">Объект <see cref="PathBuilder"/>, который нужно использовать для рисования глифа.</param>
		public abstract void Draw(PathBuilder path);

		/// <summary>
		/// Рисует глиф с помощью <see cref="PathBuilder"/>.
		/// </summary>
		/// <param name="path">Объект <see cref="PathBuilder"/>, который нужно использовать для рисования глифа.</param>
		/// <param name="matrix">Матрица аффинного преобразования,
		/// которую нужно применить к описанию глифа, прежде чем рисовать его.</param>
		internal abstract void Draw(PathBuilder path, Matrix matrix);
	} // class Glyph
} // namespace Dalronia.Fonts
