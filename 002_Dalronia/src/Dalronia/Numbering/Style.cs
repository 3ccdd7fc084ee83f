/*
 * Resolves a style's chain of related styles and answers property lookups against it. Resolve
 * gathers the style with its base, fallback, parent, element-parent and child styles into
 * ResolvedStyles and moves Document-scope styles to the end. Get walks that list, taking direct
 * values and numbered layer styles that an Importance or Priority mask enables, in an order that
 * differs between Style and ResolvedStyle. Each key's sequential number indexes a style's value
 * map, and ToggleKey and ItemListKey replace the first-found rule with their own combining.
 * Lookups resolve lazily on first use, and the property setters do not clear IsResolved, so
 * Resolve must be called again after the links change.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Dalronia.Xml;
using Dalronia.Packaging;
using Collection=Dalronia.Collections;
using OpcPackage = Dalronia.Packaging.OpcPackage;

namespace Dalronia.Numbering
{
	/// <summary>
	/// Values live in a map keyed by key number. Layers holds further styles by layer index, and
	/// these are consulted only when a mask enables that layer.
	/// </summary>
	class Style : IComparable<Style>, ICloneable<Style>, System.ICloneable
	{
		internal OpcPackage Source;
		internal StyledElement elementNode;

		#region private fields

		private Style parentStyle;
		private Style mergeSource;
		private Style baseStyle;
		private Style fallbackStyle;
		private bool isExplicit;
		/// <summary>
		/// This is the lookup order built by Resolve, with no duplicates and Document-scope styles
		/// last. This style leads unless it is Document-scope or is filtered out.
		/// </summary>
		protected List<Style> resolvedStyles;
		private List<Style> children;
		private Dictionary<int, Style> layers;
		protected bool isResolved;
		internal bool isDirty;
		protected ContentScope styleType;
		public bool overridesToggle;
		/// <summary>
		/// This is the unfiltered chain, duplicates included, which other styles merge into their
		/// own lists and then filter by their own Type through BasedOnThis.
		/// </summary>
		private List<Style> defaultStyleList;

		#endregion

		#region internal properties

		public bool IsResolved
		{
			get { return isResolved; }
		}

		public List<Style> Children
		{
			get { return children; }
		}

		public virtual List<Style> ResolvedStyles
		{
			get { return resolvedStyles; }
		}

		public virtual bool IsExplicit
		{
			get { return isExplicit; }
			set { isExplicit = value; }
		}

		/// <summary>
		/// The dictionary is created on first access. TryGetLayer reads the field directly, so
		/// every caller here touches Layers before calling it.
		/// </summary>
		public Dictionary<int, Style> Layers
		{
			get
			{
				if (layers == null)
				{
					layers = new Dictionary<int, Style>(13);
				}
				return layers;
			}
			set { layers = value; }
		}

		#endregion

		#region public properties

		public virtual Style FallbackStyle
		{
			get { return fallbackStyle; }
			set { fallbackStyle = value; }
		}

		public virtual Style BaseStyle
		{
			get { return baseStyle; }
			set { baseStyle = value; }
		}		

		public virtual ContentScope Type
		{
			get { return styleType; }
			set { styleType = value; }
		}

		#endregion

		#region public functions

		/// <summary>
		/// Returns true when any style in the chain holds the key directly, or when a layer enabled
		/// by an Importance or Priority mask holds it. Local keys check only this style.
		/// </summary>
		public virtual bool ContainsKey<T>(Key<T> key)
		{
			if (!isResolved)
			{
				Resolve();
			}
			if (key.IsLocal)
			{
				return values.ContainsKey(key.number);
			}
			else
			{
				object val;
				// The last SpecificityMask found in the chain wins, because this loop does not
				// stop at the first one.
				int aw = 255;
				foreach (Style style in resolvedStyles)
				{
					if (style.values.TryGetValue(Keys.SpecificityMask.number, out val))
					{
						aw = (int)val;
					}
				}
				int ff;
				int fw;
				T v;
				foreach (Style style in resolvedStyles)
				{
					if (style.values.ContainsKey(key.number)) return true;
					if (style.values.TryGetValue(Keys.Importance.number, out val))
					{
						ff = (int)val;
						foreach (Style candidate in resolvedStyles)
						{
							foreach (KeyValuePair<int, Style> kvp in candidate.Layers)
							{
								// Layer k is enabled when bit 12 − k is set in both masks. For
								// example, with masks 16 and 255, 1 << (12 − 8) = 16 passes, so
								// layer 8 is checked.
								if ((ff & aw & 1 << 12 - kvp.Key) == 1 << 12 - kvp.Key && candidate.TryGetLayer(key, kvp.Key, out v)) return true;
							}
						}
					}
					if (style.values.TryGetValue(Keys.Priority.number, out val))
					{
						fw = (int)val;
						foreach (Style candidate in resolvedStyles)
						{
							foreach (KeyValuePair<int, Style> kvp in candidate.Layers)
							{
								if ((fw & aw & 1 << 12 - kvp.Key) == 1 << 12 - kvp.Key && candidate.TryGetLayer(key, kvp.Key, out v)) return true;
							}
						}
					}
				}
				return false;
			}
		}
		
		public virtual void Set<T>(Key<T> key, T value)
		{
			values.Set(key.number, value);
		}

		#endregion
		

		protected internal Dalronia.Collections.BoundsMap<object> values = new Dalronia.Collections.BoundsMap<object>();

		public Style()
		{
			values = new Dalronia.Collections.BoundsMap<object>();
			children = new List<Style>();
		}

		public Style(IXmlNode elementNode)
			: this()
		{
			this.elementNode = (StyledElement)elementNode;
		}

		/// <summary>
		/// A style from another chain enters ResolvedStyles only when its Type is at or above this
		/// style's Type in ContentScope's numeric order.
		/// </summary>
		private bool BasedOnThis(Style st)
		{
			return (int)st.styleType >= (int)styleType;
		}
		
		public virtual StyledElement Element
		{
			get { return elementNode; }
			set { elementNode = value; }
		}

		public virtual Style ParentStyle
		{
			get { return parentStyle; }
			set { parentStyle = value; }
		}

		public virtual Style MergeSource
		{
			get { return mergeSource; }
			set { mergeSource = value; }
		}

		/// <summary> строит список стилей - ResolvedStyles </summary>
		public virtual void Resolve()
		{		
			resolvedStyles = new List<Style>();
			defaultStyleList = new List<Style>();
			isResolved = true;
			resolvedStyles.Add(this);
			defaultStyleList.Add(this);
			if (baseStyle != null)
			{
				baseStyle.Resolve();
				resolvedStyles.Add(baseStyle);
				defaultStyleList.Add(baseStyle);
			}
			if (FallbackStyle != null)
			{
				FallbackStyle.Resolve();
				// Base and fallback go in right after this style, ahead of any inherited list; the
				// fallback is skipped when it is the same style as the base.
				if (! resolvedStyles.Contains(FallbackStyle)) resolvedStyles.Add(FallbackStyle);

				if (!defaultStyleList.Contains(FallbackStyle)) defaultStyleList.Add(FallbackStyle);
			}

			if (parentStyle != null)
			{
				// The parent's chain is merged only when the parent is not already listed, for
				// example when it is also the base or the fallback.
				if (!resolvedStyles.Contains(parentStyle))
				{
					parentStyle.Resolve();
					// ResolvedStyles gets only the parent entries that pass BasedOnThis, while
					// defaultStyleList takes them all.
					foreach (Style s in parentStyle.defaultStyleList)
					{
						if (BasedOnThis(s))
							resolvedStyles.Add(s);
					}
					foreach (Style s in parentStyle.defaultStyleList)
					{
						defaultStyleList.Add(s);
					}
				}
			}
			if (baseStyle != null)
			{
				foreach (Style s in baseStyle.defaultStyleList)
				{
					if (BasedOnThis(s))
						resolvedStyles.Add(s);
				}
				foreach (Style s in baseStyle.defaultStyleList)
				{
					defaultStyleList.Add(s);
				}
			}
			if (fallbackStyle != null)
			{
				foreach (Style s in fallbackStyle.defaultStyleList)
				{
					if (BasedOnThis(s))
						resolvedStyles.Add(s);
				}
				foreach (Style s in fallbackStyle.defaultStyleList)
				{
					defaultStyleList.Add(s);
				}
			}
			// The element's parent contributes its MainStyle chain, unless the element's local
			// name id is one of these four or the element has no parent.
			if (elementNode != null && elementNode.Name.LocalName.Id != 1626 && elementNode.Name.LocalName.Id != 5683 && elementNode.Name.LocalName.Id != 2465 && elementNode.Name.LocalName.Id != 2296 && elementNode.Parent != null)
			{
				((StyledElement)elementNode.Parent).MainStyle.Resolve();
				foreach (Style s in ((StyledElement)elementNode.Parent).MainStyle.defaultStyleList)
				{
					if (BasedOnThis(s))
						resolvedStyles.Add(s);
				}
				foreach (Style s in ((StyledElement)elementNode.Parent).MainStyle.defaultStyleList)
				{
					defaultStyleList.Add(s);
				}
			}
			// Children are appended after all inherited styles, and each is resolved first if
			// needed.
			foreach (Style style in children)
			{
				if (!resolvedStyles.Contains(style))
				{
					if (!style.isResolved) style.Resolve();
					resolvedStyles.Add(style);
				}
			}
			// The merge source's values overwrite this style's own values that have equal key
			// numbers, and this is repeated on every Resolve.
			if (mergeSource != null)
			{
				mergeSource.Resolve();
				foreach (KeyValuePair<int, object> de in mergeSource.values)
				{
					values.Set(de.Key, de.Value);
				}
			}
			{
				List<Style> otherStyles = new List<Style>();
				{
					List<Style> documentStyles = new List<Style>();
					foreach (Style s in resolvedStyles)
					{
						// When a ParentStyle is set, explicit styles with the parent's Type are
						// dropped, apart from the parent itself. This check also applies to this
						// style.
						if (!(ParentStyle != null && s.IsExplicit && s.Type == ParentStyle.Type && !object.ReferenceEquals(ParentStyle, s)))
						{
							// Document-scope styles move to the end in the order found, and each
							// duplicate keeps only its first place. For example, with D1 and D2
							// Document-scope, [A, D1, B, D2, A] becomes [A, B, D1, D2].
							if (s.Type == ContentScope.Document)
							{
								if (! documentStyles.Contains(s)) documentStyles.Add(s);
							}
							else if (! otherStyles.Contains(s))
							{
								otherStyles.Add(s);
							}
						}
					}
					resolvedStyles.Clear();
					foreach (Style s in otherStyles)
					{
						resolvedStyles.Add(s);
					}
					foreach (Style s in documentStyles)
					{
						resolvedStyles.Add(s);
					}
				}
			}
		}
				
		/// <summary>
		/// Reads only this style's own map, not the chain, so inherited captions do not appear.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			if (elementNode != null)
			{
				sb.Append("# " + elementNode.Name.LocalName.Name + " ");
			}
			object v;
			if (values.TryGetValue(Keys.Caption.number, out v))
			{
				sb.Append(v);
			}
			if (values.TryGetValue(Keys.ContentText.number, out v))
			{
				sb.Append(v);
			}
			return sb.ToString();
		}

		/// <summary>
		/// For each style in chain order, enabled layers are tried before that style's own value,
		/// so an enabled layer on an earlier style beats a direct value on a later one. The key's
		/// default is returned when nothing matches.
		/// </summary>
		public virtual T Get<T>(Key<T> key)
		{
			if (!isResolved)
			{
				Resolve();
			}
			bool? u = null;
			// Only these two key types override Get; the base Key<T>.Get throws
			// InvalidOperationException.
			if ((object)key is ToggleKey || (object)key is ItemListKey)
			{
				return key.Get(this);
			}
			object v;
			if (key.IsLocal)
			{
				return values.TryGetValue(key.number, out v) ? (T)v : key.DefaultValue;
			}
			int ff = 0;
			int aw = 255;
			int fw = 0;
			bool skip = false;
			foreach (Style style in resolvedStyles)
			{
				// Once a style whose element has this local name id is reached, Importance masks
				// from it and from later styles are ignored, and the last Importance found before
				// that point is used.
				if (style.Element != null && style.Element.Name.LocalNameId == 5407) skip = true;
				if (! skip && style.values.TryGetValue(Keys.Importance.number, out v)) fw = (int)v;
				if (style.values.TryGetValue(Keys.SpecificityMask.number, out v)) aw = (int)v;
			}
			{
				int ffFw = ff | fw;
				foreach (Style style in resolvedStyles)
				{
					// Only Importance is consulted here; Priority masks do not enable layers in
					// this lookup.
					if (ffFw != 0)
					{
						foreach (KeyValuePair<int, Style> kvp in style.Layers)
						{
							T specialized_value;
							if ((ffFw & aw & 1 << 12 - kvp.Key) == 1 << 12 - kvp.Key && 
								style.TryGetLayer(key, kvp.Key, out specialized_value))
							{
								return specialized_value;
							}
						}
					}
					if (key.ElementCode != 0 && style.elementNode != null && style.elementNode.Name.LocalNameId == key.ElementCode)
					{
						// u stays null until a style matching ElementCode is seen, becomes true at
						// the first such style and false from the second on. Only null or true
						// lets a value through.
						if (u == null) u = true; else u = false;
					}
					if (style.values.TryGetValue(key.number, out v) && (u == true || u == null))
					{
						return (T)v;
					}
				}
			}
			return key.DefaultValue;
		}

		/// <summary>
		/// Reads the key from the layer stored at spec_idx, using that layer's own map only, not
		/// its chain. When the layer or the value is absent, it reports false with default(T).
		/// </summary>
		public bool TryGetLayer<T>(Key<T> key, int spec_idx, out T value)
		{
			if (! isResolved) Resolve();
			object v;
			if (layers.ContainsKey(spec_idx) && layers[spec_idx].values.TryGetValue(key.number, out v))
			{
				value = (T)v;
				return true;
			}
			else
			{
				value = default(T);
				return false;
			}
		}

		/// <summary>
		/// Compares the resolved Margin sides and OffsetX and OffsetY. It returns false when either
		/// style has no Margin, even when both lack one.
		/// </summary>
		public bool HasSameBounds(Style otherStyle)
		{
			Box st = Get(Keys.Margin);
			Box sim = otherStyle.Get(Keys.Margin);
			if (sim == null || st == null) return false;
			return
			st.Left == sim.Left &&
			st.Right == sim.Right &&
			st.Top == sim.Top &&
			st.Bottom == sim.Bottom &&
			Get(Keys.OffsetX) == otherStyle.Get(Keys.OffsetX) &&
			Get(Keys.OffsetY) == otherStyle.Get(Keys.OffsetY)
			;
		}

		public bool HasSameBox(Style otherStyle)
		{
			Box st = Get(Keys.Padding);
			Box sim = otherStyle.Get(Keys.Padding);
			if (sim == null || st == null) return false;
			return
			st.Left == sim.Left &&
			st.Right == sim.Right &&
			st.Top == sim.Top &&
			st.Bottom == sim.Bottom
			;
		}

		/// <summary>
		/// Reports this style as coming after any Document-scope style and equal to every other,
		/// whatever this style's own Type.
		/// </summary>
		public int CompareTo(Style o)
		{
			if (o.Type == ContentScope.Document)
			{
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// Copies the element, each of this style's own value entries and FallbackStyle. Base,
		/// parent, merge source, children and layers are not copied, and the clone starts
		/// unresolved.
		/// </summary>
		public Style Clone()
		{
			Style style = new Style((IXmlNode)elementNode);
			foreach (KeyValuePair<int, object> de in values)
			{
				style.values.Add(de.Key, de.Value);
			}
			style.FallbackStyle = FallbackStyle;
			return style;
		}

		object System.ICloneable.Clone()
		{
			return Clone();
		}
	}

	/// <summary>
	/// Unlike Style.Get, a direct value anywhere in the chain wins over layers, which are searched
	/// only when no style holds the key.
	/// </summary>
	class ResolvedStyle : Style
	{
		#region public functions

		public override T Get<T>(Key<T> key)
		{
			if (!isResolved)
			{
				Resolve();
			}
			bool? u = null;
			if ((object)key is ToggleKey || (object)key is ItemListKey)
			{
				return key.Get(this);
			}
			object v;
			if (key.IsLocal)
			{
				return values.TryGetValue(key.number, out v) ? (T)v : key.DefaultValue;
			}
			foreach (Style style in resolvedStyles)
			{
				if (key.ElementCode != 0 && style.elementNode != null && style.elementNode.Name.LocalNameId == key.ElementCode)
				{
					if (u == null) u = true; else u = false;
				}
				if (style.values.TryGetValue(key.number, out v) && (u == true || u == null))
				{
					return (T)v;
				}
			}
			// For each style that carries Importance or Priority, the first SpecificityMask in the
			// chain is used, with a default of 255 for Importance and 240 for Priority.
			int ff, aw, fw, i;
			foreach (Style st in resolvedStyles)
			{
				if (st.values.TryGetValue(Keys.Importance.number, out v))
				{
					ff = (int)v;
					aw = 255;
					foreach (Style candidate in resolvedStyles)
					{
						if (candidate.values.TryGetValue(Keys.SpecificityMask.number, out v))
						{
							aw = (int)v;
							break;
						}
					}
					foreach (Style candidate in resolvedStyles)
					{
						T v2;
						// Layers 1 to 12 are tried in ascending order for each candidate. With the
						// mask 240, only layers 5 to 8 can pass, since its set bits run from 1 <<
						// (12 − 8) = 16 to 1 << (12 − 5) = 128.
						for (i = 1; i <= 12; i++)
						{
							if ((ff & aw & 1 << 12 - i) == 1 << 12 - i && candidate.Layers.ContainsKey(i) && candidate.TryGetLayer(key, i, out v2))
							{
								return v2;
							}
						}
						// Layer 13 is tried for each candidate without any mask check.
						if (candidate.Layers.ContainsKey(13) && candidate.TryGetLayer(key, 13, out v2))
						{
							return v2;
						}
					}
				}
				if (st.values.TryGetValue(Keys.Priority.number, out v))
				{
					fw = (int)v;
					aw = 240;
					foreach (Style candidate in resolvedStyles)
					{
						if (candidate.values.TryGetValue(Keys.SpecificityMask.number, out v))
						{
							aw = (int)v;
							break;
						}
					}
					foreach (Style candidate in resolvedStyles)
					{
						T v2;
						for (i = 1; i <= 12; i++)
						{
							if ((fw & aw & 1 << 12 - i) == 1 << 12 - i && candidate.Layers.ContainsKey(i) && candidate.TryGetLayer(key, i, out v2))
							{
								return v2;
							}
						}
						if (candidate.Layers.ContainsKey(13) && candidate.TryGetLayer(key, 13, out v2))
						{
							return v2;
						}
					}
				}
			}
			return key.DefaultValue;
		}

		#endregion

		public ResolvedStyle(StyledElement element)
			: base((IXmlNode)element)
		{
		}
	}

	/// <summary>
	/// A key's identity is its sequential number: two keys are equal only when their numbers match,
	/// and the number also serves as the hash code.
	/// </summary>
	class KeyBase
	{
		private static int counter;

		public override int GetHashCode()
		{
			return number;
		}

		public bool Equals(KeyBase other)
		{
			if (other == null)
			{
				return false;
			}
			return number == other.number;
		}

		/// <summary>
		/// The number comes from the single static counter as each key is constructed, whatever its
		/// T, so numbers are unique across all key types.
		/// </summary>
		internal int number = counter++;

		/// <summary>
		/// The key's number, under which a style stores its value.
		/// </summary>
		public int Id
		{
			get { return number; }
		}

		public KeyBase() { }
	}

	class Key<T> : KeyBase
	{
		#region internal fields

		private T defaultValue;
		private bool isLocal;
		private int elementCode;

		#endregion

		#region public properties

		public T DefaultValue
		{
			get { return defaultValue; }
			set { defaultValue = value; }
		}

		public bool IsLocal
		{
			get { return isLocal; }
		}

		public int ElementCode
		{
			get { return elementCode; }
			set { elementCode = value; }
		}	

		#endregion

		public Key(T defaultValue)
		{
			this.defaultValue = defaultValue;
		}
		
		public Key(T defaultValue, bool isLocal)
		{
			this.defaultValue = defaultValue;
			this.isLocal = isLocal;
		}

		public Key() { }

		/// <summary>
		/// Plain keys are read through Style.Get instead. Only ToggleKey and ItemListKey override
		/// this method, and Style.Get calls it only for those two.
		/// </summary>
		public virtual T Get(Style style)
		{
			throw new InvalidOperationException();
		}
	}

	class ItemListKey : Key<TabStopCollection>
	{
		/// <summary>
		/// Walks the resolved chain in order, then stores the merged collection on the requesting
		/// style with Set, so a later call starts from that stored list.
		/// </summary>
		public override TabStopCollection Get(Style style)
		{
			// Tab stops are merged from the front of the chain; a later stop at a position already
			// held is skipped unless it is a default (numbering) stop.
			TabStopCollection pl = new TabStopCollection(0);
			object o;
			int i;
			foreach (Style st in style.ResolvedStyles)
			{
				if (st.values.TryGetValue(number, out o))
				{
					for (i = 0; i < ((TabStopCollection)o).Count; i++)
					{
						if (! pl.Contains(((TabStopCollection)o)[i].Position) || ((TabStopCollection)o)[i].IsDefault)
						{
							pl.Add(((TabStopCollection)o)[i]);
						}
					}
				}
			}
			style.Set(Keys.ItemList, pl);
			return pl;
		}
	}

	class ToggleKey : Key<bool>
	{
		/// <summary>
		/// Counts true values along the chain by flipping tr. If a style carries Importance or
		/// Priority and any candidate's enabled layer holds this key, the result is the inverse of
		/// the count so far, whatever the layer's value is.
		/// </summary>
		public override bool Get(Style style)
		{
			object o;
			bool tr = false;
			foreach (Style st in style.ResolvedStyles)
			{
				if (st.values.TryGetValue(number, out o))
				{
					// A style with overridesToggle ends the walk with its own value and ignores
					// the earlier flips.
					if (st.overridesToggle) return (bool)o;
					if ((bool)o) tr = !tr;
				}
				if (st.values.TryGetValue(Keys.Importance.number, out o))
				{
					int ff = (int)o, aw = 255;
					foreach (Style candidate in style.ResolvedStyles)
					{
						if (candidate.values.TryGetValue(Keys.SpecificityMask.number, out o))
						{
							aw = (int)o;
							break;
						}
					}
					foreach (Style candidate in style.ResolvedStyles)
					{
						foreach (KeyValuePair<int, Style> kvp in candidate.Layers)
						{
							bool v2;
							if ((ff & aw & 1 << 12 - kvp.Key) == 1 << 12 - kvp.Key && candidate.TryGetLayer(this, kvp.Key, out v2))
							{
								return !tr;
							}
						}
					}
				}
				if (st.values.TryGetValue(Keys.Priority.number, out o))
				{
					int fw = (int)o, aw = 240;
					foreach (Style candidate in style.ResolvedStyles)
					{
						if (candidate.values.TryGetValue(Keys.SpecificityMask.number, out o))
						{
							aw = (int)o;
							break;
						}
					}
					foreach (Style candidate in style.ResolvedStyles)
					{
						foreach (KeyValuePair<int, Style> kvp in candidate.Layers)
						{
							bool v2;
							if ((fw & aw & 1 << 12 - kvp.Key) == 1 << 12 - kvp.Key && candidate.TryGetLayer(this, kvp.Key, out v2))
							{
								return !tr;
							}
						}
					}
				}
			}
			return tr;
		}
	}
}
