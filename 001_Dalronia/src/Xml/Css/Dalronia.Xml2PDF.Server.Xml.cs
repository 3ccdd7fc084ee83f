/*
 * Declares the contracts of the parsed document model. Elements have a name, an owner document, a
 * parent, contents and an attribute collection. Attribute values resolve through a context and
 * convert to lengths. The parser context builds elements, text nodes and attributes from an
 * XmlReader, and the delegates give the factory signatures for creating attributes and elements.
 */
namespace Dalronia.Xml
{
using System.Collections;


    internal interface IXmlElement
    {
    PropertyName Name
    {
    get;
    }
    IDocumentElement Owner
    {
    get;
    }
    IXmlElement Parent
    {
    get;
    }
    IList Contents
    {
    get;
    }
    IAttributeCollection Attributes
    {
    get;
    set;
    }
    void Load(IList contents, Dalronia.Xml.ElementTree.Element element, object data, Dalronia.Xml.Parsing.IParserContext factory);
    IXmlElement CreateElement(IAttributeCollection attributes, IList contents, Dalronia.Core.ProgressTracker tracker);
    }

    namespace FO {
    internal interface IAttributeValue
    {
    /// <summary>
    /// An integer kind code; Name and String return ObjectKind.Name and ObjectKind.String, and Name
    /// compares a resolved value against ObjectKind.Length before converting it.
    /// </summary>
    int Type
    {
    get;
    }
    /// <summary>
    /// Returns the value to use in the given context. A Name looks itself up through FindAttribute,
    /// and a String returns itself.
    /// </summary>
    FO.IAttributeValue Resolve(IContext context);
    LengthValue ToLength(IContext context, double reference);
    LengthValue ToLength(IContext context, PropertyName property);
    LengthValue ToLength(IContext context, PropertyName property, PropertyName name);
    double GetAbsolute(IContext context, PropertyName property);
    bool HasSameUnit(FO.IAttributeValue other);
    }
    }

    internal interface IStringAttribute : FO.IAttributeValue
    {
    string Value
    {
    get;
    }
    }

    internal interface IContext
    {
    LengthValue Resolve(ref LengthValue value);
    FO.IAttributeValue FindAttribute(INamedAttribute name);
    AttributeFunction GetFunction(PropertyName name);
    double GetNumber(PropertyName property);
    object GetValue();
    }

    /// <summary>
    /// A function callable from attribute values: it takes argument values and returns one value.
    /// Contexts hand them out by property name through GetFunction.
    /// </summary>
    internal delegate FO.IAttributeValue AttributeFunction(FO.IAttributeValue[] arguments);

    internal interface INamedAttribute : FO.IAttributeValue
    {
    PropertyName Name
    {
    get;
    }
    }

    internal interface IAttributeCollection
    {
    void Add(PropertyName name, FO.IAttributeValue value);
    int Count
    {
    get;
    }
    void Remove(PropertyName name);
    FO.IAttributeValue this[PropertyName name]
    {
    get;
    set;
    }
    NameTable Owner
    {
    get;
    }
    IAttributeCollection Clone();
    }


    /// <summary>
    /// The document root additionally carries the parser context that built it.
    /// </summary>
    internal interface IDocumentElement : IXmlElement
    {
    Dalronia.Xml.Parsing.IParserContext Factory
    {
    get;
    }
    }


    internal interface IBooleanAttribute : FO.IAttributeValue
    {
    bool Value
    {
    get;
    }
    }
}
namespace Dalronia.Xml.ElementTree
{
using System.Xml;


    internal delegate FO.IAttributeValue AttributeFactory(PropertyName name, IXmlElement element, Factory factory, IAttributeCollection attributes, string value);



    internal delegate IXmlElement ElementFactory(PropertyName name, XmlReader reader, Factory factory, IXmlElement parent, IDocumentElement document,IXmlLineInfo lineInfo);

}
namespace Dalronia.Xml.Parsing
{
    internal interface IParserContext
    {
    IDocumentElement Parse(  Dalronia.Core.ProgressTracker tracker);

    IXmlElement ParseChildElement(IXmlElement parent, 
        object data);

    IXmlElement CreateTextNode(IXmlElement parent, 
        object data);

    FO.IAttributeValue ParseAttribute(  PropertyName name, IXmlElement element, IAttributeCollection attributes, string value);

    System.Xml.IXmlLineInfo LineInfo
    {
    get;
    }

    System.Xml.XmlReader Reader
    {
    get;
    }

    IDocumentElement CurrentRoot
    {
        get;
    }

    NameTable NameTable
    {
    get;
    }
    }

    internal delegate IXmlElement ElementBuilder(PropertyName name, IXmlElement parent, IParserContext factory, object data);
}
