/*
 * Parses a space-separated rowalign list into alignment codes for top, bottom, center, baseline
 * and axis, and answers lookups by row position, reusing the last code once the position runs past
 * the list. A null or empty value gives a single baseline entry with IsDefault true. Each unknown
 * token adds a warning to the root's list, is stored as baseline and clears Recognized.
 */
using System.Collections;
using Dalronia.n0001;
using Dalronia.Xml;

namespace Dalronia.MathML
{
  internal class RowAlignAttribute : XmlAttribute
  {
    public const int AlignTop = 0;
    public const int AlignBottom = 1;
    public const int AlignCenter = 2;
    public const int AlignBaseline = 3;
    public const int AlignAxis = 4;
    internal bool DefaultUsed;
    protected bool recognized;
    internal ArrayList ValueList = new ArrayList();

    public RowAlignAttribute(MathRoot root) : base(root) { }

    public RowAlignAttribute(MathRoot root, string value)
      : base(root, value)
    { }

    public RowAlignAttribute(MathRoot root, string value, string name)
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
      // The trailing space lets the loop cut off the final token like the others.
      value = value.Trim() + " ";
      int index;

      while ((index = value.IndexOf(' ')) != -1)
      {
        var token = value.Substring(0, index);
        value = value.Remove(0, index + 1);
        // Recognized is set true for each token and cleared only by the default case.
        recognized = true;
        switch (token)
        {
          case "top":
            ValueList.Add(AlignTop);
            break;
          case "bottom":
            ValueList.Add(AlignBottom);
            break;
          case "center":
            ValueList.Add(AlignCenter);
            break;
          case "baseline":
            ValueList.Add(AlignBaseline);
            break;
          case "axis":
            ValueList.Add(AlignAxis);
            break;
          default:
            n274A.n0067.Warnings.Add(new Warning("Unknown rowalign value", "Dalronia.Xml", ErrorLocation.Create(n274A, value)));
            recognized = false;
            ValueList.Add(AlignBaseline);
            break;
        }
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
      ValueList.Add(AlignBaseline);
    }

    /// <summary>
    /// With codes for three rows, GetValue(4) returns the code for row 2.
    /// </summary>
    public int GetValue(int index)
    {
      if (index < ValueList.Count)
      {
        return (int)ValueList[index];
      }
      else
      {
        return (int)ValueList[ValueList.Count - 1];
      }
    }

    public bool Recognized
    {
      get
      {
        return recognized;
      }

      set
      {
        recognized = value;
      }
    }
  }
}
