/*
 * Processes a part that links to slide layouts. The constructor adds the document's root slide
 * processor for every slide-layout relationship, and Process runs those processors before this
 * part's own background and children. When content attribute 4832 reads "0", the layout processors
 * skip their children, but this part's children are still processed.
 */
using System;
using System.Collections.Generic;
using Dalronia.Packaging;
using Dalronia.Xml.Attributes;

namespace Dalronia.PresentationExport
{
    using IRenderContext = Dalronia.Publisher.Rendering.IProcessingContext;
    using XmlElement = Dalronia.Numbering.StyledElement;
    using Dalronia.Charting;
    using Dalronia.Publisher.Rendering;

    class ImageGroupProcessor : ElementProcessor
    {
        private List<ThemeProcessor> subProcessors = new List<ThemeProcessor>();

        public ImageGroupProcessor(PackagePart part, PresentationDocument document)
            : base(part, document)
        {
            // Each matching relationship adds document.RootSlide again, so two layout links make
            // the root slide run twice.
            foreach (KeyValuePair<string, PackageRelationship> relationship in part.Relationships)
            {
                if (relationship.Value.Type == RelationshipType.SlideTypes.SlideLayout)
                {
                    subProcessors.Add(document.RootSlide);
                }
            }
        }

        public void Process(IRenderContext context, BoundingBox bounds, Int32 index)
        {
            XmlElement content = (ResourceContainer.XmlContent as XmlElement);
            Boolean visible = true;
            if (content.Attributes[4832] != null && ((AttributeValue)content.Attributes[4832]).ToString().Equals("0"))
            {
                visible = false;
            }
            foreach (ThemeProcessor processor in subProcessors)
            {
                processor.Process(context, bounds, index, visible);
            }
            // Calls the four-argument base Process with processChildren set to true.
            Process(context, bounds, index, true);
        }

        public List<ThemeProcessor> SubProcessors
        {
            get
            {
                return subProcessors;
            }
        }
    }
}
