/*
 * Holds the parts of a font (family, selection strategy, size, stretch, size adjust, style,
 * variant and weight) as one composite attribute value, and parses the XSL-FO font properties into
 * it. Each single-part parser fetches or creates one shared set under the store entry for
 * name.Left and writes one slot. ParseFont builds a whole set from the shorthand, fills
 * line-height defaults, marks the store with FontAttribute, and copies the result over any set
 * already stored. Resolve works on a copy made by Clone, and the IFontQuery members turn the
 * stored enum codes and numbers into values such as a 100–900 weight or a stretch percentage.
 */
using CompositeExpression = Dalronia.Xml.CompositeExpression;
using ValueResolver = Dalronia.Xml.AttributeParser;
using FoTextAttribute = Dalronia.Xml.IStringAttribute;
using ImageMarker = Dalronia.Xml.INamedAttribute;
using PropertyIds = Dalronia.Xml.FO.Formatting.XslFoSchema;
using AttributeNameTable = Dalronia.Xml.NameTable;
using ErrorFactory = Dalronia.Xml.FO.ErrorLocation;
using IResolveContext = Dalronia.Xml.IContext;
using AttributeStore = Dalronia.Xml.IAttributeCollection;
using AttributeName = Dalronia.Xml.PropertyName;
using System;
using System.Xml;
using System.Collections;

using Dalronia.Unicode;
using Dalronia.Xml.FO.Formatting;
using Dalronia.Xml.FO.Formatting.Elements;
using Dalronia.Xml.FO.Attributes;
using Dalronia.Drawing;

namespace Dalronia.Xml.FO.Attributes
{
    /// <summary>
    /// The object is both an attribute value held in a store and a small attribute store of its
    /// own, keyed by the names at the end of the class, so the same instance is read by name and
    /// queried for font matching.
    /// </summary>
    internal class FontAttributeSet : IAttributeValue, AttributeStore, Dalronia.Drawing.Fonts.IFontQuery
    {
        /// <summary>
        /// These are the codes the parsers store as XmlEnum values, and the IFontQuery getters read
        /// them back through Type. The literal passed to each XmlEnum must equal the constant named
        /// here. NormalValue (16) is shared by stretch, style, variant and weight, so a Type of 16
        /// means normal whatever slot it came from.
        /// </summary>
        public const byte SerifFamily = 1;
        public const byte SansSerifFamily = 2;
        public const byte CursiveFamily = 3;
        public const byte FantasyFamily = 4;
        public const byte MonospaceFamily = 5;
        public const byte CharacterByCharacter = 6;
        public const byte XxSmallSize = 7; 
        public const byte XSmallSize = 8; 
        public const byte SmallSize = 9; 
        public const byte MediumSize = 10; 
        public const byte LargeSize = 11; 
        public const byte XLargeSize = 12; 
        public const byte XxLargeSize = 13; 
        public const byte LargerSize = 14; 
        public const byte SmallerSize = 15; 
        public const byte NormalValue = 16; 
        public const byte WiderStretch = 17; 
        public const byte NarrowerStretch = 18; 
        public const byte UltraCondensedStretch = 19; 
        public const byte ExtraCondensedStretch = 20; 
        public const byte CondensedStretch = 21; 
        public const byte SemiCondensedStretch = 22; 
        public const byte SemiExpandedStretch = 23; 
        public const byte ExpandedStretch = 24; 
        public const byte ExtraExpandedStretch = 25; 
        public const byte UltraExpandedStretch = 26; 
        public const byte ItalicStyle = 27; 
        public const byte ObliqueStyle = 28; 
        public const byte BackslantStyle = 29; 
        public const byte SmallCapsVariant = 30; 
        public const byte BoldWeight = 31; 
        public const byte BolderWeight = 32; 
        public const byte LighterWeight = 33; 
        public const byte AutoValue = 34; 
        public const byte NoneValue = 35;

        /// <summary>
        /// Read by ResolveDefault and by the stretch percentage getter. It is null when the
        /// caller's factory is not an FoFactory, because every constructor call here passes the
        /// factory through an as cast.
        /// </summary>
        private FoFactory factory;
        /// <summary>
        /// There is one slot per font part, indexed by the Id of the PropertyName fields at the end
        /// of the class. A null slot means that part was never given.
        /// </summary>
        private IAttributeValue[] slots = new IAttributeValue[ 10];

        #region Constructors

        public FontAttributeSet( FoFactory owner) { this.factory = owner;}

        #endregion

        #region Properties

