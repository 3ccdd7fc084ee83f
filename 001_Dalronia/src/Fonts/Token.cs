/*
 * Defines the value objects that parsed font data is held in: integers, reals, strings, names,
 * booleans, a shared null, arrays, dictionaries and a read-only stream view. Dictionaries key
 * entries by NameValue, whose equality and hash use only the text, so a lookup by plain string
 * builds a NameValue and finds the entry whatever its literal flag. FontDictionary keeps most
 * single values inside one-element arrays and unwraps them on read. IsTrue gives each value a
 * truth test and throws for arrays, dictionaries and streams.
 */
namespace Dalronia.Fonts
{
	using System;
	using System.Collections;
	using Dalronia.Core;
		
	/// <summary>
	/// Lets callers read either numeric kind as double, int or long.
	/// </summary>
	internal abstract class NumericBase : CffValue
	{
		public abstract CffValue Clone();
		public abstract double AsDouble {get;}
		public abstract int AsInt {get;}
		public abstract long AsLong {get;}
		public abstract CffValueType Type {get;}
		public abstract bool IsTrue {get;}
	    
		protected NumericBase(){}
	}

	internal sealed class IntegerValue : NumericBase
	{
		private long stored;	
	    	    
		public override CffValue Clone()
		{
			return new IntegerValue(stored);
		}	
		public override CffValueType Type {get {return CffValueType.Numeric;}}
    	public IntegerValue(long initial){stored = initial;}
	    
		public override double AsDouble {get{return stored;}}
		public override int AsInt {get{return (int)stored;}}
		public override long AsLong {get{return stored;}}

		public long Value {get{return stored;} set{stored=value;}}
		public override bool IsTrue {get {return (stored != 0);}}
	}

	internal sealed class RealValue : NumericBase
	{
		private double stored;	
	    	    
		public override CffValueType Type {get {return CffValueType.Real;}}
		public override CffValue Clone()
		{
			return new RealValue(stored);
		}
						
		public RealValue(double initial){stored = initial;}
		public double Value {get{return stored;} set{stored=value;}}		

		public override double AsDouble {get{return stored;}}
		public override int AsInt
		{
			get 
			{
				// Magnitudes above Int32.MaxValue throw, so 3e9 and -3e9 both fail; in range, the
				// cast drops the fraction toward zero, turning 2.7 into 2 and -2.7 into -2.
				if (Math.Abs(stored) > Int32.MaxValue) 
				{
					throw new System.OverflowException("Value is outside integer range");
				}

				return (int) stored;
			}
		}
		public override long AsLong {get{return (long)stored;}}
		public override bool IsTrue {get {return (stored != 0.0);}}			
	}

	internal sealed class StringValue : CffValue
	{
		private string stored;
		/// <summary>
		/// A string equals another StringValue or a NameValue with the same text; in the other
		/// direction, NameValue.Equals rejects strings.
		/// </summary>
		public override bool Equals(object other)
		{
			NameValue name = other as NameValue;
			StringValue text = other as StringValue;

			if(name == null && text == null)
				return false;

			if(name != null)
				return stored.Equals(name.Value);

			return stored.Equals(text.Value);
		}
		/// <summary>
		/// Hashes the text alone, matching Equals, so Hashtable lookups match on text.
		/// </summary>
		public override int GetHashCode()
		{
			return stored.GetHashCode();
		}
		public CffValueType Type {get {return CffValueType.String;}}
    	public StringValue(string initial){stored = initial;}
		/// <summary>
		/// Reads the whole stream from position 0 into one array sized by Length, then decodes it
		/// with CodecUtils.
		/// </summary>
		public StringValue(System.IO.Stream source)
		{
			byte[] bytes = new byte[source.Length];
			source.Position = 0;
			source.Read(bytes, 0, (int)source.Length);
			stored = Dalronia.Core.CodecUtils.BytesToString(bytes);
		}
		public CffValue Clone()
		{
			return new StringValue(stored);
		}
		public StringValue(byte[] initial) {stored = Dalronia.Core.CodecUtils.BytesToString(initial);}
		public string Value {get{return stored;} set{stored=value;}}
		public override string ToString()
		{
			return stored;
		}
		/// <summary>
		/// Casts each character to one byte, so the array is as long as the string.
		/// </summary>
		public byte[] GetBytes()
		{
			int length;
			byte[] bytes = new byte[length = stored.Length];

			for(int i = 0; i < length; i ++)
				bytes[i] = (byte)stored[i];

			return bytes;
		}
		/// <summary>
		/// Only the exact text "true" counts as true; "True" and "1" do not.
		/// </summary>
		public bool IsTrue {
			get 
			{
				if(stored == "true") return true;
				return false;
			}
		}		
	}

