/*
 * Turns attribute text into stored values: each parser matches a fixed keyword list, or falls back
 * to the shared AttributeParser, and turns each keyword into an XmlEnum holding one of the byte
 * codes its class declares. Unknown text goes to factory.OnWarning with a location built by
 * ErrorFactory.Create, and the parser returns null. The simple parsers hand their result back to
 * the caller. The border and direction parsers instead write into a compound value kept in the
 * store under name.Left, and then return null, so all parts of one compound build up a single
 * object across several calls. GetSideCode and ResolveConditionalityCode later map the stored
 * codes onto start, end, before and after, using a Dalronia.Core.Orientation.
 */
using CompositeExpression = Dalronia.Xml.CompositeExpression;
using ImageMarker = Dalronia.Xml.INamedAttribute;
using ExpressionFunction = Dalronia.Xml.AttributeFunction;
using AttributeNameTable = Dalronia.Xml.NameTable;
using ErrorFactory = Dalronia.Xml.FO.ErrorLocation;
using IResolveContext = Dalronia.Xml.IContext;
using AttributeStore = Dalronia.Xml.IAttributeCollection;
using AttributeName = Dalronia.Xml.PropertyName;
namespace Dalronia.Xml.FO.Attributes {
using System;
using System.Xml;
using System.Collections;
using Dalronia.Xml.FO.Formatting;


/// <summary>
/// Parses a two-way keyword, with an optional third "auto" keyword in ParseToggleOrAuto; the result
/// is returned, not written to the store.
/// </summary>
internal class ToggleParser {

    /// <summary>
    /// Codes stored in the XmlEnum results; they start at 1.
    /// </summary>
    public const byte TrueValue       = 1;
    public const byte FalseValue = 2;
    public const byte AutoValue   = 3;

    
    /// <summary>
    /// Returns Values.Inherit for "inherit" and an XmlEnum for "true" or "false". Matching is exact
    /// and case-sensitive, so "True" falls through to the warning and a null result; the store is
    /// not touched.
    /// </summary>
    public static IAttributeValue Parse(AttributeName name
                                               , IXmlElement                 element
                                               , Dalronia.Xml.ElementTree.Factory  factory
                                               , AttributeStore                 store
                                               , string                      value)
    {
        switch (value) {
        case "inherit":
            return Values.Inherit;
             
        case "true":
            return new XmlEnum(TrueValue);

        case "false":
            return new XmlEnum(FalseValue);
        };

        // The warning quotes the whole attribute text and is placed by ErrorFactory.Create from
        // the element, the attribute name and the factory's current line info.
        factory.OnWarning(
                   ErrorFactory.Create(element, name, factory.LineInfo)
                 , "Unknown value : " + value
            );

        return null;
    }

    /// <summary>
    /// Same as Parse, with "auto" also accepted and mapped to AutoValue (3); for example "auto"
    /// gives XmlEnum(3) and "maybe" gives a warning and null.
    /// </summary>
    public static IAttributeValue ParseToggleOrAuto(AttributeName name
                                               , IXmlElement                 element
                                               , Dalronia.Xml.ElementTree.Factory  factory
                                               , AttributeStore                 store
                                               , string                      value)
    {
        switch (value) {
        case "inherit":
            return Values.Inherit;
             
        case "true":
            return new XmlEnum(TrueValue);

        case "false":
            return new XmlEnum(FalseValue);

        case "auto":
            return new XmlEnum(AutoValue);
        };

        factory.OnWarning(
                   ErrorFactory.Create(element, name, factory.LineInfo)
                 , "Unknown value : " + value
            );

        return null;
    }
}

/// <summary>
/// Compound value for one border, with four slots (color, style, width, conditionality) held in the
/// inherited items array. Every static Parse method here writes into the instance found or created
/// in the store under name.Left and returns null.
/// </summary>
internal class BorderAttribute : Dalronia.Xml.ElementTree.CompoundAttribute {
    /// <summary>
    /// Style codes 0 to 9, width codes 10 to 12 and conditionality codes 13 to 14 never overlap, so
    /// one code is enough to tell which keyword an XmlEnum came from.
    /// </summary>
    public const byte HiddenStyle = 9;
    public const byte DottedStyle       = 5;
    public const byte DashedStyle        = 6;
    public const byte SolidStyle   = 7;
    public const byte DoubleStyle     = 8;
    public const byte GrooveStyle      = 2;
    public const byte RidgeStyle = 4;
    public const byte InsetStyle  = 1;
    public const byte OutsetStyle = 3;
    public const byte ThinWidth    = 10;
    public const byte MediumWidth    = 11;
    public const byte ThickWidth     = 12;
    public const byte RetainValue  = 13;
    public const byte DiscardValue   = 14;
    public const byte NoneStyle    = 0;


    /// <summary>
    /// Shared resolve context for width values. Its attribute table maps the width keywords to
    /// their XmlEnum codes when ParseWidth and ParseBorderShorthand call Resolve.
    /// </summary>
    static Dalronia.Xml.ElementTree.LengthContext lengthContext
                          = new Dalronia.Xml.ElementTree.LengthContext();
    

    /// <summary>
    /// Name table for the four slot names below; each name's Id is used directly as an index into
    /// items.
    /// </summary>
    internal static AttributeNameTable
                   Properties = new AttributeNameTable();
    
    public static readonly AttributeName ColorName = Properties["color"];
    public static readonly AttributeName StyleName = Properties["style"];
    public static readonly AttributeName WidthName = Properties["width"];
    public static readonly AttributeName ConditionalityName = Properties["conditionality"];


    /// <summary>
    /// Same object as Values.Inherit; slots set to it mean "inherit" rather than "unset", which is
    /// null.
    /// </summary>
    public static readonly IAttributeValue InheritedValue
                        = Values.Inherit;
    

