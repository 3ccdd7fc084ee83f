/*
 * Wraps palettes, annotation names and render options in image or font resources, and passes each
 * through a map that keeps an int count per resource. Both Add methods hash the new object and
 * store it with count 1 when its index is -1; otherwise they raise the count at that index.
 */
using Dalronia.Collections;
using Dalronia.Text;
using Dalronia.Publisher.Documents;

namespace Dalronia.Publisher.Collections
{
    using FontResource = Dalronia.Drawing.Markup.Fragments.FontResource;
    using ImageResource = Dalronia.Drawing.Markup.Fragments.ImageResource;
    /// <summary>Provides shared font and image resources and counts how often each one is requested.</summary>
    internal class ReferenceCountRegistry
    {
		private readonly KeyValueMap<FontResource, int> fonts = new KeyValueMap<FontResource, int>();

		private readonly KeyValueMap<ImageResource, int> images = new KeyValueMap<ImageResource, int>();

		/// <summary>
		/// Used only to resolve named images through its Annotations indexer.
		/// </summary>
		private Document2 document;

		internal ReferenceCountRegistry(Document2 document)
		{
			this.document = document;
		}

		public ImageResource GetImage(Palette palette, RenderOptions options)
		{
			return Add(new ImageResource(palette, options));
		}

		public ImageResource GetImage(string name, RenderOptions options)
		{
			return Add(new ImageResource(document.Annotations[name, options], options));
		}

		private ImageResource Add(ImageResource image)
		{
            int hashCode = images.GetHashCode(image);
			int index = images.n245F(image, hashCode);
			if (index == -1)
			{
                images.n1CAD(hashCode, image, 1);
				return image;
			}
            // Taken by ref so that the increment writes into the array element itself.
            ref KeyValueMap<ImageResource, int>.n2465 @ref = ref images.n1CAC[index];
			@ref.value++;
            // Returns the stored entry's n0D7A, not the image the caller just built.
            return images.n1CAC[index].n0D7A;
		}

        public FontResource GetFont(string fontName, Palette palette, bool embedded, RenderOptions options)
		{
			return Add(new FontResource(palette, embedded, fontName, options));
		}

		private FontResource Add(FontResource font)
		{
            int hashCode = fonts.GetHashCode(font);
			int index = fonts.n245F(font, hashCode);
			if (index == -1)
			{
                fonts.n1CAD(hashCode, font, 1);
				return font;
			}
            ref KeyValueMap<FontResource, int>.n2465 @ref = ref fonts.n1CAC[index];
			@ref.value++;
            return fonts.n1CAC[index].n0D7A;
		}
	}
}
