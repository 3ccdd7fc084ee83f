/*
 * Collects the slide-layout parts related to this document, builds a processor for each one, and
 * initializes the layouts' masters, the layouts themselves and finally this document, in that
 * order. Each level receives a fresh states stack holding the slide bounds and an identity matrix.
 * It also receives the shape map filled by the level above, passed in as its shared shapes. The
 * root ContentGroup of every processor is gathered in Groups. BuildPages must run before Process,
 * which draws every layout before this document's own content.
 */
using System;
using System.Collections.Generic;

using Dalronia.Collections;
using Dalronia.Drawing;
using Dalronia.Packaging;
using Dalronia.Publisher.Rendering;

namespace Dalronia.PresentationExport
{
    using IRenderContext = Dalronia.Publisher.Rendering.IProcessingContext;
    using AffineMatrix = Dalronia.Drawing.Matrix2;
    using ResourceTable = Dalronia.Components.LevelCounter;
    class Document2 : ElementProcessor
    {
        private ResourceTable resources;

        private List<ImageGroupProcessor> pages = new List<ImageGroupProcessor>();

        public List<ImageGroupProcessor> Pages
        {
            get { return pages; }
            set { pages = value; }
        }

        public ResourceTable Resources
        {
            get { return resources; }
            set { resources = value; }
        }

        private List<ContentGroup> groups = new List<ContentGroup>();

        public List<ContentGroup> Groups
        {
            get { return groups; }
            set { groups = value; }
        }

        public Document2(PackagePart part, PresentationDocument presentation)
            : base(part, presentation)
        {
            resources = new ResourceTable(0);
        }

        public void BuildPages()
        {
            // A single map shared by all layouts. It is filled as each layout initializes and is
            // finally handed to this document as its shared shapes.
            TagMap<ShapeKey, ShapeElement> layoutShapes = new TagMap<ShapeKey, ShapeElement>();

            foreach (KeyValuePair<String, PackageRelationship> relationship in ResourceContainer.Relationships)
            {
                if (relationship.Value.Type == RelationshipType.SlideTypes.SlideLayout)
                {
                    ImageGroupProcessor page = new ImageGroupProcessor(relationship.Value.GetTargetPart(), RenderContext);
                    // Each layout gets its own master shape map, filled by its masters and then
                    // passed to the layout.
                    TagMap<ShapeKey, ShapeElement> masterShapes = new TagMap<ShapeKey, ShapeElement>();

                    Stack<GraphicsState> masterStates = new Stack<GraphicsState>();
                    masterStates.Push(new GraphicsState(RenderContext.SlideBounds, new AffineMatrix(1, 0, 0, 1, 0, 0)));
                    // Masters are initialized before their layout, so masterShapes is populated
                    // when page.Initialize reads it. They are passed null, as there is no level
                    // above them.
                    foreach (ThemeProcessor master in page.SubProcessors)
                    {
                        master.Initialize(masterStates, masterShapes, null);
                        groups.Add(master.ChildProcessor);
                    }

                    Stack<GraphicsState> pageStates = new Stack<GraphicsState>();
                    pageStates.Push(new GraphicsState(RenderContext.SlideBounds, new AffineMatrix(1, 0, 0, 1, 0, 0)));
                    page.Initialize(pageStates, layoutShapes, masterShapes);
                    groups.Add(page.ChildProcessor);


                    pages.Add(page);
                }
            }

            {
                Stack<GraphicsState> states = new Stack<GraphicsState>();
                states.Push(new GraphicsState(RenderContext.SlideBounds, new AffineMatrix(1, 0, 0, 1, 0, 0)));

                {
                    TagMap<ShapeKey, ShapeElement> shapes = new TagMap<ShapeKey, ShapeElement>();
                    // Runs after the loop, so layoutShapes already holds the shapes of every
                    // layout.
                    Initialize(states, shapes, layoutShapes);
                    groups.Add(ChildProcessor);
                }

            }

        }

        /// <summary>
        /// Pages are processed first, then this document's own content through the base overload,
        /// so the document's shapes are drawn over the layouts.
        /// </summary>
        public void Process(IRenderContext context, BoundingBox bounds, int pageNumber)
        {
            foreach (ImageGroupProcessor page in pages)
            {
                page.Process(context, bounds, pageNumber);
            }

            this.Process(context, bounds, pageNumber, true);
        }
    }
}