    /// <summary>
    /// Fills lengthContext once per process before any parser runs, so a Resolve of "thin",
    /// "medium" or "thick" yields codes 10, 11 or 12.
    /// </summary>
    static BorderAttribute() 
    {
        lengthContext.Attributes = new System.Collections.Hashtable();
        
        lengthContext.Attributes["thin"]   = new XmlEnum(ThinWidth);
        lengthContext.Attributes["medium"] = new XmlEnum(MediumWidth);
        lengthContext.Attributes["thick"]  = new XmlEnum(ThickWidth);
    }

    public BorderAttribute()
    {
        // One slot per registered name, four in all, so the slot Ids must fall in 0 to 3; a null
        // slot means the part was not given.
        items = new IAttributeValue[4];
    }
   
    /// <summary>
    /// Each accessor reads or writes the slot indexed by the name's Id; the other three accessors
    /// work the same way.
    /// </summary>
    public IAttributeValue Color
    {      
        get{return items[ColorName.Id];}
        set{items[ColorName.Id] = value;}
    }
 
    public IAttributeValue Style
    {     
        get{return items[StyleName.Id];}
        set{items[StyleName.Id] = value;}
    }

    public IAttributeValue Width
    {      
        get{return items[WidthName.Id];}
        set{items[WidthName.Id] = value;}
    }

    public IAttributeValue Conditionality
    {      
        get{return items[ConditionalityName.Id];}
        set{items[ConditionalityName.Id] = value;}
    }

    /// <summary>
    /// Copies each non-null slot of other over this one, so parts set in other win and parts
    /// missing from other leave this value as it was. A null other does nothing.
    /// </summary>
    public void MergeFrom(BorderAttribute other)
    {
        if (other != null)
        {
            for (int i = 0; i < items.Length; i++)
            {
                if (other.items[i] != null)
                {
                    items[i] = other.items[i];
                }
            }
        }
    }


    /// <summary>
    /// Exposes the static table so code working through the base class can map slot names to Ids.
    /// </summary>
    public override AttributeNameTable PropertyNames {
        get {  return Properties; }
    }


    /// <summary>
    /// Returns the BorderAttribute stored under name.Left, or stores a new empty one there. Calls
    /// for different parts that share the same name.Left therefore fill in one shared object. If
    /// the store holds some other kind of value under that key, the `as` cast gives null and a new
    /// BorderAttribute replaces it.
    /// </summary>
    private static  BorderAttribute GetOrCreate(AttributeStore store
                                     , AttributeName name)
    {
        BorderAttribute result = store[name.Left] as BorderAttribute;
        
        if (result == null) 
        {
            result = new BorderAttribute();
            store[name.Left] = result;
        }
        return result;
    }


