/*
 * Resolves font requests into interned match entries, where a child request can inherit or adjust
 * each value of its parent entry. FontMatchCache keeps one Hashtable keyed by the shared
 * FontMatchComparer, so requests that compare equal resolve to the same FontMatchEntry instance. A
 * root request becomes an entry through the one-argument cache indexer. A child is resolved by the
 * entry's own indexer, which first checks that entry's memo table and then asks the owning cache
 * to build a candidate from parent plus child and intern it. Default is the entry built from the
 * query given to the cache constructor, and it serves as the parent whenever none is supplied.
 */
using System;
using System.Drawing;
using System.Collections;

namespace Dalronia.Drawing.Fonts
{
	internal class FontMatchEntry : IFontQuery
	{
		/// <summary>
		/// Each flag mirrors one query property: styleInherited is IsSymbolic, weightInherited is
		/// HasOutlines, sizeInherited is HasBitmaps and pseudoInherited is HasKerning.
		/// </summary>
		internal bool styleInherited, weightInherited, pseudoInherited, sizeInherited;
		internal FontFamily[] families;
		internal FontStyle style;
		internal ushort weight;
		internal bool usePseudo;
		internal float size;
		internal ArrayList annotations;
		private FontMatchCache _owner;
		/// <summary>
		/// Per-entry memo of derived children, keyed with the same comparer as the cache so an
		/// equal child query finds the same slot.
		/// </summary>
		private Hashtable _chain = new Hashtable(FontMatchCache.Comparer, FontMatchCache.Comparer);

		internal FontMatchEntry()
		{
		}

		/// <summary>
		/// Leaves _owner null, so this entry has no cache to derive children through.
		/// </summary>
		public FontMatchEntry(FontFamily[] families, FontStyle style, ushort weight, float stretch)
		{
			styleInherited = false;
			weightInherited = false;
			sizeInherited = false;
			pseudoInherited = false;

			this.families	= families;
			this.style		= style;
			size			= stretch;
			this.weight		= weight;

			usePseudo = false;
		}

		/// <summary>
		/// The families array is cloned so later edits to the request's array cannot change the
		/// values this entry is stored under.
		/// </summary>
		internal FontMatchEntry(IFontQuery request, FontMatchCache owner)
		{
			styleInherited = request.IsSymbolic;
			weightInherited = request.HasOutlines;
			sizeInherited = request.HasBitmaps;
			pseudoInherited = request.HasKerning;

			families	= request.Families.Clone() as FontFamily[];
			style		= request.Style;
			size		= request.Size2;
			weight		= request.UnitsPerEm;
			usePseudo	= request.IsEmbeddable;

			_owner = owner;
		}

		/// <summary>
		/// For each value, a set inherit flag on the child takes the parent's value and the
		/// parent's own flag; otherwise the child's value is used and the flag keeps its default of
		/// false.
		/// </summary>
		internal FontMatchEntry(FontMatchEntry parentStyle, IFontQuery childStyle, FontMatchCache owner)
		{
			_owner = owner;

			if(childStyle.Families == null)
			{
				families = parentStyle.families;
			}
			else
			{
				families = childStyle.Families.Clone() as FontFamily[];
			}

			if(childStyle.IsSymbolic)
			{
				style = parentStyle.style;
				styleInherited = parentStyle.styleInherited;
			}
			else
			{
				style =childStyle.Style;
			}

			if(childStyle.HasOutlines)
			{
				// Weights 100 and 900 act as one-step relative moves: a parent of 400 gives 300 or
				// 500, and 150 with 100 gives Math.Max(100, 50) = 100.
				switch(childStyle.UnitsPerEm)
				{
					case  100:	weight = (ushort)Math.Max(100, parentStyle.weight - 100); break;
					case  900:	weight = (ushort)Math.Min(900, parentStyle.weight + 100); break;
					default:	weight = parentStyle.weight; break;
				}
				weightInherited = parentStyle.weightInherited;
			}
			else
			{
				weight = childStyle.UnitsPerEm;
			}

			if(childStyle.HasBitmaps)
			{
				// With a null parent the size falls back to 100 and is not marked as inherited.
				size = parentStyle != null ? parentStyle.Size2 : 100;
				sizeInherited = parentStyle != null && parentStyle.sizeInherited;
			}
			else
			{
				// Size -1 steps up and -2 steps down by 12.5 within 50..200; a parent of 100 gives
				// 112.5 or 87.5, and 195 with -1 caps at 200.
				if(childStyle.Size2 == -1)
				{
					size = System.Math.Min(200, parentStyle.Size2 + (float)12.5);
				}
				else if(childStyle.Size2 == -2)
				{
					size = System.Math.Max(50, parentStyle.Size2 - (float)12.5);
				}
				else
				{
					size = childStyle.Size2;
				}
			}

			if(childStyle.HasKerning)
			{
				usePseudo = parentStyle.IsEmbeddable;
				pseudoInherited = parentStyle.pseudoInherited;
			}
			else
			{
				usePseudo = childStyle.IsEmbeddable;
			}
		}

		public FontMatchCache Owner {
			get
			{
				return _owner;
			}
		}

		/// <summary>
		/// Hashes only the first family, matching FontMatchComparer's hash so both agree on
		/// buckets; no families hash to 0.
		/// </summary>
		public override int GetHashCode()
		{
			if(families.Length>0)
				return families[0].GetHashCode();

			return 0;
		}

