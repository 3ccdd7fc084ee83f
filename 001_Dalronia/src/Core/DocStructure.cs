/*
 * Wraps PDF arrays and dictionaries in typed objects: lists that group a flat PDF array into
 * fixed-size items and load wrappers for them on demand, article-thread beads, device, calibrated
 * and DeviceN color spaces, a number vector backed by stream bytes, a deep object copier and a
 * per-document resource table. ResourceListBase keeps three views in step: the flat array items,
 * the grouped array elements, and the entries cache that maps an element to its loaded wrapper.
 * Subclasses only choose the group size and the wrapper type returned by LoadItem. The color space
 * factories build the PDF array first, wrap it through Resources.Get and only then make it
 * indirect when asked. ObjectCopier and PageResourceCollection both work against one Document,
 * keyed by references and object numbers.
 */
using System;
using System.Collections;
using System.IO;
using Dalronia.n0001;
namespace Dalronia.Core
{
	/// <summary>
	/// Base class for typed collections that are backed by a PDF array.
	/// </summary>
	internal abstract class ResourceListBase	:	PdfWrapper, ICollection
	{
		/// <summary>
		/// Group index at which grouping starts; groups before it get no entry in elements. It
		/// stays 0 unless the three-argument constructor sets it.
		/// </summary>
		private int startIndex;

		/// <summary>
		/// The flat PDF array being wrapped. It is null when the wrapped object is not an array,
		/// and then the constructors build no groups.
		/// </summary>
		protected PdfArray items;

		/// <summary>
		/// Turns one grouped element into its wrapper. GetItem caches the result only when it is
		/// not null.
		/// </summary>
		internal abstract object LoadItem(PdfDirectObject obj);

		/// <summary>
		/// Number of flat values that make up one item, e.g. 8 for PointCollection and 2 for pairs.
		/// The constructors divide items.Count by it, so trailing values that do not fill a whole
		/// group are not grouped.
		/// </summary>
		private int itemSize = 1;

		/// <summary>
		/// Cache of DictionaryEntry pairs from an element object to its loaded wrapper. Keys are
		/// compared by reference, so a match needs the very object held in elements.
		/// </summary>
		internal System.Collections.ArrayList entries = new System.Collections.ArrayList();

		/// <summary>
		/// Grouped view of items: one small array of itemSize entries per item. Count comes from
		/// this array, not from items.
		/// </summary>
		internal PdfArray elements = PdfObjectFactory.CreateArray(0);

		/// <summary>
		/// Groups items into elements from group startIndex on, storing the Reference of each flat
		/// value rather than the value itself. Example with itemSize 2, startIndex 0 and 5 values:
		/// 5 / 2 = 2, so groups 0 and 1 use items[0..3] and items[4] is left out.
		/// </summary>
		internal ResourceListBase(PdfDirectObject obj, int itemSize, int startIndex)
			: base(obj)
		{
			items = obj as PdfArray;
			this.itemSize = itemSize;
			this.startIndex = startIndex;
			// A non-array object leaves the list empty and items null; AddItem and RemoveItemAt
			// both write to items.
			if (items == null)
				return;
			for (int i = this.startIndex; i < items.Count / this.itemSize; ++i)
			{
				elements[i] = (PdfBaseObject)PdfObjectFactory.CreateArray(this.itemSize);
				for (int j = 0; j < this.itemSize; ++j)
					(elements[i] as PdfArray)[j] = (PdfBaseObject)items[i * this.itemSize + j].Reference;
			}
		}

		/// <summary>
		/// Same grouping as above, but it starts at group 0 and stores the flat values themselves
		/// instead of their Reference.
		/// </summary>
		internal ResourceListBase(PdfDirectObject obj, int itemSize)
			: base(obj)
		{
			items = obj as PdfArray;
			this.itemSize = itemSize;
			if (items == null)
				return;
			for (int i = startIndex; i < items.Count / this.itemSize; ++i)
			{
				elements[i] = (PdfBaseObject)PdfObjectFactory.CreateArray(this.itemSize);
				for (int j = 0; j < this.itemSize; ++j)
					(elements[i] as PdfArray)[j] = items[i * this.itemSize + j];
			}
		}

		public int Count { get { return elements.Count; } }

		/// <summary>
		/// Returns the cached wrapper for the element at index, or loads it with LoadItem and
		/// caches it. Only the upper bound of index is checked here.
		/// </summary>
		internal object GetItem(int index)
		{
			if (index >= Count)
				throw new IndexOutOfRangeException("Index in collection is out of range");
			object key = elements[index];
			foreach (DictionaryEntry entry in entries)
			{
				// Reference comparison: the key must be the same object as elements[index].
				if (entry.Key == key)
					return entry.Value;
			}
			DictionaryEntry created = new DictionaryEntry(key, LoadItem((PdfDirectObject)key));
			// A null result is returned but not cached, so the next call runs LoadItem again.
			if (created.Value != null)
				entries.Add(created);
			return created.Value;
		}

		/// <summary>
		/// Stores reference as the element at index and caches value under reference.DirectObject.
		/// index may equal Count, which writes one past the last element. items is not touched.
		/// </summary>
		internal void SetItem(int index, object value, PdfBaseObject reference)
		{
			if (index > Count)
				throw new IndexOutOfRangeException("Index in collection is out of range");
			elements[index] = reference;
			// Each call appends a new cache entry even when one for the same key exists; GetItem
			// returns the first match.
			entries.Add(new DictionaryEntry(reference.DirectObject, value));
		}

