/*
 * Base class for formatting-object elements. Behaviour that depends on the element kind comes from
 * a handler taken from the element name's Value: block or inline level, the layout box and the
 * layout cursor. Property lookup goes through the attribute indexer, which falls back to a source
 * collection, the parent chain and then descriptor defaults. Font, font size and paint are cached
 * in a StyleState that is cleared whenever the element is reparented. Measure collects the
 * resolved text properties into a TextFormat.
 */
using FoTextAttribute = Dalronia.Xml.IStringAttribute;
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using ElementName = Dalronia.Xml.PropertyName;
using IElementFactory = Dalronia.Xml.FO.Formatting.ElementHandlerBase;
using System;
using System.Collections;
using System.Xml;
using Dalronia.Xml.ElementTree;
using Dalronia.Xml.FO.Attributes;
using Dalronia.Xml.FO.Flow.Iterators;
using Dalronia.Xml;
using Dalronia.Unicode;
using Dalronia.Drawing;
using Dalronia.Drawing.Fonts;
using Dalronia.Xml.FO.Formatting.Elements;

namespace Dalronia.Xml.FO.Formatting.Elements
{
	internal class FoElement: Element, ITextUnit
	{
		/// <summary>
		/// Null when the name's Value is not a handler. In that case IsBlockLevel and IsInlineLevel
		/// are false, CreateBox returns null and CreateLayoutItem falls back to a plain
		/// ContentIterator.
		/// </summary>
		protected IElementFactory elementFactory;
		/// <summary>
		/// Cache of the resolved font, font size and paint; a NaN FontSize means the size is not
		/// yet computed. Every Clone overload gives the copy its own instance.
		/// </summary>
		protected StyleState styleState;

		public FoElement(ElementName name, IXmlElement parentElement, ElementContext context, IXmlLineInfo lineInfo)
			: base(name, parentElement, context, lineInfo)
		{
			elementFactory = name.Value as IElementFactory;
			CreateStyleState();
		}
		/// <summary>
		/// Walks the subtree depth first. foreach casts every child to FoElement, so contents must
		/// hold only FoElement items.
		/// </summary>
		public virtual bool Visit(LayoutState state)
		{
			if(contents != null)
				foreach(FoElement e in contents)
					e.Visit(state);
			return true;
		}
	
		public static bool IsInline(FoElement element)
		{
			switch(element.Name.Name)
			{
				case "inline":
				case "bidi-override":
				case "basic-link":
					return true;
			}
			return false;
		}
		public virtual bool IsBlockLevel
		{
			get{ return elementFactory != null && elementFactory.IsBlockLevel(this); }
		}
		public virtual bool IsInlineLevel
		{
			get{ return elementFactory != null && elementFactory.IsInlineLevel(this); }
		}
		/// <summary>
		/// The cached font and size may have come from the old parent, so the style state of the
		/// whole subtree is cleared.
		/// </summary>
		internal void SetParent(IXmlElement element)
		{
			parent = element;
			ResetStyleState();
		}

		public virtual AlignmentContext CreateBox(AlignmentContext context, LayoutState state)
		{
			if(elementFactory != null)
				return elementFactory.CreateBox(this, context, state);
			return null;
		}
		
		public virtual ContentCursor CreateLayoutItem(LayoutState state, ContentCursor cursor)
		{
			return elementFactory != null ? elementFactory.CreateCursor(this, cursor, state) : new ContentIterator(this);
		}

		/// <summary>
		/// Shallow copy with its own attributes and style state. The new contents list holds the
		/// same child objects as items, and those children are not reparented. The base Direction
		/// setter ignores the value.
		/// </summary>
		public virtual FoElement Clone(BidiClass direction, ICollection items)
		{
			FoElement o = MemberwiseClone() as FoElement;
			if(attributeSet != null)
				o.attributeSet = attributeSet.Clone();
			o.styleState = styleState.Clone();
			o.contents = items == null ? null : new ArrayList(items);
			o.Direction = direction;
			return o;
		}
		
		/// <summary>
		/// Unlike the other overloads, this copy shares the original's attribute collection, and
		/// items itself becomes the contents list without copying.
		/// </summary>
		public virtual FoElement Clone(IList items)
		{
			FoElement o = MemberwiseClone() as FoElement;
			o.contents = items == null ? null : items;
			o.styleState = styleState.Clone();
			return o;
		}

