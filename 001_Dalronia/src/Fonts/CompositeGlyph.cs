/*
 * Parses, stores, draws and flattens a TrueType-style composite glyph whose outline is a list of
 * references to other glyphs, each with its own 2x3 transform. The stream constructor reads a
 * 10-byte header and then component records until one lacks the "more components" flag bit (32).
 * Both Save overloads write the same record layout back out. Draw and BuildContours combine each
 * component's transform with the caller's transform and recurse through TableSet.Get. The shared
 * expanding flag stops a cycle of references from recursing forever. IsDirty and ClearModified
 * work on the component flags only.
 */
namespace Dalronia.Fonts
{
	using System;
	using System.Collections;
	using System.IO;

	namespace Programs {
	/// <summary>
	/// Glyph composed of other glyphs.
	/// </summary>
	/// This class has methods for control over transforming of its components.
	internal class CompositeGlyph : Glyph
	{
		/// <summary>
		/// GlyphComponent entries in stream order. Save writes them in this order and sets the
		/// "more components" bit on every entry except the last.
		/// </summary>
		private System.Collections.ArrayList components = new System.Collections.ArrayList();
		/// <summary>
		/// True while Draw or BuildContours is walking the components of this instance. A nested
		/// call on the same glyph, reached through a cycle of component references, sees it and
		/// returns at once instead of recursing without end.
		/// </summary>
		private bool expanding;
		/// <summary>
		/// Class constructor.
		/// </summary>
		public CompositeGlyph()
		{
			// Starts with no backing stream and an empty component list.
			data = null;
		}

		public override bool IsComposite
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Class constructor.
		/// </summary>
		/// <param name="source">
		/// Stream containing the components.
		/// </param>
		internal CompositeGlyph(Stream source)
		{
			data = source;

			// An empty stream means a glyph with a zeroed bounding box and no components.
			data.Position = (0L);

			if (data.Length == 0L)
			{
				boundingBox[0] = boundingBox[1] = boundingBox[2] = boundingBox[3] = 0;
				return;
			}

			// Skips the leading Int16 contour count and reads the four Int16 bounding box values
			// that follow it. The component records start right after, at offset 10.
			data.Position = (2);

			byte[] buffer = new byte[8];
			data.Read(buffer, 0, 8);

			for (int i = 0; i < 4; i++)
			{
				boundingBox[i] = StreamReader.ReadInt16(buffer, i * 2);
			}

			// Holds (a, b, c, d, e, f), with e and f as the offsets. One array is reused for every
			// component, because the GlyphComponent constructor clones the values it is given.
			double[] transform = new double[6];

			ushort flags = 0;
			int glyphIndex, arg1, arg2;

			do
			{
				// Resets to the identity for each record, so a scale read for one component does
				// not carry over to the next.
				transform[1] = transform[2] = transform[4] = transform[5] = 0;
				transform[0] = transform[3] = 1.0;

				flags = (ushort) StreamReader.ReadUInt16(data);

				glyphIndex = (int) StreamReader.ReadUInt16(data);

				// The low two flag bits choose how the two arguments are read. Bit 1 selects words
				// over bytes, and bit 2 selects signed over unsigned. For example, flags 0x0023
				// give case 3, which reads two signed Int16 values.
				switch (flags & 3)
				{
					case 0:
						arg1 = data.ReadByte();
						arg2 = data.ReadByte();
						break;
					case 1:
						arg1 = (int) StreamReader.ReadUInt16(data);
						arg2 = (int) StreamReader.ReadUInt16(data);
						break;
					case 2:
						arg1 = (int) (sbyte) data.ReadByte();
						arg2 = (int) (sbyte) data.ReadByte();
						break;
					case 3:
						arg1 = StreamReader.ReadInt16(data);
						arg2 = StreamReader.ReadInt16(data);
						break;
					default:
						arg1 = 0;
						arg2 = 0;
						break;
				}

				// Only with bit 2 set do the arguments become the x and y offsets. Otherwise they
				// are still read, so the stream stays aligned, but they are not stored.
				if ((flags & (1 * 2)) > 0)
				{
					transform[4] = arg1;
					transform[5] = arg2;
				}

				// At most one scale form is read, tested in the order 8 (one uniform scale), 64
				// (separate x and y scales) and 128 (full 2x2 matrix). This matches the order Save
				// uses to pick one.
				if ((flags & (1 * 8)) > 0)
				{
					transform[0] = transform[3] = FixedPoint.Read(data);
				}
				else if ((flags & (1 * 64)) > 0)
				{
					transform[0] = FixedPoint.Read(data);
					transform[3] = FixedPoint.Read(data);
				}
				else if ((flags & (1 * 128)) > 0)
				{
					transform[0] = FixedPoint.Read(data);
					transform[1] = FixedPoint.Read(data);
					transform[2] = FixedPoint.Read(data);
					transform[3] = FixedPoint.Read(data);
				}

				components.Add(new GlyphComponent(glyphIndex, transform));

			} while ((flags & (1 * 32)) > 0);

			// New GlyphComponent objects start as modified. A freshly parsed glyph is therefore
			// marked clean here so that IsDirty reports only later edits.
			ClearModified();
		}

