/*
 * Prepares a section formatter for a wordprocessing package and then formats its body. Prepare
 * looks up parts by content type in two places: the package root relationships give the property
 * and settings parts, and the main document's own relationships give the styles, numbering,
 * endnote, footnote and settings parts plus any attached templates. Property parts go to Fields,
 * and the style, numbering, note and tracking readers are built and loaded from the other parts.
 * Each attached template is opened as its own package by LoadAttachment, and its styles are read
 * into the same StyleReader. Only after all readers are loaded is the body tree handed to
 * FormatSection.
 */
using System;
using System.Collections.Generic;

using System.Xml;

using Dalronia.Formatting.Fields;
using Dalronia.Numbering;
using Dalronia.Packaging;

namespace Dalronia.Layout.Formatting {
	using ElementNode = Dalronia.Numbering.StyledElement;
	// The settings part reader (k1 note 7; ContentFormatter.Tracker is one).
	using ParseTracker = Dalronia.Components.SectionProperties;
	internal partial class SectionFormatter: ContentFormatter {

        /// <summary>
        /// Collects parts first and loads them afterwards, so the order in which relationships are
        /// listed does not affect the order of loading. If several relationships share a content
        /// type, the last one seen wins, because each match overwrites the same local variable.
        /// </summary>
        public override void Prepare() {

            Dalronia.Packaging.PackagePart stylesPart = null;
            
            Dalronia.Packaging.PackagePart numberingPart = null;
            Dalronia.Packaging.PackagePart layoutPart = null;
            Dalronia.Packaging.PackagePart listPart = null;


            // Lookup is given Document2 before either relationship collection is scanned.
            Lookup.LoadParts(Document2);

            //load props
            Dalronia.Packaging.PackagePart customPropertiesPart = null;
            Dalronia.Packaging.PackagePart corePropertiesPart = null;
            Dalronia.Packaging.PackagePart settingsPart = null;

            Dalronia.Packaging.PackagePart extendedPropertiesPart = null;
            Dalronia.Packaging.PackagePart trackingPart = null;

            // Package-level scan: property parts and one settings part hang off the package root
            // rather than the main document.
            foreach (KeyValuePair<string, Dalronia.Packaging.PackageRelationship> relationship in Document2.Package.RootRelationships)
            {
                // GetTargetPart is called again in each branch instead of being cached. A
                // relationship without a target part is compared using the default content type.
                Dalronia.Packaging.ContentType contentType = (relationship.Value.GetTargetPart() != null ? relationship.Value.GetTargetPart().Type : default(Dalronia.Packaging.ContentType));
                if (contentType == Dalronia.Packaging.ContentType.CustomProperties)
                {
                    customPropertiesPart = relationship.Value.GetTargetPart();
                }

                if (contentType == Dalronia.Packaging.ContentType.CoreProperties)
                {
                    corePropertiesPart = relationship.Value.GetTargetPart();
                }

                // A settings part found at the root is applied as page settings. A settings part
                // found under the document relationships becomes the tracker.
                if (contentType == Dalronia.Packaging.ContentType.WordprocessingContentTypes.Settings)
                {
                    settingsPart = relationship.Value.GetTargetPart();
                }
                if (contentType == Dalronia.Packaging.ContentType.ExtendedProperties)
                {
                    extendedPropertiesPart = relationship.Value.GetTargetPart();
                }
            }

            {
                List<Dalronia.Packaging.PackagePart> attachments = new List<Dalronia.Packaging.PackagePart>();
                // Document-level scan over the main document part's own relationships.
                foreach (KeyValuePair<string, Dalronia.Packaging.PackageRelationship> partRelationship in Document2.Relationships)
                {
                    Dalronia.Packaging.ContentType partContentType = (partRelationship.Value.GetTargetPart() != null ? partRelationship.Value.GetTargetPart().Type : default(Dalronia.Packaging.ContentType));
                    if (partContentType == Dalronia.Packaging.ContentType.WordprocessingContentTypes.Styles)
                    {
                        stylesPart = partRelationship.Value.GetTargetPart();
                    }
                    if (partContentType == Dalronia.Packaging.ContentType.WordprocessingContentTypes.Numbering)
                    {
                        numberingPart = partRelationship.Value.GetTargetPart();
                    }

                    // Despite their names, layoutPart receives the endnotes part and listPart
                    // receives the footnotes part.
                    if (partContentType == Dalronia.Packaging.ContentType.WordprocessingContentTypes.Endnotes)
                    {
                        layoutPart = partRelationship.Value.GetTargetPart();
                    }
                    if (partContentType == Dalronia.Packaging.ContentType.WordprocessingContentTypes.Footnotes)
                    {
                        listPart = partRelationship.Value.GetTargetPart();
                    }
                    // Stored separately from the root-level settingsPart. It feeds both the
                    // ParseTracker and ReadFlags.
                    if (partContentType == Dalronia.Packaging.ContentType.WordprocessingContentTypes.Settings)
                    {
                        trackingPart = partRelationship.Value.GetTargetPart();
                    }

                    // Templates are matched by relationship type rather than content type. Every
                    // one with a target is kept, in the order the relationships are listed.
                    if (partRelationship.Value.Type == Dalronia.Packaging.RelationshipType.WordTypes.AttachedTemplate && partRelationship.Value.GetTargetPart() != null)
                    {
                        attachments.Add(partRelationship.Value.GetTargetPart());
                    }
                }

                // The core, extended and custom properties are each loaded into Fields under their
                // own PropertyType, and only if that part exists.
                if (corePropertiesPart != null)
                {
                    Fields.LoadProperties(FieldContext.PropertyType.Core, corePropertiesPart.XmlContent);
                }

                if (settingsPart != null)
                {
                    ApplyPageSettings((ElementNode)settingsPart.XmlContent);
                }

                if (extendedPropertiesPart != null)
                {
                    Fields.LoadProperties(FieldContext.PropertyType.Extended, extendedPropertiesPart.XmlContent);
                }

                if (customPropertiesPart != null)
                {
                    Fields.LoadProperties(FieldContext.PropertyType.Custom, customPropertiesPart.XmlContent);
                }


                // The readers are created unconditionally, so Blocks, Layout2 and Columns are
                // non-null even when their parts are missing. Blocks is built on fieldManager, so
                // it shares that style reader.
                fieldManager = new Dalronia.Numbering.StyleReader(Context3, this);
                Blocks = new Dalronia.Numbering.NumberingReader(fieldManager);

                Layout2 = new LayoutParser(this);
                Columns = new ListNumbering();

                // currentStyle is set only when a styles part exists. Otherwise it keeps whatever
                // value it had before.
                if (stylesPart != null)
                {
                    fieldManager.Load(stylesPart.XmlContent);
                    currentStyle = fieldManager.DefaultStyle;
                }

                // Templates are read after the document's own styles, into the same reader.
                if (attachments.Count > 0)
                {
                    foreach (Dalronia.Packaging.PackagePart attachment in attachments)
                    {
                        LoadAttachment(fieldManager, attachment);
                    }
                }

                // Numbering is read after styles and templates have been loaded into fieldManager,
                // which Blocks was built on.
                if (numberingPart != null) Blocks.ReadNumbering(numberingPart.XmlContent);
                if (layoutPart != null) Layout2.Parse((ElementNode)layoutPart.XmlContent);
                if (listPart != null) Columns.Parse((ElementNode)listPart.XmlContent);
                // The tracker is constructed before ReadFlags runs further down, and both use the
                // same settings part.
                if (trackingPart != null)
                {
                    Tracker = new ParseTracker(trackingPart.XmlContent, Context3);
                }

                //4. set tree to render

                ElementNode root = (ElementNode)Document2.XmlContent;
                // When the root carries this token id, the body is taken as the first child of the
                // root's first child. This assumes both levels have at least one child.
                if (root.TokenId == 3957)//skip root of parsed tree
                {
                    root = (ElementNode)root.Children[0].Children[0];
                }
                // Flags are read after the root has been chosen and before formatting starts.
                if (trackingPart != null)
                {
                    ReadFlags(trackingPart.XmlContent);
                }
                // Runs last, once every reader and the field properties are loaded.
                FormatSection(root);
            }
        }
        