        /// <summary>
        /// Each property below reads and writes the slot of one part name. Size2 uses StretchName's
        /// slot and UnitsPerEm uses WeightName's slot; these are the slots ParseStretch and
        /// ParseWeight fill.
        /// </summary>
        public IAttributeValue Family
        {
            get { return slots[ FamilyName.Id];}
            set { slots[ FamilyName.Id] = value;}
        }
        public IAttributeValue SelectionStrategy
        {
            get { return slots[ SelectionStrategyName.Id];}
            set { slots[ SelectionStrategyName.Id] = value;}
        }
        public IAttributeValue Size
        {
            get { return slots[ SizeName.Id];}
            set { slots[ SizeName.Id] = value;}
        }
        public IAttributeValue Size2
        {
            get { return slots[ StretchName.Id];}
            set { slots[ StretchName.Id] = value;}
        }
        public IAttributeValue SizeAdjust
        {
            get { return slots[ SizeAdjustName.Id];}
            set { slots[ SizeAdjustName.Id] = value;}
        }
        public IAttributeValue Style
        {
            get { return slots[ StyleName.Id];}
            set { slots[ StyleName.Id] = value;}
        }
        public IAttributeValue Variant
        {
            get { return slots[ VariantName.Id];}
            set { slots[ VariantName.Id] = value;}
        }
        public IAttributeValue UnitsPerEm
        {
            get { return slots[ WeightName.Id];}
            set { slots[ WeightName.Id] = value;}
        }
        /// <summary>
        /// Reports -10, which is none of the 1–35 codes above, so a switch over those codes never
        /// matches a whole font set.
        /// </summary>
        int IAttributeValue.Type { get { return -10;}}

        #endregion

        #region Methods

        /// <summary>
        /// Resolves into a copy. Clone gives the copy its own slots array, so writing resolved
        /// parts into value.slots leaves this set's unresolved values untouched, and empty slots
        /// stay null.
        /// </summary>
        IAttributeValue IAttributeValue.Resolve( IResolveContext context)
        {
            FontAttributeSet value = (object)Clone() as FontAttributeSet;
            for( int k = 0; k < slots.Length; k++)
                if( slots[ k] != null)
                    value.slots[ k] = slots[ k].Resolve( context);
            return value;
        }
        /// <summary>
        /// A font set has no length or number of its own. Every length query answers NaN with no
        /// unit, GetAbsolute answers NaN, and HasSameUnit is false.
        /// </summary>
        LengthValue IAttributeValue.ToLength( IResolveContext context, double percentBase) { return new LengthValue( double.NaN, LengthValue.LengthUnit.None);}
        LengthValue IAttributeValue.ToLength( IResolveContext context, AttributeName property) { return new LengthValue( double.NaN, LengthValue.LengthUnit.None);}
        LengthValue IAttributeValue.ToLength( IResolveContext context, AttributeName property, AttributeName name) { return new LengthValue( double.NaN, LengthValue.LengthUnit.None);}
        double IAttributeValue.GetAbsolute( IResolveContext context, AttributeName property) {  return double.NaN;}
        bool IAttributeValue.HasSameUnit( IAttributeValue other){ return false;}

        /// <summary>
        /// Add, Remove and the indexer go straight to slots by name.Id. Remove only clears the
        /// slot, so a removed part reads as null, just like one never given.
        /// </summary>
        public void Add( AttributeName name, IAttributeValue value) { slots[ name.Id] = value;}
        public int Count { get { return 9;}}
        public void Remove( AttributeName name) { slots[ name.Id] = null;}
        public IAttributeValue this[ AttributeName name] { get { return slots[ name.Id]; } set { slots[ name.Id] = value;}}
        /// <summary>
        /// Every instance reports the one static table that holds the part names.
        /// </summary>
        public AttributeNameTable Owner { get { return nameTable;}}