		/// <summary>
		/// Save the content of the glyph.
		/// </summary>
		/// This method converts the components to binary and stores them
		/// to MemoryStream.
		public override void Save()
		{
			// Replaces data with a new MemoryStream. The stream is left positioned at its end
			// after writing.
			data = new System.IO.MemoryStream();

			// Writes the header the stream constructor expects: an Int16 of -1 in the
			// contour-count slot, then four Int16 bounds values.
			StreamWriter.WriteInt16(data, (int) -1);
			for (int k = 0; k < 4; k++)
			{
				StreamWriter.WriteInt16(data, (int) (bounds[k]));
			}

			GlyphComponent component = null;

			for (int i = 0; i < components.Count; i++)
			{
				component = (GlyphComponent) components[i];

				// Starting from 3 means the offsets are always written as two signed Int16 values,
				// truncated from the stored doubles.
				ushort flags = 3;

				// Picks the smallest scale form that holds the matrix. Nonzero b or c gives 128.
				// Otherwise, a or d differing from 1 gives 64 when a and d differ and 8 when they
				// are equal. For example, (1.5, 0, 0, 1.5) gives 3 | 8 = 11.
				if (component.Transform[1] != 0 || component.Transform[2] != 0)
				{
					flags |= (1 * 128);
				}
				else if ((component.Transform[0] != 1.0) ||
					(component.Transform[3] != 1.0))
				{
					if (component.Transform[0] != component.Transform[3])
					{
						flags |= (1 * 64);
					}
					else
					{
						flags |= (1 * 8);
					}
				}
				// Every component except the last gets the 32 bit, which keeps the reader's loop
				// going.
				if (components.Count != i + 1)
				{
					flags |= (1 * 32);
				}

				StreamWriter.WriteUInt16(data, (uint) flags);

				StreamWriter.WriteUInt16(data, (uint) component.GlyphIndex);

				switch (flags & 0x03)
				{
					case 0:
						data.WriteByte((byte) component.Transform[4]);
						data.WriteByte((byte) component.Transform[5]);
						break;
					case 1:
						StreamWriter.WriteUInt16(data,
							(uint) component.Transform[4]);
						StreamWriter.WriteUInt16(data,
							(uint) component.Transform[5]);
						break;
					case 2:
						data.WriteByte((byte) component.Transform[4]);
						data.WriteByte((byte) component.Transform[5]);
						break;
					case 3:
						StreamWriter.WriteInt16(data,
							(int) component.Transform[4]);
						StreamWriter.WriteInt16(data,
							(int) component.Transform[5]);
						break;
					default:
						break;
				}

				if ((flags & (1 * 8)) > 0)
				{
					FixedPoint.Write(data, (double) component.Transform[0]);
				}
				else if ((flags & (1 * 64)) > 0)
				{
					FixedPoint.Write(data, (double) component.Transform[0]);
					FixedPoint.Write(data, (double) component.Transform[3]);
				}
				else if ((flags & (1 * 128)) > 0)
				{
					FixedPoint.Write(data, (double) component.Transform[0]);
					FixedPoint.Write(data, (double) component.Transform[1]);
					FixedPoint.Write(data, (double) component.Transform[2]);
					FixedPoint.Write(data, (double) component.Transform[3]);
				}

			}
		}

