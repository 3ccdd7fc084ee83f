/*
 * Collects a style's sources into an ordered ResolvedList and answers property lookups by
 * searching that list front to back, so the first style holding a key wins. Resolve runs lazily
 * from Get, ContainsKey and TryGetStateValue. It pulls in the parent, fallback and match styles,
 * the style of the element's parent, unresolved children and base-style properties, then removes
 * duplicates and moves Document-type styles to the end. Each style also keeps inheritedStyles, the
 * unfiltered set it hands to styles that resolve through it, and per-state styles keyed by integer
 * that the mask properties n638C and n79E5 can enable.
 */
namespace Dalronia.Styling
{
    using Dalronia.Collections;
    using System;
    using System.Collections.Generic;
    using System.Text;
    using Dalronia.Xml;

    internal class Style : IComparable<Style>, ICloneable<Style>, ICloneable
    {
		internal StyledElement ElementNode;
		private Style matchStyle;
		private Style baseStyle;
		private Style parentStyle;
		private Style fallbackStyle;
		private bool isBlock;
		/// <summary>
		/// Lookup order built by Resolve; null until the first Resolve runs.
		/// </summary>
		protected List<Style> ResolvedList;
		private List<Style> children;
		private Dictionary<Int32, Style> stateStyles;

		protected bool ResolvedFlag;
		private bool resolving;
		internal Boolean IsVisited;
		protected StyleType Kind;
		/// <summary>
		/// Everything gathered during Resolve, without the kind filter or reordering; other styles
		/// read it, so a source must be resolved before its list is read.
		/// </summary>
		private List<Style> inheritedStyles;

		public Boolean IsResolved
		{
			get { return ResolvedFlag; }
		}

		public List<Style> Children
		{
			get { return children; }
		}

		public virtual List<Style> ResolvedStyles
		{
			get { return ResolvedList; }
		}

		public virtual Boolean IsBlock
		{
			get { return isBlock; }
			set { isBlock = value; }
		}

		public Dictionary<Int32, Style> StateStyles
		{
			get
			{
				// Created on first read, so callers can add state entries without a null check;
				// TryGetStateValue reads the field directly instead.
				if (stateStyles == null)
				{
					stateStyles = new Dictionary<Int32, Style>(13);
				}
				return stateStyles;
			}
			set { stateStyles = value; }
		}

		public virtual Style FallbackStyleProperty
		{
			get { return fallbackStyle; }
			set { fallbackStyle = value; }
		}

		public virtual Style ParentStyleProperty
		{
			get { return parentStyle; }
			set { parentStyle = value; }
		}

		public virtual StyleType Type
		{
			get { return Kind; }
			set { Kind = value; }
		}

		/// <summary>
		/// True if any style in the resolved chain, or a state style enabled by a mask, holds the
		/// key. Unlike Get, it applies no n6479 mask and no element-name check.
		/// </summary>
		public virtual bool ContainsKey<T>(Key<T> key)
		{


			if (!ResolvedFlag)
			{
				Resolve();
			}

			// Keys with n7A52 set are looked up on this style alone.
			if (key.n7A52)
			{
				if (this.Properties.ContainsKey(key.n0B0D)) 
					return true;
				return false;
			}

			foreach (var style in ResolvedList)
			{

				if (style.Properties.ContainsKey(key.n0B0D))
					return true;

				Object e;
				if (style.Properties.TryGetValue(Keys.n638C.n0B0D, out e))
				{
					Int32 toMask = (Int32)e;

					foreach (Style targetTo in ResolvedList)
					{
						foreach (var pair in targetTo.StateStyles)
						{
							// State k is enabled when bit 12 - k is set: state 2 needs 1 << 10 =
							// 1024 in the mask.
							if (((toMask & (1 << (12 - pair.Key))) == ((1 << (12 - pair.Key))))
								&& targetTo.TryGetStateValue(key, pair.Key, out T value))
							{
								return true;
							}
						}
					}
				}

				if (style.Properties.TryGetValue(Keys.n79E5.n0B0D, out e))
				{
					Int32 deltaMask = (Int32)e;

					foreach (Style style2 in ResolvedList)
					{
						foreach (var pair in style2.StateStyles)
						{
							if (((deltaMask & (1 << (12 - pair.Key))) == ((1 << (12 - pair.Key))))
								&& style2.TryGetStateValue(key, pair.Key, out T value))
							{
								return true;
							}
						}
					}
				}
			}

			return false;

		}