        /// <summary>
        /// Returns the font set kept in the store under name.Left, creating and storing an empty
        /// one on first use. Because of this, successive single-part properties of one element all
        /// write into the same set.
        /// </summary>
        private static FontAttributeSet GetOrCreate( AttributeStore store, AttributeName name, Dalronia.Xml.ElementTree.Factory factory)
        {
            FontAttributeSet result = (object)store[ name.Left] as FontAttributeSet;
            if( result == null)
            {
                result = new FontAttributeSet( (object)factory as FoFactory);
                store[ name.Left] = result;
            }
            return result;
        }
        /// <summary>
        /// The single-part parsers share one pattern. A keyword becomes Values.Inherit or an
        /// XmlEnum code, which is written into the shared set through GetOrCreate, and null is
        /// returned because nothing is left for the caller to store. Unknown text only raises a
        /// warning located at the element and name, and no set is created. Here "auto" gives 34
        /// (AutoValue) and "character-by-character" gives 6.
        /// </summary>
        public static IAttributeValue ParseSelectionStrategy( AttributeName name, IXmlElement element, Dalronia.Xml.ElementTree.Factory factory, AttributeStore store, string value)
        {
            switch( value)
            {
                case "inherit":
                    GetOrCreate( store, name, factory).SelectionStrategy = Values.Inherit;
                    return null;
                case "auto":
                    GetOrCreate( store, name, factory).SelectionStrategy = new XmlEnum( 34);
                    return null;
                case "character-by-character":
                    GetOrCreate( store, name, factory).SelectionStrategy = new XmlEnum( 6);
                    return null;
            }
            factory.OnWarning( ErrorFactory.Create( element, name, factory.LineInfo), "Unknown value : " + value);
            return null;
        }
        /// <summary>
        /// Size keywords map to 7–15 in order from xx-small to smaller; for example, "large" gives
        /// 11 (LargeSize).
        /// </summary>
        public static IAttributeValue ParseSize( AttributeName name, IXmlElement element, Dalronia.Xml.ElementTree.Factory factory, AttributeStore store, string value)
        {
            IAttributeValue names;
            switch( value)
            {
                case "inherit":
                    GetOrCreate( store, name, factory).Size = Values.Inherit;
                    return null;
                case "xx-small":
                    GetOrCreate( store, name, factory).Size = new XmlEnum( 7);
                    return null;
                case "x-small":
                    GetOrCreate( store, name, factory).Size = new XmlEnum( 8);
                    return null;
                case "small":
                    GetOrCreate( store, name, factory).Size = new XmlEnum( 9);
                    return null;
                case "medium":
                    GetOrCreate( store, name, factory).Size = new XmlEnum( 10);
                    return null;
                case "large":
                    GetOrCreate( store, name, factory).Size = new XmlEnum( 11);
                    return null;
                case "x-large":
                    GetOrCreate( store, name, factory).Size = new XmlEnum( 12);
                    return null;
                case "xx-large":
                    GetOrCreate( store, name, factory).Size = new XmlEnum( 13);
                    return null;
                case "larger":
                    GetOrCreate( store, name, factory).Size = new XmlEnum( 14);
                    return null;
                case "smaller":
                    GetOrCreate( store, name, factory).Size = new XmlEnum( 15);
                    return null;
                // Any other text goes through ValueResolver.ParseValue. A non-null result is
                // stored unchanged; otherwise only a warning is raised and the size slot keeps
                // what it had.
                default:
                    if( (names = ValueResolver.ParseValue( factory, value)) != null)
                        GetOrCreate( store, name, factory).Size = names;
                    else
                        factory.OnWarning( ErrorFactory.Create( element, name, factory.LineInfo), "Unknown value : " + value);
                    return null;
            }
        }
        /// <summary>
        /// Stretch keywords map to 16–26 and are written to the Size2 slot, with "normal" sharing
        /// NormalValue (16). Case order does not matter: "semi-condensed" still gives 22 and
        /// "condensed" gives 21.
        /// </summary>
        public static IAttributeValue ParseStretch( AttributeName name, IXmlElement element, Dalronia.Xml.ElementTree.Factory factory, AttributeStore store, string value)
        {
            IAttributeValue result;
            switch( value)
            {
                case "normal":
                    GetOrCreate( store, name, factory).Size2 = new XmlEnum( 16);
                    return null;
                case "wider":
                    GetOrCreate( store, name, factory).Size2 = new XmlEnum( 17);
                    return null;
                case "narrower":
                    GetOrCreate( store, name, factory).Size2 = new XmlEnum( 18);
                    return null;
                case "ultra-condensed":
                    GetOrCreate( store, name, factory).Size2 = new XmlEnum( 19);
                    return null;
                case "extra-condensed":
                    GetOrCreate( store, name, factory).Size2 = new XmlEnum( 20);
                    return null;
                case "semi-condensed":
                    GetOrCreate( store, name, factory).Size2 = new XmlEnum( 22);
                    return null;
                case "condensed":
                    GetOrCreate( store, name, factory).Size2 = new XmlEnum( 21);
                    return null;
                case "semi-expanded":
                    GetOrCreate( store, name, factory).Size2 = new XmlEnum( 23);
                    return null;
                case "expanded":
                    GetOrCreate( store, name, factory).Size2 = new XmlEnum( 24);
                    return null;
                case "extra-expanded":
                    GetOrCreate( store, name, factory).Size2 = new XmlEnum( 25);
                    return null;
                case "ultra-expanded":
                    GetOrCreate( store, name, factory).Size2 = new XmlEnum( 26);
                    return null;
                // As for size, other text is tried with ValueResolver.ParseValue before a warning
                // is raised.
                default:
                    if( (result = ValueResolver.ParseValue( factory, value)) != null)
                        GetOrCreate( store, name, factory).Size2 = result;
                    else
                        factory.OnWarning( ErrorFactory.Create( element, name, factory.LineInfo), "Unknown value : " + value);
                    return null;
            }
        }
        /// <summary>
        /// Only "inherit" and "none" (35) are keywords. Anything else must parse through
        /// ValueResolver.ParseValue or it is reported as unknown.
        /// </summary>
        public static IAttributeValue ParseSizeAdjust( AttributeName name, IXmlElement element, Dalronia.Xml.ElementTree.Factory factory, AttributeStore store, string value)
        {
            IAttributeValue names;
            switch( value)
            {
                case "inherit":
                    GetOrCreate( store, name, factory).SizeAdjust = Values.Inherit;
                    return null;
                case "none":
                    GetOrCreate( store, name, factory).SizeAdjust = new XmlEnum( 35);
                    return null;
            }
            if( (names = ValueResolver.ParseValue( factory, value)) != null)
                GetOrCreate( store, name, factory).SizeAdjust = names;
            else
                factory.OnWarning( ErrorFactory.Create( element, name, factory.LineInfo), "Unknown value : " + value);
            return null;
        }
        /// <summary>
        /// Style keywords give 27–29, and "normal" gives 16. There is no fallback parse, so any
        /// other text is reported.
        /// </summary>
        public static IAttributeValue ParseStyle( AttributeName name, IXmlElement element, Dalronia.Xml.ElementTree.Factory factory, AttributeStore store, string value)
        {
            switch( value)
            {
                case "inherit":
                    GetOrCreate( store, name, factory).Style = Values.Inherit;
                    return null;
                case "italic":
                    GetOrCreate( store, name, factory).Style = new XmlEnum( 27);
                    return null;
                case "oblique":
                    GetOrCreate( store, name, factory).Style = new XmlEnum( 28);
                    return null;
                case "backslant":
                    GetOrCreate( store, name, factory).Style = new XmlEnum( 29);
                    return null;
                case "normal":
                    GetOrCreate( store, name, factory).Style = new XmlEnum( 16);
                    return null;
            }
            factory.OnWarning( ErrorFactory.Create( element, name, factory.LineInfo), "Unknown value : " + value);
            return null;
        }
        /// <summary>
        /// Variant accepts only normal (16) and small-caps (30), plus inherit.
        /// </summary>
        public static IAttributeValue ParseVariant( AttributeName name, IXmlElement element, Dalronia.Xml.ElementTree.Factory factory, AttributeStore store, string value)
        {
            switch( value)
            {
                case "inherit":
                    GetOrCreate( store, name, factory).Variant = Values.Inherit;
                    return null;
                case "normal":
                    GetOrCreate( store, name, factory).Variant = new XmlEnum( 16);
                    return null;
                case "small-caps":
                    GetOrCreate( store, name, factory).Variant = new XmlEnum( 30);
                    return null;
            }
            factory.OnWarning( ErrorFactory.Create( element, name, factory.LineInfo), "Unknown value : " + value);
            return null;
        }
        /// <summary>
        /// Weights go into the slot behind UnitsPerEm. The nine numeric keywords 100–900 become
        /// unitless LengthValue numbers, and the names become codes 31–33 or 16. Matching is exact,
        /// so "450", or "400" with a leading space, is reported as unknown.
        /// </summary>
        public static IAttributeValue ParseWeight( AttributeName name, IXmlElement element, Dalronia.Xml.ElementTree.Factory factory, AttributeStore store, string value)
        {
            switch( value)
            {
                case "inherit":
                    GetOrCreate( store, name, factory).UnitsPerEm = Values.Inherit;
                    return null;
                case "100":
                    GetOrCreate( store, name, factory).UnitsPerEm = new LengthValue( 100, LengthValue.LengthUnit.None);
                    return null;
                case "200":
                    GetOrCreate( store, name, factory).UnitsPerEm = new LengthValue( 200, LengthValue.LengthUnit.None);
                    return null;
                case "300":
                    GetOrCreate( store, name, factory).UnitsPerEm = new LengthValue( 300, LengthValue.LengthUnit.None);
                    return null;
                case "400":
                    GetOrCreate( store, name, factory).UnitsPerEm = new LengthValue( 400, LengthValue.LengthUnit.None);
                    return null;
                case "500":
                    GetOrCreate( store, name, factory).UnitsPerEm = new LengthValue( 500, LengthValue.LengthUnit.None);
                    return null;
                case "600":
                    GetOrCreate( store, name, factory).UnitsPerEm = new LengthValue( 600, LengthValue.LengthUnit.None);
                    return null;
                case "700":
                    GetOrCreate( store, name, factory).UnitsPerEm = new LengthValue( 700, LengthValue.LengthUnit.None);
                    return null;
                case "800":
                    GetOrCreate( store, name, factory).UnitsPerEm = new LengthValue( 800, LengthValue.LengthUnit.None);
                    return null;
                case "900":
                    GetOrCreate( store, name, factory).UnitsPerEm = new LengthValue( 900, LengthValue.LengthUnit.None);
                    return null;
                case "bold":
                    GetOrCreate( store, name, factory).UnitsPerEm = new XmlEnum( 31);
                    return null;
                case "bolder":
                    GetOrCreate( store, name, factory).UnitsPerEm = new XmlEnum( 32);
                    return null;
                case "lighter":
                    GetOrCreate( store, name, factory).UnitsPerEm = new XmlEnum( 33);
                    return null;
                case "normal":
                    GetOrCreate( store, name, factory).UnitsPerEm = new XmlEnum( 16);
                    return null;
                default:
                    factory.OnWarning( ErrorFactory.Create( element, name, factory.LineInfo), "Unknown value : " + value);
                    return null;
            }
        }
        /// <summary>
        /// When the element has no FontAttribute marker (ParseFont writes it), the match is looked
        /// up in the parent's font entry. When the marker is present, the lookup uses the area tree
        /// builder's default. The result is null when there is no marker and the parent is not an
        /// ITextUnit, or when there is a marker and the set has no factory.
        /// </summary>
        public Dalronia.Drawing.Fonts.FontMatchEntry ResolveDefault( Dalronia.Xml.FO.Formatting.Elements.FoElement element)
        {
            Dalronia.Unicode.ITextUnit container = element.Parent as Dalronia.Unicode.ITextUnit;
            if( element.Attributes == null || element.Attributes[ PropertyIds.FontAttribute] == null)
            {
                if( container != null)
                    return ((container as Dalronia.Xml.FO.Formatting.Elements.FoElement).Font as Dalronia.Drawing.Fonts.FontMatchEntry)[ this];
            }
            else if( factory != null)
                return factory.AreaTreeBuilder.Default[ this];
            return null;
        }
        /// <summary>
        /// Maps the five generic family keywords to codes 1–5 and wraps any other name as an
        /// ElementTree.String. The comparison is exact and case-sensitive, so "Serif" is treated as
        /// a family name, not the generic one. The ref argument is only read.
        /// </summary>
        public static IAttributeValue ParseFamilyName( ref string value)
        {
            if( value == "serif")
                return new XmlEnum( 1);
            else if( value == "sans-serif")
                return new XmlEnum( 2);
            else if( value == "monospace")
                return new XmlEnum( 5);
            else if( value == "cursive")
                return new XmlEnum( 3);
            else if( value == "fantasy")
                return new XmlEnum( 4);
            else
                return new Dalronia.Xml.ElementTree.String( value);
        }
        /// <summary>
        /// Splits the list with ValueResolver.ReadQuotedToken. Each token read becomes one family
        /// entry, in order. When no token is read, the character at index is skipped so the scan
        /// moves on. The whole list is stored as one CompositeExpression, which the Families getter
        /// later walks.
        /// </summary>
        public static IAttributeValue ParseFamily( AttributeName name, IXmlElement element, Dalronia.Xml.ElementTree.Factory factory, AttributeStore store, string value)
        {
            if( value == "inherit")
            {
                GetOrCreate( store, name, factory).Family = Values.Inherit;
                return null;
            }
            int index = 0;
            ArrayList names = new ArrayList();
            while( index < value.Length)
            {
                string word = ValueResolver.ReadQuotedToken( ref value, ref index);
                if( word != null)
                    names.Add( ParseFamilyName( ref word));
                else
                    index++;
            }
            // When no token was read, nothing is stored and a warning is raised.
            if( names.Count > 0)
                GetOrCreate( store, name, factory).Family = new CompositeExpression( names.ToArray( typeof( IAttributeValue)) as IAttributeValue[]);
            else
                factory.OnWarning( ErrorFactory.Create( element, name, factory.LineInfo), "Unknown value : " + value);
            return null;
        }
        private static bool ParseSystemFont( FontAttributeSet font, ref string value)
        {
            return false;
        }
        /// <summary>
        /// Parses the font shorthand in one left-to-right pass. First come optional style, variant
        /// and weight words or a unitless weight, then the size, then an optional slash and line
        /// height, and the rest is the family list. Parts are gathered in a fresh set and merged
        /// into the store only at the end, so the store ends up holding exactly the parts read
        /// here.
        /// </summary>
        public static IAttributeValue ParseFont( AttributeName name, IXmlElement element, Dalronia.Xml.ElementTree.Factory factory, AttributeStore store, string value)
        {
            int position,start;
            IAttributeValue token;
            ImageMarker marker;
            string word;
            IAttributeValue next;
            LengthRangeAttribute2 range;
            Dalronia.Xml.ElementTree.Name keyword;
            LengthRangeAttribute2 normalRange;

            // Line height gets defaults first, so even a shorthand with no slash part leaves every
            // line-height component filled; the defaults never overwrite existing components, but
            // a line height after the slash does.
            LengthRangeAttribute2 lineHeight = LengthRangeAttribute2.GetOrCreate( store, PropertyIds.LineHeightAttribute);
            if( lineHeight.Maximum == null)
                lineHeight.Maximum = new XmlEnum( 1);
            if( lineHeight.Optimum == null)
                lineHeight.Optimum = new XmlEnum( 1);
            if( lineHeight.Minimum == null)
                lineHeight.Minimum = new XmlEnum( 1);
            if( lineHeight.Conditionality == null)
                lineHeight.Conditionality = new XmlEnum( 2);
            if( lineHeight.Precedence == null)
                lineHeight.Precedence = new XmlEnum( 3);

            FontAttributeSet font = new FontAttributeSet( (object)factory as FoFactory);
            if( !ParseSystemFont( font, ref value))
            {
                // "inherit" returns after the line-height defaults are written, but before the
                // font set, its size adjust and the FontAttribute marker are stored.
                if( value == "inherit")
                    return null;
                position=0;
                start=0;
                // Before the size is found, each named token is tried as style, then variant, then
                // weight, each only while that part is still unset, so "normal" fills the first
                // unset one. In "normal bold 12pt serif", normal sets Style to 16, bold matches no
                // variant word and sets weight 31, a length such as 12pt becomes Size, and serif
                // is left for the family list.
                while( position<value.Length)
                {
                    start = position;
                    token = ValueResolver.Read(ref value, ref position, factory.Resolver, factory.NameTable);
                    if( token!= null)
                    {
                        if( font.Size == null)
                        {
                            marker = (object)token as ImageMarker;
                            if( marker != null)
                            {
                                word = marker.ToString();
                                if (font.Style == null )
                                {
                                    switch( word)
                                    {
                                        case "normal":
                                            font.Style = new XmlEnum(16);
                                            continue;
                                        case "italic":
                                            font.Style = new XmlEnum(27);
                                            continue;
                                        case "oblique":
                                            font.Style = new XmlEnum(28);
                                            continue;
                                        case "backslant":
                                            font.Style = new XmlEnum(29);
                                            continue;
                                    }
                                }
                                if (font.Variant == null)
                                {
                                    switch( word)
                                    {
                                        case "small-caps":
                                            font.Variant = new XmlEnum(30);
                                            continue;
                                        case "normal":
                                            font.Variant = new XmlEnum(16);
                                            continue;
                                    }
                                }
                                if (font.UnitsPerEm == null)
                                {
                                    switch( word)
                                    {
                                        case "bold":
                                            font.UnitsPerEm = new XmlEnum(31);
                                            continue;
                                        case "normal":
                                            font.UnitsPerEm = new XmlEnum(16);
                                            continue;
                                        case "lighter":
                                            font.UnitsPerEm = new XmlEnum(33);
                                            continue;
                                        case "bolder":
                                            // 0x20 is 32, BolderWeight, the same code ParseWeight
                                            // stores for "bolder".
                                            font.UnitsPerEm = new XmlEnum(0x20);
                                            continue;
                                    }
                                }
                                // A word that matches none of these ends the prefix. Rewinding to
                                // start lets the family list read it, as with Arial in "italic
                                // Arial".
                                position = start;
                                break;
                            }
                            // Any token that is neither named nor a length or function call ends
                            // the scan, with position left after that token.
                            if( !(token is LengthValue) && !(token is FunctionCall))
                                break;
                            // A unitless number such as 700 is taken as the weight. A second one,
                            // when the weight is already set, is rewound and ends the scan.
                            if( token is LengthValue && ((LengthValue)(object)token).Unit == LengthValue.LengthUnit.None)
                            {
                                if( font.UnitsPerEm == null)
                                    font.UnitsPerEm = token;
                                else
                                {
                                    position = start;
                                    break;
                                }
                                continue;
                            }
                            // Anything else reaching here, a length with a unit or a function
                            // call, is the size. Whitespace is skipped so that "12pt / 1.2" still
                            // finds the slash.
                            font.Size = token;
                            for( ; position < value.Length && char.IsWhiteSpace( value[position]); position++);
                            if( position >= value.Length || value[position]!='/')
                                break;
                            position++;
                            start = position;
                            // If the token after the slash is neither a length, a function call
                            // nor "normal", or nothing is read, position goes back to just after
                            // the slash and the rest is read as families.
                            if( (next = ValueResolver.Read( ref value, ref position, factory.Resolver, factory.NameTable)) != null)
                            {
                                if( next is LengthValue || next is FunctionCall)
                                {
                                    // One line-height value fills maximum, optimum and minimum,
                                    // replacing the defaults stored above, as the shorthand's
                                    // other parts replace what was set before it.
                                    range = LengthRangeAttribute2.GetOrCreate( store, PropertyIds.LineHeightAttribute);
                                    range.Maximum = next;
                                    range.Optimum = next;
                                    range.Minimum = next;
                                    if( range.Conditionality == null)
                                        range.Conditionality = new XmlEnum( 2);
                                    if( range.Precedence == null)
                                        range.Precedence = new XmlEnum( 3);
                                    break;
                                }
                                keyword = next as Dalronia.Xml.ElementTree.Name;
                                // "normal" only fills parts that are still unset, using the same
                                // defaults written at the start.
                                if( keyword != null && keyword.ToString() == "normal")
                                {
                                    normalRange = LengthRangeAttribute2.GetOrCreate( store, PropertyIds.LineHeightAttribute);
                                    if( normalRange.Maximum == null)
                                        normalRange.Maximum = new XmlEnum( 1);
                                    if( normalRange.Optimum == null)
                                        normalRange.Optimum = new XmlEnum( 1);
                                    if( normalRange.Minimum == null)
                                        normalRange.Minimum = new XmlEnum( 1);
                                    if( normalRange.Conditionality == null)
                                        normalRange.Conditionality = new XmlEnum( 2);
                                    if( normalRange.Precedence == null)
                                        normalRange.Precedence = new XmlEnum( 3);
                                    break;
                                }
                                position = start;
                                break;
                            }
                            position = start;
                            break;
                        }
                    }
                    // A separator such as a comma yields no token and is not consumed, so the
                    // family list is read from there.
                    else if( position == start)
                        break;
                }
                // The rest of the value, from wherever the scan stopped, is split into families
                // the same way ParseFamily does it. If no family is read, the Family slot stays
                // null.
                ArrayList families = new ArrayList();
                while( position < value.Length)
                {
                    word = ValueResolver.ReadQuotedToken( ref value, ref position);
                    if( word != null)
                        families.Add( ParseFamilyName( ref word));
                    else
                        position++;
                }
                if( families.Count > 0)
                    font.Family = new CompositeExpression( (IAttributeValue[]) families.ToArray( typeof( IAttributeValue)));
            }
            // Every shorthand other than inherit sets size adjust to 0x23, NoneValue (35).
            font.SizeAdjust = new XmlEnum(0x23);
            FontAttributeSet existing = (object)store[ name] as FontAttributeSet;
            // This marker makes ResolveDefault start from the area tree builder's default instead
            // of the parent's font.
            store[ PropertyIds.FontAttribute] = new XmlEnum( 1);
            // A set already stored under this name is updated in place rather than replaced, so
            // the object in the store stays the same. Every slot is copied, including nulls for
            // parts the shorthand left out.
            if( existing == null)
                store[ name] = font;
            else
            {
                for( position=0;position < existing.slots.Length; position++)
                    existing.slots[position] = font.slots[position];
            }
            return null;
        }

