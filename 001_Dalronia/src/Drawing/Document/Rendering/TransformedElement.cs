/*
 * Replays the content of another ContentRecorder, held in the target field, under an extra
 * transform fixed at construction. That transform is a clone of the style's transform, so later
 * style changes do not move it, multiplied by two vertical flips that use each recorder's page
 * height. Render applies it to a clone of the parent matrix, leaving the caller's matrix
 * unchanged.
 */
using System.Collections;
using System.Drawing;

using Dalronia.Core;
using Dalronia.Drawing.Document.Content;
using Dalronia.Drawing.Fonts2;
using Dalronia.Drawing.Document.Rendering.Preview;

namespace Dalronia.Drawing.Document.Rendering
{
	internal class TransformedElement : ElementBase
	{
		protected ContentRecorder target;
		protected AffineMatrix transform;

		public TransformedElement( PathStyle style, ContentRecorder source, ContentRecorder recorder )
		{
			ShowFlag = PrintFlag = true;
			target = source;
			ParentFilter = style.Owner;
			transform = style.Transform.Clone();
			transform.Multiply( new AffineMatrix( 1, 0, 0, -1, 0, recorder.PageHeight ) );
			transform.Multiply( new AffineMatrix( 1, 0, 0, -1, 0, source.PageHeight ) );
		}
		
		public override void Render( System.Drawing.Graphics graphics, System.Collections.Stack stack, AffineMatrix parent, VisibilityOptions options )
		{
			if( Visible( options ) )
			{	
				AffineMatrix matrix = parent.Clone();
				matrix.Multiply( transform );
				target.Render( graphics, matrix, options );				
			}
		}
	}
}