		/// <summary>
		/// Appends a wrapper whose DirectObject is an array of at least itemSize values. That array
		/// becomes the last element, its values are appended to items, and each slot of the element
		/// is then switched to the Reference of the value just added. Example with itemSize 2 and
		/// four values in items: the new values land at items[4] and items[5], and the element
		/// holds their references.
		/// </summary>
		protected void AddItem(object item)
		{
			// Null items are ignored without error.
			if (item == null)
				return;
			entries.Add(new DictionaryEntry((item as PdfBaseObject).DirectObject, item));
			elements.Add((item as PdfBaseObject).DirectObject);
			for (int i = 0; i < itemSize; ++i)
			{
				items.Add((elements[Count - 1] as PdfArray)[i]);
				(elements[Count - 1] as PdfArray)[i] = (PdfBaseObject)items[items.Count - 1].Reference;
			}
		}

		/// <summary>
		/// Finds the cache entry whose wrapper is item, compared by reference, drops it and removes
		/// the matching element through RemoveItemAt. A wrapper that was never loaded or added is
		/// not in entries, so nothing is removed.
		/// </summary>
		protected void RemoveItem(object item)
		{
			foreach (DictionaryEntry entry in entries)
			{
				if (item == entry.Value)
				{
					// The loop exits right after this Remove, by return or break, so the ArrayList
					// enumerator is never advanced after the list changed, which would throw
					// InvalidOperationException.
					entries.Remove(entry);
					for (int i = 0; i < Count; ++i)
					{
						if ((object)elements[i] == entry.Key)
						{
							RemoveItemAt(i);
							return;
						}
					}
					break;
				}
			}
		}

		/// <summary>
		/// Removes the element at index and its itemSize values from items. Each RemoveAt at the
		/// same position takes the next value because the later ones shift down; with itemSize 2
		/// and index 3, items[6] and items[7] go.
		/// </summary>
		protected void RemoveItemAt(int index)
		{
			if (index >= Count)
				throw new IndexOutOfRangeException("Index is out of range");
			elements.RemoveAt(index);
			for (int i = 0; i < itemSize; ++i)
				items.RemoveAt(index * itemSize);
		}

		public bool IsSynchronized { get { return true; } }

		public object SyncRoot { get { return this; } }

		public void CopyTo(System.Array array, int arrayIndex) {}

		/// <summary>
		/// Enumerates by position and loads each item through GetItem only when Current is read.
		/// </summary>
		public System.Collections.IEnumerator GetEnumerator()
		{
			return new ResourceEnumerator(this);
		}

		/// <summary>
		/// Position-based enumerator that takes no snapshot, so removals during enumeration shift
		/// which item a position yields.
		/// </summary>
		private class ResourceEnumerator	:	System.Collections.IEnumerator
		{
			private ResourceListBase owner;

			private int position = -1;

			internal ResourceEnumerator(ResourceListBase list){ owner = list; }

			public void Reset(){ position = -1;}

			public object Current
			{
				get
				{
					// Loads and caches the item on demand through GetItem.
					return owner.GetItem(position);
				}
			}

			public bool MoveNext()
			{
				position += 1;
				// Count is read on every step, so items added during enumeration are visited too.
				if (position >= owner.Count)
					return false;
				return true;
			}
		}
	}

	/// <summary>
	/// Quadrilaterals stored as groups of eight numbers in one flat array.
	/// </summary>
	internal class PointCollection	:	ResourceListBase
	{
		/// <summary>
		/// Creates a new PointCollection from the given values.
		/// </summary>
		public static PointCollection Create(double[] values)
		{
			// Each value becomes a real in a new flat array, and the constructor groups them by
			// eight: 16 values give two quadrilaterals, and 20 values give two with four values
			// left out.
			PdfArray dicArr = PdfObjectFactory.CreateArray(values.Length);
			for( int i=0; i<values.Length; ++i )
				dicArr[i] = (PdfBaseObject)PdfObjectFactory.CreateReal(values[i]);
			return new PointCollection(dicArr);
		}

		internal override object LoadItem(PdfDirectObject obj)
		{
			return Dalronia.Core.Resources.Get(obj, typeof(PdfQuadrilateral));
		}

		public static PdfWrapper Factory(PdfDirectObject obj)
		{
			return new PointCollection(obj);
		}

 		/// <summary>
 		/// Group size 8; grouping starts at group 0 and stores the flat values themselves.
 		/// </summary>
 		public PointCollection(PdfDirectObject obj)
			: base(obj, 8)
		{
			
		}

		public PdfQuadrilateral this[int index]
		{
			// Builds the wrapper through Resources.Get directly, so it skips the entries cache
			// that GetItem and RemoveItem use.
			get{return Dalronia.Core.Resources.Get(elements[index], typeof(PdfQuadrilateral)) as PdfQuadrilateral;}
			set
			{
				// Replaces the element and copies the eight values of value's array into items at
				// index * 8; index 2 writes items[16] to items[23].
				elements[index] = value.DirectObject;
				for (int j = 0; j < 8; ++j)
					items[index * 8 + j] = ((PdfArray)value.DirectObject)[j];
			}
		}

		public void Add(PdfQuadrilateral value) { AddItem(value); }

		public void Remove(PdfQuadrilateral value) { RemoveItem(value); }

		public void RemoveAt(int index) { RemoveItemAt(index); }
	}

	/// <summary>
	/// Coordinates stored as groups of two numbers.
	/// </summary>
	internal class PairCollection	:	ResourceListBase
	{
		internal override object LoadItem(PdfDirectObject obj)
		{
			return Dalronia.Core.Resources.Get(obj, typeof(PdfCoordinate));
		}

		public PairCollection(PdfDirectObject obj)
			: base(obj, 2)
		{ }

		public PdfCoordinate this[int index]
		{
			get{return Dalronia.Core.Resources.Get(elements[index], typeof(PdfCoordinate)) as PdfCoordinate;}
			// Only the grouped entry is replaced; the values in items stay as they were.
			set{elements[index] = value.DirectObject;}
		}

