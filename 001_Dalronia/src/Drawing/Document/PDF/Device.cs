/*
 * Builds the PDF resource dictionary of one page and hands out the short names that content
 * streams use for fonts, color spaces, patterns, shadings, graphics states, optional content and
 * form XObjects. ProcSetFlags keeps the ProcSet array inside that dictionary in step with five
 * boolean flags. Most Register methods first look for a shared indirect object in the document
 * writer under a category and key. When none is found they build the object and store it with
 * SetPropertyObject, then call Get to give it a name in this dictionary. The _hashpdf table
 * remembers the names already given, so registering the same object again returns the same name.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace Dalronia.Drawing.Document.PDF
{
  /// <summary>
  /// Each setter rebuilds the whole array only when its flag really changes. Entries always appear
  /// in the fixed order PDF, Text, ImageB, ImageC, ImageI, whatever order the flags were set in.
  /// </summary>
  internal sealed class ProcSetFlags
  {
    bool _PDF     = false;
    bool _Text    = false;
    bool _ImageB  = false;
    bool _ImageC  = false;
    bool _ImageI  = false;
    /// <summary>
    /// This is the array stored under ProcSet in the resource dictionary. It is filled in place, so
    /// the dictionary sees each change without the entry being assigned again.
    /// </summary>
    Pdf.PdfArray _value;
    //---
    public ProcSetFlags( Pdf.PdfArray o )
    {
      _value      = o;
    }
    //------------------------
    void GetValue()
    {
      // With a null array the flags still change, but nothing is written.
      if ( _value != null )
      {
        // The array is cleared first so it lists exactly the flags that are set. For example, with
        // PDF and ImageC true the array is [/PDF /ImageC].
        _value.Clear();
        if ( _PDF )
          _value.Add( Pdf.PdfFactory.CreateName( "PDF" ) );
        if ( _Text )
          _value.Add( Pdf.PdfFactory.CreateName( "Text" ) );
        if ( _ImageB )
          _value.Add( Pdf.PdfFactory.CreateName( "ImageB" ) );
        if ( _ImageC )
          _value.Add( Pdf.PdfFactory.CreateName( "ImageC" ) );
        if ( _ImageI )
          _value.Add( Pdf.PdfFactory.CreateName( "ImageI" ) );
      }
    }
    //------------------------
    public bool PDF
    {
      get
      {
        return _PDF;
      }
      set
      {
        if ( _PDF != value )
        {
          _PDF    = value;
          GetValue();
        }
      }
    }

    public bool Text
    {
      get
      {
        return _Text;
      }
      set
      {
        if ( _Text != value )
        {
          _Text   = value;
          GetValue();
        }
      }
    }

    public bool ImageB
    {
      get
      {
        return _ImageB;
      }
      set
      {
        if ( _ImageB != value )
        {
          _ImageB = value;
          GetValue();
        }
      }
    }
    public bool ImageC
    {
      get
      {
        return _ImageC;
      }
      set
      {
        if ( _ImageC != value )
        {
          _ImageC = value;
          GetValue();
        }
      }
    }
    public bool ImageI
    {
      get
      {
        return _ImageI;
      }
      set
      {
        if ( _ImageI != value )
        {
          _ImageI = value;
          GetValue();
        }
      }
    }
  }
  //----------------------------
  class PdfResourceManager
  {
    /// <summary>
    /// The resource dictionary itself. The constructor adds it to the document's indirect objects,
    /// and pages refer to it through that object.
    /// </summary>
    Pdf.PdfDictionary      _pdf;
    ProcSetFlags           _procSets;
    PdfDocumentWriter      _document;
    /// <summary>
    /// Maps each named object to its name. One table serves every category, so an object already
    /// named under one category gets that same name back under any other.
    /// </summary>
    Hashtable              _hashpdf;
    //------------------------
    public PdfResourceManager( PdfDocumentWriter d )
    {
      _pdf        = Pdf.PdfFactory.CreateDictionary();
      _document   = d;
      _document.Document.IndirectObjects.Add( _pdf );
      _hashpdf    = new Hashtable();
      //---
      Pdf.PdfArray Procset = Pdf.PdfFactory.CreateArray();
      // The ProcSet array starts empty and is handed to ProcSetFlags, which fills it as flags are
      // set.
      _pdf[ "ProcSet" ]   = Procset;
      _procSets           = new ProcSetFlags( Procset );
    }
    //-----------------------------------
    string Get( object source, string pre, string n )
    {
      // Returns the name of source inside the sub-dictionary n, such as Font or ColorSpace. The
      // name is built from the prefix and the first counter from 0 that is not yet used. For
      // example, with HF0 and HF1 already present, the prefix HF yields HF2.
      Pdf.PdfIndirectObject target = _document.GetPropertyObject( n, source );
      // A cache hit returns the earlier name without touching the sub-dictionary.
      string s            = _hashpdf[ target ] as string;
      //---
      if ( s == null )
      {
        Pdf.PdfDictionary h = null;
        // The sub-dictionary is made on first use. An existing entry that is not a dictionary when
        // read through Direct is replaced by a new one.
        Pdf.PdfObject pr  = _pdf[ n ];
        //-----
        if ( pr != null )
          h               = pr.Direct as Pdf.PdfDictionary;
        //-----
        if ( h == null )
          _pdf[ n ]       = h = Pdf.PdfFactory.CreateDictionary();
        //-----
        StringBuilder sb  = new StringBuilder( pre );
        int c             = 0;
        //-----
        do
        {
          // Cuts the builder back to just the prefix before the next counter is appended.
          sb.Remove( pre.Length, sb.Length - pre.Length );
          sb.Append( c++ );
          s               = sb.ToString();
        }
        while( h.ContainsKey( s ) );
        //-----
        h[ s ]            = target;
        _hashpdf[ target ]  = s;
      }
      //-----
      return s;
    }
    //-------------------------------------
    Pdf.PdfIndirectObject GetIccColorSpace( Colors.IccColor color )
    {
      // Returns null when the profile file is missing or any step throws. This includes a
      // ColorSpace that is not an IccColorSpace, which leaves space null.
      Colors.IccColor.IccColorSpace space = color.ColorSpace as Colors.IccColor.IccColorSpace;
      try
      {
        if ( File.Exists( space.Path ) )
        {
          FileStream fs           = new FileStream( space.Path, FileMode.Open, FileAccess.Read );
          Pdf.PdfStream profile   = Pdf.PdfFactory.CreateStream( fs );
          // N is the number of components in Components2, which is the component count the ICC
          // stream declares.
          profile.Dictionary[ "N" ] = Pdf.PdfFactory.CreateInteger( color.Components2.Length );
          fs.Close();
          //---
          Pdf.PdfArray cs         = Pdf.PdfFactory.CreateArray();
          cs.Add( Pdf.PdfFactory.CreateName( "ICCBased" ) );
          // The profile stream and the [/ICCBased ref] array are both added as indirect objects,
          // and the array is what gets cached and named.
          cs.Add( _document.Document.IndirectObjects.Add( profile ) );
          return _document.Document.IndirectObjects.Add( cs );
        }
        return null;
      }
      catch
      {
        return null;
      }
    }
    //-------------------------------------
    Pdf.PdfIndirectObject GetPattern( Colors.PatternColor.PatternColorSpace P )
    {
      // Renders the pattern's own document as a form XObject and makes it a tiling pattern.
      // PatternType 1 means tiling, PaintType 1 means colored and TilingType 1 means constant
      // spacing. XStep and YStep equal the document's bounds, so tiles abut with no gap or
      // overlap.
      PdfFormBuilder s          = P.Document as PdfFormBuilder;
      double[] t                = P.Transform.Elements;
      Pdf.PdfStream d           = s.CreateFormXObject();
      d.Dictionary[ "Type" ]        = Pdf.PdfFactory.CreateName( "Pattern" );
      d.Dictionary[ "Matrix"]       = Pdf.PdfFactory.CreateArray( false, t );
      d.Dictionary[ "PatternType"]  = Pdf.PdfFactory.CreateInteger( 1L );
      d.Dictionary[ "PaintType"]    = Pdf.PdfFactory.CreateInteger( 1L );
      d.Dictionary[ "TilingType"]   = Pdf.PdfFactory.CreateInteger( 1L );
      d.Dictionary[ "XStep"]        = Pdf.PdfFactory.CreateNumber( P.Document.Bounds.Width );
      d.Dictionary[ "YStep"]        = Pdf.PdfFactory.CreateNumber( P.Document.Bounds.Height );
      //---
      return _document.Document.IndirectObjects.Add( d );
    }
    //-------------------------------------
    Pdf.PdfIndirectObject GetShading( Colors.GradientFill fill, Core.Rectangle2 bounds )
    {
      // Builds a PatternType 2 shading pattern whose matrix comes from the gradient's transform.
      Colors.GradientFill.GradientGeometry g = fill.ColorSpace as Colors.GradientFill.GradientGeometry;
      Pdf.PdfDictionary pattern   = Pdf.PdfFactory.CreateDictionary();
      pattern[ "Type" ]           = Pdf.PdfFactory.CreateName( "Pattern" );
      pattern[ "PatternType" ]    = Pdf.PdfFactory.CreateInteger( 2L );
      pattern[ "Matrix" ]         = Pdf.PDF.ToArray( g.Transform.Elements );
      //---
      Pdf.PdfDictionary od2       = Pdf.PdfFactory.CreateDictionary();
      // A Circle end gives a radial shading (type 3) with coords [x0 y0 r0 x1 y1 r1]. Here y1[2]
      // is left at 0, so the start circle has radius 0. Any other end gives an axial shading (type
      // 2) with [x0 y0 x1 y1].
      if ( g.End is Core.Circle )
      {
        od2[ "ShadingType" ]      = Pdf.PdfFactory.CreateInteger( 3L );
        double[] y1               = new double[ 6 ];
        y1[ 0 ]                   = g.Start.X;
        y1[ 1 ]                   = g.Start.Y;
        y1[ 3 ]                   = g.End.X;
        y1[ 4 ]                   = g.End.Y;
        y1[ 5 ]                   = ( g.End as Core.Circle ).Radius;
        od2[ "Coords" ]           = Pdf.PDF.ToArray( y1 );
      }
      else
      {
        od2[ "ShadingType" ]      = Pdf.PdfFactory.CreateInteger( 2L );
        double[] y                = { g.Start.X, g.Start.Y, g.End.X, g.End.Y };
        od2[ "Coords" ]           = Pdf.PDF.ToArray( y );
      }
      //---
      IList stops                 = g.MergeStops();
      // The shading's color space name is taken from the Out color of the first merged stop.
      od2[ "ColorSpace" ]         = Pdf.PdfFactory.CreateName( ( stops[ 0 ] as Colors.GradientFill.GradientStop ).Out.ColorSpace.Name );
      //---
      Pdf.PdfDictionary shy       = Pdf.PdfFactory.CreateDictionary();
      // A stitching function (type 3) over [0 1] joins one linear type 2 subfunction (N 1) per
      // pair of neighbouring stops. C0 comes from the earlier stop's Out color and C1 from the
      // later stop's Color, so a stop can show different colors on its two sides. For example, 3
      // stops at 0, 0.4 and 1 give 2 functions, Bounds [0.4] and Encode [0 1 0 1].
      shy[ "FunctionType" ]       = Pdf.PdfFactory.CreateInteger( 3L );
      shy[ "Domain" ]             = Pdf.PDF.ToArray( new double[] { 0, 1 } );
      Pdf.PdfArray fns            = Pdf.PdfFactory.CreateArray();

      for ( int j = 0; j < stops.Count - 1; j++ )
      {
        Pdf.PdfDictionary fn      = Pdf.PdfFactory.CreateDictionary();
        fn[ "FunctionType" ]      = Pdf.PdfFactory.CreateInteger( 2L );
        fn[ "Domain" ]            = Pdf.PDF.ToArray( new double[] { 0, 1 } );
        fn[ "C0" ]                = Pdf.PDF.ToArray( ( stops[ j ] as Colors.GradientFill.GradientStop ).Out.Components );
        fn[ "C1" ]                = Pdf.PDF.ToArray( ( stops[ j + 1 ] as Colors.GradientFill.GradientStop ).Color.Components );
        fn[ "N" ]                 = Pdf.PdfFactory.CreateInteger( 1L );
        fns.Add( fn );
      }
      shy[ "Functions" ]          = fns;
      //---
      Pdf.PdfArray stopBounds     = Pdf.PdfFactory.CreateArray();

      // Bounds holds only the inner stop positions, that is, stop count minus 2 values.
      for ( int i = 1; i < stops.Count - 1; i++ )
        stopBounds.Add( Pdf.PdfFactory.CreateNumber( ( stops[ i ] as Colors.GradientFill.GradientStop ).Position ) );
      shy[ "Bounds" ]             = stopBounds;
      //---
      Pdf.PdfArray encode         = Pdf.PdfFactory.CreateArray();

      // Each subfunction receives its sub-interval mapped to 0 to 1.
      for ( int i = 0; i < stops.Count - 1; i++ )
      {
        encode.Add( Pdf.PdfFactory.CreateInteger( 0L ) );
        encode.Add( Pdf.PdfFactory.CreateInteger( 1L ) );
      }
      shy[ "Encode" ]             = encode;
      //---
      od2[ "Function" ]           = shy;
      pattern[ "Shading" ]        = od2;
      return _document.Document.IndirectObjects.Add( pattern );
    }
    //-------------------------------------
    public ProcSetFlags ProcSets
    {
      get
      {
        return _procSets;
      }
    }
    //-------------------------------------
    public string RegisterFont( Fonts.IFont font )
    {
      // Fixed-pitch fonts get the prefix VF, all others HF.
      return Get( font, font.IsFixedPitch ? "VF" : "HF", "Font" );
    }
    //-------------------------------------
    public string RegisterPattern( Colors.PatternColor.PatternColorSpace pattern )
    {
      // The pattern object is built once and stored in the writer's shared cache, so later
      // registrations of the same pattern reuse it. Only the name is made per dictionary.
      Pdf.PdfIndirectObject o = _document.GetPropertyObject( "Pattern", pattern, false );
      //---
      if ( o == null )
        _document.SetPropertyObject( "Pattern", pattern, GetPattern( pattern ) );
      return Get( pattern, "ptrn", "Pattern" );
    }
    //-------------------------------------
    public string RegisterIccColorSpace( Colors.IccColor color )
    {
      // When the profile cannot be built, null is returned, no name is added and nothing is
      // cached, so a later call tries again.
      Pdf.PdfIndirectObject s = _document.GetPropertyObject( "ColorSpace", color.ColorSpace, false );

      if ( s == null )
      {
        if ( ( s = GetIccColorSpace( color ) ) == null )
          return null;
        //-----
        _document.SetPropertyObject( "ColorSpace", color.ColorSpace, s );
      }
      //-----
      return Get( color.ColorSpace, "icc", "ColorSpace" );
    }
    //-------------------------------------
    public string RegisterShading( ref Colors.IColor color, Core.Rectangle2 bounds )
    {
      // Through ref, the caller's color is replaced by the gradient clipped to bounds. The cache
      // and the name are keyed by that clipped object.
      color           = ( color as Colors.GradientFill ).ClipTo( bounds, Colors.GradientFill.Mapper );

      Pdf.PdfIndirectObject r = _document.GetPropertyObject( "Pattern", color, false );
      if ( r == null )
        _document.SetPropertyObject( "Pattern", color, GetShading( color as Colors.GradientFill, bounds ) );
      return Get( color, "shd", "Pattern" );
    }
    //-------------------------------------
    public string RegisterSeparation( ref Colors.IColor color )
    {
      // The cache key joins the separation name, the color name and each component as formatted by
      // UnitConverter.ToString with 2. Separations with equal keys share one color space object.
      Colors.SeparationColor pt = (Colors.SeparationColor)color;
      StringBuilder sb = new StringBuilder();

      sb.Append( pt.SeparationName );
      sb.Append( ' ' );
      sb.Append( pt.ColorName );
      foreach ( double d in pt.Components3 )
        sb.AppendFormat( " {0}", Core.UnitConverter.ToString( d, 2 ) );
      string key        = sb.ToString();
      Pdf.PdfIndirectObject o = _document.GetPropertyObject( "ColorSpace", key, false );

      if ( o == null )
      {
        // Trims the name, removes one leading and one trailing single quote, and writes spaces as
        // #20, the PDF name escape. For example, " 'Spot Blue' " becomes Spot#20Blue.
        string ns       = pt.SeparationName;
        //---
        ns              = ns.Trim();
        if ( ns.StartsWith( "'" ) )
          ns            = ns.Remove( 0, 1 );
        if ( ns.EndsWith( "'" ) )
          ns            = ns.Remove( ns.Length - 1, 1 );
        ns              = ns.Replace( " ", "#20" );
        //---
        if ( pt.ColorName == "#CMYK" )
        {
          int N         = 1;
          double[] C0   = { 0, 0, 0, 0 };
          double[] C1   = { pt.Components3[ 0 ], pt.Components3[ 1 ], pt.Components3[ 2 ], pt.Components3[ 3 ] };
          int FunctionType  = 2;
          int[] Domain  = { 0, 1 };
          int[] Range   = { 0, 1, 0, 1, 0, 1, 0, 1 };
          Pdf.PdfDictionary res = Pdf.PdfFactory.CreateDictionary();

          res[ "C1" ]   = Pdf.PDF.ToArray( C1 );
          res[ "C0" ]   = Pdf.PDF.ToArray( C0 );
          res[ "Range" ]  = Pdf.PDF.ToArray( Range );
          res[ "Domain" ]   = Pdf.PDF.ToArray( Domain );
          res[ "N" ]      = Pdf.PdfFactory.CreateInteger( N );
          res[ "FunctionType" ]   = Pdf.PdfFactory.CreateInteger( FunctionType );

          Pdf.PdfArray cs     = Pdf.PdfFactory.CreateArray( 4 );
          cs[ 0 ]       = Pdf.PdfFactory.CreateName( "Separation" );
          cs[ 1 ]       = Pdf.PdfFactory.CreateName( ns );
          cs[ 2 ]       = Pdf.PdfFactory.CreateName( "DeviceCMYK" );
          cs[ 3 ]       = res;
          o       = _document.Document.IndirectObjects.Add( cs );
        }
        else
        {
          // Any other color name uses DeviceGray, with the tint running from 0 to the first
          // component only.
          int N           = 1;
          double[] C0     = { 0 };
          double[] C1     = { pt.Components3[ 0 ] };
          int FunctionType  = 2;
          int[] Domain    = { 0, 1 };
          int[] Range     = { 0, 1 };
          Pdf.PdfDictionary res = Pdf.PdfFactory.CreateDictionary();

          res[ "C1" ]       = Pdf.PDF.ToArray( C1 );
          res[ "C0" ]       = Pdf.PDF.ToArray( C0 );
          res[ "Range" ]    = Pdf.PDF.ToArray( Range );
          res[ "Domain" ]   = Pdf.PDF.ToArray( Domain );
          res[ "N" ]        = Pdf.PdfFactory.CreateInteger( N );
          res[ "FunctionType" ]   = Pdf.PdfFactory.CreateInteger( FunctionType );
          //---
          Pdf.PdfArray cs   = Pdf.PdfFactory.CreateArray( 4 );
          cs[ 0 ]           = Pdf.PdfFactory.CreateName( "Separation" );
          cs[ 1 ]           = Pdf.PdfFactory.CreateName( ns );
          cs[ 2 ]           = Pdf.PdfFactory.CreateName( "DeviceGray" );
          cs[ 3 ]           = res;
          o                 = _document.Document.IndirectObjects.Add( cs );
        }
        //---
        _document.SetPropertyObject( "ColorSpace", key, o );
      }
      return Get( key, "spot", "ColorSpace" );
    }

    /// <summary>
    /// ExtGState entries here go straight into the sub-dictionary, with no indirect object and no
    /// _hashpdf entry. The name is GS_ca for fill or GS_CA for stroke, followed by alpha times 100
    /// truncated. For example, alpha 0.456 gives GS_ca45 with ca 0.45, so alphas within the same
    /// hundredth share one entry.
    /// </summary>
    public string RegisterAlphaState( double alpha, bool fill )
    {
      Pdf.PdfDictionary gs  = null;
      Pdf.PdfObject st      = _pdf[ "ExtGState" ];
      //---
      if ( st != null )
        gs                = st.Direct as Pdf.PdfDictionary;
      //---
      if ( gs == null )
        _pdf[ "ExtGState" ]  = gs = Pdf.PdfFactory.CreateDictionary();
      //---
      string n          = ( fill ? "GS_ca" : "GS_CA" ) + (int)( alpha * 100d );
      //---
      if ( !gs.ContainsKey( n ) )
      {
        Pdf.PdfDictionary d = Pdf.PdfFactory.CreateDictionary();
        d[ "Type" ]     = Pdf.PdfFactory.CreateName( "ExtGState" );
        d[ fill ? "ca" : "CA" ] = Pdf.PdfFactory.CreateNumber( (int)( alpha * 100d ) / 100d );
        gs[ n ]         = d;
      }
      //---
      return n;
    }

    public string RegisterOptionalContent( Content.IVisibilityRule rule )
    {
      // Visibility rules are named with the prefix oc under Properties.
      return Get( rule, "oc", "Properties" );
    }

    public string RegisterXObject( Pdf.PdfIndirectObject s )
    {
      // Uses the same naming scheme as Get, but keyed directly by the given indirect object and
      // without the writer's shared cache. The index 4 is the length of form.
      string n          = _hashpdf[ s ] as string;
      //---
      if ( n == null )
      {
        Pdf.PdfDictionary o = null;
        Pdf.PdfObject y   = _pdf[ "XObject" ];
        //---
        if ( y != null )
          o             = y.Direct as Pdf.PdfDictionary;
        //---
        if ( o == null )
          _pdf[ "XObject" ]  = o = Pdf.PdfFactory.CreateDictionary();
        //---
        StringBuilder sb  = new StringBuilder( "form" );
        int c           = 0;
        //---
        do
        {
          sb.Remove( 4, sb.Length - 4 );
          sb.Append( c++ );
          n             = sb.ToString();
        }
        while( o.ContainsKey( n ) );
        //---
        o[ n ]          = s;
        _hashpdf[ s ]   = n;
      }
      return n;
    }

    public string RegisterSoftMask( Images.ImagePlacement image )
    {
      if ( image == null )
      {
        // A null image means a shared ExtGState that turns soft masking off, cached under the
        // string key SMask:none.
        Pdf.PdfIndirectObject r = _document.GetPropertyObject( "ExtGState", "SMask:none", false );
        if ( r == null )
        {
          Pdf.PdfDictionary d = Pdf.PdfFactory.CreateDictionary();
          d[ "Type" ]   = Pdf.PdfFactory.CreateName( "ExtGState" );
          d[ "SMask" ]  = Pdf.PdfFactory.CreateName( "None" );
          _document.SetPropertyObject( "ExtGState", "SMask:none", _document.Document.IndirectObjects.Add( d ) );
        }

        return Get( "SMask:none", "mask", "ExtGState" );
      }
      else
      {
        Pdf.PdfIndirectObject r = _document.GetPropertyObject( "ExtGState", image, false );

        if ( r == null )
        {
          // An image whose Document is not a PdfFormBuilder gets no mask, and the method returns
          // null.
          PdfFormBuilder o    = image.Document as PdfFormBuilder;

          if ( o == null )
            return null;
          else
          {
            // The image is rendered as a form XObject with a DeviceRGB transparency group. It is
            // used as a luminosity soft mask, so its brightness sets the opacity.
            Pdf.PdfStream c       = o.CreateFormXObject();
            Pdf.PdfDictionary gm  = Pdf.PdfFactory.CreateDictionary();
            gm[ "S" ]     = Pdf.PdfFactory.CreateName( "Transparency" );
            gm[ "CS" ]    = Pdf.PdfFactory.CreateName( "DeviceRGB" );
            c.Dictionary[ "Group" ]  = gm;
            Pdf.PdfDictionary gsd = Pdf.PdfFactory.CreateDictionary();
            gsd[ "Type" ]   = Pdf.PdfFactory.CreateName( "Mask" );
            gsd[ "S" ]    = Pdf.PdfFactory.CreateName( "Luminosity" );
            gsd[ "G" ]    = _document.Document.IndirectObjects.Add( c );
            Pdf.PdfDictionary gs  = Pdf.PdfFactory.CreateDictionary();
            gs[ "Type" ]    = Pdf.PdfFactory.CreateName( "ExtGState" );
            gs[ "SMask" ]   = gsd;
            _document.SetPropertyObject( "ExtGState", image, _document.Document.IndirectObjects.Add( gs ) );
          }
        }
        return Get( image, "mask", "ExtGState" );
      }
    }

    public Pdf.PdfDictionary Dictionary
    {
      get
      {
        return _pdf;
      }
      set
      {
        _pdf = value;
      }
    }
  }
}
