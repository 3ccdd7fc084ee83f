using Dalronia.Xml;
using Dalronia.Xml.Styles;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Css.Attributes;
using Dalronia.Components;
using Dalronia.Publisher;
using Dalronia.Publisher.Rendering;
using Dalronia.Collections;
using Dalronia.Drawing;
using Dalronia.IO;
using Dalronia.Xml.Collections;
using Dalronia.Publisher.Layout;
using Dalronia.Drawing.Colors;
using Dalronia.Layout.Attributes;

namespace Dalronia.Layout
{
	using PageBounds = Dalronia.BoundingBox;
	public class VmlProcessor : ITransformStep, INamed
	{
		/// <summary>
		/// Владелец.
		/// </summary>
		private readonly VmlSettings settings;

		/// <summary>
		/// Контекст.
		/// </summary>
		private readonly DocumentPublisher publisher;

		/// <summary>
		/// Обрабатываемые тэги.
		/// </summary>
		private readonly QualifiedName[] handlers;

		/// <summary>
		/// Провайдер.
		/// </summary>
		private readonly FileProvider fileProvider;
		
		/// <summary>
		/// Тэги, от которых зависит обработка.
		/// </summary>
		private readonly ChainedDictionary<Tag,Tag> tagMap = new ChainedDictionary<Tag, Tag>();

		/// <summary>
		/// Создает экстендер для обработки VML-тэгов.
		/// </summary>
		/// <param name="settings">Владелец.</param>
		/// <param name="publisher">Контекст.</param>
		public VmlProcessor(VmlSettings settings, DocumentPublisher publisher)
		{
			this.settings = settings;
			this.publisher = publisher;
			this.fileProvider = publisher.InputOptions;
			// The handled tags are fixed here from the settings, in this order, and exposed
			// unchanged through Handlers.
			this.handlers = new QualifiedName[]{
					settings.GroupTag,
					settings.ShapeTag,
					settings.LineTag,
					settings.RectTag,
					settings.RoundRectTag,
					settings.ArcTag,
					settings.PolylineTag,
					settings.OvalTag,
					settings.ImageTag};
		}

		/// <summary>
		/// Название расширения.
		/// </summary>
		public string Name
		{
			get { return "VML"; }
		}

		public bool CanExport
		{
			get
			{
				return true;
			}
		}
		
		public ChainedDictionary<Tag, Tag> TagMap2
		{
			get
			{
				return this.tagMap;
			}
		}
		public QualifiedName[] Handlers
		{
			get
			{
				return this.handlers;
			}
			
		}

		/// <summary>
		/// Выполнение сложной обработки.
		/// </summary>
		/// <param name="node">Ведущий тэг.</param>
		/// <param name="styleSheet">Парсер.</param>
		/// <param name="context">Контекст рендеринга.</param>
		/// <param name="log">Оповещение.</param>
		/// <returns>Результат обработки.</returns>
		public PageBuilder Process(IXmlNode node, StyleSheet styleSheet, IProcessingContext context, Log log, PageBounds bounds)
		{
			PageBuilder result = new PageBuilder(node.Content.Source);
			CssParser parser = new CssParser(
					this.publisher.DocumentReader.Names,
			this.publisher.NodeCache, this.publisher.DocumentReader.Entries);
			StyleResolver resolver = new StyleResolver(node.Content.Owner,
			this.settings.DefaultStyles, parser);
			// Styles are resolved on the node before the renderer is built, so the renderer sees
			// the computed attributes.
			resolver.ApplyStyles(node, PrintFlags.All);
			// The reader is stored in the node's user data before rendering, so later code reading
			// it gets the document reader.
			node.Content.UserData = this.publisher.DocumentReader;
			SvgRenderer renderer =new SvgRenderer(node.Content, bounds, settings, 
					this.fileProvider, context.Factory.Configuration, context.Log);
			// The bounds argument is used only by the renderer; the area and binding are built on
			// fresh bounds from PageBounds.Empty.
			bounds = PageBounds.Empty();
			PropertyBinding binding = new PropertyBinding(result, bounds);
			int areaId = context.Open(bounds, binding);
			// Without a source canvas nothing is drawn, but the area is still opened and closed
			// and the empty binding is still added to the result.
			if (context.Source != null)
			{
				renderer.Canvas = context.Source;
				renderer.SetPage(binding);
				((LayoutBox)node).Render(renderer);
			}
			// Close takes the id that Open returned, so the two calls must stay paired
			// around the drawing.
			context.Close(areaId);
			result.Blocks.Add(binding);
			return result;
		}
	}
}