    /// <summary>
    /// Sets the Color slot for "inherit" or for any text that AttributeParser.ResolveColor accepts;
    /// otherwise warns. Returns null in every case, because the result lives in the store.
    /// </summary>
    public static IAttributeValue ParseColor
                   (AttributeName name
                    , IXmlElement               element
                    , Dalronia.Xml.ElementTree.Factory factory
                    , AttributeStore         store
                    , string              value)
    {
        // Marks the store as having borders before the value is checked, so even a rejected value
        // leaves this flag set.
        store[XslFoSchema.HasBordersAttribute] = Values.Inherit;
        
        if (value == "inherit") 
        {
            GetOrCreate(store, name).Color = InheritedValue;
        }
        else
        {
            // ResolveColor receives the same name, element, factory and store, and a null result
            // means the text is not a color.
            IAttributeValue a = 
                AttributeParser.ResolveColor(
                        name
                      , element
                      , factory
                      , store
                      , value
                 );

            if (a != null)
            {
                GetOrCreate(store, name).Color = a;
            }
            else
            {
                factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo),
                      "Unknown value : " + value);
            }
        }
        return null;
    }


    /// <summary>
    /// Maps one style keyword to its code, for example "ridge" to 4 and "none" to 0. It returns
    /// null for anything else and reports no warning, so callers decide whether to warn.
    /// </summary>
    private static XmlEnum ParseStyleKeyword(string value)
    {
        switch (value) {
        case "none":
            return new XmlEnum(NoneStyle);
        case "dotted":
            return new XmlEnum(DottedStyle);
        case "dashed":
            return new XmlEnum(DashedStyle);
        case "solid":
            return new XmlEnum(SolidStyle);
        case "double":
            return new XmlEnum(DoubleStyle);
        case "groove":
            return new XmlEnum(GrooveStyle);
        case "ridge":
            return new XmlEnum(RidgeStyle);
        case "inset":
            return new XmlEnum(InsetStyle);
        case "outset":
            return new XmlEnum(OutsetStyle);
        case "hidden":
            return new  XmlEnum(HiddenStyle);
        default:
            return null;
        }
    }

 
    /// <summary>
    /// Sets the Style slot from "inherit" or a single style keyword; an unknown keyword warns and
    /// leaves the slot as it was.
    /// </summary>
    public static IAttributeValue ParseStyle
                   (AttributeName name
                    , IXmlElement               element
                    , Dalronia.Xml.ElementTree.Factory factory
                    , AttributeStore         store
                    , string                      value)
    {
        store[XslFoSchema.HasBordersAttribute] = Values.Inherit;
        
        switch (value) {
        case "inherit":           
            GetOrCreate(store, name).Style = InheritedValue;
            break;
            
        default: {
            // Lookup is case-sensitive, so "Solid" is rejected.
            XmlEnum style = ParseStyleKeyword(value);
                if (style == null) {
                    factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo),
                          "Unknown value : " + value);
                } else {
                    GetOrCreate(store, name).Style = style;
                }
        }
        break;
        };
        return null;
    }
    
 
    /// <summary>
    /// Parses the text as a general value and then resolves it against lengthContext, so "thin"
    /// becomes code 10 and a length is kept in whatever form Resolve gives back.
    /// </summary>
    public static IAttributeValue ParseWidth
                   (AttributeName name
                    , IXmlElement               element
                    , Dalronia.Xml.ElementTree.Factory factory
                    , AttributeStore         store
                    , string                      value)
    {
        store[XslFoSchema.HasBordersAttribute] = Values.Inherit;
        
        switch (value) {
        case "inherit":           
            GetOrCreate(store, name).Width = InheritedValue;
            break;
            
        default: {
            IAttributeValue a = 
                    AttributeParser.ParseValue(factory, value);

                // The null check keeps Resolve from being called on a failed parse; a null from
                // either step ends in the warning below.
                if (a != null) {
                    a = a.Resolve(lengthContext);
                }

                if (a != null) {
                    GetOrCreate(store, name).Width = a;
                } else {
                    factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo),
                          "Unknown value : " + value);
                }
        }
        break;
        };
        return null;
    }
    


    /// <summary>
    /// Accepts only "inherit", "discard" (code 14) and "retain" (code 13) for the Conditionality
    /// slot; anything else warns and changes nothing.
    /// </summary>
    public static IAttributeValue ParseConditionality
                   (AttributeName name
                    , IXmlElement               element
                    , Dalronia.Xml.ElementTree.Factory factory
                    , AttributeStore         store
                    , string                      value)
    {
        store[XslFoSchema.HasBordersAttribute] = Values.Inherit;

        switch (value) {

        case "inherit":
            GetOrCreate(store, name).Conditionality = InheritedValue;
            break;
            
        case "discard":
            GetOrCreate(store, name).Conditionality
                = new XmlEnum(DiscardValue);
            break;
            
        case "retain":
            GetOrCreate(store, name).Conditionality
                = new XmlEnum(RetainValue);
            break;
            
        default:
            factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo),
                  "Unknown value : " + value);
            break;
        };
        return null;
    }   

    /// <summary>
    /// Parses a list of up to four colors and stores them as one CompositeExpression in the Color
    /// slot. Name tokens are run through ResolveColor; tokens of other kinds are kept as parsed.
    /// </summary>
    public static IAttributeValue ParseColorList
                   (AttributeName name
                    , IXmlElement               element
                    , Dalronia.Xml.ElementTree.Factory factory
                    , AttributeStore         store
                    , string                      value)
    {
        store[XslFoSchema.HasBordersAttribute] = Values.Inherit;
        
        // "inherit" sets the slot directly and skips list parsing.
        if (value == "inherit") {
            GetOrCreate(store, name).Color = InheritedValue;
            return null;
        }
        
        IAttributeValue[] values 
            = AttributeParser.ParseList(factory, value);
        
        // Only tokens whose Type is ValueKind.Name are replaced in place, so a token already
        // parsed as a color value keeps its object.
        for (int i = 0; i < values.Length; ++i) {
            if (values[i].Type == Dalronia.Xml.ElementTree.ValueKind.Name) {
                values[i] = AttributeParser.ResolveColor(name
                                      , element
                                      , factory
                                      , store
                                      , values[i].ToString());
            }
        }

        if (values.Length == 1) {
            GetOrCreate(store, name).Color = values[0];
        }
            
        // One to four tokens are accepted, while five or more warn and leave the slot unchanged;
        // for example "red blue" stores a two-element composite.
        if (values.Length <= 4) {
            GetOrCreate(store, name).Color = new CompositeExpression(values);
        }
        else {
            factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo),
                  "Unknown value : " + value);
        }
        return null;
    }
    
    /// <summary>
    /// Parses up to four style keywords into one CompositeExpression in the Style slot, replacing
    /// each ImageMarker token with the result of ParseStyleKeyword.
    /// </summary>
    public static IAttributeValue ParseStyleList
                   (AttributeName name
                    , IXmlElement               element
                    , Dalronia.Xml.ElementTree.Factory factory
                    , AttributeStore         store
                    , string                      value)
    {
        store[XslFoSchema.HasBordersAttribute] = Values.Inherit;
        
        if (value == "inherit") {
            GetOrCreate(store, name).Style = InheritedValue;
            return null;
        }
        
        IAttributeValue[] values 
            = AttributeParser.ParseList(factory, value);
        
        for (int i = 0; i < values.Length; ++i) {
            // Tokens that are not ImageMarker instances stay in the list unchanged.
            ImageMarker cs 
                = values[i] as ImageMarker;
                
            if (cs != null) {
                values[i] = ParseStyleKeyword(cs.ToString());
            }
        }
        
        // Five or more tokens warn and leave the slot unchanged.
        if (values.Length <= 4) {
            GetOrCreate(store, name).Style = new CompositeExpression(values);
        }
        else {
            factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo),
                  "Unknown value : " + value);
        }
        return null;
    }


    /// <summary>
    /// Parses up to four widths. Keyword tokens become width codes, and any other token is kept as
    /// parsed; no Resolve against lengthContext is done here.
    /// </summary>
    public static IAttributeValue ParseWidthList
                   (AttributeName name
                    , IXmlElement               element
                    , Dalronia.Xml.ElementTree.Factory factory
                    , AttributeStore         store
                    , string                      value)
    {
        store[XslFoSchema.HasBordersAttribute] = Values.Inherit;
        
        if (value == "inherit") {
            GetOrCreate(store, name).Width = InheritedValue;
            return null;
        }
        
        IAttributeValue[] values 
            = AttributeParser.ParseList(factory, value);

        for(int i = 0; i < values.Length; ++i) {
            ImageMarker cs
                = values[i] as ImageMarker;
                
            if (cs != null) {
                switch (cs.ToString()) {
                case "thick":
                    values[i] = new XmlEnum(ThickWidth);
                    break;
                case "medium":
                    values[i] = new XmlEnum(MediumWidth);
                    break;
                case "thin":
                    values[i] = new XmlEnum(ThinWidth);
                    break;
                // Any other name aborts the whole list with one warning, so no part of the value
                // is stored; for example "thin wide" stores nothing.
                default:
                    factory.OnWarning(
                           ErrorFactory.Create(element, name, factory.LineInfo),
                           "Unknown value : " + value
                         );
                    return null;
                };
            }
        }
        // Reached only if every name token was a width keyword; five or more tokens still warn.
        if (values.Length <= 4) {
            GetOrCreate(store, name).Width= new CompositeExpression(values);
        }
        else {
            factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo),
                  "Unknown value : " + value);
        }
        return null;
    }


    /// <summary>
    /// Splits a border shorthand into tokens and fills whichever of Color, Style and Width are
    /// still null. Slots already set on this store's BorderAttribute, for example by an earlier
    /// parsed border attribute, are never overwritten. Within one value the first token of each
    /// kind wins. For example "thin solid red" sets Width to 10 and Style to 7, and Color comes
    /// from ResolveColor("red"). Then "thin thick" keeps 10 for Width and drops "thick" without a
    /// warning.
    /// </summary>
    public static IAttributeValue ParseBorderShorthand
                   (AttributeName name
                    , IXmlElement               element
                    , Dalronia.Xml.ElementTree.Factory factory
                    , AttributeStore         store
                    , string                      value)
    {
        store[XslFoSchema.HasBordersAttribute] = Values.Inherit;
        
        // Fetched before the "inherit" check so both paths work on the same stored object.
        BorderAttribute
             border = GetOrCreate(store, name);
        
        // "inherit" fills only the empty slots, Conditionality included, so parts given separately
        // keep their own values.
        if(value == "inherit") {
            if (border.Color == null) 
            {   
                border.Color = InheritedValue;
            }
            if (border.Style == null) 
            {
                border.Style = InheritedValue;
            }
            if (border.Width == null) 
            {
                border.Width = InheritedValue;
            }
            if (border.Conditionality == null) 
            {
                border.Conditionality = InheritedValue;
            }
            return null;
        }
        
        // Conditionality is never set from tokens; only "inherit" above touches it.
        IAttributeValue[] values 
            = AttributeParser.ParseList(factory, value);
        
        // Each token is routed by its Type: names are matched as keywords or colors, color values
        // go to Color, and everything else is treated as a width.
        foreach(IAttributeValue pn in values) {
            switch(pn.Type) {
            case Dalronia.Xml.ElementTree.ValueKind.Name:
                    string s = pn.ToString();
                    switch (s) 
                    {
                        case "thin":
                            if (border.Width == null) 
                            {
                                border.Width = new XmlEnum(ThinWidth);
                            }
                            // `continue` moves on to the next token, so a known keyword never
                            // reaches the warning below, whether or not its slot was already set.
                            continue;
                        case "medium":
                            if (border.Width == null) 
                            {
                                border.Width = new XmlEnum(MediumWidth);
                            }
                            continue;
                        case "thick":
                            if (border.Width == null) 
                            {
                                border.Width = new XmlEnum(ThickWidth);
                            }
                            continue;
                        case "none":
                            if (border.Style == null) 
                            {
                                border.Style = new XmlEnum(NoneStyle);
                            }
                            continue;
                        case "dotted":
                            if (border.Style == null) 
                            {
                                border.Style = new XmlEnum(DottedStyle);
                            }
                            continue;
                        case "dashed":
                            if (border.Style == null) 
                            {
                                border.Style = new XmlEnum(DashedStyle);
                            }
                            continue;
                        case "solid":
                            if (border.Style == null) 
                            {
                                border.Style = new XmlEnum(SolidStyle);
                            }
                            continue;
                        case "double":
                            if (border.Style == null) 
                            {
                                border.Style = new XmlEnum(DoubleStyle);
                            }
                            continue;
                        case "groove":
                            if (border.Style == null) 
                            {
                                border.Style = new XmlEnum(GrooveStyle);
                            }
                            continue;
                        case "ridge":
                            if (border.Style == null) 
                            {
                                border.Style = new XmlEnum(RidgeStyle);
                            }
                            continue;
                        case "inset":
                            if (border.Style == null) 
                            {
                                border.Style = new XmlEnum(InsetStyle);
                            }
                            continue;
                        case "outset":
                            if (border.Style == null) 
                            {
                                border.Style = new XmlEnum(OutsetStyle);
                            }
                            continue;
                        case "hidden":
                            if (border.Style == null) 
                            {
                                border.Style = new XmlEnum(HiddenStyle);
                            }
                            continue;
                        // Any name that is not a width or style keyword is tried as a color. It is
                        // assigned only if it resolves and Color is still empty.
                        default:
                            IAttributeValue color 
                                = AttributeParser.ResolveColor(
                                        name
                                        , element
                                        , factory
                                        , store
                                        , s
                                     );
                            
                        if (color != null  &&  border.Color == null) 
                        {   
                            border.Color = color;
                            continue;
                        }
                        // Breaking out of the inner switch leads to the warning, which happens
                        // both for unresolvable names and for a second color name once Color is
                        // set.
                        break;
                    }
                    // The warning quotes the whole shorthand text, not the single token, and
                    // parsing goes on with the remaining tokens.
                    factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo),
                          "Unknown value : " + value);
                    continue;
                    
            // Tokens already typed as colors skip ResolveColor; a later color token is ignored
            // once Color is set.
            case Dalronia.Xml.ElementTree.ValueKind.Color:
                if (border.Color == null) 
                {
                    border.Color = pn;
                }
                continue;
                    
            // Function tokens are resolved against lengthContext and stored as the width, but only
            // while Width is still empty.
            case Dalronia.Xml.ElementTree.ValueKind.Function:
                if (border.Width != null) 
                {
                    continue;
                }
                border.Width = pn.Resolve(lengthContext);
                continue;
                    
            // Every other token kind, such as a length, becomes the width after Resolve, unless a
            // width was already taken.
            default:
                if (border.Width == null) 
                {
                    border.Width = pn.Resolve(lengthContext);
                }
                continue;
            }
        }
        return null;
    }

    
    /// <summary>
    /// Reads the element's own color attribute. It returns null when the element has no attribute
    /// collection, and otherwise whatever the collection yields for XslFoSchema.Color.
    /// </summary>
    public static IAttributeValue GetColorAttribute
        (IXmlElement element)
    {
        if (element.Attributes != null)
        {
            return element.Attributes[XslFoSchema.Color];
        }
        return null;
    }
}