		public void Add(PdfCoordinate value) { AddItem(value); }

		public void Remove(PdfCoordinate value) { RemoveItem(value); }

		public void RemoveAt(int index) { RemoveItemAt(index); }
	}

	/// <summary>
	/// Ranges stored as pairs of numbers, with the same layout as PairCollection.
	/// </summary>
	internal class RangeCollection	:	ResourceListBase
	{
		public RangeCollection(PdfDirectObject obj)
			: base(obj, 2)
		{ }

		internal override object LoadItem(PdfDirectObject obj)
		{
			return Dalronia.Core.Resources.Get(obj, typeof(PdfRange));
		}

		public PdfRange this[int index]
		{
			get{return Dalronia.Core.Resources.Get(elements[index], typeof(PdfRange)) as PdfRange;}
			set{elements[index] = value.DirectObject;}
		}

		public void Add(PdfRange value) { AddItem(value); }

		public void Remove(PdfRange value) { RemoveItem(value); }

		public void RemoveAt(int index) { RemoveItemAt(index); }
	}

	/// <summary>
	/// List of RangeCollection wrappers over arrays of numbers, built on ReferenceListBase.
	/// </summary>
	internal class NestedRangeCollection	:	ReferenceListBase
	{
		/// <summary>
		/// Creates a new NestedRangeCollection holding one array of the given values.
		/// </summary>
		public static NestedRangeCollection Create(double[] values)
		{
			// The outer array holds a single inner array of reals, so the result has one
			// RangeCollection containing all values.
			PdfArray dicArr = PdfObjectFactory.CreateArray(1);
			dicArr[0] = (PdfBaseObject)PdfObjectFactory.CreateArray(values.Length);
			for( int i=0; i<values.Length; ++i )
				((PdfArray)dicArr[0])[i] = (PdfBaseObject)PdfObjectFactory.CreateReal(values[i]);
			return new NestedRangeCollection(dicArr);
		}

		internal override object LoadItem(PdfDirectObject obj)
		{
			return Resources.Get(obj, typeof(RangeCollection));
		}

		public NestedRangeCollection(PdfDirectObject obj)
			: base(obj, false)
		{ }

		public RangeCollection this[int index]
		{
			get { return this.GetItem(index) as RangeCollection; }
			// Stores value.DirectObject itself as the element.
			set { this.SetItem(index, value, value.DirectObject); }
		}

		/// <summary>
		/// Appends by writing at position Count, one past the last element.
		/// </summary>
		public void Add(RangeCollection value) { this[this.Count] = value; }

		public void Remove(RangeCollection value) { this.RemoveItem(value); }

		public void RemoveAt(int index) { this.RemoveItemAt(index); }
	}

	/// <summary>
	/// Wraps a two-element array: a name at position 0 and a real at position 1.
	/// </summary>
	internal class NameValuePair	:	PdfWrapper
	{
		internal static PdfWrapper Factory(PdfDirectObject obj)
		{
			return new NameValuePair(obj);
		}

		public NameValuePair(PdfDirectObject obj) : base(obj) { }
	
		/// <summary>
		/// If slot 0 is not a PdfName, the as-cast gives null and reading Value throws
		/// NullReferenceException; Number behaves the same way for slot 1.
		/// </summary>
		public string Name { get { return (((PdfArray)DirectObject)[0] as PdfName).Value; }
			set { ((PdfArray)DirectObject)[0] = PdfObjectFactory.CreateName(value); } }

		public double Number { get { return (((PdfArray)DirectObject)[1] as PdfReal).DoubleValue; }
			set { ((PdfArray)DirectObject)[1] = PdfObjectFactory.CreateReal(value); } }
	}

	internal class NameValuePairCollection	:	ResourceListBase
	{
		/// <summary>
		/// Group size 2 with startIndex 1. With five values, 5 / 2 = 2 and only group 1 is built,
		/// from items[2] and items[3], so items[0], which Name reads, items[1] and items[4] stay
		/// out of elements.
		/// </summary>
		public NameValuePairCollection(PdfDirectObject obj)
			: base(obj, 2, 1)
		{ }

		public string Name { get { return (((PdfArray)DirectObject)[0] as PdfName).Value; } }

		internal override object LoadItem(PdfDirectObject obj)
		{
			return Dalronia.Core.Resources.Get(obj, typeof(NameValuePair));
		}

		public NameValuePair this[int index]
		{
			// Builds the wrapper through Resources.Get directly, bypassing the entries cache.
			get { return Dalronia.Core.Resources.Get(elements[index], typeof(NameValuePair)) as NameValuePair; }
			set { elements[index] = value.DirectObject; }
		}

		public void Add(NameValuePair value) { AddItem(value); }

		public void Remove(NameValuePair value) { RemoveItem(value); }

		public void RemoveAt(int index) { RemoveItemAt(index); }
	}

	/// <summary>
	/// List of PdfResourceItem wrappers built on ReferenceListBase.
	/// </summary>
	internal class ItemCollection	:	ReferenceListBase
	{
		public ItemCollection(PdfDirectObject obj)
			: base(obj, false)
		{ }

		internal override object LoadItem(PdfDirectObject obj)
		{
			return Resources.Get(obj, typeof(PdfResourceItem));
		}

		/// <summary>
		/// Starts from an empty array, so the list has no items until Add is called.
		/// </summary>
		public static ItemCollection Create()
		{
			return new ItemCollection(PdfObjectFactory.CreateArray(0));
		}

		public PdfResourceItem this[int index]
		{
			get { return this.GetItem(index) as PdfResourceItem; }
			// Unlike NestedRangeCollection, it stores the Reference of the value's direct object
			// as the element.
			set { this.SetItem(index, value, value.DirectObject.Reference); }
		}

