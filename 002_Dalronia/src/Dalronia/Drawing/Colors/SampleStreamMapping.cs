/*
 * An indexed colour mapping backed by a data source and an entry count supplied by the caller. The
 * base gets an empty range array. Equality and hashing use only the lookup source, so the count
 * plays no part in either.
 */
using Dalronia.IO;

namespace Dalronia.Drawing.Colors
{
  
  public class SampleStreamMapping : IndexedMapping
  {
    readonly DataSource lookup;
    /// <summary>
    /// Returned unchanged by Count and never checked against the lookup's contents.
    /// </summary>
    readonly int count;
    
    public SampleStreamMapping (DataSource lookup, int count) : base (new double[0])
    {
      this.lookup = lookup;
      this.count = count;
    }
    
    public override NamedColor Type
    {
      get
      {
        return NamedColor.Indexed;
      }
    }
    
    public override int Count
    {
      get
      {
        return this.count;
      }
    }
    
    public override bool Equals (ColorSpace obj)
    {
      SampleStreamMapping cf = obj as SampleStreamMapping;
      if (ReferenceEquals (cf, null)) { return false; }
      if (ReferenceEquals (cf, this)) { return true; }
      
      return this.lookup.Equals (cf.lookup);
    }
    
    public override int GetHashCode ()
    {
      return this.lookup.GetHashCode();
    }
  }
}