		/// <summary>
		/// Deep copy: each child is cloned recursively and reparented to the copy. SetParent clears
		/// the cloned children's cached style so it is resolved again under the copy.
		/// </summary>
		public virtual FoElement Clone()
		{
			FoElement o = MemberwiseClone() as FoElement;
			if(attributeSet != null)
				o.attributeSet = attributeSet.Clone();
			o.styleState = styleState.Clone();
			if(contents != null)
			{
				ArrayList list = new ArrayList();
				FoElement e;
				foreach(FoElement ch in contents)
				{
					e = ch.Clone();
					list.Add(e);
					e.SetParent(o);
				}
				o.contents = list;
			}
			return o;
		}

		/// <summary>
		/// A root element is always added. Any other element is added only when the filter table
		/// has a non-default entry for this parent and child.
		/// </summary>
		public override void Load(IList list, Element parentElement, object state, Dalronia.Xml.Parsing.IParserContext loader)
		{
			if(parentElement == null || FilterMatrix.Get(parentElement.Name, elementName) != default(Filter))
				list.Add(this);
		}
		
		protected virtual void CreateStyleState()
		{
            styleState = new StyleState();
		}

		public virtual void ResetStyleState()
		{
            styleState.Reset();

			if (contents != null)
				foreach (FoElement c in contents)
					c.ResetStyleState();
		}
		
		/// <summary>
		/// When there is no font attribute, the font comes from the parent. On a root element
		/// without one, the property default is used.
		/// </summary>
		public virtual IFontQuery Font
		{
			get
			{
			    // A cached font is returned at once, and a newly resolved one is stored so later
			    // calls skip the lookup. With no font attribute and no FoElement parent,
			    // this[Font] may still give nothing; then null is returned and nothing is cached.
			    IFontQuery r = styleState.Font;
			    if (r == null)
				{
					FontAttributeSet fa = null;
                    if (attributeSet != null)
						fa = attributeSet[XslFoSchema.Font] as FontAttributeSet;
					FoElement p = parent as FoElement;
					if(fa == null && p == null)
						fa = this[XslFoSchema.Font] as FontAttributeSet;
					if(fa != null)
                        r = styleState.Font = fa.ResolveDefault(this);
					else if(p != null)
						r = styleState.Font = p.Font;
				}
				return r;
			}
		}
		
		/// <summary>
		/// Returns the cached size whenever one is present, whatever baseSize is passed, until the
		/// style state is reset. Otherwise it reads the size from the font attribute set. With no
		/// size, or a size of type 0, it uses the parent's computed size, or baseSize at the root.
		/// </summary>
		public virtual double ComputeFontSize(double baseSize)
		{
		    double r;
            r = styleState.FontSize;
            if(!double.IsNaN(r))
                return r;
                
		    IAttributeValue fs = null;
			if(attributeSet != null)
			{
				FontAttributeSet fa = attributeSet[XslFoSchema.Font] as FontAttributeSet;
				if(fa != null)
					fs = fa.Size;
			}
			if(fs != null && fs.Type != 0 )
			{
				// Types 7 to 13 scale baseSize by powers of 1.2 from -3 to 3; for baseSize 12,
				// type 11 gives 14.4 and type 7 gives 12/1.728, about 6.94. Types 14 and 15 scale
				// the parent's computed size up or down by 1.2.
				switch((int)fs.Type)
				{
					case 7:
						r = baseSize/Math.Pow(1.2, 3.0);
						break;
					
					case 8:
						r = baseSize/(1.2*1.2);
						break;
					
					case 9:
						r = baseSize/(1.2);
						break;

					case 10:
						r = baseSize;
						break;

                    case 11:
						r = baseSize*(1.2);
						break;

					case 12:
						r = baseSize*(1.2*1.2);
						break;

					case 13:
						r = baseSize*Math.Pow(1.2, 3.0);
						break;

					case 14:
						r = parent != null ? ((FoElement)parent).ComputeFontSize(baseSize) * 1.2 : baseSize*(1.2);
						break;
					
					case 15:
						r = parent != null ? ((FoElement)parent).ComputeFontSize(baseSize) / 1.2 : baseSize/(1.2);
						break;

					default:
						// Em lengths and expressions are evaluated in a LengthContext whose
						// FontSize is the parent's computed size, or baseSize at the root. Other
						// lengths use the same base, and a NaN result falls back to baseSize.
						if(fs is BinaryExpression || fs.Type == ObjectKind.Length && ((LengthValue)fs).Unit == LengthValue.LengthUnit.Em)
						{
							LengthContext np = new LengthContext();
							
                            np.FontSize = (parent != null) ? ((FoElement)parent).ComputeFontSize(baseSize) : baseSize;
                            fs = fs.ToLength(np, np.FontSize);
							r = ((LengthValue)fs).Value;
						}
						else
	                        r = fs.ToLength(null, (parent != null) ? ((FoElement)parent).ComputeFontSize(baseSize) : baseSize).Value;
	                    if(double.IsNaN(r))
	                        r = baseSize;
						break;
				}
			}
			else if(parent != null)
				r = ((FoElement)parent).ComputeFontSize(baseSize);
			else
			    r = baseSize;
			
            return styleState.FontSize = r;
		}

