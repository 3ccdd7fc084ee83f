/*
 * Registers a MathML step. The constructor builds a schema over the publisher's node cache and
 * document reader, maps the prefix m to the MathML namespace, and exposes the schema's root
 * element as the single handled name. Processing does not lay out formulas; it hands the node to
 * NotFoundPlaceholderFormat, and CanExport is false.
 */
using Dalronia.Collections;
using Dalronia.Publisher;
using Dalronia.Publisher.Layout;
using Dalronia.Publisher.Rendering;
using Dalronia.Xml.Styles;

namespace Dalronia.Xml.MathMl
{
	using PageBounds = Dalronia.BoundingBox;
	using ParseNode = Dalronia.Xml.QualifiedName;
	public class MathMlProcessor : ITransformStep, INamed
	{
		private readonly MathMlSchema schema;

		private readonly TagTable tags;

		private readonly ChainedDictionary<Tag, Tag> namespaces;

		private readonly ParseNode[] handlers;

		public string Name => "MathML";

		public bool CanExport => false;

		public ParseNode[] Handlers => handlers;

		ChainedDictionary<Tag, Tag> ITransformStep.TagMap2 => namespaces;

		public MathMlProcessor(DocumentPublisher publisher)
		{
			tags = publisher.NodeCache;
			schema = new MathMlSchema(tags, publisher.DocumentReader);
			namespaces = new ChainedDictionary<Tag, Tag>();
			namespaces.Add(tags.Register("m", 2258), tags.Intern("http://www.w3.org/1998/Math/MathML"));
			handlers = new ParseNode[1]
			{
				schema.RootElement
			};
		}

		/// <summary>
		/// Each call creates a new placeholder formatter and returns whatever page builder it
		/// produces.
		/// </summary>
		public PageBuilder Process(IXmlNode node, StyleSheet styleSheet, IProcessingContext context, Log log, PageBounds bounds)
		{
			return new NotFoundPlaceholderFormat().Process(node, styleSheet, context, log, bounds);
		}
	}
}