/// <summary>
/// Parses the three collapse keywords into codes 1 to 3; "inherit" returns Values.Inherit and
/// anything else warns and returns null.
/// </summary>
internal class BorderCollapseParser {

    public const byte CollapseValue       = 1;
    public const byte CollapsePrecedenceValue = 2;
    public const byte SeparateValue     = 3;

    
    public static IAttributeValue Parse(AttributeName name
                                               , IXmlElement                 element
                                               , Dalronia.Xml.ElementTree.Factory  factory
                                               , AttributeStore                 store
                                               , string                      value)
    {
        switch (value) {
        case "inherit":
            return Values.Inherit;
             
        case "collapse":
            return new XmlEnum(CollapseValue);
             
        case "collapse-with-precedence":
            return new XmlEnum(CollapsePrecedenceValue);
            
        case "separate":
            return new XmlEnum(SeparateValue);
        };
        
        factory.OnWarning(
                   ErrorFactory.Create(element, name, factory.LineInfo)
                 , "Unknown value : " + value
            );
        
        return null;
    }
}

/// <summary>
/// Compound value with two slots, block and inline progression direction, stored in the store under
/// name.Left in the same way as BorderAttribute.
/// </summary>
internal class DirectionAttribute : Dalronia.Xml.ElementTree.CompoundAttribute {