		/// <summary>
		/// Writes only this style's own Properties; since lookups read each style's Properties at
		/// call time, the value shows up in later Get calls without a new Resolve.
		/// </summary>
		public virtual void Set<T>(Key<T> key, T value)
		{
			Properties.Set(key.n0B0D, value);
		}
		protected internal HashedStore<object> Properties = new HashedStore<Object>();
		

		public Style()
        {
            Properties = new HashedStore<Object>();
			children = new List<Style>();
        }

        /// <summary>
        /// The cast throws when node is not a StyledElement.
        /// </summary>
        public Style(XmlNode node) : this()
        {
            this.ElementNode = (StyledElement)node;
			Kind = StyleType.n2A3F;
        }

		/// <summary>
		/// Filters inherited lists: a style joins ResolvedList only when its Kind's integer value
		/// is at least this style's, while inheritedStyles keeps every one.
		/// </summary>
		private bool IsSameOrHigherKind(Style other)
		{
			return ((int)other.Kind >= (int)this.Kind);
		}

		public virtual StyledElement Element
		{
			get { return ElementNode; }
			set { ElementNode = value; }
		}

		public virtual Style MatchStyleProperty
		{
			get { return matchStyle; }
			set { matchStyle = value; }
		}

		public virtual Style BaseStyleProperty
		{
			get { return baseStyle; }
			set { baseStyle = value; }
		}

		
		public virtual void Resolve()
		{
			// A style reached again through a cycle, while its own Resolve runs, returns at once.
			if (resolving)
				return;
			resolving = true;

			ResolvedList = new List<Style>();
			inheritedStyles = new List<Style>();

			// Set before any recursion, so lookups made while sources resolve do not start a
			// second Resolve.
			ResolvedFlag = true;

			ResolvedList.Add(this);
			inheritedStyles.Add(this);

			// Direct sources sit right after this style, parent before fallback, ahead of anything
			// they inherit.
			if (parentStyle != null)
			{
				parentStyle.Resolve();
				ResolvedList.Add(parentStyle);
				inheritedStyles.Add(parentStyle);
			}

			if (FallbackStyleProperty != null)
			{
				FallbackStyleProperty.Resolve();

				if (!ResolvedList.Contains(FallbackStyleProperty))
				{
					ResolvedList.Add(FallbackStyleProperty);
				}

				if (!inheritedStyles.Contains(FallbackStyleProperty))
				{
					inheritedStyles.Add(FallbackStyleProperty);
				}
			}

			// The match style is skipped entirely when it is already in the list as this style,
			// the parent or the fallback.
			if (matchStyle != null && !ResolvedList.Contains(matchStyle))
			{
				matchStyle.Resolve();

				foreach (Style style in matchStyle.inheritedStyles)
				{
					if (IsSameOrHigherKind(style))
					{
						ResolvedList.Add(style);
					}
				}
				foreach (Style style in matchStyle.inheritedStyles)
				{
					inheritedStyles.Add(style);
				}
			}

			if (parentStyle != null)
			{
				// parentStyle.inheritedStyles starts with parentStyle itself, so it lands in
				// ResolvedList twice; the pass below keeps only the first copy.
				foreach (Style style in parentStyle.inheritedStyles)
				{
					if (IsSameOrHigherKind(style))
					{
						ResolvedList.Add(style);
					}
				}
				foreach (Style style in parentStyle.inheritedStyles)
				{
					inheritedStyles.Add(style);
				}
			}

			if (fallbackStyle != null)
			{
				foreach (Style style in fallbackStyle.inheritedStyles)
				{
					if (IsSameOrHigherKind(style))
					{
						ResolvedList.Add(style);
					}
				}
				foreach (Style style in fallbackStyle.inheritedStyles)
				{
					inheritedStyles.Add(style);
				}
			}

			// For an element whose LocalName.n22FA is none of the four listed values and that has
			// a parent, that parent's n60A7 style is resolved and its inherited styles join as
			// well.
			if (ElementNode != null && ElementNode.Name.LocalName.n22FA != 1293 && ElementNode.Name.LocalName.n22FA != 4461 && ElementNode.Name.LocalName.n22FA != 1918 && ElementNode.Name.LocalName.n22FA != 1784 && ElementNode.Parent != null)
			{
				((StyledElement)ElementNode.Parent).n60A7.Resolve();

				foreach (Style style in ((StyledElement)ElementNode.Parent).n60A7.inheritedStyles)
				{
					if (IsSameOrHigherKind(style))
					{
						ResolvedList.Add(style);
					}
				}
				foreach (Style style in ((StyledElement)ElementNode.Parent).n60A7.inheritedStyles)
				{
					inheritedStyles.Add(style);
				}
			}

			foreach (Style style in children)
			{
				// Only children not yet resolved are added; a child resolved earlier, even by
				// another style, stays out of this list.
				if (!ResolvedList.Contains(style) && !style.ResolvedFlag)
				{
					if (!style.ResolvedFlag)
					{
						style.Resolve();
					}
					ResolvedList.Add(style);
				}
			}

			// baseStyle adds no entries to ResolvedList; each of its own Properties is passed to
			// n1CAE on this style instead.
			if (baseStyle != null)
			{
				baseStyle.Resolve();
				foreach (KeyValuePair<Int32, Object> pair in baseStyle.Properties)
				{
					Properties.n1CAE(pair.Key, pair.Value);
				}
			}

            List<Style> ordered = new List<Style>();
			{
				List<Style> documentStyles = new List<Style>();

				foreach (Style style in ResolvedList)
				{
					// Block styles sharing the match style's Type are dropped unless they are the
					// match style itself.
					if (MatchStyleProperty != null && style.IsBlock && style.Type == MatchStyleProperty.Type && !object.ReferenceEquals(MatchStyleProperty, style))
					{
						continue;
					}

					if (style.Type == StyleType.Document)
					{
						if (!documentStyles.Contains(style))
						{
							documentStyles.Add(style);
						}
					}
					else
					{
						if (!ordered.Contains(style))
						{
							ordered.Add(style);
						}
					}
				}

				// Example: [this, P, P, D, Q] with D of type Document becomes [this, P, Q, D].
				ResolvedList.Clear();
				foreach (Style style in ordered)
				{
					ResolvedList.Add(style);
				}
				foreach (Style style in documentStyles)
				{
					ResolvedList.Add(style);
				}
			}
			resolving = false;
		}