		public override bool Equals(object obj)
		{
			IFontQuery comp = obj as IFontQuery;
			// Checks family count and first family, then every value and every inherit flag; the
			// remaining families are compared one by one below.
			if(comp != null && (comp.Families.Length == 0 && families.Length == 0 ||
				comp.Families.Length == families.Length && comp.Families[0] == families[0])
				&&
				comp.Style			== style &&
				comp.IsSymbolic		== styleInherited &&
				comp.UnitsPerEm		== weight &&
				comp.HasOutlines	== weightInherited &&
				comp.IsEmbeddable	== usePseudo &&
				comp.HasKerning		== pseudoInherited &&
				comp.Size2			== size &&
				comp.HasBitmaps		== sizeInherited)
			{
				for(int i=1; i<families.Length; ++i)
				{
					if(families[i] != comp.Families[i]) return false;
				}
				
				return true;
			}
			
			return false;
		}

		/// <summary>
		/// A null query returns this entry; a miss in the local memo goes to the owner, which may
		/// return an entry already interned through another parent.
		/// </summary>
		public FontMatchEntry this[IFontQuery p]
		{
			get
			{
				if(p == null) return this;
				var fam = _chain[p] as FontMatchEntry;
				if(fam==null) _chain[p] = fam = _owner[this, p];
				return fam;
			}
		}

		public FontFamily[] Families {
			get
			{
				return families;
			}
		}

		public FontStyle Style {
			get
			{
				return style;
			}
			set
			{
				style = value;
			}
		}

		public ushort UnitsPerEm {
			get
			{
				return weight;
			}
			set
			{
				weight = value;
			}
		}

		public bool IsEmbeddable {
			get
			{
				return usePseudo;
			}
		}

		public float Size2 {
			get
			{
				return size;
			}
			set
			{
				size = value;
			}
		}

		public bool IsSymbolic {
			get
			{
				return styleInherited;
			}
		}


		public bool HasOutlines {
			get
			{
				return weightInherited;
			}
		}

		public bool HasKerning {
			get {
				return pseudoInherited;
			}
		}


		public bool HasBitmaps {
			get {
				return sizeInherited;
			}
		}

		public IList Entries
		{
			get
			{
				// The list is created on first access, so annotations stays null until Entries is
				// read.
				if(annotations == null) annotations = new ArrayList();
				return annotations;
			}
		}
	}

	internal class FontMatchCache
	{
		internal class FontMatchComparer : IComparer, IHashCodeProvider
		{
			private const byte _styleInherited	= 2;
			private const byte _weightInherited	= 4;
			private const byte _pseudoInherited	= 8;
			private const byte _sizeInherited	= 16;

			/// <summary>
			/// Packs the four inherit flags into one byte for ordering; IsSymbolic plus HasKerning
			/// gives 2 | 8 = 10.
			/// </summary>
			private static byte P(IFontQuery p)
			{
				byte a = 0;
				if(p.IsSymbolic) a |= _styleInherited;
				if(p.HasOutlines) a |= _weightInherited;
				if(p.HasKerning) a |= _pseudoInherited;
				if(p.HasBitmaps) a |= _sizeInherited;
				return a;
			}

			/// <summary>
			/// Orders by family count, then each family, then packed flags, weight, style, size and
			/// IsEmbeddable; if either argument is not an IFontQuery, the result is 0.
			/// </summary>
			int IComparer.Compare(object x, object y)
			{
				var a = x as IFontQuery;
				var b = y as IFontQuery;
				if(a != null && b != null)
				{
					FontFamily[] fa = a.Families, fb = b.Families;
					int r;
					if(fa != null)
					{
						if(fb == null) return 1;
						r = fa.Length.CompareTo(fb.Length);
						if(r != 0) return r;
						int n=0; while(n<fa.Length)
						{
							r = fa[n].CompareTo(fb[n]);
							if(r!=0) return r;
							n++;
						}
					}
					else if(fb != null)
					{
						// A request with null families sorts before any request with families; two
						// requests with null families go on to compare their other fields.
						return -1;
					}
					if((r = P(a).CompareTo(P(b)))!=0) return r;
					if((r = a.UnitsPerEm.CompareTo(b.UnitsPerEm))!=0) return r;
					if((r = a.Style.CompareTo(b.Style))!=0) return r;
					if((r = a.Size2.CompareTo(b.Size2))!=0) return r;
					if((r = a.IsEmbeddable.CompareTo(b.IsEmbeddable))!=0) return r;
				}

				return 0;
			}

			int IHashCodeProvider.GetHashCode(object obj)
			{
				var a = obj as IFontQuery;
				if(a!=null && a.Families!=null && a.Families.Length>0)
				{
					return a.Families[0].GetHashCode();
				}

				return 0;
			}
		}
		/// <summary>
		/// One shared instance serves as both hash provider and comparer for every Hashtable here.
		/// </summary>
		internal static FontMatchComparer Comparer = new FontMatchComparer();

		private FontMatchEntry _default;
		private Hashtable _chain = new Hashtable(Comparer, Comparer);

		public FontMatchCache(IFontQuery ff)
		{
			// With a null query, Default stays null.
			if(ff!=null) _default = this[ff];
		}

		public FontMatchEntry Default {
			get
			{
				return _default;
			}
		}

		public FontMatchEntry this[IFontQuery p]
		{
			get
			{
				var fam = _chain[p] as FontMatchEntry;
				if(fam==null) _chain[p] = fam = new FontMatchEntry(p, this);
				return fam;
			}
		}

		/// <summary>
		/// A null parent falls back to Default, and a null child returns the parent unchanged;
		/// otherwise a fresh candidate is built and then discarded if an equal entry already
		/// exists.
		/// </summary>
		public FontMatchEntry this[FontMatchEntry ps, IFontQuery p]
		{
			get
			{
				if(ps == null) ps = _default;
				if(p!=null)
				{
					var q = new FontMatchEntry(ps, p, this);
					var fam = _chain[q] as FontMatchEntry; // reuse entries created before
					if(fam==null) _chain[q] = fam = q;
					return fam;
				}
				return ps;
			}
		}
	}
}