	internal sealed class NameValue : CffValue
	{
		private bool literal;
		private string stored;
		/// <summary>
		/// Equality ignores the literal flag: names with the same text are equal and hash alike,
		/// which lets string-keyed lookups in DictionaryValue find them.
		/// </summary>
		public override bool Equals(object other)
		{
			NameValue name = other as NameValue;
			if(name == null) return false;

			return stored.Equals(name.Value);
		}
		public override int GetHashCode()
		{
			return stored.GetHashCode();
		}
		public CffValueType Type {get {return CffValueType.Name;}}
    	public NameValue(string initial){stored = initial;}

		/// <summary>
		/// Clone keeps the literal flag, while the one-argument constructor leaves it false.
		/// </summary>
		public CffValue Clone()
		{
			return new NameValue(stored, literal);
		}

		public NameValue(string initial, bool isLiteral){stored = initial;literal = isLiteral;}
		public string Value {get{return stored;} set{stored=value;}}
		public bool Literal {get{return literal;} set{literal=value;}}
		public override string ToString()
		{
			return stored;
		}
		public bool IsTrue {
			get 
			{
				if(stored == "true") return true;
				return false;
			}
		}		
	}

	internal sealed class BooleanValue : CffValue
	{
		private bool stored;
		public CffValueType Type {get { return CffValueType.Boolean;}}
		public CffValue Clone()
		{
			return new BooleanValue(stored);
		}
    	internal BooleanValue(bool initial){stored = initial;}
		public bool Value {get{return stored;} set{stored=value;}}		
		public bool IsTrue {get { return stored;}}

	}

	internal sealed class NullValue : CffValue
	{
		public CffValueType Type {get {return CffValueType.Null;}}
	    /// <summary>
	    /// One shared instance fills new arrays, though Clone still returns a separate object.
	    /// </summary>
	    private static readonly NullValue instance  = new NullValue ();
    	internal static NullValue Instance {get{return instance;}}
		private NullValue(){}
		public CffValue Clone()
		{
			return new NullValue();
		}
		public bool IsTrue {get{return false;}}		
	}

	internal sealed class ArrayValue : CffValue
	{
		public CffValueType Type {get {return CffValueType.Array;}}

    	private bool indirect = false;
		public bool Indirect {get{return indirect;}set{indirect=value;}}				

		public System.Collections.IEnumerator GetEnumerator()
		{
			return items.GetEnumerator();
		}
		
		private System.Collections.ArrayList items = new System.Collections.ArrayList();
    	public ArrayValue() {indirect = false;}
    	/// <summary>
    	/// Pre-fills count NullValue.Instance entries so the setter can assign by index.
    	/// </summary>
    	internal ArrayValue(int count)
		{
			for(int i = 0; i < count; i++) items.Add(NullValue.Instance);
			indirect = false;
		}

		/// <summary>
		/// Copies the list's element references into a new ArrayList, so Clone gives a separate
		/// list that shares the same elements.
		/// </summary>
		public ArrayValue(System.Collections.ArrayList list, bool isIndirect) {items = new System.Collections.ArrayList(list); indirect = isIndirect;}

		public CffValue Clone()
		{
			return new ArrayValue(items, indirect);
		}