        /// <summary>
        /// Opens an attached template as a separate package and reads that package's styles part
        /// through the ReadHeaders method of the given StyleReader. If the stream, package,
        /// document part or styles part is missing, the method returns without reading anything.
        /// </summary>
        private void LoadAttachment(StyleReader reader, Dalronia.Packaging.PackagePart part)
        {
            // OpcPackage.Open receives the stream only after EnsureSeekableStream has handled it.
            // A null result ends the method quietly.
            System.IO.Stream stream = EnsureSeekableStream(part.CompressedStream);
            if (stream == null)
            {
                return;
            }

            // The template is opened with this formatter's own settings, options, node cache and
            // element definitions.
            OpcPackage package = OpcPackage.Open(stream, false, Settings, Options.NodeCache, Options.InputOptions, Options, Context3.ElementDefinitions);

            if (package != null)
            {
                PackagePart documentPart = null;
                PackagePart stylesPart = null;


                // The first root relationship of type OfficeDocument is taken as the template's
                // document part, and the loop stops there.
                foreach (KeyValuePair<string, PackageRelationship> relationship in package.RootRelationships)
                {
                    if (relationship.Value.Type == RelationshipType.OfficeDocument)
                    {
                        documentPart = relationship.Value.GetTargetPart();
                        break;
                    }
                }

                if (documentPart != null)
                {
                    // If the document part has more than one styles relationship, the last one
                    // wins.
                    foreach (KeyValuePair<string, PackageRelationship> documentRelationship in documentPart.Relationships)
                    {
                        if (documentRelationship.Value.Type == RelationshipType.Styles)
                        {
                            stylesPart = documentRelationship.Value.GetTargetPart();
                        }
                    }
                }

                // Only the template's styles are read; its document body is not used.
                if (stylesPart != null) reader.ReadHeaders(stylesPart.XmlContent);
            }
        }


    }
}