		public void Add(PdfResourceItem value) { this[this.Count] = value; }

		public void Remove(PdfResourceItem value) { this.RemoveItem(value); }

		public void RemoveAt(int index) { this.RemoveItemAt(index); }
	}

	/// <summary>
	/// PdfTextItem list whose constructor passes the dictionary, key and flag on to
	/// FieldCollectionBase. Elements are stored as the value's DirectObject.
	/// </summary>
	internal class NamedItemCollection	:	FieldCollectionBase
	{
		public NamedItemCollection(PdfDictionary obj, string key, bool flag)
			: base(obj, key, flag)
		{ }

		internal override object LoadItem(PdfDirectObject obj)
		{
			return Resources.Get(obj, typeof(PdfTextItem));
		}

		public PdfTextItem this[int index]
		{
			get { return this.GetItem(index) as PdfTextItem; }
			set { this.SetItem(index, value, value.DirectObject); }
		}

		public void Add(PdfTextItem value) { this[this.Count] = value; }

		public void Remove(PdfTextItem value) { this.RemoveItem(value); }

		public void RemoveAt(int index) { this.RemoveItemAt(index); }
	}

	/// <summary>
	/// A bead of an article thread.
	/// </summary>
	internal class Bead	:	PdfWrapper
	{
		/// <summary>
		/// Cached wrappers, each filled on first read from the bead dictionary or set by its
		/// property setter.
		/// </summary>
		private Page page;

		private PdfThread thread;

		private Bead next;

		private Bead previous;

		private PdfRectangleObject rect;

		public static PdfWrapper Factory(PdfDirectObject obj)
		{
			return new Bead(obj);
		}

		public Bead(PdfDirectObject obj) : base(obj) { }

		public string Type
		{
			get { return "Bead"; }
		}

		/// <summary>
		/// Resolves entry T to a PdfThread on first read and caches it. It returns null while T is
		/// missing or not a dictionary, and if Resources.Get yields no PdfThread, one is built
		/// straight from the dictionary.
		/// </summary>
		public PdfThread Thread
		{
			get
			{
				if (thread != null) return thread;
				if (this.Dictionary["T"] as PdfDictionary == null) return thread;
				thread = Dalronia.Core.Resources.Get(((PdfDictionary)this.Dictionary["T"]), typeof(PdfThread)) as PdfThread;
				if (thread == null) thread = new PdfThread(((PdfDictionary)this.Dictionary["T"]));
				return thread;
			}
			// Updates the cache and entry T together; a null value throws when its Dictionary is
			// read.
			set
			{
				thread = value;
				Dictionary["T"] = thread.Dictionary;
			}
		}

		/// <summary>
		/// Entry N is resolved the same way as Thread and gives the following bead.
		/// </summary>
		public Bead Next
		{
			get
			{
				if (next != null) return next;
				if (Dictionary["N"] as PdfDictionary == null) return next;
				next = Dalronia.Core.Resources.Get(((PdfDictionary)Dictionary["N"]), typeof(Bead)) as Bead;
				if (next == null) next = new Bead(((PdfDictionary)Dictionary["N"]));
				return next;
			}
			set
			{
				next = value;
				Dictionary["N"] = next.Dictionary;
			}
		}

		/// <summary>
		/// Entry V, resolved the same way, gives the preceding bead. Setting Next or Previous
		/// writes only this bead's entry, so the other bead's link has to be set separately.
		/// </summary>
		public Bead Previous
		{
			get
			{
				if (previous != null) return previous;
				if (this.Dictionary["V"] as PdfDictionary == null) return previous;
				previous = Dalronia.Core.Resources.Get(((PdfDictionary)this.Dictionary["V"]), typeof(Bead)) as Bead;
				if (previous == null) previous = new Bead(((PdfDictionary)this.Dictionary["V"]));
				return previous;
			}
			set
			{
				previous = value;
				Dictionary["V"] = previous.Dictionary;
			}
		}

		/// <summary>
		/// Reads entry P unresolved as a PdfFontReference and looks the page up in that reference's
		/// document by the reference. It returns null when P is not such a reference or has no
		/// document; otherwise the page is cached.
		/// </summary>
		public Page Page
		{
			get
			{
				if (page != null) return page;
				if (Dictionary["P", false] as PdfFontReference == null ||
					((PdfFontReference)Dictionary["P", false]).Document == null) return null;
				page = ((PdfFontReference)Dictionary["P", false]).Document.Pages[((PdfFontReference)Dictionary["P", false])];
				return page;

			}
			set
			{
				page = value;
				Dictionary["P"] = page.Dictionary;
			}
		}

		/// <summary>
		/// Built once from four numbers taken from this dictionary's MediaBox entry, or four zeros
		/// when it is absent, and bound to entry R.
		/// </summary>
		public Bounds Rect
		{
			get
			{
				if (rect == null)
				{
					PdfArray box = Dictionary["MediaBox"] as PdfArray;
					double[] r = new double[4];
					if(box != null)
						PdfObjectFactory.CopyNumbers(box, 0, 4, r, 0);
					rect = new PdfRectangleObject(Dictionary, "R", r);
				}
				return rect;
			}
			// Copies into the existing rectangle object rather than replacing it, so anyone
			// holding Rect sees the new values.
			set { Rect.CopyFrom(value); }
		}
	}

	/// <summary>
	/// A number vector whose values are written back as bytes into a stream.
	/// </summary>
	internal class StreamBackedVector	:	PdfNumberArray
	{
		private PdfStream stream;

		/// <summary>
		/// Number of values per row; the byte for index sits at Position * length + index in the
		/// stream.
		/// </summary>
		private int length;

        internal int Position;