		/// <summary>
		/// Save the content of the glyph.
		/// </summary>
		/// This method converts the components to binary and stores them
		/// to given Stream.
		/// <param name="output">
		/// The stream to which the glyph should be saved.
		/// </param>
		public bool Save(Stream output)
		{
			// Returns false without writing anything when the stream is read-only.
			if (!(output.CanWrite))
			{
				return false;
			}

			// Writes the same layout as Save(), but to the caller's stream and without touching
			// data.
			StreamWriter.WriteInt16(output, (int) -1);
			for (int k = 0; k < 4; k++)
			{
				StreamWriter.WriteInt16(output, (int) (bounds[k]));
			}

			GlyphComponent component = null;

			for (int i = 0; i < components.Count; i++)
			{
				component = (GlyphComponent) components[i];

				ushort flags = 3;

				if (component.Transform[1] != 0 || component.Transform[2] != 0)
				{
					flags |= (1 * 128);
				}
				else if ((component.Transform[0] != 1.0) ||
					(component.Transform[3] != 1.0))
				{
					if (component.Transform[0] != component.Transform[3])
					{
						flags |= (1 * 64);
					}
					else
					{
						flags |= (1 * 8);
					}
				}

				if (components.Count != i + 1)
				{
					flags |= (1 * 32);
				}

				StreamWriter.WriteUInt16(output, (uint) flags);

				StreamWriter.WriteUInt16(output, (uint) component.GlyphIndex);

				switch (flags & 0x03)
				{
					case 0:
						output.WriteByte((byte) component.Transform[4]);
						output.WriteByte((byte) component.Transform[5]);
						break;
					case 1:
						StreamWriter.WriteUInt16(output,
							(uint) component.Transform[4]);
						StreamWriter.WriteUInt16(output,
							(uint) component.Transform[5]);
						break;
					case 2:
						output.WriteByte((byte) component.Transform[4]);
						output.WriteByte((byte) component.Transform[5]);
						break;
					case 3:
						StreamWriter.WriteInt16(output,
							(int) component.Transform[4]);
						StreamWriter.WriteInt16(output,
							(int) component.Transform[5]);
						break;
					default:
						break;
				}

				if ((flags & (1 * 8)) > 0)
				{
					FixedPoint.Write(output, (double) component.Transform[0]);
				}
				else if ((flags & (1 * 64)) > 0)
				{
					FixedPoint.Write(output, (double) component.Transform[0]);
					FixedPoint.Write(output, (double) component.Transform[3]);
				}
				else if ((flags & (1 * 128)) > 0)
				{
					FixedPoint.Write(output, (double) component.Transform[0]);
					FixedPoint.Write(output, (double) component.Transform[1]);
					FixedPoint.Write(output, (double) component.Transform[2]);
					FixedPoint.Write(output, (double) component.Transform[3]);
				}
			}

			return true;
		}

		/// <summary>
		/// Gets the number of components.
		/// </summary>
		/// <value> Int with number of components. </value>
		public int ComponentCount
		{
			get
			{
				return components.Count;
			}
		}

		/// <summary>
		/// Returns the live list, so Draw, Save and BuildContours see any additions or removals
		/// made through it. Adding or removing entries does not change IsDirty, which only asks the
		/// entries themselves.
		/// </summary>
		public ArrayList Components {
			get {
				return components;
			}
		}

