/*
 * Stores an element's attributes in a Hashtable keyed by PropertyName, tied to the NameTable it
 * was created for, and can copy itself.
 */
namespace Dalronia.Xml.ElementTree {
  using System.Collections;
  using Dalronia.Core;

  internal class AttributeCollection2 : IAttributeCollection
  {
    protected NameTable owner;
    protected Hashtable attributes = new Hashtable();

    public AttributeCollection2(NameTable owner)
    {
      this.owner = owner;
    }

    public IDictionary Attributes
    {
      get
      {
        return attributes;
      }
    }

    /// <summary>
    /// Hashtable.Add throws on a name that is already present; use the indexer to replace a value.
    /// </summary>
    public void Add(PropertyName name, FO.IAttributeValue value)
    {
      attributes.Add(name, value);
    }

    public int Count
    {
      get
      {
        return attributes.Count;
      }
    }

    public void Remove(PropertyName name)
    {
      attributes.Remove(name);
    }

    public FO.IAttributeValue this[PropertyName name]
    {
      get
      {
        // Gives null for a missing name or for a value that is not an FO.IAttributeValue.
        return attributes[name] as FO.IAttributeValue;
      }
      set
      {
        attributes[name] = value;
      }
    }

    public NameTable Owner
    {
      get
      {
        return owner;
      }
    }

    /// <summary>
    /// MemberwiseClone would share owner and the table, so the table is cloned separately. Adds and
    /// removes on the copy leave this collection alone, while the values themselves stay shared.
    /// </summary>
    public IAttributeCollection Clone()
    {
      AttributeCollection2 copy = MemberwiseClone() as AttributeCollection2;
      if (attributes != null)
      {
        copy.attributes = attributes.Clone() as Hashtable;
      }
      return copy;
    }
  }
}
