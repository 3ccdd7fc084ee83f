/*
 * Registers XSL-FO as a named processor and turns a parsed FO tree into laid-out pages. The
 * constructor builds the options from the publisher context first, because the shared
 * ElementFormatter takes their settings. Process hands the root, the paper setting of the render
 * target and the bounds to an XslFoFormatter, then returns that formatter as the page set.
 */
using Dalronia.Collections;
using Dalronia.Publisher;
using Dalronia.Publisher.Paging;
using Dalronia.Publisher.Reading.Alt;
using Dalronia.Publisher.Rendering;
using Dalronia.Xml.Css;
using Dalronia.Xml.Layout.Formatting;
using Dalronia.Xml.PageLayout.Elements;

namespace Dalronia.Xml.Embedding
{
	using ElementDefinition = Dalronia.Xml.QualifiedName;
	internal class XslFoPublisher : IProcessor, INamedItem
	{
		#region Constructors

		public XslFoPublisher([Dalronia.CodeMarkers.Tracked] PublisherContext context)
		{
            TagTable tags = context.Tags;
            options = new AltOptions(context);
            this.elementFormatter = new ElementFormatter(tags, context, options.Settings);
            this.context = context;

            // The fo prefix is the only mapping, bound to the XSL Format namespace.
            Tag foTag = tags.GetTag("fo", 2153);
            this.mappings = new TagMap<Tag, Tag>(){
                { foTag, tags.GetNamespace("http://www.w3.org/1999/XSL/Format") }
            };

            // A one-element array holding the formatter's definition.
            this.attachments = new ElementDefinition[] {elementFormatter.Definition};
        }

		#endregion

        private readonly ElementFormatter elementFormatter;

        private readonly ElementDefinition[] attachments;

        private readonly TagMap<Tag, Tag> mappings;

        private readonly PublisherContext context;
        private readonly AltOptions options;

        #region IProcessor Members

        public AltOptions Options
        {
            get { return this.options; }
        }

        public string Name
		{
			get { return "XSL-FO"; }
		}

		public bool IsEnabled
		{
			get { return false; }
		}

        public ElementDefinition[] Attachments
		{
			get { return attachments; }
		}

        public TagMap<Tag, Tag> Mappings
		{
			get { return mappings; }
		}

        public string[] Aliases
        {
            get { return null; }
        }
		
		public PageSet Process(IXmlNode root, StyleSheet styleSheet, IRenderContext renderContext, Log log, BoundingBox bounds)
		{
            // The root must be an FoElement, and the target's Paper setting must be an
            // FoInputElement, because both are cast directly.
            XslFoFormatter formatter = new XslFoFormatter((FoElement)root, elementFormatter, (Dalronia.Publisher.Configuration.FoInputElement)renderContext.Target.Settings[Dalronia.Configuration.PageSetting.Paper], this.context, renderContext, bounds);
			// Formatting runs first, then rendering begins on the target device, and pages are
			// laid out last.
			formatter.FormatWithLog(log);
            formatter.BeginRender(renderContext.Target,renderContext.Target.Device);

			formatter.LayoutPages();
			return formatter;
		}

		#endregion
	}
}