		public override String ToString()
		{
			StringBuilder sb = new StringBuilder();

			if (ElementNode != null)
			{
				sb.Append("# " + ElementNode.Name.LocalName.Name + " ");
			}

			if (this.Properties.TryGetValue(Keys.n4F7B.n0B0D, out object first))
			{
				sb.Append(first);
			}

			if (this.Properties.TryGetValue(Keys.n79B5.n0B0D, out object second))
			{
				sb.Append(second);
			}

			return sb.ToString();
		}

		/// <summary>
		/// Returns the value from the first source that has it, else key.DefaultValue. ComputedKey
		/// and ReferencedKey bypass the chain and compute through key.Get.
		/// </summary>
		public virtual T Get<T>(Key<T> key)
		{
			if (!ResolvedFlag)
			{
				Resolve();
			}

            bool? focus = null;

			if ((key is ComputedKey) || (key is ReferencedKey))
			{
				return key.Get(this);
			}

			if (key.n7A52)
			{
				if (this.Properties.TryGetValue(key.n0B0D, out object value))
				{
					return (T)value;
				}
				return key.DefaultValue;
			}

			foreach (Style style in ResolvedList)
			{
				Object e;
				if (style.Properties.TryGetValue(Keys.n638C.n0B0D, out e))
				{
					Int32 toMask = (Int32)e;
					// The mask from the first style in ResolvedList holding n6479 replaces this
					// default. With 0xff, states 5 to 12 can match; with the 0xf0 default below,
					// only states 5 to 8.
					int stateMask = 0xff;

					foreach (Style targetTo in ResolvedList)
					{
						if (targetTo.Properties.TryGetValue(Keys.n6479.n0B0D, out e))
						{
							stateMask = (Int32)e;
							break;
						}
					}

					foreach (Style targetTo in ResolvedList)
					{
						foreach (var pair in targetTo.StateStyles)
						{
							if (((toMask & stateMask & (1 << (12 - pair.Key))) == ((1 << (12 - pair.Key))))
								&& targetTo.TryGetStateValue(key, pair.Key, out T value))
							{
								return value;
							}
						}
					}
				}

				if (style.Properties.TryGetValue(Keys.n79E5.n0B0D, out e))
				{
					Int32 deltaMask = (Int32)e;
					int stateMask = 0xf0;

					foreach (Style targetTo in ResolvedList)
					{
						if (targetTo.Properties.TryGetValue(Keys.n6479.n0B0D, out e))
						{
							stateMask = (Int32)e;
							break;
						}
					}

					foreach (Style style2 in ResolvedList)
					{
						foreach (var pair in style2.StateStyles)
						{
							if (((deltaMask & stateMask & (1 << (12 - pair.Key))) == ((1 << (12 - pair.Key))))
								&& style2.TryGetStateValue(key, pair.Key, out T value))
							{
								return value;
							}
						}
					}
				}

				// focus becomes true at the first style whose element name n4213 equals key.n7A5E
				// and false at every later one. Example: for A (match), B, C (match), D, only A
				// and B can return their own property value; from C on, own values are skipped.
				if (key.n7A5E != 0 && style.ElementNode != null && style.ElementNode.Name.n4213 == key.n7A5E)
				{
                    if (!focus.HasValue) {
                        focus = true;
                    }
                    else {
                        focus = false;
                    }
				}

				System.Object obj;

				if (style.Properties.TryGetValue(key.n0B0D, out obj) && (focus ?? true))
				{
					return (T)obj;
				}
			}

			return key.DefaultValue;
		}