        /// <summary>
        /// Overwrites the cache, so ComputeFontSize returns this value until the style state is
        /// reset.
        /// </summary>
        public void SetFontSize(double value)
        {
            styleState.FontSize = value;
        }
        
		public virtual IAttributeValue this[ElementName key] { get { return this[key, null, null]; } }

		/// <summary>
		/// For a compound key, the Left part is looked up first, recursively, and must give an
		/// attribute collection; Right is then read from that group. Returns null when the
		/// collection or the group is missing.
		/// </summary>
		protected IAttributeValue Get(ElementName key, IAttributeCollection collection)
		{
			if(collection != null)
			{
				if(key.Right != null)
				{
					IAttributeCollection group = Get(key.Left, collection) as IAttributeCollection;
					if(group != null)
						return group[key.Right];
				}
				else
					return collection[key];
			}
			return null;
		}

        /// <summary>
        /// Returns the raw object stored by SetValue, or null when the entry is absent or is not an
        /// ObjectAttribute.
        /// </summary>
        public object Get(ElementName key)
        {
            if (attributeSet != null)
            {
                ObjectAttribute wo = attributeSet[key] as ObjectAttribute;
                if (wo != null)
                    return wo.Object;
            }
            return null;
        }

        /// <summary>
        /// Creates the attribute collection on first use and wraps value in an ObjectAttribute
        /// before storing it under key.
        /// </summary>
        public void SetValue(ElementName key, object value)
        {
            if (attributeSet == null)
                attributeSet = new AttributeCollection2(XslFoSchema.AttributeTable);
            ObjectAttribute wo = new ObjectAttribute();
            wo.Object = value;
            attributeSet[key] = wo;
        }

        public virtual IAttributeValue this[ElementName key, IAttributeCollection source, IContext context]
        {
            get
            {
                // An explicit value on this element wins and is resolved against context.
                // Values.Inherit instead forces an inheritance lookup.
                IAttributeValue r = Get(key, attributeSet);

                bool inherit = false;
                if (r != null)
                    if (r == Values.Inherit)
                    {
                        inherit = true;
                        r = null;
                    }
                    else
                        return r.Resolve(context);

                PropertyDescriptor2 ao = key.Value as PropertyDescriptor2;
                // Inherited properties, and any forced by Inherit, try source first, then the
                // parent's lookup, then the descriptor default. The parent's lookup repeats this
                // order up the tree with no source. The default may be a value or a factory called
                // with this element.
                if (ao != null && ao.Inherited || inherit)
                {
                    if (source != null)
                        r = Get(key, source);
                    if (r == null && parent != null && parent is FoElement)
                        r = (parent as FoElement)[key, null, context];
                    if (r == null && ao != null)
                    {
                        r = ao.Default as IAttributeValue;
                        if (r == null)
                        {
                            PropertyDescriptor2.AttributeFactory wf = ao.Default as PropertyDescriptor2.AttributeFactory;
                            if (wf != null)
                                r = wf(this);
                        }
                    }
                    return r;
                }
                else
                {
                    // A non-inherited property without its own value takes the descriptor default
                    // directly; a key with no descriptor gives null.
                    if (ao != null)
                    {
                        r = ao.Default as IAttributeValue;
                        if (r == null)
                        {
                            PropertyDescriptor2.AttributeFactory wf = ao.Default as PropertyDescriptor2.AttributeFactory;
                            if (wf != null)
                                r = wf(this);
                        }
                        return r;
                    }
                }
                return null;
            }
        }
		
		/// <summary>
		/// Finds the index-th match, counting from 0, among children whose Name equals name. With
		/// contents [A, B, A], this[1, A] returns the second A. Returns null when there are fewer
		/// matches.
		/// </summary>
		public FoElement this[int index, ElementName name]
		{
			get
			{
				int found = -1;
				if(contents != null)
				{
					foreach(FoElement e in contents)
					{
						if(e.Name == name)
						{
							found++;
							if(index == found)
								return e;
						}
					}
				}
				return null;
			}
		}
		