		public CffValue this[int index] 
		{
			get 
			{
				// Reading past the end returns null instead of throwing; negative indices and
				// writes beyond Count are still rejected by ArrayList.
				if(index >= items.Count)
					return null;

				return (CffValue)items[index];
			}
			set {items[index]=value;}
		}
		public int Count {get{return items.Count;}}
		public void Clear() {items.Clear();}
		public void Add(CffValue item)  {items.Add(item);}
        public void Insert(int position, CffValue item) {items.Insert(position, item);}
        public void RemoveAt(int index) {items.RemoveAt(index);}		
		public bool IsTrue {
			get {
				throw new FontErrorException("Array has no boolean value!");
			}
		}
	}

	internal class DictionaryValue : CffValue
	{
		public CffValueType Type {get {return CffValueType.Dictionary;}}

        protected internal System.Collections.Hashtable entries = new System.Collections.Hashtable();

		internal DictionaryValue(System.Collections.Hashtable table)
		{entries = new System.Collections.Hashtable(table);}

		public DictionaryValue()
		{
		}

		/// <summary>
		/// Shares the other dictionary's Hashtable, so changes through either object show in both,
		/// unlike Clone, which copies the table.
		/// </summary>
		public DictionaryValue(DictionaryValue other)
		{
			entries = other.entries;
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			return entries.GetEnumerator();
		}

		public virtual CffValue Clone()
		{
			return new DictionaryValue(entries);
		}
		public System.Collections.ICollection Keys {get{return entries.Keys;}}
		public virtual CffValue this[NameValue key]
		{
			get
			{
				// A missing key yields null, as Hashtable's indexer returns null.
				return (CffValue)entries[key];
			}
			set
			{
				entries[key]=value;
			}
		}
		public virtual CffValue this[string key]
		{
			get
			{
				return this[new NameValue(key)];
			}
			set
			{
				entries[new NameValue(key)]=value;
			}
		}
		public void Remove(NameValue key) {entries.Remove(key);}
		public void Remove(string key) {entries.Remove(new NameValue(key));}

		public int Count {get {return entries.Count;}}
		public void Clear() {entries.Clear();}

		public bool ContainsKey(NameValue key)
		{
			return entries.ContainsKey(key);
		}

		public bool ContainsKey(string key)
		{
			return ContainsKey(new NameValue(key));
		}


		public bool ContainsValue(CffValue item)
		{
			return entries.ContainsValue(item);
		}

		public bool IsTrue {
			get {
				throw new FontErrorException("Dict has no boolean value!");
			}
		}
	}
	
	
	

	internal sealed class FontDictionary : DictionaryValue
	{
		public FontDictionary()
		{
		}

		public FontDictionary(FontDictionary other)
		{
			// Hashtable.Clone is shallow: it makes a new table holding the same key and value
			// objects.
			entries  = (System.Collections.Hashtable)other.entries.Clone();
		}

		public FontDictionary(DictionaryValue other)
		{
			entries = (System.Collections.Hashtable)other.entries.Clone();
		}

		public override CffValue Clone()
		{
			return new FontDictionary(this);
		}

		public override CffValue this[NameValue key]
		{
			get
			{
				// Keys listed here hold real arrays and come back whole. For any other key, a
				// stored ArrayValue is unwrapped to its first element, or null when empty. For
				// example, setting a NameValue key to a name stores [name], and reading it returns
				// the name.
				string name = key.Value;
				if(name == PostScriptKeywords.FontMatrix || name == PostScriptKeywords.FontBBox || name == PostScriptKeywords.Xuid || name == PostScriptKeywords.BaseFontBlend || name == PostScriptKeywords.MultipleMaster 
					|| name == PostScriptKeywords.BlendAxisTypes || name == PostScriptKeywords.Ros || name == PostScriptKeywords.BlueValues || name == PostScriptKeywords.OtherBlues || name == PostScriptKeywords.FamilyBlues 
					|| name == PostScriptKeywords.FamilyOtherBlues || name == PostScriptKeywords.StemSnapH || name == PostScriptKeywords.StemSnapV || name == PostScriptKeywords.PrivateKey)
					return (CffValue)entries[key];
	
				if(entries[key] is ArrayValue)
					return ((ArrayValue)entries[key])[0];

				return (CffValue)entries[key];
			}
			set
			{
				// Arrays are stored as given, and the four keys below keep their single value
				// unwrapped. Any other value is wrapped in a one-element ArrayValue for the getter
				// to unwrap.
				if(value.Type == CffValueType.Array)
				{
					entries[key]=value;	
					return;
				}

				string name = key.Value;
				if(name == PostScriptKeywords.EncodingKey || name == PostScriptKeywords.Charset || name == PostScriptKeywords.FDSelect || name == PostScriptKeywords.PrivateKey)
	    		{
					entries[key]=value;	
					return;
				}

				ArrayValue list = new ArrayValue();
				list.Add(value);
				entries[key]=list;
			}
		}
		public override CffValue this[string key]
		{
			get
			{
				return this[new NameValue(key)];
			}
			set
			{
				// Stores the value directly, without the wrapping done by the NameValue setter, so
				// the getter returns it as stored unless it is an array.
				entries[new NameValue(key)]=value;
			}
		}
	}