		/// <summary>
		/// Looks only at the state entry's own Properties, not its resolved chain; on a miss, value
		/// is default(T).
		/// </summary>
		public bool TryGetStateValue<T>(Key<T> key, int state, out T value)
		{
			if (!ResolvedFlag)
			{
				this.Resolve();
			}

			if (stateStyles.ContainsKey(state) && stateStyles[state].Properties.TryGetValue(key.n0B0D, out System.Object obj))
			{
				value = (T)obj;
				return true;
			}

			value = default(T);
			return false;
		}

		/// <summary>
		/// Compares the four sides of n6620 plus n639C and n639D through Get; a null n6620 on
		/// either side gives false, even when both are null.
		/// </summary>
		public Boolean HasSameMarginsAndSpacing(Style other)
		{
			Borders thickness1 = this.Get(Keys.n6620);
			Borders thickness2 = other.Get(Keys.n6620);

			if (thickness2 == null || thickness1 == null)
			{
				return false;
			}

			return (thickness1.Left == thickness2.Left &&
					thickness1.Right == thickness2.Right &&
					thickness1.Top == thickness2.Top &&
					thickness1.Bottom == thickness2.Bottom &&
					this.Get(Keys.n639C) == other.Get(Keys.n639C) &&
					this.Get(Keys.n639D) == other.Get(Keys.n639D));
		}

		public Boolean HasSameBorders(Style other)
		{
			// As above, a null n661E on either side gives false.
			Borders own = this.Get(Keys.n661E);
			Borders others = other.Get(Keys.n661E);

			if (others == null || own == null)
			{
				return false;
			}

			return (own.Left == others.Left &&
					own.Right == others.Right &&
					own.Top == others.Top &&
					own.Bottom == others.Bottom);
		}

		/// <summary>
		/// Only the other style's type matters: a Document other gives 1, anything else 0.
		/// </summary>
		public int CompareTo(Style other)
		{
			if (other.Type == StyleType.Document) {
                return 1;
            }
			return 0;
		}

		/// <summary>
		/// The copy goes through the node constructor, so Kind becomes n2A3F. It gets own
		/// properties and the same fallback style, but no parent, match, base, children, state
		/// styles or resolved list, and it starts unresolved.
		/// </summary>
		public Style Clone()
		{
			Style style = new Style(this.ElementNode);

			foreach (KeyValuePair<Int32, Object> pair in this.Properties)
			{
				style.Properties.Add(pair.Key, pair.Value);
			}

			style.FallbackStyleProperty = FallbackStyleProperty;

			return style;
		}

		Object ICloneable.Clone()
		{
			return Clone();
		}
	}
}