		/// <summary>
		/// Copies length bytes of data, starting at offset, into the number array and keeps stream
		/// for later writes.
		/// </summary>
		internal StreamBackedVector(PdfStream stream, int position, int length, byte[] data, int offset)
			: base(length)
		{
		    Position = position;
		    this.length = length;
		    this.stream = stream;

		    for (int i = 0; i < length; i++)
				items[i] = data[offset + i];
		}

		/// <summary>
		/// A write updates both the number array and the stream: the whole stream is read, one byte
		/// is replaced and the stream is set to a new buffer. Example: Position 3, length 4 and
		/// index 1 write byte 13.
		/// </summary>
		public override double this[int index]
		{
			get { return base[index]; }
			set
			{
			    base[index] = value;
				var input = this.stream.GetStream();
				var bytes = new byte[input.Length];
				input.Read(bytes, 0, bytes.Length);
			    input.Close();
			    // The cast keeps only the integer part, so 12.9 writes 12; values outside 0 to 255
			    // do not fit one byte.
			    bytes[(this.Position * this.length) + index] = (byte)value;
			    // The new MemoryStream is read-only over the updated bytes.
			    this.stream.SetStream(new MemoryStream(bytes, false));
			}
		}
	}

	internal class DeviceGrayColorSpace	:	PdfColorSpace
	{
		public static DeviceGrayColorSpace Create(bool indirect)
		{
			// The wrapper comes from Resources.Get for the DeviceGray name; with indirect set, its
			// direct object is made indirect after wrapping.
			DeviceGrayColorSpace t = Dalronia.Core.Resources.Get(PDF.GetName("DeviceGray"), typeof(DeviceGrayColorSpace)) as DeviceGrayColorSpace;
			if (indirect) PdfObjectFactory.MakeIndirect(t.DirectObject);
			return t;
		}
		public static DeviceGrayColorSpace Create() { return Create(false); }

		internal DeviceGrayColorSpace(PdfDirectObject obj) : base(obj)
		{ 
		}

		public override int ComponentCount { get { return 1; } }

		public override string SpaceName { get { return "DeviceGray"; } }
	}

	internal class DeviceCmykColorSpace	:	PdfColorSpace
	{
		public static DeviceCmykColorSpace Create(bool indirect)
		{
			// Same as DeviceGray but for the DeviceCMYK name, with four components.
			DeviceCmykColorSpace t = Dalronia.Core.Resources.Get(PDF.GetName("DeviceCMYK"), typeof(DeviceCmykColorSpace)) as DeviceCmykColorSpace;
			if (indirect) PdfObjectFactory.MakeIndirect(t.DirectObject);
			return t;
		}
		public static DeviceCmykColorSpace Create() { return Create(false); }

		internal DeviceCmykColorSpace(PdfDirectObject obj) : base(obj) { }

		public override int ComponentCount { get { return 4; } }

		public override string SpaceName { get { return "DeviceCMYK"; } }
	}

	/// <summary>
	/// Calibrated gray space stored as a two-element array: the CalGray name followed by a
	/// dictionary holding WhitePoint.
	/// </summary>
	internal class CalGrayColorSpace	:	PdfCalColorSpace
	{
		public static CalGrayColorSpace Create()
		{
			return Create(false);
		}

		public static CalGrayColorSpace Create(bool indirect)
		{
			// The default white point is 1, 1, 1.
			return Create(indirect, new double[]{1,1,1});
		}

		public static CalGrayColorSpace Create(bool indirect, double[] whitePoint)
		{
			// Builds the two-element array, wraps it through Resources.Get and only then makes it
			// indirect when asked.
			PdfArray dic = PdfObjectFactory.CreateArray(2);
			dic[0] = (PdfBaseObject)PDF.GetName("CalGray");

			PdfDictionary gray = PdfObjectFactory.CreateDictionary();
			dic[1] = gray;
			gray["WhitePoint"] = PDF.CreateNumberArray(whitePoint);

			CalGrayColorSpace resArr = Dalronia.Core.Resources.Get(dic, typeof(CalGrayColorSpace)) as CalGrayColorSpace;
			if (indirect) PdfObjectFactory.MakeIndirect(dic);
			return resArr;
		}

		public static CalGrayColorSpace Create(bool indirect, double[] whitePoint, double[] blackPoint)
		{
			CalGrayColorSpace space = Create(indirect, whitePoint);
			// blackPoint is turned into a PdfNumberArray by an explicit conversion and set on the
			// new space.
			space.BlackPoint = (PdfNumberArray)blackPoint;
			return space;
		}

		public static CalGrayColorSpace Create(bool indirect, double[] whitePoint, double[] blackPoint, double gamma)
		{
			CalGrayColorSpace space = Create(indirect, whitePoint);
			// Gamma is set before BlackPoint.
			space.Gamma = (PdfNumberArray)gamma;
			space.BlackPoint = (PdfNumberArray)blackPoint;
			return space;
		}

		internal CalGrayColorSpace(PdfDirectObject obj) : base(obj) { }
		
		/// <summary>
		/// Created on first read over the Gamma entry with default 1.0 and the flag true; CalRGB
		/// passes false and three defaults.
		/// </summary>
		public override PdfNumberArray Gamma
		{
			get
			{
				if (gamma == null)
					gamma = new PdfGamma(Dictionary, "Gamma", true, new double[]{ 1.0 });
				return gamma;
			}
			set
			{
				base.Gamma = value;
			}
		}
		
		public override int ComponentCount { get { return 1; } }

		public override string SpaceName { get { return "CalGray"; } }
	}