    private static AttributeNameTable
                   properties = new AttributeNameTable();

    /// <summary>
    /// Their Ids index items, so the two names must take Ids 0 and 1.
    /// </summary>
    public static readonly AttributeName BlockProgressionName = properties["block-progression-direction"];
    public static readonly AttributeName InlineProgressionName = properties["inline-progression-direction"];
    
    /// <summary>
    /// Both slots start null, meaning not given.
    /// </summary>
    public DirectionAttribute() {
        items = new IAttributeValue[2];
    }
    
    public override AttributeNameTable PropertyNames {
        get {  return properties; }
    }

    public IAttributeValue BlockProgressionDirection 
    {      
        get{return items[BlockProgressionName.Id];}
        set{items[BlockProgressionName.Id] = value;}
    }
        
    public IAttributeValue InlineProgressionDirection 
    {      
        get{return items[InlineProgressionName.Id];}
        set{items[InlineProgressionName.Id] = value;}
    }

    /// <summary>
    /// Returns the DirectionAttribute under name.Left or stores a fresh one; a value of another
    /// type there is replaced.
    /// </summary>
    private static  DirectionAttribute GetOrCreate(AttributeStore store
                                     , AttributeName name)
    {
        DirectionAttribute result = store[name.Left] as DirectionAttribute;
        
        if (result == null) 
        {
            result = new DirectionAttribute();
            store[name.Left] = result;
        }
        return result;
    }
    
    /// <summary>
    /// Sets both direction slots from one value. "inherit" overwrites both, while a parsed value
    /// fills only the slots that are still null, so a slot set earlier through
    /// ParseDirectionProperty is kept.
    /// </summary>
    public static IAttributeValue Parse(
            AttributeName name
          , IXmlElement               element
          , Dalronia.Xml.ElementTree.Factory factory
          , AttributeStore         store
          , string                      value)
    {      
        switch (value)
        {
            case "inherit":
                // The two calls return the same stored object; the second lookup finds what the
                // first created.
                GetOrCreate(store, name).InlineProgressionDirection = Values.Inherit;                
                GetOrCreate(store, name).BlockProgressionDirection = Values.Inherit;                
                return null;                
        }
       
        IAttributeValue a = 
                AttributeParser.ParseValue(factory, value);
        
        // A single parsed value object is shared by both slots, not copied.
        if (a != null) {
            DirectionAttribute direction = GetOrCreate(store, name);
           
            if (direction.BlockProgressionDirection == null)
            {
                direction.BlockProgressionDirection = a;
            }
            if (direction.InlineProgressionDirection == null)
            {
                direction.InlineProgressionDirection = a;
            }            
        } else {
            factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo),
                  "Unknown value : " + value);
        }
        
        return null;
    }

    /// <summary>
    /// Sets just the slot chosen by name.Right through the compound's indexer, from "inherit" or
    /// any value AttributeParser.ParseValue accepts; a failed parse warns and stores nothing.
    /// </summary>
    public static IAttributeValue ParseDirectionProperty
                   (AttributeName name
                    , IXmlElement               element
                    , Dalronia.Xml.ElementTree.Factory factory
                    , AttributeStore         store
                    , string                      value)
    {
        switch (value)
        {
            case "inherit":
                GetOrCreate(store, name)[name.Right] = Values.Inherit;                
                return null;
        }
       
        IAttributeValue a = 
                AttributeParser.ParseValue(factory, value);
        
        if (a == null) {
            factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo),
                  "Unknown value : " + value);
        } else {
            GetOrCreate(store, name)[name.Right] = a;
        }
        return null;
    }
}

/// <summary>
/// Parses the five break keywords into codes 1 to 5, with "inherit" passed through and anything
/// else warned about and returned as null.
/// </summary>
internal class PageBreakParser {
    public const byte AutoValue  = 1;
    public const byte ColumnValue = 2;
    public const byte PageValue         = 3;
    public const byte EvenPageValue        = 4;
    public const byte OddPageValue    = 5;