        /// <summary>
        /// Copies the object and its slots array. The part values themselves are shared with the
        /// original, because Array.Clone is shallow.
        /// </summary>
        public AttributeStore Clone()
        {
            FontAttributeSet t = this.MemberwiseClone() as FontAttributeSet;
            if( slots!=null)
                t.slots = slots.Clone() as IAttributeValue[];
            return t;
        }
        System.Collections.IList Dalronia.Drawing.Fonts.IFontQuery.Entries{ get{ return null;}}
        /// <summary>
        /// Turns the stretch slot into a percentage. Codes 19–26 map to 50–200 percent, with normal
        /// (16) at 100, and wider and narrower come back as -1 and -2. Any other value is read as a
        /// length against a base of 1 and scaled by 100, so a number of 0.8 gives 80. An unset
        /// stretch counts as 100.
        /// </summary>
        float Dalronia.Drawing.Fonts.IFontQuery.Size2
        {
            get
            { 
                if( Size2!=null)
                {
                    switch( Size2.Type)
                    {
                        case 0x13:
                            return 50;
                        case 0x14:
                            return 62.5f;
                        case 0x15:
                            return 75;
                        case 0x16:
                            return 87.5f;
                        case 0x10:
                            return 100;
                        case 0x17:
                            return 112.5f;
                        case 0x18:
                            return 125;
                        case 0x19:
                            return 150;
                        case 0x1a:
                            return 200;
                        case 0x11:
                            return -1;
                        case 0x12:
                            return -2;
                        default:
                            return (float)(100.0f * Size2.ToLength( factory.Resolver, 1.0f).ToNumber( null));
                    }
                }
                return 100;
            }
        }
        /// <summary>
        /// Builds FontFamily entries in list order. Codes 1–5 become the generic families; any
        /// other item is cast to the string attribute type and its Value is used as the name. The
        /// result is null when Family is not a CompositeExpression, for example when it is unset.
        /// </summary>
        Dalronia.Drawing.Fonts.FontFamily[] Dalronia.Drawing.Fonts.IFontQuery.Families
        {
            get
            {
                CompositeExpression family = Family as CompositeExpression;
                Dalronia.Drawing.Fonts.FontFamily[] result = null;
                if( family != null)
                {
                    result = new Dalronia.Drawing.Fonts.FontFamily[ family.Items.Length];
                    for( var k=0; k<family.Items.Length;k++)
                    {
                        switch( family.Items[ k].Type)
                        {
                            case 1:
                                result[ k] = Dalronia.Drawing.Fonts.FontFamily.Serif2;
                                break;
                            case 2:
                                result[ k] = Dalronia.Drawing.Fonts.FontFamily.SansSerif;
                                break;
                            case 3:
                                result[ k] = Dalronia.Drawing.Fonts.FontFamily.Cursive2;
                                break;
                            case 4:
                                result[ k] = Dalronia.Drawing.Fonts.FontFamily.Fantasy2;
                                break;
                            case 5:
                                result[ k] = Dalronia.Drawing.Fonts.FontFamily.Monospace2;
                                break;
                            default:
                                result[ k] = new Dalronia.Drawing.Fonts.FontFamily(((FoTextAttribute)(object)family.Items[ k]).Value);
                                break;
                        }
                    }
                }
                return result;
            }
        }
        bool Dalronia.Drawing.Fonts.IFontQuery.IsEmbeddable{ get{ return Size2==null;}}
        /// <summary>
        /// Turns the weight slot into a number: lighter (0x21) gives 100, bolder (0x20) 900, normal
        /// (0x10) 400 and bold (0x1f) 700. Any other value is read as a number, and one in 100–900
        /// is returned truncated, so 650.7 gives 650. Outside that range or NaN, the result is 400,
        /// as it is for an unset weight.
        /// </summary>
        ushort Dalronia.Drawing.Fonts.IFontQuery.UnitsPerEm
        {
            get
            {
                IAttributeValue weight = UnitsPerEm;
                if( weight != null)
                {
                    switch( weight.Type)
                    {
                        case 0x21:
                            return 100;
                        case 0x20:
                            return 900;
                        case 0x10:
                            return 400;
                        case 0x1f:
                            return 700;
                        default:
                            double number = weight.ToLength( null, double.NaN).ToNumber( null);
                            if( 100 <= number && 900 >= number)
                                return (ushort)number;
                            return 400;
                    }
                }
                return 400;
            }
        }
        bool Dalronia.Drawing.Fonts.IFontQuery.IsSymbolic{ get { return Variant == null;}}
        bool Dalronia.Drawing.Fonts.IFontQuery.HasKerning{ get { return Style == null;}}
        bool Dalronia.Drawing.Fonts.IFontQuery.HasOutlines
        {
            get
            {
                if( Variant != null)
                {
                    switch( Variant.Type)
                    {
                        case 0x10:
                            return false;
                        case 0x1e:
                            return true;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Normal (0x10) maps to Normal and italic (0x1b) to Italic. An unset style, or a code with
        /// no case, is Normal.
        /// </summary>
        Dalronia.Drawing.Fonts.FontStyle Dalronia.Drawing.Fonts.IFontQuery.Style
        {
            get
            {
                if(Style!= null)
                {
                    switch( Style.Type)
                    {
                        case 0x10:
                            return Dalronia.Drawing.Fonts.FontStyle.Normal;
                        case 0x1b:
                            return Dalronia.Drawing.Fonts.FontStyle.Italic;
                        case 0x1c:
                            return Dalronia.Drawing.Fonts.FontStyle.Bold;
                        case 0x1d:
                            return Dalronia.Drawing.Fonts.FontStyle.BoldItalic;
                    }
                }
                return Dalronia.Drawing.Fonts.FontStyle.Normal;
            }
        }
        bool Dalronia.Drawing.Fonts.IFontQuery.HasBitmaps{ get { return UnitsPerEm == null;}}
        #endregion

        /// <summary>
        /// Static initializers run in textual order, so this table must stay declared above the
        /// names created from it; otherwise they would read a null table. The Ids of these names
        /// index slots.
        /// </summary>
        private static AttributeNameTable nameTable
            = new AttributeNameTable();
        public static readonly AttributeName FamilyName
            = nameTable[ "family"];
        public static readonly AttributeName SelectionStrategyName
            = nameTable[ "selection-strategy"];
        public static readonly AttributeName SizeName
            = nameTable[ "size"];
        public static readonly AttributeName StretchName
            = nameTable[ "stretch"];
        public static readonly AttributeName SizeAdjustName
            = nameTable[ "size-adjust"];
        public static readonly AttributeName StyleName
            = nameTable[ "style"];
        public static readonly AttributeName VariantName
            = nameTable[ "variant"];
        public static readonly AttributeName WeightName
            = nameTable[ "weight"];
    }
}
