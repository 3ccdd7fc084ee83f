/*
 * Supplies fonts, ICC color spaces and imported images to drawing code, and caches the color
 * spaces and images for the provider's lifetime. Fonts come from the collection held by the config
 * node's "font" child; they are either resolved through a FontMatcher, which receives this
 * provider back as an argument, or looked up in that collection by file path. Color spaces and
 * images are created on first request and kept in hashtables keyed by string. Two events let
 * subscribers veto a font request or be told a render finished. Dispose releases the cached images
 * and calls Initialize on every font entry.
 */
using System;
using System.Collections;
using System.Resources;
using Dalronia.Drawing.Fonts;
using Dalronia.Drawing.Fonts2;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Document;
using Dalronia.Drawing.Document.Faces;
using Dalronia.Core;

namespace Dalronia.Drawing
{
	internal class FontProvider : IDisposable
	{
		/// <summary>
		/// The config node given to the constructor; its "font" child supplies the font collection
		/// and an optional cache file path.
		/// </summary>
		private Core.ConfigNode config;
		private ProgressTracker xmlOptions;
		/// <summary>
		/// Never null after construction, because both constructors fall back to a new FontMatcher.
		/// </summary>
		private FontMatcher metrics;
		private Fonts2.FontInfo.FontCollection fonts;
		private Dalronia.Drawing.Document.Faces.ImageImporterRegistry imageRegistry;

		/// <summary>
		/// Only the second constructor sets these; the first leaves both false.
		/// </summary>
		public bool AllowOverflow = false, ClipToPage = false;

        /// <summary>
        /// Passed to the image importer on every import.
        /// </summary>
        public ArrayList resourceList = new ArrayList();

        #region Определения

        #region Events