    public static IAttributeValue Parse(AttributeName name
                                               , IXmlElement               element
                                               , Dalronia.Xml.ElementTree.Factory factory
                                               , AttributeStore         store
                                               , string                      value)
    {
        switch (value) {
        case "inherit":
            return Values.Inherit;
             
        case "auto":
            return new XmlEnum(AutoValue);
             
        case "column":
            return new XmlEnum(ColumnValue);
             
        case "page":
            return new XmlEnum(PageValue);
             
        case "even-page":
            return new XmlEnum(EvenPageValue);
             
        case "odd-page":
            return new XmlEnum(OddPageValue);
        }
        
        factory.OnWarning(
                   ErrorFactory.Create(element, name, factory.LineInfo)
                 , "Unknown value : " + value
            );

        return null;
   }
}

/// <summary>
/// Parses side keywords into codes 1 to 8, where 1 to 4 are writing-mode-relative and 5 to 8 are
/// absolute, and maps absolute sides onto relative ones through GetSideCode.
/// </summary>
internal class DirectionalSideParser {

    public const byte BeforeValue      = 1;
    public const byte AfterValue         = 2;
    public const byte StartValue   = 3;
    public const byte EndValue      = 4;
    public const byte TopValue  = 5;
    public const byte BottomValue   = 6;
    public const byte LeftValue   = 7;
    

    public const byte RightValue  = 8;

    
    /// <summary>
    /// Exact, case-sensitive match; unknown text warns and yields null, and the store is not used.
    /// </summary>
    public static IAttributeValue Parse(AttributeName name
                                               , IXmlElement                 element
                                               , Dalronia.Xml.ElementTree.Factory  factory
                                               , AttributeStore                 store
                                               , string                      value)
    {
        switch (value) {
        case "inherit":
            return Values.Inherit;
             
        case "before":
            return new XmlEnum(BeforeValue);
             
        case "after":
            return new XmlEnum(AfterValue);
             
        case "start":
            return new XmlEnum(StartValue);
             
        case "end":
            return new XmlEnum(EndValue);
        
        case "top":
            return new XmlEnum(TopValue);
             
        case "bottom":
            return new XmlEnum(BottomValue);         
        
        case "left":
            return new XmlEnum(LeftValue);
             
        case "right":
            return new XmlEnum(RightValue);
        }
        
        factory.OnWarning (
                   ErrorFactory.Create(element, name, factory.LineInfo)
                 , "Unknown value : " + value
            );
        
        return null;
    }

    /// <summary>
    /// Returns a relative side code (1 to 4) for a stored side value. It reads side.Type as one of
    /// the codes above, so side must be non-null.
    /// </summary>
    public static int GetSideCode(IAttributeValue side
                            , Dalronia.Core.Orientation orientation)
    {
        // Relative codes come back unchanged; absolute codes are looked up through the
        // orientation's EndDirection first and then its StartDirection.
        switch (side.Type) {
        case BeforeValue:
        case AfterValue:
        case StartValue:
        case EndValue:
            
            return side.Type;
        
        // For "top": an EndDirection of Up gives before and Down gives after; failing that, a
        // StartDirection of Up gives start and Down gives end.
        case TopValue:
            switch (orientation.EndDirection) {
            case Dalronia.Core.FlowDirection.Up:
                return BeforeValue;
            case Dalronia.Core.FlowDirection.Down:
                return AfterValue;
            }
            switch (orientation.StartDirection) 
            {
            case Dalronia.Core.FlowDirection.Up:
                return StartValue;  
               
            case Dalronia.Core.FlowDirection.Down:
                return EndValue;
            }
            break;
        
        
        // Mirror of top: EndDirection Up gives after and Down gives before; failing that,
        // StartDirection Up gives end and Down gives start.
        case BottomValue:
            switch (orientation.EndDirection) {
                
            case Dalronia.Core.FlowDirection.Up:           
                return AfterValue;               
            
            case Dalronia.Core.FlowDirection.Down:           
                return BeforeValue;              
            }
            
            switch (orientation.StartDirection) {
                
            case Dalronia.Core.FlowDirection.Up:           
                return EndValue;
            
            case Dalronia.Core.FlowDirection.Down:           
                return StartValue;
            }
            break;

        // For "left" the StartDirection is checked first, with Right2 giving start and Left2
        // giving end; failing that, EndDirection Left2 gives before and Right2 gives after.
        case LeftValue:
            switch (orientation.StartDirection) {
                
            case Dalronia.Core.FlowDirection.Right2:
                return StartValue;
                
            case Dalronia.Core.FlowDirection.Left2:
                return EndValue;
            }
            switch (orientation.EndDirection) {
                
            case Dalronia.Core.FlowDirection.Left2:
                return BeforeValue;                
            
            case Dalronia.Core.FlowDirection.Right2:
                return AfterValue;
            }
            break;
        
        // Mirror of left: StartDirection Right2 gives end and Left2 gives start; failing that,
        // EndDirection Left2 gives after and Right2 gives before.
        case RightValue:
            switch (orientation.StartDirection) {
                
            case Dalronia.Core.FlowDirection.Right2:           
                return EndValue;
            
            case Dalronia.Core.FlowDirection.Left2:           
                return StartValue;
            } 
            switch (orientation.EndDirection) {
            
            case Dalronia.Core.FlowDirection.Left2:
                return AfterValue;
                
            case Dalronia.Core.FlowDirection.Right2:
                return BeforeValue;
            }
            break;
        }
        // Fallback when no direction matched, or when the Type is not one of the eight codes, such
        // as Values.Inherit.
        return BeforeValue;
    }
}

/// <summary>
/// Accepts text of exactly one character and returns it as a string value. Empty or longer text
/// warns and returns null, and a null string throws on Length.
/// </summary>
internal class SingleCharParser {

