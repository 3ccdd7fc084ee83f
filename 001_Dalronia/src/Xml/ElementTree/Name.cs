/*
 * Implements attribute values of the element tree and two element kinds. Name holds a PropertyName
 * and defers to the context: Resolve and the ToLength overloads look it up with FindAttribute and
 * convert only when the result is a length. String is a literal that resolves to itself and never
 * yields a length. TextElement adds a text payload to Element, and FactoryElement is a parentless
 * root that keeps its parser context.
 */
namespace Dalronia.Xml.ElementTree {
  using System;
  using Dalronia.Core;
  using ImageMarker = Dalronia.Xml.INamedAttribute;
  using NameTable = Dalronia.Xml.NameTable;
  using FoTextAttribute = Dalronia.Xml.IStringAttribute;
  using ContentNode = Dalronia.Xml.IDocumentElement;
  using IParserContext = Dalronia.Xml.Parsing.IParserContext;
  using System.Xml;

  /// <summary>
  /// Named value that is looked up through the context. Type -5 marks it as a name.
  /// </summary>
  internal class Name : ImageMarker, FO.IAttributeValue
  {
    protected readonly PropertyName name;

    public Name(PropertyName name)
    {
      this.name = name;
    }
    
    /// <summary>
    /// Turns the string into a PropertyName through the NameTable indexer; ToString later returns
    /// that PropertyName's Name.
    /// </summary>
    public Name(string name, NameTable names)
    {
      this.name = names[name];
    }

    /// <summary>
    /// Returns the same field as the explicit INamedAttribute.Name, so callers can reach it without
    /// casting to the interface.
    /// </summary>
    public PropertyName Identifier
    {
      get
      {
        return name;
      }
    }

    PropertyName INamedAttribute.Name
    {
      get
      {
        return name;
      }
    }

    int FO.IAttributeValue.Type
    {
      get
      {
        return ObjectKind.Name;
      }
    }

    FO.IAttributeValue FO.IAttributeValue.Resolve(IContext context)
    {
      // With no context the name stays unresolved.
      return context == null ? this : context.FindAttribute(this);
    }

    LengthValue FO.IAttributeValue.ToLength(IContext context, double reference)
    {
      if (context != null)
      {
        // The lookup result is used without a null check, so the context must return a value for
        // every name it is asked for.
        FO.IAttributeValue resolved = context.FindAttribute(this);

        // Only a resolved length (Type -1) is converted. Anything else, or a missing context,
        // gives NaN with no unit.
        if (resolved.Type == ObjectKind.Length)
          return resolved.ToLength(context, reference);
      }

      return new LengthValue(double.NaN, LengthValue.LengthUnit.None);
    }

    LengthValue FO.IAttributeValue.ToLength(IContext context, PropertyName reference)
    {
      if (context != null)
      {
        // Same lookup as the reference-length overload, with the property name passed on to the
        // resolved length.
        FO.IAttributeValue resolved = context.FindAttribute(this);

        if (resolved.Type == ObjectKind.Length)
          return resolved.ToLength(context, reference);
      }

      return new LengthValue(double.NaN, LengthValue.LengthUnit.None);
    }

    LengthValue FO.IAttributeValue.ToLength(IContext context, PropertyName reference, PropertyName name)
    {
      if (context != null)
      {
        FO.IAttributeValue resolved = context.FindAttribute(this);

        if (resolved.Type == ObjectKind.Length)
          return resolved.ToLength(context, reference, name);
      }

      return new LengthValue(double.NaN, LengthValue.LengthUnit.None);
    }

    double FO.IAttributeValue.GetAbsolute(IContext context, PropertyName reference)
    {
      // A name never yields an absolute value, even in a context where it would resolve to a
      // length.
      return double.NaN;
    }
    
    bool FO.IAttributeValue.HasSameUnit(FO.IAttributeValue other)
    {
      // Two values match when the other one is an ImageMarker whose text equals this name.
      return other is ImageMarker && other.ToString() == name.Name;
    }

    public override string ToString()
    {
      // Returns the bare name text, which HasSameUnit compares against.
      return name.Name;
    }
  }

  /// <summary>
  /// Literal text value with Type -6. It never resolves to a length, so every length query gives
  /// NaN.
  /// </summary>
  internal class String : FoTextAttribute, FO.IAttributeValue
  {
    protected string value;

    public String(string value)
    {
      this.value = value;
    }

    public string Value
    {
      get
      {
        return value;
      }
    }
    
    int FO.IAttributeValue.Type{
      get 
      {
        return ObjectKind.String;
      }
    }

    /// <summary>
    /// A literal is already final, so resolving returns the same instance whatever the context.
    /// </summary>
    FO.IAttributeValue FO.IAttributeValue.Resolve(IContext context)
    {
      return this;
    }
    
    LengthValue FO.IAttributeValue.ToLength(IContext context, double reference)
    {
      return new LengthValue(double.NaN, LengthValue.LengthUnit.None);
    }
    
    LengthValue FO.IAttributeValue.ToLength(IContext context, PropertyName reference)
    {
      return new LengthValue(double.NaN, LengthValue.LengthUnit.None);
    }
    
    LengthValue FO.IAttributeValue.ToLength(IContext context, PropertyName reference, PropertyName name)
    {
      return new LengthValue(double.NaN, LengthValue.LengthUnit.None);
    }
    
    double FO.IAttributeValue.GetAbsolute(IContext context, PropertyName reference)
    {
      return double.NaN;
    }
    
    bool FO.IAttributeValue.HasSameUnit(FO.IAttributeValue other)
    {
      // Nothing ever matches a literal, not even another String with the same text.
      return false;
    }

    public override string ToString()
    {
      return value;
    }
  }

  /// <summary>
  /// Text is set once in the constructor and read through Text; subclasses can still assign the
  /// protected field.
  /// </summary>
  internal class TextElement : Element
  {
    protected string text;

    public TextElement(PropertyName name, IXmlElement parent, ContentNode content, IXmlLineInfo lineInfo, string text): 
      base(name, parent, content, lineInfo) 
    {
      this.text = text;
    }

    public string Text
    {
      get
      {
        return text;
      }
    }
  }
  
  /// <summary>
  /// The root of a parsed document. It passes a null parent and null content to Element, and it
  /// keeps the parser context that IDocumentElement exposes as Factory.
  /// </summary>
  internal class FactoryElement : Element, ContentNode, IXmlElement
  {
    private readonly IParserContext factory;

    public FactoryElement(PropertyName name, IXmlLineInfo lineInfo, IParserContext factory)
      : base(name, null, null, lineInfo)
    {
      // The element acts as its own context, and it has no parent or content.
      elementContext = this;
      this.factory = factory;
    }
    
    public IParserContext Factory
    {
      get
      {
        return factory;
      }
    }    
  }
}
