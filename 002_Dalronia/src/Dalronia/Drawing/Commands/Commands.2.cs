/*
 * Holds a list with a fixed number of slots and the record types that parse and play back a
 * region-like record made of scan bands. PolyPolygonRecord reads its header and then one
 * PolygonPart per scan from the parser's reader, in stream order. Play then selects the brush and
 * fills each part's rectangles on the canvas inside a saved state.
 */
using System.Collections;
using System.Collections.Generic;

namespace Dalronia.Drawing.Commands
{
	using PointD = Dalronia.PointD;
	using BoundingBox = Dalronia.BoundingBox;
	/// <summary>
	/// Slots are fixed at construction, and a null slot counts as empty. So null cannot be stored
	/// as an item, and Count is the number of non-null slots.
	/// </summary>
	public class FixedSizeList : IList
	{
		object[] objects;

		public FixedSizeList(int capacity)
		{
			objects = new object [capacity];
		}

		public int Add(object value)
		{
			// Fills the first empty slot, so a slot freed by RemoveAt is reused before later ones;
			// when every slot is taken it throws.
			for (int i = 0; i < objects.Length; ++i)
			{
				if (objects[i] == null)
				{
					objects[i] = value;
					return i;
				}
			}

			throw new System.NotImplementedException("Not enough space to hold all the objects");
		}

		public void Clear()
		{
			for (int i = 0; i < objects.Length; ++i)
				objects[i] = null;
		}

		public bool Contains(object value)
		{
			for (int i = 0; i < objects.Length; ++i)
			{
				// Items match by reference, not by Equals.
				if (objects[i] == value)
				{
					return true;
				}
			}
			return false;
		}

		public int IndexOf(object value)
		{
			for (int i = 0; i < objects.Length; ++i)
			{
				if (objects[i] == value)
				{
					return i;
				}
			}

			return -1;
		}

		public void Insert(int index, object value)
		{
			throw new System.NotImplementedException();
		}

		public bool IsFixedSize
		{
			get
			{
				return true;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		public void Remove(object value)
		{
			int index = IndexOf(value);

			if (index != -1)
				RemoveAt(index);
		}

		public void RemoveAt(int index)
		{
			// Only clears the slot, so the other items keep their indexes.
			objects[index] = null;
		}

		public object this[int index]
		{
			get
			{
				return objects[index];
			}
			set
			{
				objects[index] = value;
			}
		}

		public void CopyTo(System.Array array, int index)
		{
			throw new System.NotImplementedException();
		}

		public int Count
		{
			get
			{
				int count = 0;

				for (int i = 0; i < objects.Length; ++i)
				{
					if (objects[i] != null)
						++count;
				}

				return count;
			}
		}

		public bool IsSynchronized
		{
			get
			{
				throw new System.NotImplementedException();
			}
		}

		public object SyncRoot
		{
			get
			{
				throw new System.NotImplementedException();
			}
		}

		public IEnumerator GetEnumerator()
		{
			// Enumerates every slot, with empty ones as null.
			return objects.GetEnumerator();
		}
	}


	public class PolyPolygonRecord
	{
		int nextInChain;
		int objectType;
		int objectCount;
		int regionSize;
		int scanCount;
		int maxScan;

		BoundingBox boundingBox;

		List<PolygonPart> Polygons;

		public PolyPolygonRecord(WmfParser reader)
		{
			// The header is read field by field in stream order, so moving or dropping a read
			// shifts every later field; objectCount alone uses ReadInt32.
			nextInChain = reader.Reader.ReadInt16();
			objectType = reader.Reader.ReadInt16();
			objectCount = reader.Reader.ReadInt32();
			regionSize = reader.Reader.ReadInt16();
			scanCount = reader.Reader.ReadInt16();
			Polygons = new List<PolygonPart>(scanCount);
			maxScan = reader.Reader.ReadInt16();
			boundingBox = new BoundingBox(reader.Reader.ReadInt16(), reader.Reader.ReadInt16(), reader.Reader.ReadInt16(), reader.Reader.ReadInt16());

			for (int i = 0; i < scanCount; ++i)
			{
				Polygons.Add(new PolygonPart(reader));
			}
		}

		public void Play(SelectCommand brush, Publisher.Rendering.GraphicsContext canvas)
		{
			// Saving before the brush is selected and restoring the same depth afterwards keeps
			// the brush from staying active for later drawing.
			int depth = canvas.SaveState();

			brush.Execute();

			for (int i = 0; i < scanCount; ++i)
			{
				Polygons[i].Play(canvas);
			}

			canvas.RestoreDepth(depth);
		}
	}

	public class PolygonPart
	{
		int count;
		double top;
		double bottom;

		List<PointD> Points;
		int trailingCount;

		public PolygonPart(WmfParser reader)
		{
			// count is the number of coordinate values, two per point. For count 4 the part reads
			// count, top, bottom, two points of two values each and a trailing value: eight Int16
			// in all.
			count = reader.Reader.ReadInt16();
			Points = new List<PointD>(count / 2);
			top = reader.ToPoints(reader.Reader.ReadInt16());
			bottom = reader.ToPoints(reader.Reader.ReadInt16());

			for (int i = 0; i < count / 2; ++i)
			{
				Points.Add(new PointD(reader.ToPoints(reader.Reader.ReadInt16()), reader.ToPoints(reader.Reader.ReadInt16())));
			}

			// The trailing value is read only to move past it.
			trailingCount = reader.Reader.ReadInt16();
		}

		public void Play(Publisher.Rendering.GraphicsContext canvas)
		{
			for (int i = 0; i < count / 2; ++i)
			{
				// Each point's two values, together with top and bottom, make one rectangle, and
				// each rectangle is filled on its own.
				canvas.AddRectangle(new BoundingBox(Points[i].X, top, Points[i].Y, bottom));
				canvas.FillPath();
			}
		}
	}
}
