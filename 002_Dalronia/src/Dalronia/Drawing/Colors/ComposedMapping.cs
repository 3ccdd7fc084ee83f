/*
 * A colour space that pairs a domain colour space with a flat array of offsets, reporting as many
 * dimensions as whole domain-sized groups fit in that array. The constructor gives each of those
 * offsets a 0..1 range pair. The space is never invertible, and equality and hashing depend on
 * both the domain and the offsets.
 */
using System;

using Dalronia.IO;

namespace Dalronia.Drawing.Colors
{
  
  public class ComposedMapping : ColorSpace
  {
    readonly ColorSpace domain;
    readonly double[] offsets;
    
    public ComposedMapping (double[] offsets, ColorSpace domain)
      : base (new double[offsets.Length * 2])
    {
      this.offsets = offsets;
      this.domain = domain;
      // Ranges hold lower/upper pairs at even/odd indexes, so three offsets give six entries, set
      // as 0,1,0,1,0,1.
      for (int i = 0; i < this.ranges.Length; i+=2) {
        this.ranges[i] = 0;
        this.ranges[i + 1] = 1;
      }
    }
    
    public override NamedColor Type
    {
      get
      {
        return NamedColor.Discontinuous;
      }
    }
    
    public override int Dimensions
    {
      get
      {
        // Integer division: 12 offsets over a 3-dimension domain give 4, while 10 offsets give 3.
        return this.offsets.Length / this.domain.Dimensions;
      }
    }
    
    public override bool IsInvertible
    {
      get
      {
        return false;
      }
    }
    
    public override bool Equals (ColorSpace obj)
    {
      ComposedMapping cf = obj as ComposedMapping;
      if (ReferenceEquals (cf, null)) { return false; }
      if (ReferenceEquals (cf, this)) { return true; }
      
      return ArrayHelper.Equals (this.domain, cf.domain) && ArrayHelper.Equals (this.offsets, cf.offsets);
    }
    
    public override int GetHashCode ()
    {
      return this.domain.GetHashCode() ^ ArrayHelper.GetHashCode (this.offsets);
    }
  }
}
