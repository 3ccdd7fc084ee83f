/*
 * Represents a placed image in recorded graphics content and holds a counted reference to its
 * shared ImageEntry: each Create overload calls AddRef and Dispose releases it. WriteAll emits the
 * element unchanged, and ShapeGroup.WriteAll may fold a parent group's matrix into it. Process
 * hands the element to ResourceVisitor.VisitImageElement.
 */
namespace Dalronia.Drawing.Document.AltXml.Graphics
{
using Rectangle2 = Dalronia.Core.Rectangle2;
	using System;
	using System.Collections;
	using System.Drawing;
	using System.Drawing.Imaging;

	using Dalronia.Core;

	using Dalronia.Drawing.Output.Alt;
	using Dalronia.Drawing.Document.AltXml;
	using Dalronia.Drawing.Document.AltXml.Resources;

	internal class ImageElement : IAltGraphicsSink, IDisposable
	{
		/// <summary>
		/// Null when no transform was given; Combine in ShapeGroup treats a null inner matrix as
		/// the identity.
		/// </summary>
		internal AffineMatrix matrix;
		internal Resources.ImageEntry image;
		internal Rectangle2 position;

		public static ImageElement Create(Resources.ImageEntry image, Rectangle2 position)
		{
			ImageElement result = new ImageElement();
			result.image = image;
			image.AddRef();
			result.position = position;
			return result;
		}

		public static ImageElement Create(Resources.ImageEntry image, 
			Rectangle2 position, AffineMatrix m)
		{
			ImageElement result = new ImageElement();
			result.image = image;
			image.AddRef();
			result.position = position;
			result.matrix = m;
			return result;
		}

		public void Dispose()
		{
			// The field is cleared after Release, so a second Dispose does not release the entry
			// again.
			if (this.image != null)
			    image.Release();
			image = null;
		}

		public void WriteAll(ArrayList result)
		{
			result.Add(this);
		}

		public void Process(ResourceVisitor context)
		{
			context.VisitImageElement(this);
		}

		public ImageElement()
		{
		}
	}
}