    public static IAttributeValue Parse(AttributeName name
                                               , IXmlElement                 element
                                               , Dalronia.Xml.ElementTree.Factory factory
                                               , AttributeStore                 store
                                               , string                      value)
    {
        if (value.Length == 1) {
            return new Dalronia.Xml.ElementTree.String(value);
        };
                                
        factory.OnWarning(
                   ErrorFactory.Create(element, name, factory.LineInfo)
                 , "Unknown value : " + value
            );
        
        return null;
    }
}

/// <summary>
/// Parses the conditionality keywords into codes 1 to 8 and, through ResolveConditionalityCode,
/// reduces left, right, inside and outside to start or end.
/// </summary>
internal class ConditionalityParser 
{
        
    public const byte StartValue      = 1;
    public const byte EndValue      = 2;
    public const byte LeftValue   = 3;
    public const byte RightValue   = 4;
    public const byte InsideValue  = 5;
    public const byte OutsideValue    = 6;
    public const byte BothValue      = 7;
    public const byte NoneValue     = 8;

    /// <summary>
    /// Returns start, end, both or none for a stored conditionality value. Left and right depend on
    /// the orientation's StartDirection, and inside and outside depend on insideIsStart. A null
    /// value gives none.
    /// </summary>
    public static int ResolveConditionalityCode(IAttributeValue attribute, 
                      Dalronia.Core.Orientation orientation, bool insideIsStart)
    {
        if (attribute != null) 
        {
            switch (attribute.Type) {
            // With a StartDirection of Right2, "right" is the end side; with Left2 it is the start
            // side; for any other direction the condition applies to no side.
            case RightValue:
                switch (orientation.StartDirection) 
                {
                case Dalronia.Core.FlowDirection.Right2:
                    return EndValue;
                case Dalronia.Core.FlowDirection.Left2:
                    return StartValue;
                default:
                    return NoneValue;
                }
            case LeftValue:
                switch (orientation.StartDirection) {
                case Dalronia.Core.FlowDirection.Right2:
                    return StartValue;
                    
                case Dalronia.Core.FlowDirection.Left2:
                    return EndValue;

                default:
                    return NoneValue;
                }
                
            // For example, when insideIsStart is true "inside" becomes start (1) and "outside"
            // becomes end (2), and when it is false they swap.
            case InsideValue:
                if (insideIsStart) {
                    return StartValue;
                } else {
                    return EndValue;
                }                
                
            case OutsideValue:
                if (insideIsStart) {
                    return EndValue;
                } else {
                    return StartValue;
                }                
            // Start, end, both and none are already final and pass through as their own Type; so
            // does any other Type, unchanged.
            default:
                return attribute.Type;
            }
        } else {
            return NoneValue;
        }
    }

    /// <summary>
    /// Exact keyword match into codes 1 to 8, "inherit" to Values.Inherit, and anything else warns
    /// and returns null.
    /// </summary>
    public static IAttributeValue Parse(AttributeName name
                                               , IXmlElement                 element
                                               , Dalronia.Xml.ElementTree.Factory  factory
                                               , AttributeStore                 store
                                               , string                      value)
    {
        switch (value) {
        case "inherit":
            return Values.Inherit;
             
        case "start":
            return new XmlEnum(StartValue);
             
        case "end":
            return new XmlEnum(EndValue);
             
        case "left":
            return new XmlEnum(LeftValue);
             
        case "right":
            return new XmlEnum(RightValue);

        case "inside":
            return new XmlEnum(InsideValue);
             
        case "outside":
            return new XmlEnum(OutsideValue);
            
        case "both":
            return new XmlEnum(BothValue);

        case "none":
            return new XmlEnum(NoneValue);
        };
              
        factory.OnWarning(
                   ErrorFactory.Create(element, name, factory.LineInfo)
                 , "Unknown value : " + value
            );

        return null;
    }
}
   

/// <summary>
/// Value built from a four-argument rect function. It holds the argument values and reports
/// ValueKind.Rect as its type; it has no length, so every length query gives NaN with no unit.
/// </summary>
internal class ClipRectAttribute : IAttributeValue {

    public const byte AutoValue = 1;

    /// <summary>
    /// Resolve context that knows the "rect" function through CreateRect; it is filled once in the
    /// static constructor.
    /// </summary>
    static readonly Dalronia.Xml.ElementTree.LengthContext
                                               functionContext = new Dalronia.Xml.ElementTree.LengthContext();
    

    /// <summary>
    /// The four rect arguments, in the order they were given.
    /// </summary>
    IAttributeValue[]
                    values;


    /// <summary>
    /// Delegate kept as a static field and registered under the name "rect".
    /// </summary>
    static  ExpressionFunction
                     rectFunction = CreateRect;

    static ClipRectAttribute()
    {
        functionContext.RegisterFunction(rectFunction, "rect");       
    }

    public ClipRectAttribute(IAttributeValue[] values)
    {
        this.values = values;
    }


    int IAttributeValue.Type
    {
        get { return Dalronia.Xml.ElementTree.ValueKind.Rect; }
    }

    /// <summary>
    /// Resolves each argument in place, replacing the stored array entries, and returns this same
    /// object rather than a new one.
    /// </summary>
    IAttributeValue IAttributeValue.Resolve(IResolveContext context)
    {
        for (int i = 0; i < values.Length; ++i) {
            values[i] = values[i].Resolve(context);
        };
        return this;
    }

    /// <summary>
    /// A clip rectangle is not a single length, so all three ToLength overloads return NaN with
    /// LengthUnit.None, GetAbsolute returns NaN, and HasSameUnit is false for any other value.
    /// </summary>
    LengthValue IAttributeValue.ToLength(IResolveContext context, double reference)
    {
        return new LengthValue(double.NaN, LengthValue.LengthUnit.None);
    }
    
    LengthValue IAttributeValue.ToLength(IResolveContext context, AttributeName reference)
    {
        return new LengthValue(double.NaN, LengthValue.LengthUnit.None);
    }

    LengthValue IAttributeValue.ToLength(IResolveContext context, AttributeName reference, AttributeName name)
    {
        return new LengthValue(double.NaN, LengthValue.LengthUnit.None);
    }

