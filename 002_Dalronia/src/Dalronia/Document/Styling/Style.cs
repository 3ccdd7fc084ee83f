/*
 * Stores named style properties for document content and looks them up through a chain of related
 * styles. Each Style keeps its own values in a cache keyed by the integer Id of a Key, plus links
 * to a next, base, parent and override style and to numbered variant styles. Resolve must run
 * before any lookup; Get, ContainsKey and TryGetVariant call it on first use. It flattens those
 * links, and the style of the owning element's parent, into one ordered ancestors list. Get then
 * returns the first match found, ToggleKey counts on/off settings along the same list, and the
 * Keys class declares the shared key instances and their defaults.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Text;

using Dalronia.Collections;
using Dalronia.Components;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Drawing.Colors;
using ElementNode = Dalronia.Components.ElementNode;
using Measure = Dalronia.Numbering.BorderLine;
using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;
using LengthValue = Dalronia.Xml.Attributes.NumberAttribute;
#endregion

namespace Dalronia.Document.Styling
{
    /// <summary>
    /// Holds own settings in Values and plain references to other styles set from outside. Changing
    /// a link after Resolve has no effect on lookups until Resolve is called again, but values
    /// written with Set are seen at once, because ancestors holds references and never copies
    /// values.
    /// </summary>
    public class Style : IComparable<Style>, ICloneable<Style>, System.ICloneable
    {
        #region private fields
        /// <summary>
        /// Node this style belongs to; Resolve follows its parent element's style, and ToString
        /// prints its local name.
        /// </summary>
        ElementNode element;
        Style parentStyle;
        Style overrideStyle;
        Style nextStyle;
        Style baseStyle;
        bool isSection = false;
        /// <summary>
        /// Lookup order built by Resolve: this style first, then linked styles, with no duplicates
        /// and Document-kind styles moved to the end; null before the first Resolve.
        /// </summary>
        List<Style> ancestors;
        /// <summary>
        /// Variant styles keyed by variant number; number k is tested against bit 12 - k of the
        /// VariantBits or StateBits value, so numbers 0 to 12 map to bits 12 down to 0.
        /// </summary>
        Dictionary<int, Style> variants;
        /// <summary>
        /// Set at the start of the first Resolve and never cleared, so the lazy Resolve calls in
        /// the lookup methods run at most once.
        /// </summary>
        bool resolved = false;
        /// <summary>
        /// Re-entrancy guard: true only while Resolve is running, so a cycle of links that leads
        /// back here returns at once instead of recursing forever.
        /// </summary>
        bool resolving = false;
        /// <summary>
        /// Unfiltered and undeduplicated list of everything reached while resolving; other styles
        /// append it to their own lists, so it carries indirect links further.
        /// </summary>
        List<Style> inheritanceChain;
        #endregion

        internal bool IsFixed;
        /// <summary>
        /// Compared as an enum by HasKindAtLeast and checked for Document and Element in resolution
        /// and toggling; the node constructor sets Element, and the parameterless one leaves the
        /// enum default.
        /// </summary>
        protected ParagraphKind kind;

        /// <summary>
        /// Null until Resolve has run; ToggleKey.Get reads it directly.
        /// </summary>
        public List<Style> Ancestors { get { return this.ancestors; } }

        public Style NextStyle
        {
            get { return nextStyle; }
            set { nextStyle = value; }
        }

        public ParagraphKind Type
        {
            get { return kind; }
            set { kind = value; }
        }

        /// <summary>
        /// Rebuilds both lists on every call, recursing into each linked style first so its
        /// inheritanceChain is ready to append. Final order: this, next, base, then the chains of
        /// parent, next, base and parent element, with each filtered by kind before dedupe.
        /// </summary>
        public void Resolve()
        {
            // Reached when a link cycle leads back here; the caller then appends whatever partial
            // lists this style has so far.
            if (resolving)
                return;
            resolving = true;
            ancestors = new List<Style>();
            inheritanceChain = new List<Style>();
            // Set before the recursion, so a Get reached during it skips its own Resolve call and
            // searches the partial list.
            resolved = true;
            ancestors.Add(this);
            inheritanceChain.Add(this);

            // Direct links go right after this style, so their own values beat anything reached
            // through chains.
            if (nextStyle != null)
            {
                nextStyle.Resolve();
                ancestors.Add(nextStyle);
                inheritanceChain.Add(nextStyle);
            }
            // Not added twice when the base style is the same object as the next style.
            if (BaseStyle != null)
            {
                BaseStyle.Resolve();

                if(!ancestors.Contains(BaseStyle))
                    ancestors.Add(BaseStyle);
                if (!inheritanceChain.Contains(BaseStyle))
                    inheritanceChain.Add(BaseStyle);
            }

            // если есть родительский стиль - создадим для него цепочку стилей
            if (ParentStyle != null && !ancestors.Contains(ParentStyle))
            {
                // This whole block is skipped when the parent is already in the list, for example
                // when it is also the next or base style, so its chain is not appended then.
                ParentStyle.Resolve();
                // Only styles whose kind is at least this style's kind enter ancestors, while
                // inheritanceChain takes the parent's chain unfiltered so styles further down
                // still see every link.
                ancestors.AddRange(ParentStyle.inheritanceChain.FindAll(HasKindAtLeast));
                inheritanceChain.AddRange(ParentStyle.inheritanceChain);
            }
            
            // Appended after the parent's chain, so the parent's indirect styles are searched
            // before those reached through the next and base styles.
            if (nextStyle != null)
            {
                ancestors.AddRange(nextStyle.inheritanceChain.FindAll(HasKindAtLeast));
                inheritanceChain.AddRange(nextStyle.inheritanceChain);
            }
            if (BaseStyle != null)
            {
                ancestors.AddRange(BaseStyle.inheritanceChain.FindAll(HasKindAtLeast));
                inheritanceChain.AddRange(BaseStyle.inheritanceChain);
            }
            // The parent element's style is followed unless this element's local name has one of
            // four listed ids or there is no parent; that style is resolved first so its chain
            // exists.
            if (element != null && element.Name.LocalName.Id != 1067 && element.Name.LocalName.Id != 1431
                && element.Name.LocalName.Id != 1156 && element.Name.LocalName.Id != 1144
                && element.Parent != null)
            {
                ((ElementNode)element.Parent).style.Resolve();
                ancestors.AddRange(((ElementNode)element.Parent).style.inheritanceChain.FindAll(HasKindAtLeast));
                inheritanceChain.AddRange(((ElementNode)element.Parent).style.inheritanceChain);
            }

            // The values of the style this one is based on (w:basedOn) are written into this style's
            // own Values where it has none of its own, so its own settings win.
            if (overrideStyle != null)
            {
                // Resolved first so it has already absorbed its own override's values. The merge
                // writes into this style's Values and stays after later calls. Example: own {5:
                // 10}, override {5: 20, 7: 3} gives own {5: 10, 7: 3}.
                overrideStyle.Resolve();

                foreach (KeyValuePair<int, object> kvp in overrideStyle.Values)
                    if (!Values.ContainsKey(kvp.Key))
                        Values.Set(kvp.Key, kvp.Value);
            }

            // sortStyles1 keeps non-Document styles in first-seen order, and noInherEls collects
            // Document-kind styles to put after them; Contains checks drop later duplicates.
            List<Style> sortStyles1 = new List<Style>();
            List<Style> noInherEls = new List<Style>();
            foreach (Style _style in ancestors)
            {
                // Section styles that share the parent style's kind are dropped unless they are
                // the parent itself, so a section is not inherited through some other route; this
                // style itself is not exempt.
                if (ParentStyle != null && _style.IsSection && _style.Type == ParentStyle.Type
                    && !object.ReferenceEquals(ParentStyle, _style))
                    continue;

                if( _style.Type == ParagraphKind.Document)
                {
                    if (noInherEls.Contains(_style) == false)
                        noInherEls.Add(_style);
                }
                else
                    if (sortStyles1.Contains(_style) == false)
                        sortStyles1.Add(_style);
            }

            // The list is rebuilt in place, so a reference held to Ancestors sees the final order.
            ancestors.Clear();
            ancestors.AddRange(sortStyles1);
            ancestors.AddRange(noInherEls);
            // Cleared only after the list is final, so later Resolve calls rebuild it again.
            resolving = false;
        }

        /// <summary>
        /// Gives the element name after "# ", then the Title and Marker values when this style's
        /// own Values hold them; ancestors are not consulted.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            if (element != null)
                builder.Append("# " + element.Name.LocalName.Name + " ");
            if (Values.TryGetValue(Keys.Title.Id, out object title))
                builder.Append(title);
            if (Values.TryGetValue(Keys.Marker.Id, out object marker))
                builder.Append(marker);
            return builder.ToString();
        }


        #region ctor

        /// <summary>
        /// Own property values keyed by KeyBase.Id; stored as object, so each read casts back to
        /// the key's type.
        /// </summary>
        protected internal Cache<object> Values = new Cache<object>();
        public Style()
        {
            Values = new Cache<object>();
            // Capacity 13 matches variant numbers 0 through 12.
            variants = new Dictionary<int, Style>(13);
        }

        public Style(IXmlNode node)
            : this()
        {
            this.element = (ElementNode)node;
            // Styles built from a node are always of kind Element, which ToggleKey.Get uses to
            // decide whether an own value is taken directly.
            kind = ParagraphKind.Element;
        }
        #endregion ctor

        /// <summary>
        /// Filter used in Resolve: an ancestor is kept when its kind is not below this style's kind
        /// in the enum order.
        /// </summary>
        bool HasKindAtLeast(Style other)
        {
            return other.kind >= kind;
        }
        internal ElementNode Element
        {
            get { return element; }
            set { element = value; }
        }


        #region inh properties

        /// <summary>
        /// Placed in ancestors right after next and before any chains; Clone copies only this link.
        /// </summary>
        public Style BaseStyle
        {
            get { return baseStyle; }
            set { baseStyle = value; }
        }

        /// <summary>
        /// Its chain is added before those of next and base, and its kind decides which section
        /// styles Resolve drops.
        /// </summary>
        public Style ParentStyle
        {
            get { return parentStyle; }
            set { parentStyle = value; }
        }

        /// <summary>
        /// Never placed in ancestors; instead Resolve copies its values into this style's own
        /// Values.
        /// </summary>
        public Style OverrideStyle
        {
            get { return overrideStyle ; }
            set { overrideStyle = value; }
        }

        /// <summary>
        /// Read by Resolve when filtering section styles against the parent style's kind.
        /// </summary>
        public bool IsSection
        {
            get { return isSection; }
            set { isSection = value; }
        }

        /// <summary>
        /// Looked up by TryGetVariant; replacing the dictionary swaps every variant at once.
        /// </summary>
        public Dictionary<int, Style> Variants
        {
            get { return variants; }
            set { variants = value; }
        }

        #endregion

        /// <summary>
        /// Выясняет, определёно свойство или нет.
        /// Решение будет положительным, если свойство присутствует в текущей
        /// коллекции стилей
        /// </summary>
        /// <typeparam name="T">Type of a property</typeparam>
        /// <param name="key">The property to be investigated</param>
        /// <returns>Факт определения свойства</returns>
        public bool ContainsKey<T>(Key<T> key)
        {
            // The first call builds ancestors; later calls reuse it even if links have changed
            // since.
            if (resolved == false)
                Resolve();

            {
                // Local keys ignore inheritance: only this style's own Values count.
                if(key.IsLocal)
                {
                    if(this.Values.ContainsKey(key.Id))
                        return true;
                    return false;
                }

                // True as soon as any ancestor defines the key directly, or has variant or state
                // bits whose set bits select a variant that defines it.
                foreach (Style style in ancestors)
                {
                    if (style.Values.ContainsKey(key.Id))
                        return true;

                    // Unlike Get, no VariantMask is applied here, so a bit Get would mask out
                    // still counts. Example: bits 512 selects variant 3, since 1 << (12 - 3) =
                    // 512.
                    if (style.Values.TryGetValue(Keys.VariantBits.Id, out object storedBits))
                    {
                        int bits = (int)storedBits;
                        foreach(Style style2 in ancestors)
                            foreach( KeyValuePair<int,Style> kvp in style2.Variants)
                                if((bits & (1<<12-kvp.Key)) == (1<<12-kvp.Key) && style2.TryGetVariant<T>(key,kvp.Key, out T _value))
                                    return true;
                    }
                    // Same test for StateBits, again without a mask.
                    if (style.Values.TryGetValue(Keys.StateBits.Id, out storedBits))
                    {
                        int bits = (int)storedBits;
                        foreach (Style style2 in ancestors)
                            foreach (KeyValuePair<int, Style> kvp in style2.Variants)
                                if ((bits & (1 << 12 - kvp.Key)) == (1 << 12 - kvp.Key) && style2.TryGetVariant<T>(key, kvp.Key, out T _value))
                                    return true;
                    }
                }
            }

            return false;
        }

		/// <summary>
		/// Writes only to this style's own Values; it does not reset resolution and needs none,
		/// since lookups read Values live.
		/// </summary>
		public void Set<T>(Key<T> key, T value)
		{
            Values.Set(key.Id, value);
		}

        /// <summary>
        /// Returns the first value found along ancestors, or the key's default. ToggleKey is handed
        /// to its own logic, and local keys read only own Values.
        /// </summary>
        public T Get<T>(Key<T> key)
        {
            if (resolved == false)
                Resolve();

            {
                // ToggleKey overrides Key.Get; other keys would reach the throwing base Get, so
                // only toggles are sent there.
                if ((object)key is ToggleKey)
                    return key.Get(this);

                // For local keys, such as Size in Keys, inherited values are ignored and the
                // default is returned when this style has none.
                if(key.IsLocal)
                {
                    if(Values.TryGetValue(key.Id, out object stored))
                        return (T)stored;
                    return key.DefaultValue;
                }

                // For each ancestor, the variant and state checks run before its own direct value.
                // So once an ancestor with VariantBits or StateBits is reached, a matching variant
                // anywhere in the list wins over that ancestor's own value.
                foreach (Style style in ancestors)
                {
                    if (style.Values.TryGetValue(Keys.VariantBits.Id, out object stored))
                    {
                        int dig = (int)stored;
                        // The mask comes from the first ancestor with VariantMask, else 255,
                        // covering bits 0 to 7 and so variant numbers 5 to 12.
                        int required = 255;
                        foreach (Style _style in ancestors)
                            if (_style.Values.TryGetValue(Keys.VariantMask.Id, out stored))
                            {
                                required = (int)stored;
                                break;
                            }
                        // Example: dig 768 (bits 8 and 9) with mask 255 gives 0, so variants 3 and
                        // 4 are skipped even though their bits are set.
                        foreach (Style _style in ancestors)
                            foreach (KeyValuePair<int, Style> kvp in _style.Variants)
                                if ((dig & required & (1 << 12 - kvp.Key)) == (1 << 12 - kvp.Key) && _style.TryGetVariant<T>(key, kvp.Key, out T value))
                                    return value;
                    }
                    if (style.Values.TryGetValue(Keys.StateBits.Id, out stored))
                    {
                        int dig = (int)stored;
                        // For StateBits the fallback mask is 240, bits 4 to 7, which admits only
                        // variant numbers 5 to 8.
                        int required = 240;
                        foreach (Style _style in ancestors)
                            if (_style.Values.TryGetValue(Keys.VariantMask.Id, out stored))
                            {
                                required = (int)stored;
                                break;
                            }
                        foreach (Style _style in ancestors)
                            foreach (KeyValuePair<int, Style> kvp in _style.Variants)
                                if((dig & required & (1 << 12 - kvp.Key)) == (1 << 12 - kvp.Key) && _style.TryGetVariant<T>(key, kvp.Key, out T value))
                                    return value;
                    }
                    // Reached only when no variant supplied the key; the cast assumes the stored
                    // object has type T.
                    if (style.Values.TryGetValue(key.Id, out object _obj))
                        return (T)_obj;

                }
            }

            // Also returned when ancestors is empty, or when every match was rejected by the mask.
            return key.DefaultValue;
        }
        /// <summary>
        /// Looks only in the variant's own Values, with no inheritance from the variant's own
        /// links; false with default(T) when the variant or the value is missing.
        /// </summary>
        public bool TryGetVariant<T>(Key<T> key, int variant, out T value)
        {
            if (resolved == false)
                Resolve();

            // Variants is a dictionary, so its ContainsKey check keeps the indexer from throwing
            // for an unknown number.
            if(this.variants.ContainsKey(variant) && variants[variant].Values.TryGetValue(key.Id,out object stored))
            {
                value = (T)stored;
                return true;
            }

            value = default(T);
            return false;
        }
        /// <summary>
        /// Equal only when both resolved margins exist and all four sides match, along with Opacity
        /// and Gap. Values come through Get, so inherited settings count.
        /// </summary>
        public bool HasSameBounds(Style style)
        {
            EdgeInsets a = this.Get(Keys.Margin);
            EdgeInsets b = style.Get(Keys.Margin);
            // Either margin being null, even both, makes the styles count as different.
            if (b == null || a == null)
                return false;
            return a.Left == b.Left && a.Right == b.Right && a.Top == b.Top && a.Bottom == b.Bottom && this.Get(Keys.Opacity) == style.Get(Keys.Opacity) && this.Get(Keys.Gap) == style.Get(Keys.Gap);
        }

        /// <summary>
        /// Compares only the four sides of the resolved Border; a null on either side gives false.
        /// </summary>
        public bool HasSameBorder(Style style)
        {
            EdgeInsets a = this.Get(Keys.Border);
            EdgeInsets b = style.Get(Keys.Border);
            if (b == null || a == null)
                return false;
            return a.Left == b.Left && a.Right == b.Right && a.Top == b.Top && a.Bottom == b.Bottom;
        }

        /// <summary>
        /// The result depends only on the other style's kind: 1 when it is Document, otherwise 0.
        /// </summary>
        public int CompareTo(Style other)
        {
            if (other.Type == ParagraphKind.Document)
                return 1;
            return 0;
        }

        #region Clone()

        /// <summary>
        /// Gives a new unresolved style with the same element and a copy of the own value entries.
        /// Parent, next and override links, variants and the section flag are not carried over.
        /// </summary>
        public Style Clone()
        {
            // Going through the node constructor sets kind to Element whatever this style's kind
            // is.
            Style style = new Style((IXmlNode)element);

            foreach (KeyValuePair<int, object> kvp in Values)
                style.Values.Add(kvp.Key, kvp.Value);
            // The base link is shared, not cloned, so both styles inherit from the same base
            // object.
            style.BaseStyle = this.BaseStyle;
            return style;
        }
        System.Object System.ICloneable.Clone()
        {
            return Clone();
        }
        #endregion
    }

    /// <summary>
    /// Base class for keys of a style property collection.
    /// Keys are used to access the contents of the collection.
    /// Typically you would create a static Style key per property, and
    /// then retrieve its value from a collection using it.
    /// </summary>
    public class KeyBase
    {
        /// <summary>
        /// Shared counter that gives every key instance, of any T, the next integer at
        /// construction.
        /// </summary>
        static int nextId;
        /// <summary>
        /// Unique per key instance, so it serves as the Values dictionary key and as the hash code.
        /// </summary>
        internal int Id = nextId++;
        public override int GetHashCode()
        {
            return Id;
        }
        /// <summary>
        /// Two keys are equal only when they carry the same Id, which normally means they are the
        /// same instance.
        /// </summary>
        public bool Equals(KeyBase other)
        {
            if (other == null)
                return false;
            return Id == other.Id;
        }
    }

    /// <summary>
    /// Generic key for a Style property.
    /// </summary>
    public class Key<T> : KeyBase
    {
        T defaultValue;

        public T DefaultValue
        {
            get { return defaultValue; }
            set { defaultValue = value; }
        }

        public Key(T defaultValue)
        {
            this.defaultValue = defaultValue;
        }
        /// <summary>
        /// The only way to make a key local; the other constructors leave isLocal false.
        /// </summary>
        public Key(T defaultValue,bool isLocal)
        {
            this.defaultValue = defaultValue;
            this.isLocal = isLocal;
        }
        bool isLocal;
        /// <summary>
        /// When true, Style.Get and Style.ContainsKey look only at the style's own Values.
        /// </summary>
        public bool IsLocal { get { return isLocal; } }
        public Key()
        {
        }
        /// <summary>
        /// Throws for plain keys; ToggleKey overrides it, and Style.Get calls it only for
        /// ToggleKey.
        /// </summary>
        public virtual T Get(Style style)
        {
            throw new InvalidOperationException();
        }
    }


    /// <summary>
    /// Boolean key whose value flips each time an ancestor sets it to true, so nested true settings
    /// cancel in pairs.
    /// </summary>
    public class ToggleKey : Key<bool>
    {
        /// <summary>
        /// Needs style.Ancestors to be built, which Style.Get ensures by resolving before it
        /// delegates here.
        /// </summary>
        public override bool Get(Style style)
        {
            // An own value on a style of kind Element is taken directly, without toggling.
            if (style.Values.TryGetValue(Id, out object stored) && style.Type == ParagraphKind.Element)
                return (bool)stored;
            // Example: ancestors A(true), B(unset), C(true) flip flag to true and back to false,
            // so the result is false.
            bool flag = false;
            foreach(Style current in style.Ancestors)
            {
                if (current.Values.TryGetValue(Id, out stored))
                {
                    // Any ancestor that explicitly stores false ends the walk with false, whatever
                    // came before it.
                    if ((bool)stored == false)
                        return false;
                    flag = !flag;
                }
                // A selected variant that defines this key, with any value, returns the inverse of
                // the count so far.
                if(current.Values.TryGetValue(Keys.VariantBits.Id,out object value))
                {
                    int bits = (int)value;
                    // Same mask rule as Style.Get: the first VariantMask found, else 255.
                    int mask = 255;
                    foreach (Style style2 in style.Ancestors)
                        if (style2.Values.TryGetValue(Keys.VariantMask.Id, out value))
                        {
                            mask = (int)value;
                            break;
                        }
                    foreach (Style style3 in style.Ancestors)
                        foreach (KeyValuePair<int, Style> kvp in style3.Variants)
                            if ((bits & mask & (1 << 12 - kvp.Key)) == (1 << 12 - kvp.Key) && style3.TryGetVariant<bool>(this, kvp.Key, out bool _value) )
                                return !flag;
                }
                if (current.Values.TryGetValue(Keys.StateBits.Id, out value))
                {
                    int bits = (int)value;
                    // State bits default to mask 240, as in Style.Get.
                    int mask = 240;
                    foreach (Style style2 in style.Ancestors)
                        if (style2.Values.TryGetValue(Keys.VariantMask.Id, out value))
                        {
                            mask = (int)value;
                            break;
                        }
                    foreach (Style style3 in style.Ancestors)
                        foreach (KeyValuePair<int, Style> kvp in style3.Variants)
                            if ((bits & mask & (1 << 12 - kvp.Key)) == (1 << 12 - kvp.Key) && style3.TryGetVariant<bool>(this, kvp.Key, out bool _value))
                                return !flag;
                }
            }
            // True only when an odd number of true settings was met with no false and no matching
            // variant.
            return flag;
        }

    }
    /// <summary>
    /// Shared key instances; each static field gets its Id when the class is initialized, and its
    /// default is what Get returns when nothing defines the key.
    /// </summary>
    class Keys
    {
        /// <summary>
        /// Title is also printed by Style.ToString when a style stores it itself.
        /// </summary>
        public static Key<string> Title = new Key<string>();
        public static Key<string> Caption = new Key<string>();
        public static Key<string> Label = new Key<string>();
        public static Key<double> MinWidth = new Key<double>();
        public static Key<double> MaxWidth = new Key<double>(-1);
        public static Key<double> Width = new Key<double>();
        public static Key<double> MaxHeight = new Key<double>(-1);
        public static Key<bool> Hidden = new Key<bool>(false);
        public static Key<double> Spacing = new Key<double>(0);
        public static Key<bool> Underline = new Key<bool>();
        public static Key<bool> Strikethrough = new Key<bool>();
        public static Key<bool> Visible = new Key<bool>();
        public static Key<double> Opacity = new Key<double>();
        public static Key<LineSpacingKind> Unit = new Key<LineSpacingKind>();
        public static Key<double> LineHeight = new Key<double>(double.NaN);
        public static Key<bool> Justified = new Key<bool>();
        public static Key<int> Columns = new Key<int>(-1);
        public static Key<int> Indent = new Key<int>(0);
        public static Key<bool> Capitalized = new Key<bool>();
        public static Key<double> Gap = new Key<double>();
        public static Key<bool> Collapsed = new Key<bool>(false);
        public static Key<TabStopList> Anchor = new Key<TabStopList>();
        public static Key<bool> Shadow = new Key<bool>();
        public static Key<ListStyle2> Alignment = new Key<ListStyle2>(ListStyle2.Left);
        public static Key<TextAlign> TextAlignment = new Key<TextAlign>();
        public static Key<EdgeInsets> Margin = new Key<EdgeInsets>();
        public static Key<double> Scale = new Key<double>();
        public static Key<ColorValue> Foreground = new Key<ColorValue>();
        public static Key<bool> Enabled = new Key<bool>(false);
        public static Key<string> FontFamily = new Key<string>();
        public static Key<string> Language = new Key<string>();
        public static Key<string> Culture = new Key<string>();
        public static Key<string> Uri = new Key<string>();
        public static Key<double> Ratio = new Key<double>();
        /// <summary>
        /// Bold, Italic, Superscript, Subscript and SmallCaps are the toggle keys here, so their
        /// values come from ToggleKey.Get.
        /// </summary>
        public static ToggleKey Bold = new ToggleKey();
        public static ToggleKey Italic = new ToggleKey();
        public static Key<bool?> Flag = new Key<bool?>();
        public static Key<bool> Selectable = new Key<bool>(false);
        public static Key<bool> Editable = new Key<bool>(false);
        public static Key<bool> Locked = new Key<bool>();
        public static Key<bool> Frozen = new Key<bool>();
        public static Key<double> Weight = new Key<double>();
        public static Key<double> Position = new Key<double>();
        public static Key<double> Offset = new Key<double>();
        public static ToggleKey Superscript = new ToggleKey();
        public static Key<ColorValue> BorderColor = new Key<ColorValue>();
        public static Key<ColorValue> BackgroundColor = new Key<ColorValue>();
        public static Key<BorderLineStyle> Decoration = new Key<BorderLineStyle>(BorderLineStyle.None);
        public static Key<ColorValue> Shading = new Key<ColorValue>();
        public static ToggleKey Subscript = new ToggleKey();
        public static ToggleKey SmallCaps = new ToggleKey();
        public static Key<double> Baseline = new Key<double>();
        public static Key<bool> Bordered = new Key<bool>();
        public static Key<EdgeInsets> Border = new Key<EdgeInsets>();
        public static Key<double> Percent = new Key<double>(100);
        public static Key<string> Tooltip = new Key<string>();
        public static Key<string> Description = new Key<string>();
        public static Key<bool> Pinned = new Key<bool>();
        public static Key<SectionKind> Marker = new Key<SectionKind>(default(SectionKind));
        public static Key<bool> Dirty = new Key<bool>();
        public static Key<ListStyle2> BlockAlignment = new Key<ListStyle2>(ListStyle2.Left);
        public static Key<ColorValue> Highlight = new Key<ColorValue>();
        public static Key<Measure> LeftBorderWidth = new Key<Measure>();
        public static Key<Measure> RightBorderWidth = new Key<Measure>();
        public static Key<Measure> TopBorderWidth = new Key<Measure>();
        public static Key<Measure> BottomBorderWidth = new Key<Measure>();
        public static Key<Measure> LeftPadding = new Key<Measure>();
        public static Key<Measure> RightPadding = new Key<Measure>();
        public static Key<double> InsetLeft = new Key<double>(0);
        public static Key<double> InsetRight = new Key<double>(0);
        public static Key<double> InsetTop = new Key<double>(0);
        public static Key<double> InsetBottom = new Key<double>(0);
        public static Key<double> Ascent = new Key<double>(double.NaN);
        public static Key<double> Kerning = new Key<double>();
        /// <summary>
        /// Its 255 default is not used by Get, which supplies its own fallback literals of 255 and
        /// 240 when no ancestor stores a mask.
        /// </summary>
        public static Key<int> VariantMask = new Key<int>(255);
        public static Key<bool> Toggled = new Key<bool>();
        public static Key<int> Rank = new Key<int>();
        public static Key<int> Priority = new Key<int>();
        public static Key<LengthAttribute> SourceAttribute = new Key<LengthAttribute>();
        public static Key<bool> Sealed = new Key<bool>(false);
        public static Key<Measure> TopPadding = new Key<Measure>();
        public static Key<Measure> BottomPadding = new Key<Measure>();
        public static Key<Measure> LeftMargin = new Key<Measure>();
        public static Key<Measure> RightMargin = new Key<Measure>();
        public static Key<Measure> TopMargin = new Key<Measure>();
        public static Key<Measure> BottomMargin = new Key<Measure>();
        public static Key<Measure> LeftOffset = new Key<Measure>();
        public static Key<Measure> RightOffset = new Key<Measure>();
        public static Key<Measure> TopOffset = new Key<Measure>();
        public static Key<Measure> BottomOffset = new Key<Measure>();
        public static Key<Measure> LeftRadius = new Key<Measure>();
        public static Key<Measure> RightRadius = new Key<Measure>();
        public static Key<bool> AutoSize = new Key<bool>();
        /// <summary>
        /// When stored on an ancestor, its set bits select variants, filtered by VariantMask or a
        /// fallback of 240.
        /// </summary>
        public static Key<int> StateBits = new Key<int>();
        public static Key<bool> Hover = new Key<bool>();
        public static Key<bool> Focused = new Key<bool>();
        public static Key<ListStyle2> ContentAlignment = new Key<ListStyle2>();
        public static Key<bool> Compact = new Key<bool>();
        /// <summary>
        /// The only key declared local, so a style's Size is never inherited.
        /// </summary>
        public static Key<double> Size = new Key<double>(double.NaN, true);
        public static Key<double> Rotation = new Key<double>(0);
        public static Key<double> Skew = new Key<double>(0);
        public static Key<double> Shear = new Key<double>(0);
        public static Key<LengthValue> ClassRef = new Key<LengthValue>();
        public static Key<Measure> TopRadius = new Key<Measure>();
        public static Key<Measure> BottomRadius = new Key<Measure>();
        public static Key<Measure> LeftGap = new Key<Measure>();
        public static Key<Measure> RightGap = new Key<Measure>();
        public static Key<Measure> TopGap = new Key<Measure>();
        public static Key<Measure> BottomGap = new Key<Measure>();
        public static Key<Measure> LeftSpacing = new Key<Measure>();
        public static Key<Measure> RightSpacing = new Key<Measure>();
        public static Key<Measure> TopSpacing = new Key<Measure>();
        public static Key<Measure> BottomSpacing = new Key<Measure>();
        public static Key<Measure> LeftIndent = new Key<Measure>();
        public static Key<Measure> RightIndent = new Key<Measure>();
        public static Key<LineSpacingKind> ContentUnit = new Key<LineSpacingKind>(LineSpacingKind.Exact);
        public static Key<int> Level = new Key<int>();
        public static Key<int> Depth = new Key<int>();
        /// <summary>
        /// When stored on an ancestor, its set bits select variants, filtered by VariantMask or a
        /// fallback of 255.
        /// </summary>
        public static Key<int> VariantBits = new Key<int>();
        public static Key<bool> Rtl = new Key<bool>();
        public static Key<bool> Vertical = new Key<bool>();
        public static Key<bool> NoWrap = new Key<bool>();
        public static Key<ColorValue> OutlineColor = new Key<ColorValue>();
        public static Key<Measure> TopIndent = new Key<Measure>();
        public static Key<Measure> BottomIndent = new Key<Measure>();
        public static Key<Measure> LeftWidth = new Key<Measure>();
        public static Key<Measure> RightWidth = new Key<Measure>();
        public static Key<double> ClipTop = new Key<double>(double.NaN);
        public static Key<double> ClipBottom = new Key<double>(double.NaN);
        public static Key<double> ClipLeft = new Key<double>(double.NaN);
        public static Key<double> ClipRight = new Key<double>(double.NaN);
        public static Key<bool> Nested = new Key<bool>();
        public static Key<LengthAttribute> ValueSource = new Key<LengthAttribute>();
        public static Key<VerticalAlign> VerticalAlign = new Key<VerticalAlign>(Dalronia.Document.Styling.VerticalAlign.Top);
        public static Key<bool> Repeated = new Key<bool>();
        public static Key<FieldKind> Direction = new Key<FieldKind>(FieldKind.Horizontal);
    }
}