	/// <summary>
	/// Calibrated RGB space, built like CalGrayColorSpace but under the CalRGB name, with three
	/// components and a three-value gamma.
	/// </summary>
	internal class CalRgbColorSpace	:	PdfCalColorSpace
	{
		/// <summary>
		/// Creates a CalRGB color space with default values.
		/// </summary>
		public static CalRgbColorSpace Create()
		{
			return Create(false);
		}

		/// <summary>
		/// Creates a CalRGB color space with the default white point.
		/// </summary>
		public static CalRgbColorSpace Create(bool indirect)
		{
			return Create(indirect, new double[]{1,1,1});
		}

		/// <summary>
		/// Creates a CalRGB color space with the given white point.
		/// </summary>
		public static CalRgbColorSpace Create(bool indirect, double[] whitePoint)
		{
			// Slot 0 names the space and slot 1 holds the dictionary with WhitePoint; the array is
			// wrapped before any MakeIndirect.
			PdfArray dic = PdfObjectFactory.CreateArray(2);
			dic[0] = (PdfBaseObject)PDF.GetName("CalRGB");

			PdfDictionary gray = PdfObjectFactory.CreateDictionary();
			dic[1] = gray;
			gray["WhitePoint"] = PDF.CreateNumberArray(whitePoint);

			CalRgbColorSpace resArr = Dalronia.Core.Resources.Get(dic, typeof(CalRgbColorSpace)) as CalRgbColorSpace;
			if (indirect) PdfObjectFactory.MakeIndirect(dic);
			return resArr;
		}

		/// <summary>
		/// Creates a CalRGB color space with the given white point and black point.
		/// </summary>
		public static CalRgbColorSpace Create(bool indirect, double[] whitePoint, double[] blackPoint)
		{
			CalRgbColorSpace space = Create(indirect, whitePoint);
			space.BlackPoint = (PdfNumberArray)blackPoint;
			return space;
		}

		/// <summary>
		/// Creates a CalRGB color space with the given white point, black point and gamma values.
		/// </summary>
		public static CalRgbColorSpace Create(bool indirect, double[] whitePoint, double[] blackPoint, double[] gamma)
		{
			CalRgbColorSpace space = Create(indirect, whitePoint);
			// Both gamma and blackPoint go through explicit PdfNumberArray conversions.
			space.Gamma = (PdfNumberArray)gamma;
			space.BlackPoint = (PdfNumberArray)blackPoint;
			return space;
		}

		internal CalRgbColorSpace(PdfDirectObject obj) : base(obj) { }

		public override PdfNumberArray Gamma
		{
			get
			{
				if (gamma == null)
					gamma = new PdfGamma(Dictionary, "Gamma", false, new double[]{ 1.0, 1.0, 1.0});
				return gamma;
			}
			set
			{
				base.Gamma = value;
			}
		}
		
		public override int ComponentCount { get { return 3; } }
		
		public override string SpaceName { get { return "CalRGB"; } }
	}

	/// <summary>
	/// Named functions held in the attributes dictionary of a DeviceN color space array.
	/// </summary>
	internal class FunctionSet	:	System.Collections.ICollection
	{
		/// <summary>
		/// The color space array; the function dictionary is its element at index 4.
		/// </summary>
		private PdfArray items;

		/// <summary>
		/// Null until index 4 holds a dictionary at construction or the setter creates one.
		/// </summary>
		private PdfDictionary functions;

		/// <summary>
		/// Wrappers by key, filled by both the getter and the setter.
		/// </summary>
		private System.Collections.Hashtable cache = new System.Collections.Hashtable();

		internal FunctionSet(PdfArray array)
		{
			items = array;
			// Arrays with fewer than five elements start with no function dictionary.
			if (items.Count >= 5) functions = items[4] as PdfDictionary;
		}

		public global::PdfFunction this[string index]
		{
			get
			{
				// Without a dictionary every lookup returns null.
				if (functions == null)
					return null;
				// A key found in the dictionary is loaded anew on each read, through
				// PdfFunctionFactory when the dictionary has no document and through the
				// document's Resources otherwise. An absent key returns whatever the cache holds.
				if (functions[index] != null)
					if (functions.Document == null) cache[index] = PdfFunctionFactory.Factory(functions[index].DirectObject);
					else cache[index] = functions.Document.Resources[functions[index], typeof(global::PdfFunction)];
				return (global::PdfFunction)cache[index];

			}
			set
			{
				if (functions == null)
				{
					// Creates the dictionary on first write. An array of five or more elements
					// gets it at index 4, replacing what was there; a shorter one gets it
					// appended, which lands at index 4 only when the array has exactly four
					// elements, as DeviceNColorSpace.Create makes.
					if (items.Count >= 5) items[4] = (functions = PdfObjectFactory.CreateDictionary());
					else items.Add(functions = PdfObjectFactory.CreateDictionary());
				}
				functions[index] = value.DirectObject;
				cache[index] = value;
			}
		}
		/// <summary>
		/// Gets a numeric value that indicates the number of objects in the collection.
		/// </summary>
		/// <value>A numeric value that indicates the number of objects in the collection.</value>
		
		public int Count { get { return (functions != null) ? functions.Count : 0; } }

		public bool IsSynchronized { get { return true; } }

		public object SyncRoot { get { return this; } }

		public System.Collections.IEnumerator GetEnumerator()
		{
			// Without a dictionary an empty enumerator is returned.
			if (functions == null)
				return new System.Collections.ArrayList().GetEnumerator();
			return functions.GetEnumerator();
		}

		public void CopyTo(System.Array array, int index)
		{
			functions.CopyTo(array, index);
		}
	}

	internal class DeviceNColorSpace	:	PdfSpecialColorSpace
	{
		private PdfColorantList colorants;

		/// <summary>
		/// Function set over the same array as this space, so writes through it change the color
		/// space array.
		/// </summary>
		public readonly FunctionSet Functions;