    double IAttributeValue.GetAbsolute(IResolveContext context, AttributeName reference)
    {
        return double.NaN;
    }

    bool IAttributeValue.HasSameUnit(IAttributeValue other)
    {
        return false;
    }
    
    /// <summary>
    /// Builds a ClipRectAttribute only for exactly four arguments; any other count returns null.
    /// The argument array is kept, not copied.
    /// </summary>
    private static IAttributeValue CreateRect(IAttributeValue[] arguments)
    {
        if (arguments.Length == 4) {
            return new ClipRectAttribute(arguments);
        };
        return null;
    }

    /// <summary>
    /// Returns Values.Inherit, an XmlEnum for "auto", or the parsed FunctionCall itself when the
    /// text is a call whose name is "rect". Other functions or other values warn and return null.
    /// </summary>
    public static IAttributeValue Parse(AttributeName name
                                               , IXmlElement                 element
                                               , Dalronia.Xml.ElementTree.Factory  factory
                                               , AttributeStore                 store
                                               , string                      value)
    {
        switch (value) {
        case "inherit":
            return Values.Inherit;
             
        case "auto":
            return new XmlEnum(AutoValue);
        };
        
        IAttributeValue result = 
            AttributeParser.ParseValue(factory, value);
            
        // The Type check runs before the cast, and the cast is still checked, because another
        // IAttributeValue could report ValueKind.Function without being a FunctionCall.
        if (result != null 
                && result.Type == Dalronia.Xml.ElementTree.ValueKind.Function) 
        {       
            FunctionCall call = result as FunctionCall;
            
            // The argument count is not checked here; the call is returned unresolved.
            if (call != null && call.Name.Name == "rect") {
                return call;
            }
        };                 
                 
        factory.OnWarning(
                   ErrorFactory.Create(element, name, factory.LineInfo)
                 , "Unknown value : " + value
            );
        
        return null;
    }
}

/// <summary>
/// Returns Values.Inherit for "inherit", and otherwise whatever AttributeParser.ResolveColor gives.
/// When that is null it warns as well and still returns null.
/// </summary>
internal class ColorParser {
    public static IAttributeValue Parse(AttributeName name
                                               , IXmlElement               element
                                               , Dalronia.Xml.ElementTree.Factory  factory
                                               , AttributeStore                 store
                                               , string                      value)
    {
        switch (value) 
        {
            case "inherit":
                return Values.Inherit;
        }

        IAttributeValue rc = AttributeParser.ResolveColor(name, element
            , factory, store, value);            
        if (rc == null) {
            factory.OnWarning(
                   ErrorFactory.Create(element, name, factory.LineInfo)
                     , "Unknown value : " + value
                );
        };
        return rc;
    }
}

/// <summary>
/// Parses the text with AttributeParser.ParseName and the factory's name table, and keeps the
/// result only if it is an ImageMarker; otherwise it warns and returns null.
/// </summary>
internal class NumberParser 
{
    public static IAttributeValue Parse(AttributeName name
                                               , IXmlElement                 element
                                               , Dalronia.Xml.ElementTree.Factory  factory
                                               , AttributeStore                 store
                                               , string                      value)
    {
        switch (value) 
        {
            case "inherit":
                return Values.Inherit;
        };

        ImageMarker rc = 
            AttributeParser.ParseName(value, null, factory.NameTable) as ImageMarker;
            
        if (rc == null) {
            factory.OnWarning(
                   ErrorFactory.Create(element, name, factory.LineInfo)
                     , "Unknown value : " + value
                );
        };
           
        return rc;
    }
}

/// <summary>
/// Accepts four scaling keywords (codes 1 to 4) and falls back to any general value
/// AttributeParser.ParseValue accepts, such as a number.
/// </summary>
internal class ScaleParser 
{ 
         
    public const byte AutoValue         = 1;
    public const byte ScaleToFitValue  = 2;
    public const byte ScaleDownToFitValue    = 3;    
    public const byte ScaleUpToFitValue = 4;
        
    public static IAttributeValue Parse(AttributeName name
                                               , IXmlElement                 element
                                               , Dalronia.Xml.ElementTree.Factory  factory
                                               , AttributeStore                 store
                                               , string                      value)
    {
        switch (value) {
        case "inherit":
            return Values.Inherit;
             
        case "auto":
            return new XmlEnum(AutoValue);
             
        case "scale-to-fit":
            return new XmlEnum(ScaleToFitValue);
             
        case "scale-down-to-fit":
            return new XmlEnum(ScaleDownToFitValue);
             
        case "scale-up-to-fit":
            return new XmlEnum(ScaleUpToFitValue);
        };

        // A failed fallback parse warns but still returns its null result.
        IAttributeValue result = 
                AttributeParser.ParseValue(factory, value);
        
        if (result == null) {
            factory.OnWarning(
                   ErrorFactory.Create(element, name, factory.LineInfo)
                 , "Unknown value : " + value
                );
        };
           
        return  result;
    }    
}
 

/// <summary>
/// Two-keyword parser with codes 1 and 2. It has no "inherit" case, so "inherit" is treated as an
/// unknown value.
/// </summary>
internal class VisibilityParser2 
{
    public const byte ShowValue      = 1;
    public const byte HideValue 
                    = 2;
                    

    public static IAttributeValue Parse(AttributeName name
                                               , IXmlElement               element
                                               , Dalronia.Xml.ElementTree.Factory factory
                                               , AttributeStore         store
                                               , string                      value)
    {
       // Exact match only; any other text, including different case, warns and returns null.
       switch (value) {
           case "show":
               return new XmlEnum(ShowValue);
               
           case "hide":
               return new XmlEnum(HideValue);
       };
       
       factory.OnWarning(
                   ErrorFactory.Create(element, name, factory.LineInfo)
                 , "Unknown value : " + value
            );
       
       return null;
    }
}
}
