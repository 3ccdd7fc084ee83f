/*
 * Maps names to font objects, reporting the Dictionary type. Keys are PsName values, matched by
 * their text, and every string overload wraps its argument in a new PsName first, so both
 * overloads reach the same entries. Clone and the copying constructors copy the table but share
 * the stored values.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Dalronia.Fonts
{
    internal class PsDictionary : IFontObject
    {
        public PdfObjectType Type
        {
            get { return PdfObjectType.Dictionary; }
        }

        public IFontObject Clone()
        {
            return new PsDictionary(_table);
        }

        private Dictionary<PsName,IFontObject> _table = new Dictionary<PsName,IFontObject>();
        
        internal PsDictionary(System.Collections.Generic.Dictionary<PsName, IFontObject> _table)
        {
            this._table = new Dictionary<PsName,IFontObject>(_table);
        }

        public PsDictionary()
        {
        }

        public PsDictionary(PsDictionary ht)
        {
            _table = new Dictionary<PsName,IFontObject>(ht._table);
        }
        
        public IFontObject this[PsName key]
		{
			get
			{
				IFontObject rval;
				
				// A missing key reads as null rather than throwing, while the setter adds or
				// replaces the entry.
				if (_table.TryGetValue(key, out rval))
					return rval;
				
				return null;
			}
			set{ _table[key] = value; }
		}

        public IFontObject this[string key]
		{
			get
			{
				IFontObject rval;
				
				if (_table.TryGetValue(new PsName(key), out rval))
					return rval;

				return null;
			}
			set{ _table[new PsName(key)] = value; }
		}

		public int Count
		{
			get{ return _table.Count; }
		}
		
		/// <summary>
		/// Removing a key that is absent does nothing.
		/// </summary>
		public void Remove(PsName key)
		{
			_table.Remove(key);
		}

        public void Remove(string key)
        {
            _table.Remove(new PsName(key));
        }

        public void Clear()
        {
            _table.Clear();
        }

        public bool ContainsKey(PsName key)
        {
            return _table.ContainsKey(key);
        }

        public bool ContainsKey(string key)
        {
            return ContainsKey(new PsName(key));
        }

        public bool ContainsValue(IFontObject value)
        {
            return _table.ContainsValue(value);
        }

        /// <summary>
        /// Enumerates the underlying Dictionary, so each item is a boxed KeyValuePair&lt;PsName,
        /// IFontObject&gt;, not a bare value.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return _table.GetEnumerator();
        }

        public ICollection Keys
        {
            get { return _table.Keys; }
        }

        /// <summary>
        /// Unlike the indexer setter, throws ArgumentException when the key is already present.
        /// </summary>
        public void Add(PsName key, IFontObject value)
        {
            _table.Add(key, value);
        }
		
	}

}
