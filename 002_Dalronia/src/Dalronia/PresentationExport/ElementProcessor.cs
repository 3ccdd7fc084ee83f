/*
 * Renders a presentation package part. Initialize finds the body element under the part's XML root
 * and hands it to a ContentGroup; Process then draws the part's background and optionally passes
 * children to that group. The background is either an image, reached through the part's
 * relationships and drawn as a sub-context, or a paint from CreatePaint that ApplyGradient may
 * replace with a gradient. Initialize must run before Process, because RootElement and the child
 * processor are only set there. The document supplies slide bounds, the logger, the root slide's
 * colours and the stream for image resources.
 */
using System;
using System.Collections.Generic;
using Dalronia.Publisher;
using Dalronia.Packaging;
using Dalronia.Publisher.Paging;
using Dalronia.Collections;
using Dalronia.Drawing;
using Dalronia.IO;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;

namespace Dalronia.PresentationExport
{
    using IRenderContext = Dalronia.Publisher.Rendering.IProcessingContext;
    using PageSet = Dalronia.Publisher.Layout.PageBuilder;
    using XmlElement = Dalronia.Numbering.StyledElement;
    using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
    using AffineMatrix = Dalronia.Drawing.Matrix2;
    using ColorTriple = Dalronia.Drawing.Colors.GradientPoint;
    using StitchingFunction = Dalronia.Drawing.Colors.GradientBrush;
    using ColorValue2 = Dalronia.Drawing.Colors.ColorGradient;
    using Resource = Dalronia.IO.DataSource;
    using Dalronia.Charting;
    using Dalronia.Drawing.Colors;
    using Dalronia.Diagrams.Shapes;
    using Dalronia.Layout.Formatting;
    using Dalronia.Publisher.Rendering;
    using Dalronia.Publisher.Events;

    internal class ElementProcessor
    {
        internal XmlElement RootElement;
        private PackagePart part;
        private ContentGroup childProcessor;
        private PresentationDocument document;

        public ElementProcessor(PackagePart part, PresentationDocument document)
        {
            this.part = part;
            this.document = document;
        }

        internal void Initialize(Stack<GraphicsState> states, TagMap<ShapeKey, ShapeElement> shapes, TagMap<ShapeKey, ShapeElement> inheritedShapes)
        {
            XmlElement content = part.XmlContent as XmlElement;
            // Uses the root itself when that child is absent.
            RootElement = content.GetChild(536872098) as XmlElement ?? content;
            XmlElement body = RootElement.GetChild(536875979);
            // If the direct lookup fails, the children are scanned by local name id; the last
            // match wins and body stays null if none match.
            if (body == null)
            {
                foreach (IXmlNode node in RootElement.Children)
                {
                    if (node.Name.LocalName.Id == 5067)
                    {
                        body = node as XmlElement;
                    }
                }
            }
            PresentationHelpers.RewritePresentationNamespace(body);
            childProcessor = new ContentGroup(body, this, states, shapes, inheritedShapes);
        }

        public ContentGroup ChildProcessor
        {
            get
            {
                return childProcessor;
            }
        }

        public PackagePart ResourceContainer
        {
            get
            {
                return part;
            }
        }

        public PresentationDocument RenderContext
        {
            get
            {
                return document;
            }
        }

        public void Process(IRenderContext context, BoundingBox bounds, Int32 index, Boolean processChildren)
        {
            XmlElement background = RootElement.GetChild(536871353);
            if (background != null)
            {
                XmlElement properties = background.GetChild(536871361);
                if (properties != null)
                {
                    // The graphics state is saved so that the fill or image drawn here does not
                    // carry over; RestoreTo runs on both branches.
                    Int32 state = context.Source.SaveState();
                    // An image background takes precedence; colour fills are only tried when
                    // LoadImage returns null.
                    Resource image = LoadImage(properties);
                    if (image != null)
                    {
                        PageSet pages = context.Factory.Resources.GetOrAppend(image, context.Log, null);
                        // The image is obtained from the factory's resources and its first block
                        // is drawn into the slide bounds.
                        context.Source.DrawSubContext(pages.Blocks[0].Source, RenderContext.SlideBounds);
                    }
                    else
                    {
                        XmlElement solidFill = properties.GetChild(620761939);
                        ColorValue paint = null;
                        if (solidFill != null) { paint = CreatePaint(solidFill); }
                        // ApplyGradient may replace the solid paint with a gradient, leave it as
                        // is when there is no gradient element, or set it to null on empty slide
                        // bounds or missing stops, in which case nothing is filled.
                        ApplyGradient(ref paint, properties, RenderContext.SlideBounds);
                        if (paint != null)
                        {
                            context.Source.SetFillColor(paint);
                            context.Source.AddRectangle(RenderContext.SlideBounds);
                            context.Source.FillPath();
                        }
                    }
                    context.Source.RestoreTo(state);
                }
            }
            if (processChildren)
            {
                childProcessor.Process(context, index);
            }
        }