		/// <summary>
		/// Gets the number of contours; -1 for a composite glyph.
		/// </summary>
		/// <value> Always -1. </value>
		public override int ContourCount
		{
			get
			{
				// -1 in the contour and point counts marks a composite glyph.
				return -1;
			}
		}

		/// <summary>
		/// Gets the number of points; -1 for a composite glyph.
		/// </summary>
		/// <value> Always -1. </value>
		public override int PointCount
		{
			get
			{
				return -1;
			}
		}

		/// <summary>
		/// Draw the components with their transforms.
		/// </summary>
		/// <param name="sink">
		/// Object with methods for drawing paths.
		/// </param>
		/// <param name="glyphs">
		/// Collection with glyph objects.
		/// </param>
		/// <param name="glyphIndex">
		/// Number of glyph for drawing.
		/// </param>
		/// <param name="transform">
		/// Transform to apply.
		/// </param>
		/// <param name="nested">
		/// Draw begin and end operators, when adding pathes in to one path,
		/// this parameter will be true every time, except first and last
		/// time.
		/// </param>
		internal override void Draw(CharStringSink sink, TableSet glyphs, int glyphIndex, double[] transform, bool nested)
		{
			// A glyph with no components still emits a full empty character (Begin, then EndChar),
			// even when called nested.
			if (components.Count == 0)
			{
				if (hasWidth)
				{
					sink.Begin(width);
				}
				else
				{
					sink.Begin();
				}

				sink.EndChar();
				return;
			}

			if (expanding)
			{
				return;
			}

			// Only the outermost call brackets the output with Begin and EndChar. Nested calls add
			// their paths to the caller's character.
			if (!(nested))
			{
				if (hasWidth)
				{
					sink.Begin(width);
				}
				else
				{
					sink.Begin();
				}
			}

			double a, b, c, d;

			int offsetX;
			int offsetY;

			// A null transform is treated as the identity with zero offset. The offsets are
			// truncated to int.
			if (transform != null)
			{
				a = transform[0];
				b = transform[1];
				c = transform[2];
				d = transform[3];
				offsetX = (int) transform[4];
				offsetY = (int) transform[5];
			}
			else
			{
				d = a = 1.0;
				b = c = 0.0;
				offsetX = offsetY = 0;
			}

			double[] combined = new double[6];

			// Draw of all glyph references.
			GlyphComponent component = null;

			expanding = true;
			try
			{
				for (int i = 0; i < components.Count; i++)
				{
					// The component matrix is composed with the caller's matrix, and the caller's
					// offset passes through the component's own matrix. For example, a component
					// (2, 0, 0, 2, 10, 20) under the identity with offset (5, 5) gives (2, 0, 0,
					// 2, 20, 30).
					component = (GlyphComponent) components[i];

					// translate transform to local coordinate system
					combined[0] = component.Transform[0] * a +
						component.Transform[2] * b;
					combined[1] = component.Transform[1] * a +
						component.Transform[3] * b;
					combined[2] = component.Transform[0] * c +
						component.Transform[2] * d;
					combined[3] = component.Transform[1] * c +
						component.Transform[3] * d;
					combined[4] = component.Transform[4] + component.Transform[2] * offsetY
						+ component.Transform[0] * offsetX;
					combined[5] = component.Transform[5] + component.Transform[1] * offsetX
						+ component.Transform[3] * offsetY;

					// Skips references with a negative index, an index at or beyond glyphs.Count,
					// or an index equal to the glyphIndex being drawn. The combined array is
					// passed as the transform for that draw.
					if (component.GlyphIndex >= 0 && glyphs.Count > component.GlyphIndex && glyphIndex !=
						component.GlyphIndex)
						glyphs.Get(component.GlyphIndex).Draw(
							sink, glyphs, component.GlyphIndex, combined,
							true);
				}
			}
			finally
			{
				// Reset in finally so an exception in a component does not leave this glyph
				// skipped on every later draw.
				expanding = false;
			}

			if (!(nested))
			{
				sink.EndChar();
			}
		}