        /// <summary>
        /// Add and remove are marked Synchronized, so subscribing and unsubscribing lock on this
        /// instance.
        /// </summary>
        private event NodePredicate handlers;
		public event NodePredicate FontRequested
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				handlers += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				handlers -= value;
			}
		}

		private event NodeAction drawFontWarning;
		public event NodeAction RenderCompleted
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				drawFontWarning += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				drawFontWarning -= value;
			}
		}

		/// <summary>
		/// Calls handlers from the last subscribed to the first and stops at the first one that
		/// returns false. Returns true when there are no handlers or every handler agrees.
		/// </summary>
		public bool RaiseFontRequested(FontInfo fontInfo)
		{
			if (handlers != null)
			{
				Delegate[] delegates = handlers.GetInvocationList();
				for (int i = delegates.Length - 1; i >= 0;--i)
				{
					if (!((NodePredicate)delegates[i])(fontInfo))
						return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Calls every handler from the last subscribed to the first. Unlike RaiseFontRequested, no
		/// handler can stop the rest from running.
		/// </summary>
		public void RaiseRenderCompleted(IFont font)
		{
			if (drawFontWarning != null)
			{
				Delegate[] delegates = drawFontWarning.GetInvocationList();
				for (int i = delegates.Length - 1; i >= 0;--i)
				{
					((NodeAction)delegates[i])(font);
				}
			}
		}
		#endregion

		/// <summary>
		/// Maps a color key to its IccColorSpace.
		/// </summary>
		private Hashtable colorSpaces = new Hashtable();
		/// <summary>
		/// Maps a color key to the unique name assigned when its color space was created.
		/// </summary>
		private Hashtable colorNames = new Hashtable();
		private Hashtable images = new Hashtable();

		#region Constructor

		public FontProvider(FontMatcher ioptions, ProgressTracker tracker, Core.ConfigNode config)
		{
            // The "font" child must be a FontConfig; otherwise cfg is null and the next line
            // throws a NullReferenceException.
            Dalronia.Drawing.Fonts.FontConfig cfg = config.GetChild("font") as Dalronia.Drawing.Fonts.FontConfig;
			fonts = cfg.Entries;
            this.config = config;
            // The cache file is loaded only when CachePath is non-empty.
            if (cfg.CachePath != null && cfg.CachePath.Length > 0)
            {
                fonts.LoadCacheFile(cfg.CachePath);
            }

			this.xmlOptions = tracker;
			metrics = ioptions;
			if (metrics == null)
			{
				metrics = new FontMatcher();
			}
			imageRegistry = ImageImporterRegistry.Instance;
		}
		public FontProvider(FontMatcher matcher, bool unusedOption1, bool unusedOption2, bool clipToPage, bool allowOverflow, ProgressTracker tracker, Core.ConfigNode config) 
		{
			AllowOverflow = allowOverflow;
			ClipToPage = clipToPage;
            Dalronia.Drawing.Fonts.FontConfig cfg = config.GetChild("font") as Dalronia.Drawing.Fonts.FontConfig;
			fonts = cfg.Entries;
            if (cfg.CachePath != null && cfg.CachePath.Length > 0)
            {
                fonts.LoadCacheFile(cfg.CachePath);
            }
            this.config = config;

			this.xmlOptions = tracker;
			metrics = matcher == null ? new FontMatcher() : matcher;
			imageRegistry = ImageImporterRegistry.Instance;
		}
		#endregion
        #region Functions
        public Dalronia.Drawing.Fonts.IFont FindFont(IFontQuery query, int size, bool exactMatch, ref bool substituted)
        {
            return GetFont(query, size, exactMatch, ref substituted);
        }

        // The bidi resolver asks for a font of the query's families that holds the code, in the
        // style of the glyph's font (its third argument is that style, not a flag).
        public Dalronia.Drawing.Fonts.IFont FindFont(IFontQuery query, int code, FontStyle style, ref bool substituted)
        {
            // Matching is never exact on this path, and the code travels in GetFont's size
            // argument.
            return GetFont(new StyledFontQuery(query, style), code, false, ref substituted);
        }

        // A font query that asks for another style and otherwise answers as the query it wraps.
        private class StyledFontQuery : IFontQuery
        {
            private IFontQuery query;
            private FontStyle style;

            public StyledFontQuery(IFontQuery query, FontStyle style)
            {
                this.query = query;
                this.style = style;
            }

            public FontFamily[] Families { get { return query.Families; } }
            public float Size2 { get { return query.Size2; } }
            public FontStyle Style { get { return style; } }
            public bool IsEmbeddable { get { return query.IsEmbeddable; } }
            public ushort UnitsPerEm { get { return query.UnitsPerEm; } }
            public bool IsSymbolic { get { return query.IsSymbolic; } }
            public bool HasKerning { get { return query.HasKerning; } }
            public bool HasOutlines { get { return query.HasOutlines; } }
            public bool HasBitmaps { get { return query.HasBitmaps; } }
            public IList Entries { get { return query.Entries; } }
        }

        /// <summary>
        /// Hands this provider to the matcher so the matcher can call back into it.
        /// </summary>
        public Dalronia.Drawing.Fonts.IFont GetFont(IFontQuery query, int size, bool exactMatch, ref bool substituted)
        {
			if (metrics != null)
			{
				return metrics.FindFont(query, size, exactMatch, this, ref substituted);
			}
			return null;
        }

        public IFont GetFont(Core.Source source, IFontQuery query, bool subset)
        {
            // Only file sources are looked up, by their Text in the font collection. Any other
            // source, or a path the collection does not know, yields null.
            if (source is Core.Source.FileSource)
            {
                Dalronia.Drawing.Fonts2.FontInfo fontInfo = fonts[source.Text];
                if (fontInfo != null)
                {
                    return fontInfo.CreateFont(subset);
                }
            }
            return null;
        }

        public Fonts2.FontInfo.FontCollection Fonts
        {
            get
            {
                return fonts;
            }
        }

        /// <summary>
        /// Once a key has a name, later calls return the stored color space unchanged. If the key
        /// is new and prefix is not yet used as a name, the key gets prefix itself. Otherwise
        /// digits are appended until the name is unused: with "CS" and "CS0" already taken, the key
        /// gets "CS1".
        /// </summary>
        public IccColor.IccColorSpace GetOrCreateColor(string key, string prefix)
        {
            string name = colorNames[key] as string;
            IccColor.IccColorSpace colorSpace = colorSpaces[key] as IccColor.IccColorSpace;
            if (name == null)
            {
                if (!colorNames.ContainsValue(prefix))
                {
                    colorNames[key] = prefix;
                }
                else
                {
                    int index = 0;
                    // ContainsValue scans every stored name, so each attempt costs time in
                    // proportion to the number of colors.
                    for (; colorNames.ContainsValue(prefix + index); index++) { }
                    colorNames[key] = prefix + index;
                }
                colorSpaces[key] = colorSpace = new IccColor.IccColorSpace(key);
            }
            return colorSpace;
        }
        public ProgressTracker Resolver
        {
            get
            {
                return xmlOptions;
            }
        }

        public Dalronia.Drawing.Document.Image GetImage(Core.Source imageSource, DocumentContext context)
        {
            // A source is imported once per distinct Text. Whatever Import returns, including
            // null, is cached and not re-imported on later calls.
            if (!images.ContainsKey(imageSource.Text))
            {
                images[imageSource.Text] = imageRegistry.Import(imageSource, context, resourceList);
            }
            // The cast with as gives null if the cached entry is not an Image.
            Dalronia.Drawing.Document.Image image = images[imageSource.Text] as Dalronia.Drawing.Document.Image;
            return image;
        }
        public Core.ConfigNode Config
        {
            get
            {
                return config;
            }
        }
        public ImageImporterRegistry ImageBuilder
        {
            get
            {
                return imageRegistry;
            }
        }
        #endregion


		#endregion

        #region Устранение ресурсов

        protected bool isDisposed = false;

        public void Dispose()
        {
            // Подавить вызов финализатора.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        // disposing равно true, если освобождение выполняется явно, - из кода пользователя.
        // Если disposing равно false, значит, он вызывается из финализатора, и нет никакой
        // необходимости или возможности получения доступа к другим объектам.
        protected virtual void Dispose(bool disposing)
        {
            // The flag is set before any cleanup, so a second call does nothing.
            if (!isDisposed)
            {
                isDisposed = true;
                if (disposing)
                {
                    // Здесь освобождение управляемых ресурсов.
                    foreach (Dalronia.Drawing.Document.Image img in images.Values)
                    {
                        // Null entries can occur because failed imports are cached as null.
                        if (img != null)
                            img.Dispose();
                    }
                    images.Clear();

                    // Runs Initialize on each font entry in the shared collection, which comes
                    // from the config and not from this provider alone.
                    foreach (FontInfo value in fonts.Values)
                    {                        
                        value.Initialize();
                    }
                }
            }
        }

        #endregion
    }
}