	/// <summary>
	/// A read-only, seekable stream view that is also a font value; Write and SetLength throw.
	/// </summary>
	internal class SubStream2 : System.IO.Stream, CffValue
	{	    	
		private System.IO.Stream inner;

    	public SubStream2(System.IO.Stream source, long offset, long length)
		{
			inner = new Dalronia.Core.SubStream(source, offset, length);
		}
    	public SubStream2(string source)
		{
			// Each character is cast to one byte, and the bytes are served from a MemoryStream.
			char[] chars = source.ToCharArray();
			int length;
			byte[] bytes = new byte[length = chars.Length];
			for(int i=0;i<length;i++){bytes[i]=(byte)chars[i];}
			inner = new System.IO.MemoryStream(bytes);
		}
    	public SubStream2(System.IO.Stream source)
		{
            inner = source;
		}
    	public CffValueType Type {get {return CffValueType.Stream;}}
		
		public CffValue Clone()
		{
			// The clone wraps the same inner stream, so reading from one moves the position of
			// both.
			return new SubStream2(inner);
		}

		public override bool CanRead{get {return true;}}
		public override bool CanWrite{get{return false;}}
		public override bool CanSeek{get{return true;}}
		public override long Position{get{return inner.Position;}set {inner.Position=value;}}		
		public override long Length{get{return inner.Length;}}
		public override long Seek(long offset, System.IO.SeekOrigin origin)
		{
			System.IO.SeekOrigin from = origin;
			switch(from)
			{
				case System.IO.SeekOrigin.Begin: inner.Position = offset; break;
				case System.IO.SeekOrigin.Current: inner.Position += offset; break;
				// End seeks relative to Length: offset 0 lands at the end, and -4 lands four bytes
				// before it.
				case System.IO.SeekOrigin.End: inner.Position = Length + offset; break;
			}
			return inner.Position;
		}
		public override int Read(byte[] buffer, int offset, int count)
		{
            int num = inner.Read(buffer, offset, count);

            return num;
		}
		
		public override void Write(byte[] buffer, int offset, int count)
		{
			throw new System.NotSupportedException("WRITING is not supported on SubStreams");
		}
		public override void Flush()
		{
		}
		public override void SetLength(long length)
		{
			throw new System.NotSupportedException("SetLength() is not supported on SubStreams");
		}

		public override string ToString()
		{
			// Reads the whole inner stream from the start, restores the previous position, and
			// maps each byte to the char with the same code, so 0x41 becomes 'A'.
			int length = (int)inner.Length;
			byte[] bb = new byte[length];
			long l = inner.Position;
			inner.Position = 0;
			inner.Read(bb, 0, length);
			inner.Position = l;

			char[] cc = new char[length];
			for(int i = 0; i < length; ++i)
				cc[i] = (char)bb[i];
			return new string(cc);
		}

		public System.IO.Stream InputStream {get{return inner;}}		
		public bool IsTrue {
			get {
				throw new FontErrorException("Stream has no boolean value!");
			}
		}
	}	
}
