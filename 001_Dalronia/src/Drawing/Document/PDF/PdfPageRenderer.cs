/*
 * Writes one PDF page. Each outline level gets its own PdfContentWriter, and all of them share the
 * page's PdfResourceManager. WritePage turns those writers into the page's content streams. The
 * constructor sets DefaultRGB to the document's CalRgbColorSpace, and Writer starts as the writer
 * for a new default level.
 */
using ScreenSurface = Dalronia.Drawing.Document.PageBase;
using RenderContext = Dalronia.Drawing.Document.Page2;
using RenderLevel = Dalronia.Drawing.Document.OutlineLevel;
using GraphicsRenderer = Dalronia.Drawing.Document.ContentWriter;
using System.Collections;
using System.IO;

namespace Dalronia.Drawing.Document.PDF
{
  class PdfPageRenderer : ScreenSurface
  {
    /// <summary>
    /// All level writers on this page share this resource dictionary, so names are unique across
    /// the page.
    /// </summary>
    protected PdfResourceManager Resources;
    //-------------------------------
    public PdfPageRenderer( PdfDocumentWriter document, int index, Core.Rectangle2 position ) : base( document, index, position )
    {
      Resources   = new PdfResourceManager( document );
      Pdf.PdfDictionary res = Pdf.PdfFactory.CreateDictionary();
      res[ "DefaultRGB" ] = document.CalRgbColorSpace;
      Resources.Dictionary[ "ColorSpace" ] = res;
      //---
      Writer   = this[ new RenderLevel() ];
    }
    //-------------------------------
    Pdf.PdfArray GetZ( RenderLevel level )
    {
      // The ZIndex array holds the level's value at each depth. For example, depth 2 gives [v0
      // v1].
      Pdf.PdfArray list = Pdf.PdfFactory.CreateArray();

      for ( int i = 0; i < level.Depth; i++ )
        list.Add( Pdf.PdfFactory.CreateNumber( level.GetValue( i ) ) );

      return list;
    }
    //-------------------------------
    public void WritePage( Pdf.Page page, bool merge )
    {
      page.Dictionary[ "MediaBox" ] = Pdf.PdfFactory.CreateArray( false, new object[] { bounds.Left, bounds.Bottom, bounds.Right, bounds.Top } );
      page.Dictionary[ "Resources" ] = Resources.Dictionary.HoldingObject;
      //---
      if ( label != null && label.Length > 0 )
        ((PdfDocumentWriter)Document).Document.PageLabels.Add( pageNumber, Pdf.PageLabelStyle.None, label, 0 );
      //---
      if ( levels.Count > 1 )
      {
        // When there are several levels and merge is set, all level streams are copied in
        // levels.Values order into one stream that has no ZIndex. Otherwise each level becomes its
        // own content stream tagged with ZIndex. A single level always takes the separate path.
        if ( merge )
        {
          Stream s = new MemoryStream();
          byte[] buf = new byte[ 2048 ];
          int r;
          //---
          foreach ( PdfContentWriter c in levels.Values )
          {
            Stream cs = c.GetContentStream();
            while( (r = cs.Read( buf, 0, buf.Length )) != 0 )
              s.Write( buf, 0, r );
          }
          //---
          page.Contents.Add( s );
        }
        else
          foreach ( PdfContentWriter c in levels.Values )
            page.Contents.Add( c.GetContentStream() ).Dictionary[ "ZIndex" ] = GetZ( c.Level );
      }
      else
        foreach ( PdfContentWriter c in levels.Values )
          page.Contents.Add( c.GetContentStream() ).Dictionary[ "ZIndex" ] = GetZ( c.Level );
    }
    //-------------------------------
    protected override GraphicsRenderer CreateLevel( RenderLevel level )
    {
      // Each new level writer starts with a saved graphics state.
      return new PdfContentWriter( this, level, Resources ).SaveState();
    }
    //-------------------------------
    public override void AddPosition( RenderContext context, Core.Rectangle2 position, RenderLevel level )
    {
      // The base placement is wrapped in a save and restore on Writer.
      Writer.SaveState();
      base.AddPosition( context, position, level );
      //---
      PdfFormBuilder o = context as PdfFormBuilder;
      if ( o != null )
      {
        // Each collected resource maps a level to a form XObject. The XObject is named in this
        // page's dictionary and drawn, inside its own saved state, on the level resolved from that
        // key and the target level.
        o.CollectResources();
        foreach ( DictionaryEntry p in o.CollectedResources )
        {
          Pdf.PdfIndirectObject obj = p.Value as Pdf.PdfIndirectObject;
          string n = Resources.RegisterXObject( obj );
          PdfContentWriter c = (PdfContentWriter)this[ ResolveLevel( this[ (RenderLevel)p.Key ], level ) ];
          c.Begin();
          c.SaveState();
          c.DrawXObject( n );
          c.RestoreState();
          c.End();
        }
      }
      //---
      Writer.RestoreState();
    }
  }
}