		public static DeviceNColorSpace Create(bool indirect, params string[] colorants)
		{
            // Four slots: 0 holds the DeviceN name and 1 the name array of colorants; slots 2 and
            // 3 stay as CreateArray leaves them.
            PdfArray arr = PdfObjectFactory.CreateArray(4);
			arr[0] = (PdfBaseObject)PDF.GetName("DeviceN");
			arr[1] = PdfObjectFactory.CreateNameArray(true, colorants);
			DeviceNColorSpace t =  Dalronia.Core.Resources.Get(arr, typeof(DeviceNColorSpace)) as DeviceNColorSpace;
			if(indirect)
				PdfObjectFactory.MakeIndirect(arr);
			return t;
		}

		internal DeviceNColorSpace(PdfDirectObject obj) : base(obj)
		{
            // FunctionSet reads index 4 only here and in its own setter, so a dictionary placed
            // there later by other code is not seen.
            Functions = new FunctionSet((PdfArray)obj);
		}

		/// <summary>
		/// The component count is the length of the colorant name array at index 1; three names
		/// give 3.
		/// </summary>
		public override int ComponentCount { get { return ((PdfArray)((PdfArray)this.DirectObject)[1]).Count; } }

		public PdfColorantArray Colorants
		{
			get
			{
				if (colorants == null)
				{
				    // Built on first read from index 1; it stays null when that slot is not an
				    // array.
				    var names = ((PdfArray)this.ArrayObject)[1] as PdfArray;
					if (names != null)
						colorants = new PdfColorantList(names, names.Count);
				}
				return colorants;
			}
			set
			{
				// Reading Colorants here may build the list first. When index 1 holds no array, a
				// new name array is written from value; otherwise the existing list copies value
				// in. A new array written here is not cached, so the next read builds the list
				// from it.
				if (Colorants == null)
				{
					((PdfArray)this.ArrayObject)[1] = PdfObjectFactory.CreateArray(value.Count);
					var newData = (PdfArray)((PdfArray)this.ArrayObject)[1];
					for (int i = 0; i < value.Count; i++)
						newData[i] = PdfObjectFactory.CreateName(value[i]);
				}
				else
					this.Colorants.CopyFrom(value);
			}
		}

		public PdfFunction AlternateSpace
		{
			// Reads index 3 and wraps its direct object as a PdfFunction.
			get { return Dalronia.Core.Resources.Get(((PdfArray)this.ArrayObject)[3].DirectObject, typeof(PdfFunction)) as PdfFunction; }
			set
			{
                // When this space belongs to a document, the function is first added to that
                // document's resources and the returned wrapper is stored. A null value, or an Add
                // result that is not a PdfFunction, writes a PDF null instead.
                if (value != null) value = (DirectObject.Document == null ? value : DirectObject.Document.Resources.Add(value)) as PdfFunction;
				if (value != null)
					((PdfArray)this.ArrayObject)[3] = value.DirectObject;
				else
					((PdfArray)this.ArrayObject)[3] = PdfObjectFactory.CreateNull();
			}
		}

		public override string SpaceName { get { return "DeviceN"; } }

		protected override int InputCount
		{
			get { return 2; }
		}
	}

	internal class Limits
	{
		public const int MaxLength = 8191;
	}

	/// <summary>
	/// Copies PDF objects, and the objects they reference, into a document.
	/// </summary>
	internal class ObjectCopier
	{
		/// <summary>
		/// Target document; new references are created in its reference table.
		/// </summary>
		private readonly Document document;

		/// <summary>
		/// Maps each source reference already seen to its new reference, so a referenced object is
		/// copied only once per copier.
		/// </summary>
		private System.Collections.Hashtable copies = new System.Collections.Hashtable();

		public ObjectCopier(Document document)
		{
			this.document = document;
		}

		/// <summary>
		/// Copies one array, dictionary or stream slot. The handler may supply the copy itself;
		/// otherwise references are mapped through copies and direct values are copied every time.
		/// </summary>
		protected internal virtual PdfBaseObject CopyReference(PdfBaseObject source, Document.CopyHandler handler)
		{
			if (handler != null)
			{
				var dg = handler(document, source);
				if (dg != null) return dg;
			}

			if (source is PdfFontReference)
			{
				if (copies[source] == null)
				{
					var tmp = document.ReferenceTable.NewReference();
					// The new reference is recorded before its target is copied, so a reference
					// met again during the recursive copy, as in a cycle, returns this entry
					// instead of recursing forever.
					copies[source] = tmp;
					tmp.DirectObject = CopyObject(source.DirectObject, handler);
				}
				return copies[source] as PdfBaseObject;
			}
			
			return CopyObject(source.DirectObject, handler);
		}