		/// <summary>
		/// Draw the glyph through a glyph reader.
		/// </summary>
		/// <param name="sink">
		/// Object with methods for drawing paths.
		/// </param>
		/// <param name="font">
		/// Font the glyph belongs to.
		/// </param>
		/// <param name="width">
		/// Width of image.
		/// </param>
		/// <param name="height">
		/// Height of image.
		/// </param>
		internal override void DrawTransformed(CharStringSink sink, TrueTypeFont2 font, int width, int height)
		{
			// NOT USED HERE
		}
		/// <summary>
		/// Check if any component was modified.
		/// </summary>
		/// <value> None </value>
		public override bool IsDirty
		{
			get
			{
				// Dirty when any component or its matrix has its modified flag set.
				for (int i = 0; i < components.Count; i++)
				{
					if (((GlyphComponent) components[i]).IsDirty)
					{
						return true;
					}
				}

				return false;
			}
		}

		/// <summary>
		/// Reset the modified flag of all components.
		/// </summary>
		internal void ClearModified()
		{
			for (int i = 0; i < components.Count; i++)
			{
				((GlyphComponent) components[i]).ClearModified();
			}
		}

		/// <summary>
		/// Get the contours of all components with their points transformed.
		/// </summary>
		/// <param name="glyphs">
		/// Collection with glyph objects.
		/// </param>
		/// <param name="transform">
		/// Transform, which should be applied on the points.
		/// </param>
		/// <returns> ArrayList with one entry per contour holding its
		/// points, on-curve flags and bounds. </returns>
		public override System.Collections.ArrayList BuildContours(TableSet glyphs, 
			double[] transform)
		{
			// A null transform means the identity with no offset.
			double a, b, c, d, e, f;

			if (transform != null)
			{
				a = transform[0];
				b = transform[1];
				c = transform[2];
				d = transform[3];
				e = transform[4];
				f = transform[5];
			}
			else
			{
				d = a = 1.0;
				b = c = 0.0;
				e = f = 0.0;
			}

			System.Collections.ArrayList contours = 
				new System.Collections.ArrayList();

			// On re-entry through a cycle, returns an empty list rather than null.
			if (expanding)
			{
				return contours;
			}

			// Collect the contours of all glyph references.
			int i;

			expanding = true;
			try
			{
			for (i = 0; i < components.Count; i++)
			{
				GlyphComponent component = (GlyphComponent) components[i];

				if (component.GlyphIndex < 0 || glyphs.Count <= component.GlyphIndex)
				{
					continue;
				}

				double[] componentTransform = new double[6];

				// translate transform to local coordinate system
				componentTransform[0] = component.Transform[0] * a +
					component.Transform[2] * b;
				componentTransform[1] = component.Transform[1] * a +
					component.Transform[3] * b;
				componentTransform[2] = component.Transform[0] * c +
					component.Transform[2] * d;
				componentTransform[3] = component.Transform[1] * c +
					component.Transform[3] * d;
				componentTransform[4] = component.Transform[4] + component.Transform[2] * f
					+ component.Transform[0] * e;
				// Same composition as in Draw, except the offsets e and f stay doubles instead of
				// being truncated to int first.
				componentTransform[5] = component.Transform[5] + component.Transform[1] * e
					+ component.Transform[3] * f;

				System.Collections.ArrayList componentContours =
					glyphs.Get(component.GlyphIndex).BuildContours(glyphs, componentTransform);

				// A simple glyph returns null when it is empty or has no contours, so such
				// components add nothing.
				if (componentContours == null)
				{
					continue;
				}

				for (int j = 0; j < componentContours.Count; j++)
				{
					// Every entry must be a CffStemRange. Any other type throws an
					// InvalidCastException here.
					contours.Add((CffStemRange) componentContours[j]);
				}
			}
			}
			finally
			{
				expanding = false;
			}

			return contours;
		}

	}
	}
}