		public int Count(ElementName name)
		{
			int found = 0;
			if(contents != null)
			{
				foreach(FoElement e in contents)
				{
					if(e.Name == name)
						found++;
				}
			}
			return found;
		}
		
		ITextUnit ITextUnit.Parent{get{return parent as ITextUnit;}}

		public virtual UnitKind Type{get{return UnitKind.None;}}
		IList ITextUnit.Contents{get{return CreateContents();}}
        public IList Children { get { return contents; } }
		protected virtual IList CreateContents(){return null;}
			
		public virtual int StartIndex{
			get{return 0;}
			set{}
		}
		
		public virtual int EndIndex{
			get{return -1;}
			set{}
		}
		
		public virtual string Text{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Stored in the style state, so ResetStyleState clears it and each Clone copies it.
		/// </summary>
		public IFont Font2 { get { return ((StyleState)styleState).Paint; } set { ((StyleState)styleState).Paint = value; } }

        /// <summary>
        /// Reads each text property through the attribute indexer, so inherited values and defaults
        /// apply. Calling Font and ComputeFontSize here also fills their caches on this element and
        /// on the parents they consult.
        /// </summary>
        public virtual TextFormat Measure(TextFormat previous, double baseSize)
        {
            TextFormat r;
            r = new TextFormat(baseSize);

            r.TextTransform = (byte)this[XslFoSchema.TextTransformAttribute].Type;
            r.FontQuery = Font;
            r.FontSize = ComputeFontSize(baseSize);
            r.FontSizeAdjust = this[XslFoSchema.FontSizeAdjustAttribute].ToLength(null, double.NaN).ToNumber(null);

            r.LinefeedTreatment = (byte)this[XslFoSchema.LinefeedTreatmentAttribute].Type;
            r.Font2 = Font2;
            r.UnicodeBidi = (byte)this[XslFoSchema.UnicodeBidiAttribute].Type;
            r.WhiteSpaceCollapse = this[XslFoSchema.WhiteSpaceCollapseAttribute].Type != 8;
            // Only type 2 is kept; type 1 and every other type give 1.
            switch ((byte)this[XslFoSchema.WhiteSpaceTreatmentAttribute].Type)
            {
                case 2:
                    r.WhiteSpaceTreatment = (byte)2;
                    break;

                case 1:
                    r.WhiteSpaceTreatment = (byte)1;
                    break;

                default:
                    r.WhiteSpaceTreatment = (byte)1;
                    break;
            }
            // The angle is folded into 0 to 360, divided by 90 and truncated to a byte: -90 gives
            // 270/90 = 3, and 45 gives 0. A NaN angle gives 0.
            LengthValue angle = this[XslFoSchema.GlyphOrientationHorizontalAttribute].ToLength(null, double.NaN);
            double av = angle.Value;
            if (double.IsNaN(av))
                r.GlyphOrientationHorizontal = 0;
            else
                r.GlyphOrientationHorizontal = (byte)((((av + 360.0) % 360.0) / 90.0));

            IAttributeValue angle2 = this[XslFoSchema.GlyphOrientationVerticalAttribute];
            // Type 1 and a NaN angle both give 4, which HitTest handles separately.
            if (angle2.Type == 1)
                r.GlyphOrientationVertical = 4;
            else
            {
                LengthValue angle2n = angle2.ToLength(null, double.NaN);
                double av2 = angle2n.Value;
                if (double.IsNaN(av2))
                    r.GlyphOrientationVertical = 4;
                else
                    r.GlyphOrientationVertical = (byte)((((av2 + 360.0) % 360.0) / 90.0));
            }
            // UseKerning is true when GetPoints() of this value is at most FontSize: 10 against a
            // font size of 12 gives true, and 14 against 12 gives false. A NaN value makes the
            // comparison false.
            IAttributeValue min = this[XslFoSchema.UseKerningAttribute];
            if (min != null)
                r.UseKerning = min.ToLength(null, double.NaN).GetPoints() <= r.FontSize;

            return r;
        }
        
        
        /// <summary>
        /// Returns the first character of the hyphenation-character attribute as an int, or -1 when
        /// the attribute is missing or empty.
        /// </summary>
        public virtual int Width
        {
		    get
		    {
		        FoTextAttribute hyphenChar = this[XslFoSchema.HyphenationCharacterAttribute] as FoTextAttribute;
		        if(hyphenChar == null || hyphenChar.Value.Length==0)
		        	return -1;
		        return hyphenChar.Value[0];
		    }
		}
		/// <summary>
		/// Height and Baseline truncate the hyphenation remain and push counts to int, with 0 as
		/// the base value.
		/// </summary>
		public virtual int Height
		{
			get{
				return (int)this[XslFoSchema.HyphenationRemainCharacterCountAttribute].ToLength(null, 0.0).Value;
			}
		}
		public virtual int Baseline
		{
			get{
				return (int)this[XslFoSchema.HyphenationPushCharacterCountAttribute].ToLength(null, 0.0).Value;
			}
		}
		public virtual bool IsEmpty
		{
			get
			{
				return this[XslFoSchema.HyphenateAttribute].Type == 1;
			}
		}

        /// <summary>
        /// Builds a set of language keys using '_' as the separator: xml:lang "de-CH" adds "de_CH",
        /// and language "fr" with country "CA" adds "fr_CA". The value "none" counts as empty.
        /// </summary>
        public virtual System.Collections.Hashtable GetAttributes()
        {
            System.Collections.Hashtable r;

            r = new System.Collections.Hashtable();
			FoTextAttribute lng = this[XslFoSchema.XmlLangAttribute] as FoTextAttribute;
			if(lng != null && lng.Value != null)
				r.Add(lng.Value.Replace("-", "_"), true);
            string lang = (this[XslFoSchema.LanguageAttribute] as FoTextAttribute).Value;
            if (lang == "none")
                lang = "";
            string cnt = (this[XslFoSchema.CountryAttribute] as FoTextAttribute).Value;
            if (cnt == "none")
                cnt = "";
            if (lang.Length > 0 && cnt.Length > 0)
                lang += '_' + cnt;
            // "en" is added only when neither xml:lang nor language produced a key.
            if (lang.Length > 0 && !r.ContainsKey(lang))
                r.Add(lang, true);
            else if (r.Count == 0)
                r.Add("en", true);
            return r;
        }

        /// <summary>
        /// Horizontal text uses the container's stored horizontal value. In vertical text, the
        /// value 4 set by Measure returns 0 for glyphs with general category 3 or 4 and 1 for all
        /// others. Any other vertical value is returned as it is.
        /// </summary>
        public byte HitTest(Dalronia.Core.Orientation orientation, TextShaper.Glyph glyph)
        {
            if(orientation.IsHorizontal)
                return glyph.Container.GlyphOrientationHorizontal;

            if (glyph.Container.GlyphOrientationVertical == 4)
            {
                if (glyph.Category.GeneralCategory == 4 || glyph.Category.GeneralCategory == 3)
                    return 0;
                return 1;
            }
            else
                return glyph.Container.GlyphOrientationVertical;
        }
        
        /// <summary>
        /// The base class always reports Whitespace and ignores assignments.
        /// </summary>
        public virtual BidiClass Direction
        { get { return BidiClass.Whitespace; } set {} }

        public virtual void Reset2()
        {}

        public virtual void Layout(TextShaper shaper)
        {}
        
        /// <summary>
        /// This is used for arbitrary attribute storing into elements.
        /// </summary>
        public class ObjectAttribute : IAttributeValue
        {
            /// <summary>
            /// Resolve returns the wrapper itself, so the attribute indexer hands it back intact.
            /// Its Type is -10, and every length conversion gives NaN.
            /// </summary>
            public object Object;
            IAttributeValue IAttributeValue.Resolve(IContext context){ return this; }
            LengthValue IAttributeValue.ToLength(IContext context, double baseValue){ return new LengthValue(double.NaN, LengthValue.LengthUnit.None); }
            LengthValue IAttributeValue.ToLength(IContext context, ElementName baseName, ElementName name){ return new LengthValue(double.NaN, LengthValue.LengthUnit.None); }
            int IAttributeValue.Type{ get{ return -10; } }
            LengthValue IAttributeValue.ToLength(IContext context, ElementName baseName){ return new LengthValue(double.NaN, LengthValue.LengthUnit.None); }
            double IAttributeValue.GetAbsolute(IContext context, ElementName baseName){ return double.NaN; }
            bool IAttributeValue.HasSameUnit(IAttributeValue other){ return false; }
        }
        
		/// <summary>
		/// Reset sets FontSize to NaN and clears Paint and Font. Clone is a shallow copy, so the
		/// cached font and paint objects are shared with the copy.
		/// </summary>
		protected class StyleState
		{
            public IFont Paint;
		    public IFontQuery Font;
		    public double FontSize;
            public StyleState()
            {
                Reset();
            }

            public virtual StyleState Clone()
            {
                return MemberwiseClone() as StyleState;
            }
            public virtual void Reset()
            {
                Paint = null;
                Font = null;
                FontSize = double.NaN;
            }
        }       
    }
}