		/// <summary>
		/// Deep-copies a direct object by type and routes every nested slot through CopyReference.
		/// The handler is asked first here too, so for a reference it is called with the reference
		/// and then with its direct object.
		/// </summary>
		protected internal virtual PdfDirectObject CopyObject(PdfDirectObject source, Document.CopyHandler handler)
		{
			if (handler != null)
			{
				var copy = handler(document, source) as PdfDirectObject;
				if (copy != null) return copy;
			}
			switch (source.ObjectType)
			{
				case PdfObjectType.Array:
					var dArrO = source as PdfArray;
					var dArrN = PdfObjectFactory.CreateArray(dArrO.Count);
					for (int i = 0; i < dArrO.Count; ++i)
						dArrN[i] = CopyReference(dArrO[i, false], handler);
					return dArrN;

					case PdfObjectType.Boolean:
					return PdfObjectFactory.CreateBoolean((source as PdfBoolean).Value);

					case PdfObjectType.Dictionary:
					var dicO = source as PdfDictionary;
					var dicN = PdfObjectFactory.CreateDictionary();
					foreach (PdfName key in dicO.Keys)
						dicN[key.Value] = CopyReference(dicO[key, false], handler);
					return dicN;

					case PdfObjectType.Real:
					return PdfObjectFactory.CreateReal((source as PdfReal).Value);

					case PdfObjectType.Integer:
					return PdfObjectFactory.CreateInteger((source as PdfInteger).Value);

					case PdfObjectType.Name:
					return PdfObjectFactory.CreateName((source as PdfName).Value);

					case PdfObjectType.Null:
					return PdfObjectFactory.CreateNull();

					case PdfObjectType.Stream:
					var strmO = source as PdfStream;
					var strmN = PdfObjectFactory.CreateStream();
					foreach (PdfName key in strmO.Dictionary.Keys)
						strmN.Dictionary[key.Value] = CopyReference(strmO.Dictionary[key, false], handler);
					// The dictionary entries are copied first, then the data from GetData is set
					// on the new stream.
					strmN.SetData(strmO.GetData());
					return strmN;

					case PdfObjectType.String:
					return PdfObjectFactory.CreateString((source as PdfString).Value);
					default:
					// Any other object type throws.
					throw new System.Exception("Invalid object type");
			}
		}
	}

	/// <summary>
	/// Collects the resources used by the pages of a document.
	/// </summary>
	internal class PageResourceCollection	:	System.Collections.ICollection
	{
		private Document document;

		/// <summary>
		/// Wrappers keyed by object number; a later lookup of the same object replaces the earlier
		/// entry.
		/// </summary>
		private System.Collections.Hashtable resources = new System.Collections.Hashtable();

		internal PageResourceCollection(Document document)
		{
			this.document = document;
		}

		public int Count
		{
			get
			{
				return resources.Count;
			}
		}
		/// <summary>
		/// Gets a value indicating whether access to the <see cref="T:System.Collections.ICollection" /> is
		/// synchronized.
		/// </summary>
		
		public bool IsSynchronized
		{
			get
			{
				return resources.Values.IsSynchronized;
			}
		}
		/// <summary>
		/// Gets an object that can be used to synchronize access to the <see cref="T:System.Collections.ICollection" />.
		/// </summary>

		public object SyncRoot
		{
			get
			{
				return resources.Values.SyncRoot;
			}
		}
		/// <summary>
		/// Copies the elements of the <see cref="T:System.Collections.ICollection" /> to an <see cref="T:System.Array" />,
		/// starting at a particular <see cref="T:System.Array" /> index.
		/// </summary>
		/// <param name="array">
		/// The one-dimensional <see cref="T:System.Array" /> that is the destination of the elements copied from
		/// <see cref="T:System.Collections.ICollection" />. The <see cref="T:System.Array" /> must have zero-based indexing.
		/// </param>
		/// <param name="index">
		/// The zero-based index in <paramref name="array" /> at which copying begins.
		/// </param>
		
		public void CopyTo(System.Array array, int index)
		{
			resources.Values.CopyTo(array, index);
		}

		/// <summary>
		/// Walks each page's resource entries that are DictionaryEntry pairs and descends into
		/// their nested resources. It then returns Count, the number of wrappers stored so far by
		/// the indexers.
		/// </summary>
		public int CollectResources()
		{
			foreach (Page pg in document.Pages)
			{
				if (pg.Resources != null)
				{
					foreach (var r in pg.Resources)
					{
						if (r is System.Collections.DictionaryEntry)
						{
							var re = (System.Collections.DictionaryEntry)r;
							CollectNested(re.Value as PdfWrapper);
						}
					}
				}
			}
			return Count;
		}

		private void CollectNested(PdfWrapper resource)
		{
			// Recursion stops at a resource with no nested resources.
			if(resource.Resources == null) return;
			foreach (System.Collections.DictionaryEntry r in resource.Resources)
			{	
				CollectNested(r.Value as PdfWrapper);
			}
		}

		public PdfWrapper this[int number]
		{
			get
			{
				return this[number, typeof(PdfWrapper)];
			}
		}
			
		public PdfWrapper this[int number, System.Type type]
		{
			get
			{
			    // Object numbers missing from the reference table give null.
			    var reference = document.ReferenceTable[number];
			    if (reference == null) return null;

			    return this[reference, type];
			}
		}

		public PdfWrapper this[PdfBaseObject reference]
		{
			get
			{
				return this[reference, typeof(PdfWrapper)];
			}
		}

		public PdfWrapper this[PdfBaseObject reference, System.Type type]
		{
			get
			{
				// Each lookup records the wrapper under the object number of the reference's
				// direct object.
				var re = Resources.Get(reference, type);
				resources[reference.DirectObject.ObjectNumber] = re;
				return re;
			}
		}

		/// <summary>
		/// Imports resource into this document and returns a wrapper of the same type. A resource
		/// already in this document comes back unchanged.
		/// </summary>
		public PdfWrapper Add(PdfWrapper resource)
		{
			Document doc = document;
			if ((object)resource.DirectObject.Document == (object)document)
				return resource;
			PdfBaseObject source;
			// A direct object is imported as is; an indirect one is imported through its
			// reference.
			if (!resource.DirectObject.IsIndirect)
				source = resource.DirectObject;
			else
				source = resource.DirectObject.Reference;
			PdfBaseObject imported = doc.ResolveObject(source);
			// An imported indirect object is wrapped at once; a direct one is first set as the
			// target of a new reference in the table.
			if (imported.IsIndirect)
				return this[imported, resource.GetType()];
			doc.ReferenceTable.NewReference().DirectObject = (PdfDirectObject)imported;
			return this[imported, resource.GetType()];
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			return resources.Values.GetEnumerator();
		}
	}
}
