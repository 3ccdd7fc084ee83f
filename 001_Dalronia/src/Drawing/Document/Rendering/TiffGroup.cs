/*
 * A page whose content lives in ContentRecorder levels; Render replays each level in the order the
 * levels collection enumerates them. AddPosition places another TiffGroup by adding a
 * TransformedElement to the matching level. That element points at the source recorder, so the
 * source content is replayed at render time rather than copied.
 */
using Dalronia.Drawing.Document.Faces;
using Dalronia.Drawing.Document.Content;
using Dalronia.Drawing.Document.Rendering.Preview;
using Dalronia.Drawing.Fonts2;

namespace Dalronia.Drawing.Document.Rendering
{
	internal class TiffGroup : Page2
	{
		public TiffGroup( TiffDocument document, Dalronia.Core.Rectangle2 bounds ) : base( document, bounds )
		{
			Writer = this[ new OutlineLevel() ];
		}
		
		public void Render( System.Drawing.Graphics graphics, AffineMatrix matrix, VisibilityOptions options )
		{			
			foreach( ContentRecorder pattern in levels.Values )				
				pattern.Render( graphics, matrix, options );
		}
		
		protected override ContentWriter CreateLevel( OutlineLevel level )
		{
			return new ContentRecorder( this, level );
		}

		public override void AddPosition( Page2 source, Dalronia.Core.Rectangle2 position, OutlineLevel level )
		{
			base.AddPosition( source, position, level );
			
			TiffGroup group = source as TiffGroup;
			if( group != null )
			{
				foreach( ContentRecorder recorder in group.LevelValues )
				{
					// target.State is the style in effect on the receiving recorder, and the new
					// element captures that style's transform and owner when it is built.
					ContentRecorder target = this[ ResolveLevel( recorder, level ) ] as ContentRecorder;
					target.Begin();
					target.AddCommand( new TransformedElement( target.State, recorder, target ) );
					target.End();
				}
			}
		}	
	}
}
