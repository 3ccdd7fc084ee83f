#region Using Directives

using System;
using System.Text;
using System.Xml;

#endregion // Using Directives

namespace Dalronia.Collections
{
  /// <summary>
  /// Maps each text key to one Tag holding a numeric code, so a name seen twice yields the same Tag
  /// instance and the same string.
  /// </summary>
  public class TagTable : StringKeyDictionary<Tag>
  {
    #region Private Fields
    private bool autoRegisterKeys;
    private int currentMaxTag;
    private XmlNameTable xmlNameTable;
    #endregion // Private Fields

    #region Public Properties
    public bool AssignCodes
    {
      get { return autoRegisterKeys; }
      set { autoRegisterKeys = value; }
    }
    public XmlNameTable XmlNameTable
    {
      get
      {
        // Built on first use and then reused, so all XML readers sharing this table see the same
        // interned strings.
        if (this.xmlNameTable == null)
        {
          this.xmlNameTable = new XmlNameTableAdapter(this);
        }
        return this.xmlNameTable;
      }
    }
    #endregion // Public Properties

    #region Constructors
    public TagTable(int initialCapacity, bool throwIfCollision)
      : base(initialCapacity, throwIfCollision)
    {
    }
    public TagTable(bool throwIfCollision, params CacheSegment<Tag>[] items)
      : base(throwIfCollision, items)
    {
    }
    #endregion // Constructors
    
    #region Public Methods
    /// <summary>
    /// Adds a key with a fixed code, or returns the existing Tag when the key is already present
    /// with that code.
    /// </summary>
    public Tag Register(string key, int tag)
    {
      // Get hash code
      int hashCode = base.GetHashCode(key);
      
      // Find specified key
      int index = FindEntry(key, hashCode);
      
      Tag newItem;
      
      // Check if we already have this key
      if (index >= 0)
      {
        newItem = Entries[index].value;
        // Registering an existing key with the same code is allowed and returns the existing Tag;
        // only a differing code throws.
        if (newItem.Code != tag)
          throw new ArgumentException("Given key is already registered with different code", "key");
        return newItem;
      }

      // Create new item
      newItem = new Tag(tag, key);

      // Add the item using specified hashCode
      AddEntry(hashCode, key, newItem);
      
      // Note max tag
      currentMaxTag = Math.Max(currentMaxTag, tag + 1);
      
      return newItem;
    }
    public Tag Intern(string key)
    {
      int tag;

      // Check for null key
      if (key == null)
        return null;

      // Get hash code
      int hashCode = base.GetHashCode(key);

      // Find specified key
      int index = FindEntry(key, hashCode);
      
      // Check whether specified key is found or not
      if (index >= 0)
        return Entries[index].value;

      // The next free code is handed out only when AssignCodes is set; otherwise every new key
      // gets code 0, so codes are not unique in that mode.
      if (autoRegisterKeys)
        tag = currentMaxTag++;
      else
        tag = 0;

      // Create and add new item
      Tag newItem = new Tag(tag, key);
      AddEntry(hashCode, key, newItem);

      return newItem;
    }
    public Tag Intern(char[] buffer, int start, int count)
    {
      int tag;

      // Get hash code
      int hashCode = base.GetHashCode(buffer, start, count);

      // Find specified key
      int index = FindEntry(buffer, start, count, hashCode);

      // Check whether specified key is found or not
      if (index >= 0)
        return Entries[index].value;

      if (autoRegisterKeys)
        tag = currentMaxTag++;
      else
        tag = 0;

      // Create and add new item
      var key = new string(buffer, start, count);
      Tag newItem = new Tag(tag, key);
      AddEntry(hashCode, key, newItem);

      return newItem;
    }
    public Tag Intern(string str, int start, int count)
    {
      int tag;

      // Get hash code
      int hashCode = base.GetHashCode(str, start, count);

      // Find specified key
      int index = FindEntry(str, start, count, hashCode);

      // Check whether specified key is found or not
      if (index >= 0)
        return Entries[index].value;

      if (autoRegisterKeys)
        tag = currentMaxTag++;
      else
        tag = 0;

      // Create and add new item
      var key = str.Substring(start, count);
      Tag newItem = new Tag(tag, key);
      AddEntry(hashCode, key, newItem);

      return newItem;
    }
    public Tag Intern(StringBuilder str, int start, int count)
    {
      int tag;

      // Get hash code
      int hashCode = base.GetHashCode(str, start, count);

      // Find specified key
      int index = FindEntry(str, start, count, hashCode);

      // Check whether specified key is found or not
      if (index >= 0)
        return Entries[index].value;

      if (autoRegisterKeys)
        tag = currentMaxTag++;
      else
        tag = 0;

      // Create and add new item
      var key = str.ToString(start, count);
      Tag newItem = new Tag(tag, key);
      AddEntry(hashCode, key, newItem);

      return newItem;
    }
    /// <summary>
    /// Adds the codes of a local name and namespace, interning each one as a side effect; a null or
    /// empty part adds 0, so two nulls give 0.
    /// </summary>
    public int SumCodes(string localName, string ns)
    {
      int hashCode = 0;
      if (!String.IsNullOrEmpty(localName))
      {
        hashCode += Intern(localName).Code;
      }

      if (!String.IsNullOrEmpty(ns))
      {
        hashCode += Intern(ns).Code;
      }

      return hashCode;
    }
    #endregion // Public Methods

    #region Nested Types
    private class XmlNameTableAdapter : XmlNameTable
    {
      readonly TagTable owner;

      public XmlNameTableAdapter(TagTable owner)
      {
        this.owner = owner;
      }
      /// <summary>
      /// Get also interns an unseen name, so it never reports a name as missing the way the base
      /// contract allows.
      /// </summary>
      public override String Get(Char[] array, Int32 offset, Int32 length)
      {
        return owner.Intern(array, offset, length).Name;
      }
      public override String Get(String value)
      {
        // A null value reaches Intern, which returns null, so reading Name throws.
        return owner.Intern(value).Name;
      }

      public override String Add(char[] array, Int32 offset, Int32 length)
      {
        return owner.Intern(array, offset, length).Name;
      }
      public override String Add(String value)
      {
        return owner.Intern(value).Name;
      }
    }
    #endregion // Nested Types
  }
}