        /// <summary>
        /// Tries three child tags in order and maps the first one found through the root slide's
        /// colour table. Returns null for a null element, when none of the children exists, or when
        /// attribute 2627 reads exactly "0" or "1000".
        /// </summary>
        internal ColorValue CreatePaint(XmlElement element)
        {
            if (element == null)
            {
                return null;
            }
            XmlElement fill = element.GetChild(620762067);
            if (fill == null)
            {
                fill = element.GetChild(620761607);
            }
            if (fill == null)
            {
                fill = element.GetChild(620761600);
            }
            if (element.Attributes[2627] != null)
            {
                if (element.Attributes[2627].ToString() == "0" || element.Attributes[2627].ToString() == "1000")
                {
                    return null;
                }
            }
            if (fill != null)
            {
                return ContentFormatter.GetColor(fill, RenderContext.RootSlide.Colors);
            }
            return null;
        }

        /// <summary>
        /// The gradient element is fill itself when its code is 2351, otherwise a child of fill.
        /// Zero-area bounds or no stops set color to null with a warning; no gradient element
        /// leaves color unchanged.
        /// </summary>
        internal void ApplyGradient(ref ColorValue color, XmlElement fill, BoundingBox bounds)
        {
            if (bounds.Height == 0 || bounds.Width == 0)
            {
                RenderContext.logger.Warning(LogLevel.Element2, "No gradient bbox", this);
                color = null;
                return;
            }
            XmlElement gradient = fill.Name.Code == 2351 ? fill : fill.GetChild(620759343);
            if (gradient == null)
            {
                return;
            }
            XmlElement stops = gradient.GetChild(620759404);
            XmlElement linear = gradient.GetChild(620760036);
            double angle = 0;
            if (linear != null)
            {
                // The value is scaled by pi/10800000 and negated, so 5,400,000 gives an angle of
                // -pi/2.
                angle = -((NumberAttribute)linear.Attributes[173]).Number * Math.PI / 10800000;
            }
            // Maps the box from -0.7 to 0.7 onto bounds with the y axis flipped, then applies the
            // rotation by -angle.
            AffineMatrix transform = AffineMatrix.FromRectangles(new BoundingBox(-0.7, -0.7, 0.7, 0.7), bounds)
                .Multiply(new AffineMatrix(1, 0, 0, -1, 0, 0));
            AffineMatrix rotation = AffineMatrix.CreateRotation(-angle, 0, 0);
            transform = transform.Multiply(rotation);

            double cos = Math.Cos(angle);
            double sin = Math.Sin(angle);
            // At angle 0 scale is about 0.707, so f1 is (0, -0.707) and f2 is (0, 0.707); at pi/4
            // scale grows to 1. Both points are then passed through the inverse rotation.
            double scale = (Math.Abs(cos) + Math.Abs(sin)) / Math.Sqrt(2);
            Vector f1 = rotation.Invert().Transform(new Vector(scale * Math.Cos((-Math.PI / 2) + angle), scale * Math.Sin((-Math.PI / 2) + angle)));
            Vector f2 = rotation.Invert().Transform(new Vector(scale * Math.Cos((Math.PI / 2) + angle), scale * Math.Sin((Math.PI / 2) + angle)));
            ColorTriple start = new ColorTriple(f1);
            ColorTriple end = new ColorTriple(f2);

            List<ColorStop> stopList = new List<ColorStop>();
            if (stops == null)
            {
                RenderContext.logger.Warning(LogLevel.Element2, "No stops in gradient", this);
                color = null;
                return;
            }
            foreach (XmlElement stop in stops.Children)
            {
                // Each stop's position is its attribute divided by 100000, and the stop uses one
                // CreatePaint colour, possibly null, on both sides.
                double posit = ((NumberAttribute)stop.Attributes[4085]).Number / 100000;
                ColorValue stopColor = CreatePaint(stop);
                stopList.Add(new ColorStop(posit, stopColor, stopColor));
            }
            StitchingFunction function = new StitchingFunction(start, end, ColorValue2.WrapMode2.Clamp, (IEnumerable<ColorStop>)stopList, transform);
            ColorValue2 shading = new ColorValue2(function, 1);
            color = shading.Apply(bounds, KeepColor);
        }

        /// <summary>
        /// Identity callback, so Apply keeps the shading's colours unchanged.
        /// </summary>
        private static ColorValue KeepColor(ColorValue color)
        {
            return color;
        }

        /// <summary>
        /// Looks for an image fill under one of two child tags and follows its blip's relationship
        /// id to the target part. Returns null when there is no image fill, or logs a warning and
        /// returns null when the target part is missing.
        /// </summary>
        internal Resource LoadImage(XmlElement element)
        {
            XmlElement imageFill = element.GetChild(536871406);
            if (imageFill == null)
            {
                imageFill = element.GetChild(620757486);
            }
            if (imageFill == null)
            {
                return null;
            }
            XmlElement blip = imageFill.GetChild(620757485);
            String relationshipId = blip.Attributes[285214448].ToString();
            PackageRelationship relationship = ResourceContainer.Relationships[relationshipId];
            PackagePart imagePart = relationship.GetTargetPart();
            if (imagePart == null)
            {
                RenderContext.logger.Warning(LogLevel.Element2, "Wrong image link", this);
                return null;
            }
            return Resource.Create(imagePart.CompressedStream, relationship.TargetPath, imagePart.Type.Name, RenderContext.Stream, relationship.TargetPath, true, RenderContext.Stream.Cache);
        }
    }
}
