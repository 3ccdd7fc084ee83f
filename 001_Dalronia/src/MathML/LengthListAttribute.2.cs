/*
 * Parses a space-separated list of lengths into SpaceLengthAttribute entries and answers lookups
 * by position, reusing the last entry once the position runs past the list. A null or empty value
 * gives a single 1.0ex entry with IsDefault true.
 */
using System.Collections;
using Dalronia.Xml;

namespace Dalronia.MathML
{
  internal class LengthListAttribute : XmlAttribute
  {
    internal bool DefaultUsed;
    internal ArrayList ValueList = new ArrayList();

    public LengthListAttribute(MathRoot root)
      : base(root)
    { }

    public LengthListAttribute(MathRoot root, string value)
      : base(root, value)
    { }

    public LengthListAttribute(MathRoot root, string value, string name)
      : base(root, value, name)
    { }

    protected override void Parse(string value)
    {
      if (value == null || value.Length == 0)
      {
        SetDefault();
        return;
      }

      DefaultUsed = false;
      // The appended space lets the loop cut off the final token like the others; a run of spaces
      // yields empty tokens, each added as its own entry.
      value = value.Trim() + " ";
      int index;

      while ((index = value.IndexOf(' ')) != -1)
      {
        var token = value.Substring(0, index);
        value = value.Remove(0, index + 1);
        ValueList.Add(new SpaceLengthAttribute(n274A as MathRoot, token));
      }

      if (ValueList.Count > 1)
      {
        ValueList.RemoveAt(0);
      }
    }

    public ArrayList Values
    {
      get
      {
        return ValueList;
      }
    }

    public bool IsDefault
    {
      get
      {
        return DefaultUsed;
      }
    }

    protected override void SetDefault()
    {
      DefaultUsed = true;
      ValueList.Add(new SpaceLengthAttribute(n274A as MathRoot, "1.0ex"));
    }

    public double ToDouble(int index, double scale, double reference)
    {
      // Positions past the end reuse the last entry: with two entries, index 5 reads entry 1.
      if (index < ValueList.Count)
      {
        return (ValueList[index] as SpaceLengthAttribute).ToDouble(scale, reference, 0);
      }
      else
      {
        return (ValueList[ValueList.Count - 1] as SpaceLengthAttribute).ToDouble(scale, reference, 0);
      }
    }
  }
}
