/*
 * Keeps an image and the page rectangle it is stretched into. On Render it draws the image with
 * Graphics.DrawImage, but only when the inherited visibility check accepts the given options. The
 * stack and matrix arguments play no part; placement comes from the stored rectangle plus whatever
 * transform the graphics already carries.
 */
using System.Collections;
using System.Drawing;

using Dalronia.Core;
using Dalronia.Drawing.Document.Content;
using Dalronia.Drawing.Fonts2;
using Dalronia.Drawing.Document.Rendering.Preview;

namespace Dalronia.Drawing.Document.Rendering
{	
	internal class ImageElement : ElementBase		
	{
		protected System.Drawing.Image image;
		protected Dalronia.Core.Rectangle2 position;

		public ImageElement( System.Drawing.Image image, Dalronia.Core.Rectangle2 position, Dalronia.Drawing.Document.Content.IVisibilityRule rule )
		{
			ShowFlag = PrintFlag = true;
			this.image = image;
			this.position = position;
			ParentFilter = rule;
		}

		public System.Drawing.Image Image
		{
			get { return image; }
		}

		public Dalronia.Core.Rectangle2 Position
		{
			get { return position; }
		}

		public override void Render( System.Drawing.Graphics graphics, System.Collections.Stack stack, AffineMatrix matrix, VisibilityOptions options )
		{
			if( Visible( options ) )
				graphics.DrawImage( image, (RectangleF)position );
		}
	}
}
