/*
 * Hands out shared font and image resources for a PublishingContext and counts how often each one
 * is requested. Each public Create method builds a fresh resource and passes it to a private Add.
 * Add looks the resource up in a ChainedDictionary keyed by the resource itself. A first request
 * stores it with count 1, and a later request for an equal resource raises the count and returns
 * the instance already stored. Fonts and images are kept in separate dictionaries.
 */
using System;
using Dalronia.Collections;
using Dalronia.Drawing.Layout;
using Dalronia.Publisher.Layout;
using Dalronia.Publisher.Rendering;

namespace Dalronia.Publisher.Collections
{
	using FontResource = Dalronia.Drawing.Markup.Fragments.FontResource;
	using ImageResource = Dalronia.Drawing.Markup.Fragments.ImageResource;
	/// <summary>Кэширует ресурсы шрифтов и изображений</summary>
	public class ResourceRegistry
	{
		/// <summary>Родительский экземпляр <see cref="PublishingContext"/></summary>
		private PublishingContext context;
		/// <summary>Кэш шрифтов</summary>
		private readonly ChainedDictionary<FontResource, Int32> fonts = new ChainedDictionary<FontResource, Int32>();
		/// <summary>Кэш изображений</summary>
		private readonly ChainedDictionary<ImageResource, Int32> images = new ChainedDictionary<ImageResource, Int32>();
		/// <summary>Инициализирует новый экземпляр класса</summary>
		/// <param name="context">Родительский экземпляр</param>
		internal ResourceRegistry(PublishingContext context)
		{
			// In the code here, the context is used only for the style lookup when an image is
			// created by style name.
			this.context = context;
		}
		/// <summary>Создаёт ресурс изображения</summary>
		public ImageResource CreateImage(ShapeBase shape, PageBuilder page)
		{
			var resource = new ImageResource(shape, page);
			return Add(resource);
		}
		/// <summary>Создаёт ресурс изображения по имени стиля</summary>
		public ImageResource CreateImage(String name, PageBuilder page)
		{
			var resource = new ImageResource(context.Styles[name, page], page);
			return Add(resource);
		}
		/// <summary>Возвращает закэшированный ресурс изображения, увеличивая счётчик использования</summary>
		private ImageResource Add(ImageResource resource)
		{
			// The hash is computed once and passed to both FindEntry and AddEntry.
			var hash = images.GetHashCode(resource);
			var index = images.FindEntry(resource, hash);
			if (index == -1)
			{
				images.AddEntry(hash, resource, 1);
				return resource;
			}
			else
			{
				// The count is changed through a ref into the entry array, so the increment lands
				// in the stored entry; for example, a third request for an equal image leaves its
				// count at 3. The stored Key is returned rather than the new argument, so all
				// callers share the first instance.
				ref Int32 count = ref images.Entries[index].value;
				count++;
				return images.Entries[index].Key;
			}
		}
		/// <summary>Создаёт ресурс шрифта</summary>
		public FontResource CreateFont(String name, ShapeBase shape, Boolean flag, PageBuilder page)
		{
			var resource = new FontResource(shape, flag, name, page);
			return Add(resource);
		}
		/// <summary>Возвращает закэшированный ресурс шрифта, увеличивая счётчик использования</summary>
		private FontResource Add(FontResource resource)
		{
			var hash = fonts.GetHashCode(resource);
			var index = fonts.FindEntry(resource, hash);
			if (index == -1)
			{
				fonts.AddEntry(hash, resource, 1);
				return resource;
			}
			else
			{
				// As with images, the font's count rises in place and callers get the font
				// instance stored first.
				ref Int32 count = ref fonts.Entries[index].value;
				count++;
				return fonts.Entries[index].Key;
			}
		}
	}
}
