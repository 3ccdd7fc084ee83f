/*
 * Registers the "w" prefix for the 2003 WordprocessingML namespace and turns a source document
 * into laid-out pages. Process applies styles through a CSS parser built from the publisher's
 * reader. It then hooks an image resolver onto the content so that "wordml:" sources are served
 * from the processing state's image table, and finally builds the body and lays it out. The
 * settings and component set passed to the constructor are shared by every Process call.
 */
using System;
using Dalronia.Xml;
using Dalronia.Xml.Styles;
using Dalronia.Publisher;
using Dalronia.Publisher.Layout;
using Dalronia.Publisher.Rendering;
using Dalronia.IO;
using Dalronia.Collections;
using Dalronia.Components;
using Tag = Dalronia.Tag;

namespace Dalronia.Formatting.Presets
{
	using DocumentSettings = Dalronia.Components.ComponentGroup;
	using PageBounds = Dalronia.BoundingBox;
	using ProcessingState = global::DocumentExport.DocxTransformer;
	using XmlReaderSource = Dalronia.Components.ElementNode;
	public class WordMlFormatter : ITransformStep, INamed
	{

		#region Fields

		private readonly DocumentSettings _processingInstructions;
		private readonly ComponentSet _repeatingPartsProcessingInstructions;
		private readonly Dalronia.Collections.ChainedDictionary<Tag, Tag> _rootPatterns;
		private readonly Dalronia.Xml.QualifiedName[] _xslImports;
		private readonly DocumentPublisher _publisher;

		#endregion

		#region Constructors

        public WordMlFormatter(DocumentPublisher publisher, DocumentSettings settings, ComponentSet components)
		{
			this._publisher = publisher;
			this._processingInstructions = settings;
			this._repeatingPartsProcessingInstructions = components;
			// Two handlers: the component set's Target first, then the settings' Component01.
			_xslImports = new Dalronia.Xml.QualifiedName[] { components.Target, settings.Component01 };
			_rootPatterns = new Collections.ChainedDictionary<Tag, Tag>();
            // Both the prefix and the namespace are interned through the publisher's node cache
            // before they are stored.
            _rootPatterns.Add(publisher.NodeCache.Intern("w"), publisher.NodeCache.Intern("http://schemas.microsoft.com/office/word/2003/wordml"));
		}

		#endregion

		#region ITransformStep Members

		public DocumentSettings Settings
		{
			get { return _processingInstructions; }
		}

		/// <summary>
		/// Element name for source document root element.
		/// </summary>
		public Dalronia.Collections.ChainedDictionary<Tag, Tag> TagMap2
		{
			get { return _rootPatterns; }
		}

		/// <summary>
		/// List of XSL transformations, which can be imported from XSL style sheet.
		/// </summary>
		public Dalronia.Xml.QualifiedName[] Handlers
		{
			get { return _xslImports; }
		}

		public PageBuilder Process(Dalronia.Xml.IXmlNode sourceDocument, StyleSheet styleSheet, IProcessingContext publisherOption, Log log, PageBounds bounds)
		{
            // A fresh state is created on each call, and the image resolver below reads image
            // streams from it.
            ProcessingState userData = new ProcessingState(sourceDocument.Content, _processingInstructions);

            PropertyRegistry registry = _publisher.DocumentReader;
            CssParser parser = new CssParser(_publisher.DocumentReader.Names, _publisher.NodeCache, registry.Entries);

            StyleResolver conv = new StyleResolver(sourceDocument.Content.Owner, _processingInstructions.CssData, parser);
			conv.ApplyStyles(sourceDocument, PrintFlags.All);

            // Each call adds another handler to the content's SourceResolving event, and nothing
            // here removes handlers added by earlier calls.
            sourceDocument.Content.SourceResolving += new XmlTree.SourceResolver(new ImageResolver(userData).ResolveResource);

			ReportFormatter _job = new ReportFormatter(sourceDocument.Content.Source, _publisher, publisherOption, bounds, _processingInstructions);

            // The cast throws InvalidCastException unless the source node is an ElementNode, the
            // type behind the XmlReaderSource alias.
            _job.BuildBody((XmlReaderSource)sourceDocument);

			_job.Layout();

			// The formatter itself is returned as the PageBuilder, after Layout has already run.
			return _job;
		}

		public string Name
		{
			get
			{
				return "Office2003Xml";
			}
		}

		public bool CanExport
		{
			get
			{
				return false;
			}
		}

		#endregion

        /// <summary>
        /// Captures the processing state for use by the SourceResolving callback.
        /// </summary>
        private class ImageResolver
        {
            private ProcessingState _userData;

            public ImageResolver(ProcessingState userData)
            {
                _userData = userData;
            }

            /// <summary>
            /// Returns null for any path that does not start with "wordml:".
            /// </summary>
            internal DataSource ResolveResource(string path, string outputFileExtension, FileProvider context, XmlTree tree, IXmlNode doc)
			{
                if (path.StartsWith("wordml:"))
				{
					// The image table is indexed by the full prefixed path, not by the trimmed
					// name.
					System.IO.Stream stream = _userData.Images[path];

					DataSource result = DataSource.Create(stream, tree.Source.Location, outputFileExtension, null, string.Format("{0}#{1}", tree.Source.Location, path.Substring(9)), false, context);

					// When no output extension was requested, the extension is taken from the
					// image name, such as ".png", and is marked as explicit.
					if (result != null && string.IsNullOrEmpty(outputFileExtension))
					{
						result.Extension = System.IO.Path.GetExtension(path.Substring(9));
						result.HasExplicitExtension = true;
					}
					return result;
				}
				return null;
			}
        }	
	}
}
