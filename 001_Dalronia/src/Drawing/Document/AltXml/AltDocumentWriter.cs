/*
 * Serializes a document model to indented UTF-8 XML by overriding resource-visitor hooks: most
 * overrides open an element, write attributes, call the base implementation so whatever it writes
 * lands inside, then close the element. WriteContent must be the entry point, since it creates the
 * writer in dest that every other method writes through. GetId gives each resource an identifier
 * numbered per kind, so an element's id and every reference built from the same object and kind
 * match. Numbers pass through AppendNumber at context.Precision, and converters return null for
 * default values so those attributes are omitted.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;
using Dalronia.Core;
using Dalronia.Drawing.Document.AltXml.Resources;
using Dalronia.Drawing.Document.AltXml.Graphics;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Document.Content;
using System.Drawing.Imaging;

namespace Dalronia.Drawing.Document.AltXml
{
using Quadrilateral = Dalronia.Core.Quadrilateral;
	using Formatting = System.Xml.Formatting;
using Rectangle2 = Dalronia.Core.Rectangle2;
    /// <summary>
    /// Creates ALT XML version
    /// </summary>
    internal class AltDocumentWriter: ResourceVisitor
    {
        /// <summary>
        /// Document XML element names
        /// </summary>
        internal class ElementNames
        {
            /// <summary>
            /// Document root element
            /// </summary>
            public const string DocumentElement = @"document";
            /// <summary>
            /// Bookmarks root element
            /// </summary>
            public const string BookmarksElement = @"bookmarks";
            /// <summary>
            /// Bookmark element
            /// </summary>
            public const string BookmarkElement = @"bookmark";
            /// <summary>
            /// Named destinations root element
            /// </summary>
            public const string NamedDestinationsElement = @"named-destinations";
            /// <summary>
            /// Named destination element
            /// </summary>
            public const string NamedDestinationElement = @"named-destination";
            /// <summary>
            /// Position element
            /// </summary>
            public const string position = @"position";
            /// <summary>
            /// Attachments root element
            /// </summary>
            public const string AttachmentsElement = @"attachments";
            /// <summary>
            /// Attachment element
            /// </summary>
            public const string AttachmentElement = @"attachment";
            /// <summary>
            /// Document info root element
            /// </summary>
            public const string DocInfoElement = @"doc-info";
            /// <summary>
            /// Document info title element
            /// </summary>
            public const string TitleElement = @"title";
            /// <summary>
            /// Document info author element
            /// </summary>
            public const string AuthorElement = @"author";
            /// <summary>
            /// Document info subject element
            /// </summary>
            public const string SubjectElement = @"subject";
            /// <summary>
            /// Document info keywords element
            /// </summary>
            public const string KeywordsElement = @"keywords";
            /// <summary>
            /// Document info producer element
            /// </summary>
            public const string ProducerElement = @"producer";
            /// <summary>
            /// Document info custom entries root element
            /// </summary>
            public const string CustomEntriesElement = @"custom-entries";
            /// <summary>
            /// Document info custom entry element
            /// </summary>
            public const string CustomEntryElement = @"custom-entry";
            /// <summary>
            /// Document resources root element
            /// </summary>
            public const string ResourcesElement = @"resources";
            /// <summary>
            /// Document resources fonts root element
            /// </summary>
            public const string FontsElement = @"fonts";
            /// <summary>
            /// Document resources font element
            /// </summary>
            public const string FontElement = @"font";
            /// <summary>
            /// Document resources font files root element
            /// </summary>
            public const string FontFilesElement = @"font-files";
            /// <summary>
            /// Document resources font file element
            /// </summary>
            public const string FontFileElement = @"font-file";
            /// <summary>
            /// Document resources images root element
            /// </summary>
            public const string ImagesElement = @"images";
            /// <summary>
            /// Document resources image element
            /// </summary>
            public const string image = @"image";
            /// <summary>
            /// Document resources colors root element
            /// </summary>
            public const string ColorsElement = @"colors";
            /// <summary>
            /// Document resources gradient color element
            /// </summary>
            public const string GradientElement = @"gradient";
            /// <summary>
            /// Document resources gradient color stop element
            /// </summary>
            public const string GradientStopElement = @"gradient-stop";
            /// <summary>
            /// Document resources pattern color element
            /// </summary>
            public const string PatternElement = @"pattern";
            /// <summary>
            /// Document resources icc-based color element
            /// </summary>
            public const string IccBasedElement = @"icc-based";
            /// <summary>
            /// Document resources icc-profiles root element
            /// </summary>
            public const string IccProfilesElement = @"icc-profiles";
            /// <summary>
            /// Document resources icc-profile element
            /// </summary>
            public const string IccProfileElement = @"icc-profile";
            /// <summary>
            /// Document resources spot color element
            /// </summary>
            public const string SpotColorElement = @"spot-color";
            /// <summary>
            /// Document resources forms root element
            /// </summary>
            public const string FormsElement = @"forms";
            /// <summary>
            /// Document resources form element
            /// </summary>
            public const string FormElement = @"form";
            /// <summary>
            /// Document resources masks root element
            /// </summary>
            public const string MasksElement = @"masks";
            /// <summary>
            /// Document resources mask element
            /// </summary>
            public const string MaskElement = @"mask";
            /// <summary>
            /// Document resources ocgs root element
            /// </summary>
            public const string OcgsElement = @"ocgs";
            /// <summary>
            /// Document resources ocg element
            /// </summary>
            public const string OcgElement = @"ocg";
            /// <summary>
            /// Document resources ocg radio groups root element
            /// </summary>
            public const string OcgRadioGroupsElement = @"ocg-radio-groups";
            /// <summary>
            /// Document resources ocg radio group element
            /// </summary>
            public const string OcgRadioGroupElement = @"ocg-radio-group";
            /// <summary>
            /// Pages layers root element
            /// </summary>
            public const string LayersElement = @"layers";
            /// <summary>
            /// Pages layer element
            /// </summary>
            public const string LayerElement = @"layer";
            /// <summary>
            /// Document pages root element
            /// </summary>
            public const string PagesElement = @"pages";
            /// <summary>
            /// Document page element
            /// </summary>
            public const string PageElement = @"page";
            /// <summary>
            /// Document page links root element
            /// </summary>
            public const string LinksElement = @"links";
            /// <summary>
            /// Document page link element
            /// </summary>
            public const string LinkElement = @"link";
            /// <summary>
            /// Graphics group element
            /// </summary>
            public const string GroupElement = @"group";
            /// <summary>
            /// Text element
            /// </summary>
            public const string TextElement = @"text";
            /// <summary>
            /// Graphics path element
            /// </summary>
            public const string path = @"path";
        }

        /// <summary>
        /// Document XML attribute names
        /// </summary>
        internal class AttributeNames
        {
            /// <summary>
            /// Font family attribute
            /// </summary>
            public const string FontFamilyAttr = @"font-family";
            /// <summary>
            /// Font style attribute
            /// </summary>
            public const string FontStyleAttr = @"font-style";
            /// <summary>
            /// Font weight attribute
            /// </summary>
            public const string FontWeightAttr = @"font-weight";
            /// <summary>
            /// Font stretch attribute
            /// </summary>
            public const string FontStretchAttr = @"font-stretch";
            /// <summary>
            /// Font vertical attribute
            /// </summary>
            public const string FontModeAttr = @"font-mode";
            /// <summary>
            /// Font file identifier within the resources attribute
            /// </summary>
            public const string FontFileAttr = @"font-file";
            /// <summary>
            /// Font file path attribute
            /// </summary>
            public const string FontPathAttr = @"font-path";
            /// <summary>
            /// Resource identifier attribute also used to identify doc info custom entries
            /// </summary>
            public const string IdAttr = @"id";
            /// <summary>
            /// Name attribute used to identify bookmarks and attachments
            /// </summary>
            public const string name = @"name";
            /// <summary>
            /// Description attribute used to describe attachments
            /// </summary>
            public const string description = @"description";
            /// <summary>
            /// Page identifier
            /// </summary>
            public const string PageAttr = @"page";
            /// <summary>
            /// Bookmark position or the link position attribute
            /// </summary>
            public const string position = @"position";
            /// <summary>
            /// Bookmark title attribute
            /// </summary>
            public const string TitleAttr = @"title";
            /// <summary>
            /// Bookmark title style attribute
            /// </summary>
            public const string TitleStyleAttr = @"title-style";
            /// <summary>
            /// Bookmark title color attribute
            /// </summary>
            public const string TitleColorAttr = @"title-color";
            /// <summary>
            /// Bookmark collapsed attribute
            /// </summary>
            public const string CollapsedAttr = @"collapsed";
            /// <summary>
            /// URI (or page it belogs to) attribute
            /// </summary>
            public const string uri = @"uri";
            /// <summary>
            /// Page media-box or the image resource width attribute
            /// </summary>
            public const string WidthAttr = @"width";
            /// <summary>
            /// Page media-box or the image resource height attribute
            /// </summary>
            public const string HeightAttr = @"height";
            /// <summary>
            /// The contents opacity attribute
            /// </summary>
            public const string OpacityAttr = @"opacity";
            /// <summary>
            /// A gradient color a parameter attribute
            /// </summary>
            public const string ColorA = @"a";
            /// <summary>
            /// A gradient color b parameter attribute
            /// </summary>
            public const string ColorB = @"b";
            /// <summary>
            /// A matrix transform attribute
            /// </summary>
            public const string TransformAttr = @"transform";
            /// <summary>
            /// The gradient color stop spread mode attribute
            /// </summary>
            public const string SpreadModeAttr = @"spread-mode";
            /// <summary>
            /// gradient stop factor attribute
            /// </summary>
            public const string FactorAttr = @"factor";
            /// <summary>
            /// The gradient stop color attribute
            /// </summary>
            public const string InAttr = @"in";
            /// <summary>
            /// The gradient stop Out color attribute
            /// </summary>
            public const string OutAttr = @"out";
            /// <summary>
            /// The color image space image attribute
            /// </summary>
            public const string image = @"image";
            /// <summary>
            /// The spot color fallback color space attribute
            /// </summary>
            public const string FallbackAttr = @"fallback";
            /// <summary>
            /// The spot or icc based color space icc-def array attribute
            /// </summary>
            public const string IccDefAttr = @"icc-def";
            /// <summary>
            /// The spot or icc based color space icc name attribute
            /// </summary>
            public const string IccNameAttr = @"icc-name";
            /// <summary>
            /// The icc based color space icc-profile resources identifier attribute
            /// </summary>
            public const string IccProfileAttr = @"icc-profile";
            /// <summary>
            /// The spot color name attribute
            /// </summary>
            public const string ColorNameAttr = @"color-name";
            /// <summary>
            /// The spot color value attribute
            /// </summary>
            public const string ColorValueAttr = @"color-value";
            /// <summary>
            /// The path geometry attribute
            /// </summary>
            public const string path = @"path";
            /// <summary>
            /// The form media-box attribute
            /// </summary>
            public const string MediaBoxAttr = @"media-box";
            /// <summary>
            /// Print attribute
            /// </summary>
            public const string PrintAttr = @"print";
            /// <summary>
            /// Show attribute
            /// </summary>
            public const string ShowAttr = @"show";
            /// <summary>
            /// Locked attribute
            /// </summary>
            public const string LockedAttr = @"locked";
            /// <summary>
            /// The ocg radio group ocg or the mask image optional content grup identifier attribute
            /// </summary>
            public const string OcgAttr = @"ocg";
            /// <summary>
            /// The page label attribute
            /// </summary>
            public const string PageLabelAttr = @"page-label";
            /// <summary>
            /// Level attribute
            /// </summary>
            public const string level = @"level";
            /// <summary>
            /// A graphics group mask attribute
            /// </summary>
            public const string MaskAttr = @"mask";
            /// <summary>
            /// A graphics group clip-path attribute
            /// </summary>
            public const string ClipPathAttr = @"clip-path";
            /// <summary>
            /// Text origin attribute
            /// </summary>
            public const string OriginAttr = @"origin";
            /// <summary>
            /// Text layout attribute defined as: lr-tb, rl-tb, lr-bt, rl-bt, tb-lr, tb-rl, bt-lr, bt-rl
            /// </summary>
            public const string WritingModeAttr = @"writing-mode";
            /// <summary>
            /// Differential orientation attribute for text using letter groups
            /// </summary>
            public const string GlyphOrientationAttr = @"glyph-orientation";
            /// <summary>
            /// A graphics path fill brush attribute
            /// </summary>
            public const string FillAttr = @"fill";
            /// <summary>
            /// A graphics path outline pen attribute
            /// </summary>
            public const string StrokeAttr = @"stroke";
            /// <summary>
            /// A graphics path outline pen width attribute
            /// </summary>
            public const string LineWidthAttr = @"line-width";
            /// <summary>
            /// A graphics path outline pen dash array attribute
            /// </summary>
            public const string LineDashAttr = @"line-dash";
            /// <summary>
            /// The  graphics path outline pen join style or the Join style attribute
            /// </summary>
            public const string LineJoinAttr = @"line-join";
            /// <summary>
            /// The graphics path outline pen cap style or the Cap style attribute
            /// </summary>
            public const string LineCapAttr = @"line-cap";
            /// <summary>
            /// The graphics path miter limit (only for the pen miter join style)
            /// </summary>
            public const string MiterLimitAttr = @"miter-limit";
            /// <summary>
            /// The text characters to glyph lookup attribute
            /// </summary>
            public const string UnicodesAttr = @"unicodes";
            /// <summary>
            /// The text glyph indexes to geometry path lookup attribute
            /// </summary>
            public const string GlyphsAttr = @"glyphs";
            /// <summary>
            /// The text font to each glyph lookup attribute (based on the font-family,
            /// font-weight, font-style, font-stretch and font-mode)
            /// </summary>
            public const string FontRefAttr = @"font";
            /// <summary>
            /// The text emSize array to each glyph attribute
            /// </summary>
            public const string EmAttr = @"em";
            /// <summary>
            /// The text rise array attribute
            /// </summary>
            public const string RiseAttr = @"rise";
            /// <summary>
            /// The text kerning array attribute
            /// </summary>
            public const string KerningAttr = @"kerning";
            /// <summary>
            /// The text world spacing array attribute
            /// </summary>
            public const string WordSpacingAttr = @"word-spacing";
            /// <summary>
            /// The text char spacing array attribute
            /// </summary>
            public const string CharSpacingAttr = @"char-spacing";

            /// <summary>
            /// Constructs a new instance of <see cref="AttributeNames"/>
            /// </summary>
            public AttributeNames()
            {
            }
        }


        /// <summary>
        /// Resource kinds used to number resource identifiers.
        /// </summary>
        internal class ResourceKinds
        {
            /// <summary>
            /// fonts.
            /// </summary>
            public const int Font = 0;

            /// <summary>
            /// font files.
            /// </summary>
            public const int FontFileKind = 1;

            /// <summary>
            /// pages.
            /// </summary>
            public const int Page = 2;

            /// <summary>
            /// images.
            /// </summary>
            public const int Image = 3;

            /// <summary>
            /// gradient colors.
            /// </summary>
            public const int GradientKind = 4;

            /// <summary>
            /// pattern colors.
            /// </summary>
            public const int PatternKind = 5;

            /// <summary>
            /// ICC-based colors.
            /// </summary>
            public const int IccKind = 6;

            /// <summary>
            /// spot colors.
            /// </summary>
            public const int SpotKind = 7;

            /// <summary>
            /// forms.
            /// </summary>
            public const int Form = 8;

            /// <summary>
            /// masks.
            /// </summary>
            public const int MaskKind = 9;

            /// <summary>
            /// optional content groups.
            /// </summary>
            public const int OcgKind = 10;
        }


        /// <summary>
        /// The XML writer every helper writes to. It stays null until WriteContent assigns it, so
        /// no visit method can produce output before that call.
        /// </summary>
        private XmlWriter dest;

        /// <summary>
        /// Maps a ResourceKinds value to a Hashtable from resource object to its assigned id
        /// string. Each kind is numbered on its own, so font_0, img_0 and page_0 can all exist at
        /// once. Inner tables are created lazily by GetId.
        /// </summary>
        private Hashtable idTables = new Hashtable();

        /// <summary>
        /// Font file path mapped to a MemoryStream holding that font's bytes. VisitFont fills it
        /// and VisitFonts writes it out after the fonts element closes; keying by path means each
        /// path is captured at most once per writer instance.
        /// </summary>
        private Hashtable fontFiles = new Hashtable();

        /// <summary>
        /// Initializes a new instance of the <see cref="AltDocumentWriter"/> class.
        /// </summary>
        public AltDocumentWriter(AltDocument context)
            : base(context)
        {
        }

        #region addition methods
        /// <summary>
        /// The element helpers are thin wrappers over dest and assume WriteContent has already set
        /// it.
        /// </summary>
        private void StartElement(string name)
        {
            dest.WriteStartElement(name);
        }

        /// <summary>
        /// Writes a text-only child element, or nothing at all when the value is null or empty, so
        /// absent document info fields leave no empty elements behind.
        /// </summary>
        private void AddElement(string name, string value)
        {
            if (value != null && value.Length > 0)
            {
                dest.WriteElementString(name, value);
            }
        }

        /// <summary>
        /// Null or empty values are skipped. The ToString converters return null for default
        /// values, which is how defaults are kept out of the output.
        /// </summary>
        private void AddAttribute(string name, string value)
        {
            if (value != null && value.Length > 0)
            {
                dest.WriteAttributeString(name, value);
            }
        }

        /// <summary>
        /// Writes text under name only when value is non-null and not equal to defaultValue. Equals
        /// on boxed values also compares their types, so a default only matches when it is boxed
        /// with the same type as the value; callers therefore pass typed defaults such as
        /// (ushort)400 and 100f. The text argument is computed by the caller even when it ends up
        /// unused.
        /// </summary>
        private void AddAttribute(string name, object value, object defaultValue, string text)
        {
            if (value != null && !value.Equals(defaultValue))
            {
                dest.WriteAttributeString(name, text);
            }
        }

        /// <summary>
        /// Rewinds the stream and writes its bytes as base64 content of the currently open element.
        /// The stream must support Position and Length; a null stream writes nothing and leaves the
        /// element without content.
        /// </summary>
        private void AddBinary(Stream stream)
        {
            if (stream != null)
            {
                // Rewinding is needed because callers may pass a stream they have just written to,
                // whose position sits at its end.
                stream.Position = 0;
                byte[] data = new byte[stream.Length];
                stream.Read(data, 0, data.Length);
                // The bytes become element text, so this must run after all attributes of the
                // current element have been written.
                dest.WriteBase64(data, 0, data.Length);
            }
        }

        /// <summary>
        /// The name is not used: XmlWriter always closes the innermost open element, so start and
        /// end calls must pair up in nested order. The parameter only documents which element the
        /// caller means to close.
        /// </summary>
        private void EndElement(string name)
        {
            dest.WriteEndElement();
        }

        /// <summary>
        /// Returns the id for resource within the given kind, creating one on first request. A new
        /// id is the prefix plus the table size before insertion: the first font gets font_0, the
        /// next distinct font font_1, and asking again for the first returns font_0. Lookup goes
        /// through the resource's hash code and Equals, so equal objects share one id.
        /// </summary>
        private string GetId(int type, object resource, string prefix)
        {
            Hashtable table = (Hashtable)idTables[type];
            // A kind's table is created the first time any id of that kind is requested.
            if (table == null)
            {
                idTables[type] = table = new Hashtable();
            }
            // A missing entry reads as null, which triggers the creation branch below.
            string id = table[resource] as string;
            if (id == null)
            {
                // table.Count is read before the indexer stores the new entry, which is why
                // numbering starts at 0 and grows by one per distinct resource.
                table[resource] = id = string.Format("{0}{1}", prefix, table.Count);
            }
            return id;
        }

        /// <summary>
        /// Wraps the id in braces, the form used when one element points at another resource;
        /// definitions write the bare id. A reference requested before the resource's own element
        /// is written still matches it, since both go through GetId with the same kind and prefix.
        /// </summary>
        private string GetReference(int type, object resource, string prefix)
        {
            return '{' + GetId(type, resource, prefix) + '}';
        }
        #endregion

        #region Document
        /// <summary>
        /// Writes the Document
        /// </summary>
        protected override void VisitResources()
        {
            // The document element encloses everything the base implementation writes, making it
            // the single root of the XML.
            StartElement(ElementNames.DocumentElement);
            base.VisitResources();
            EndElement(ElementNames.DocumentElement);
        }
        #endregion


        #region Named destinations
        /// <summary>
        /// Writes the Document.NamedDestinations
        /// </summary>
        protected override void VisitPatterns()
        {
            // The named-destinations element wraps whatever the base implementation writes, one
            // entry per destination name.
            StartElement(ElementNames.NamedDestinationsElement);
            base.VisitPatterns();
            EndElement(ElementNames.NamedDestinationsElement);
        }

        /// <summary>
        /// Writes the Document.NamedDestinations[name]
        /// </summary>
        protected override void VisitPatternParts(PageLocation[] locations)
        {
            // Each call receives all locations that share one name; the name is read from the
            // first, so the array must hold at least one item.
            StartElement(ElementNames.NamedDestinationElement);
            AddAttribute(AttributeNames.name, locations[0].Name);
            // Each location becomes a position child carrying a page reference and the position
            // value.
            foreach (PageLocation item in locations)
            {
                StartElement(ElementNames.position);
                // A labeled page is referenced by its label. Other pages use the same page id
                // table that VisitPage uses for pages without a label.
                AltPage labeled = item.Page as AltPage;
                // Both branches produce a brace-wrapped id. A page that is not an AltPage, or has
                // an empty label, falls to GetReference and gets an id such as {page_0}.
                AddAttribute(AttributeNames.PageAttr, labeled != null && labeled.pageLabel != null && labeled.pageLabel.Length > 0 ? '{' + labeled.pageLabel + '}' : GetReference(ResourceKinds.Page, item.Page, @"page_"));
                AddAttribute(AttributeNames.position, this.ToString(item.Position));
                EndElement(ElementNames.position);
            }
            EndElement(ElementNames.NamedDestinationElement);
        }
        #endregion

        #region Bookmarks
        /// <summary>
        /// Writes the Document.Bookmarks
        /// </summary>
        protected override void VisitItems(Bookmark bookmarks)
        {
            WriteBookmark(ElementNames.BookmarksElement, bookmarks);
        }

        /// <summary>
        /// Writes one bookmark and, recursively, its children. Attributes and children are written
        /// only when the title is non-empty, so a bookmark without a title becomes an empty element
        /// and nothing below it is written.
        /// </summary>
        private void WriteBookmark(string elementName, Bookmark bookmark)
        {
            StartElement(elementName);
            if (!string.IsNullOrEmpty(bookmark.Title))
            {
                AddAttribute(AttributeNames.TitleAttr, bookmark.Title);
                // Style2 maps to bold, italic or bold-italic; any other style gives null and no
                // attribute.
                AddAttribute(AttributeNames.TitleStyleAttr, ToString(bookmark.Style2));
                // The color is looked up in context.resources and the resulting entry is formatted
                // by the ToString overload for its type; a null result writes no title-color.
                AddAttribute(AttributeNames.TitleColorAttr, this.ToString(context.resources[bookmark.Color]));
                // collapsed is the inverse of IsOpen and is written as true only for a closed
                // bookmark; ToString(false, false) returns null, so open bookmarks carry no
                // collapsed attribute.
                AddAttribute(AttributeNames.CollapsedAttr, ToString(!bookmark.IsOpen, false));
                // The target's ID and URI attributes become name and uri; each is written only
                // when it is present as a non-empty string.
                if (bookmark.Target != null)
                {
                    AddAttribute(AttributeNames.name, bookmark.Target.Attributes[@"ID"] as string);
                    AddAttribute(AttributeNames.uri, bookmark.Target.Attributes[@"URI"] as string);
                }
                foreach (Bookmark item in bookmark.Items)
                {
                    // Children are written with the bookmark element name, while only the root
                    // uses the bookmarks element name passed in by VisitItems.
                    WriteBookmark(ElementNames.BookmarkElement, item);
                }
            }
            EndElement(elementName);
        }
        #endregion

        #region Attachments
        /// <summary>
        /// Writes the Document.Attachments
        /// </summary>
        protected override void VisitList(IList attachments)
        {
            // Each attachment is an IList holding the name at index 0, a Source at index 1 and a
            // description at index 2.
            StartElement(ElementNames.AttachmentsElement);
            foreach (IList item in attachments)
            {
                StartElement(ElementNames.AttachmentElement);
                // Failures while adding an attachment become a tracker warning instead of aborting
                // the whole document.
                try
                {
                    AddAttribute(AttributeNames.name, item[0] as string);
                    AddAttribute(AttributeNames.description, item[2] as string);
                    // A null source leaves an attachment element with only its name and
                    // description.
                    if (item[1] != null)
                    {
                        // The source stream is opened through the document's tracker and copied in
                        // as base64 by AddBinary.
                        AddBinary(((Source)item[1]).OpenStream(context.Tracker));
                    }
                }
                catch (Exception exc)
                {
                    // The warning carries the exception message so the failing attachment can be
                    // traced.
                    context.Tracker.Warnings.Add(new Warning(@"Can not add attachment to Alt", @"Alt", exc.Message));
                }
                // Closing outside the try keeps the element nesting balanced even when adding
                // content throws.
                EndElement(ElementNames.AttachmentElement);
            }
            EndElement(ElementNames.AttachmentsElement);
        }
        #endregion

        #region Document info
        /// <summary>
        /// Writes the Document.DocumentInfo
        /// </summary>
        protected override void VisitDictionary(IDictionary info)
        {
            // The standard fields are read by lower-case keys; missing, non-string or empty values
            // write no element.
            StartElement(ElementNames.DocInfoElement);
            AddElement(ElementNames.TitleElement, info[@"title"] as string);
            AddElement(ElementNames.AuthorElement, info[@"author"] as string);
            AddElement(ElementNames.SubjectElement, info[@"subject"] as string);
            AddElement(ElementNames.KeywordsElement, info[@"keywords"] as string);
            AddElement(ElementNames.ProducerElement, info[@"producer"] as string);
            // Custom entries come from an optional nested dictionary under the custom key; without
            // it no custom-entries element is written.
            IDictionary custom = info[@"custom"] as IDictionary;
            if (custom != null)
            {
                StartElement(ElementNames.CustomEntriesElement);
                // Each custom entry becomes one element, in the order the dictionary enumerates
                // them.
                foreach (DictionaryEntry item in custom)
                {
                    StartElement(ElementNames.CustomEntryElement);
                    // The key becomes the name attribute and the value the element text; a key or
                    // value that is not a string is cast to null.
                    AddAttribute(AttributeNames.name, item.Key as string);
                    dest.WriteString(item.Value as string);
                    EndElement(ElementNames.CustomEntryElement);
                }
                EndElement(ElementNames.CustomEntriesElement);
            }
            EndElement(ElementNames.DocInfoElement);
        }
        #endregion

        #region Document.Resources
        /// <summary>
        /// Writes the Document.Resources
        /// </summary>
        protected override void VisitColorResources()
        {
            // The resources element encloses every resource section the base implementation
            // writes.
            StartElement(ElementNames.ResourcesElement);
            base.VisitColorResources();
            EndElement(ElementNames.ResourcesElement);
        }
        #endregion

        #region Document.Resources.Fonts
        /// <summary>
        /// Writes the Document.Resources.Fonts
        /// </summary>
        protected override void VisitFonts()
        {
            // Visiting the fonts also fills fontFiles as a side effect, so the font-files section
            // can only be written after this element closes.
            StartElement(ElementNames.FontsElement);
            base.VisitFonts();
            EndElement(ElementNames.FontsElement);

            // Font files are written only when some were collected and EmbedSystemFonts is on.
            // Hashtable enumeration does not follow visit order, but each file is matched to its
            // font through its id rather than its position.
            if (fontFiles.Count > 0 && context.config.EmbedSystemFonts)
            {
                StartElement(ElementNames.FontFilesElement);
                foreach (DictionaryEntry item in fontFiles)
                {
                    StartElement(ElementNames.FontFileElement);
                    // Uses the same kind, key (the font path) and prefix as the font-file
                    // reference in VisitFont, so this id matches the {fontfile_n} written there.
                    AddAttribute(AttributeNames.IdAttr, GetId(ResourceKinds.FontFileKind, item.Key, @"fontfile_"));

                    // AddBinary rewinds the captured MemoryStream before encoding it.
                    AddBinary(item.Value as MemoryStream);

                    EndElement(ElementNames.FontFileElement);
                }
                EndElement(ElementNames.FontFilesElement);
            }
        }

        /// <summary>
        /// Writes the Document.Resources.Fonts[resource]
        /// </summary>
        protected override void VisitFont(Drawing.Fonts.IFont resource, Dalronia.Drawing.Document.AltXml.Resources.ResourceKeyEntry entry)
        {
            // Font ids come from the font kind table, matching the {font_n} references built from
            // font resource entries elsewhere.
            StartElement(ElementNames.FontElement);
            AddAttribute(AttributeNames.IdAttr, GetId(ResourceKinds.Font, resource, @"font_"));
            AddAttribute(AttributeNames.FontFamilyAttr, resource.FamilyName);
            // font-weight is formatted from UnitsPerEm by FormatWeight and left out when that
            // value equals (ushort)400.
            AddAttribute(AttributeNames.FontWeightAttr, resource.UnitsPerEm, (ushort)400, Drawing.Fonts.FontValueConverter.FormatWeight(resource.UnitsPerEm));
            // font-style is left out for FontStyle.Normal.
            AddAttribute(AttributeNames.FontStyleAttr, resource.Style, Drawing.Fonts.FontStyle.Normal, Drawing.Fonts.FontValueConverter.FormatFontStyle(resource.Style));
            // font-stretch is formatted from Size by FormatStretch and left out when Size equals
            // 100f.
            AddAttribute(AttributeNames.FontStretchAttr, resource.Size, 100f, Drawing.Fonts.FontValueConverter.FormatStretch(resource.Size));
            // font-mode is written as vertical only when IsFixedPitch is true.
            AddAttribute(AttributeNames.FontModeAttr, resource.IsFixedPitch, false, @"vertical");
            // The path and the embedded file data are written only when IsBold is false.
            if (!resource.IsBold)
            {
                // This check runs before the file is captured below, so a font that first embeds a
                // path can also carry font-path when both settings are on.
                if (context.config.EmbedSystemFontsPaths && !fontFiles.Contains(resource.Path))
                {
                    AddAttribute(AttributeNames.FontPathAttr, resource.Path);
                }
                // The Contains test skips paths already in fontFiles, so each font file is
                // captured at most once.
                if (resource.IsEmbedded && context.config.EmbedSystemFonts && !fontFiles.Contains(resource.Path))
                {
                    // The font writes its data, as a subset when IsSubset is set, into an
                    // in-memory buffer that stays in fontFiles until VisitFonts writes it.
                    MemoryStream file = new MemoryStream();
                    resource.WriteTo(file, resource.IsSubset);
                    file.Position = 0;
                    // Storing under the path both marks it as captured and hands the bytes to
                    // VisitFonts.
                    fontFiles[resource.Path] = file;
                    // References the file by path with the same kind and prefix VisitFonts uses,
                    // so both ends agree on the id.
                    AddAttribute(AttributeNames.FontFileAttr, GetReference(ResourceKinds.FontFileKind, resource.Path, @"fontfile_"));
                }
            }
            EndElement(ElementNames.FontElement);
        }
        #endregion

        #region Document.Resources.Images
        /// <summary>
        /// Writes the Document.Resources.Images
        /// </summary>
        protected override void VisitImages()
        {
            // The images element wraps whatever image resources the base implementation writes.
            StartElement(ElementNames.ImagesElement);
            base.VisitImages();
            EndElement(ElementNames.ImagesElement);
        }

        /// <summary>
        /// Writes the Document.Resources.Images[resource]
        /// </summary>
        protected override void VisitImage(System.Drawing.Image resource, Dalronia.Drawing.Document.AltXml.Resources.ImageEntry entry)
        {
            StartElement(ElementNames.image);
            // Image ids share the image kind table with ImageEntry references, so an {img_n}
            // written for a drawn image points at this element.
            AddAttribute(AttributeNames.IdAttr, GetId(ResourceKinds.Image, resource, "img_"));
            // Width and height come from PhysicalDimension and are left out when zero.
            AddAttribute(AttributeNames.WidthAttr, this.ToString(resource.PhysicalDimension.Width, 0d));
            AddAttribute(AttributeNames.HeightAttr, this.ToString(resource.PhysicalDimension.Height, 0d));

            // With EmbedImages on, the image is encoded as TIFF into memory and written as base64;
            // otherwise the element carries only id and size.
            if (context.config.EmbedImages)
            {
                MemoryStream memory = new MemoryStream();
                resource.Save(memory, System.Drawing.Imaging.ImageFormat.Tiff);
                AddBinary(memory);
                // The buffer is only needed until AddBinary has copied its bytes into the XML.
                memory.Close();
            }

            EndElement(ElementNames.image);
        }
        #endregion

        #region Document.Resources.Colors
        /// <summary>
        /// Writes the Document.Resources.Colors
        /// </summary>
        protected override void VisitColorSpaces()
        {
            // The colors element wraps the gradient, pattern, ICC-based and spot color resources
            // the base implementation writes.
            StartElement(ElementNames.ColorsElement);
            base.VisitColorSpaces();
            EndElement(ElementNames.ColorsElement);
        }

        /// <summary>
        /// Writes the Document.Resources.Colors[resource](Gradient)
        /// </summary>
        protected override void VisitGradientColorSpace(Dalronia.Drawing.Colors.GradientFill resource, Dalronia.Drawing.Document.AltXml.Resources.ColorSpaceEntry entry)
        {
            // The cast expects a gradient fill's ColorSpace to be a GradientGeometry; anything
            // else throws InvalidCastException.
            GradientFill.GradientGeometry grad = (GradientFill.GradientGeometry)resource.ColorSpace;
            StartElement(ElementNames.GradientElement);
            // Gradient ids match the {gradient_n} references the color converter produces for the
            // same resource.
            AddAttribute(AttributeNames.IdAttr, GetId(ResourceKinds.GradientKind, resource, @"gradient_"));
            // Opacity is left out when Alpha is exactly 1.
            AddAttribute(AttributeNames.OpacityAttr, this.ToString(resource.Alpha, 1d));
            // a and b hold the gradient's start and end; transform is omitted for a null or
            // identity matrix, and spread-mode appears only for repeat or reflect.
            AddAttribute(AttributeNames.ColorA, this.ToString(grad.Start));
            AddAttribute(AttributeNames.ColorB, this.ToString(grad.End));
            AddAttribute(AttributeNames.TransformAttr, this.ToString(grad.Transform));
            AddAttribute(AttributeNames.SpreadModeAttr, ToString(grad.Kind));
            // Each stop becomes a child element in the order Stops enumerates them.
            foreach (GradientFill.GradientStop item in grad.Stops)
            {
                StartElement(ElementNames.GradientStopElement);
                // A stop's factor is left out when Position is -1.
                AddAttribute(AttributeNames.FactorAttr, this.ToString(item.Position, -1d));
                // The in and out colors are looked up in context.resources and formatted by the
                // converter for the entry's type.
                AddAttribute(AttributeNames.InAttr, this.ToString(context.resources[item.Color]));
                AddAttribute(AttributeNames.OutAttr, this.ToString(context.resources[item.Out]));
                EndElement(ElementNames.GradientStopElement);
            }
            EndElement(ElementNames.GradientElement);
        }

        /// <summary>
        /// Writes the Document.Resources.Colors[resource](Pattern)
        /// </summary>
        protected override void VisitPatternColorSpace(PatternColor resource, Dalronia.Drawing.Document.AltXml.Resources.ColorSpaceEntry entry)
        {
            // As with gradients, the cast expects the pattern's ColorSpace to be a
            // PatternColorSpace.
            PatternColor.PatternColorSpace pat = (PatternColor.PatternColorSpace)resource.ColorSpace;
            StartElement(ElementNames.PatternElement);
            // Pattern ids match the {pattern_n} references produced by the color converter.
            AddAttribute(AttributeNames.IdAttr, GetId(ResourceKinds.PatternKind, resource, @"pattern_"));
            AddAttribute(AttributeNames.OpacityAttr, this.ToString(resource.Alpha, 1d));
            AddAttribute(AttributeNames.TransformAttr, this.ToString(pat.Transform));
            // The pattern's cell content is found in context.resources by the AltLayer it was
            // drawn into and written as a reference.
            AddAttribute(AttributeNames.image, this.ToString(context.resources[pat.Document as AltLayer]));
            EndElement(ElementNames.PatternElement);
        }

        /// <summary>
        /// Writes the Document.Resources.Colors[resource](ICCBased)
        /// </summary>
        protected override void VisitIccColorSpace(IccColor resource, Dalronia.Drawing.Document.AltXml.Resources.ColorSpaceEntry entry, IDictionary profiles)
        {
            // The cast gives access to the profile path of the ICC color space.
            IccColor.IccColorSpace icc = (IccColor.IccColorSpace)resource.ColorSpace;
            StartElement(ElementNames.IccBasedElement);
            AddAttribute(AttributeNames.IdAttr, GetId(ResourceKinds.IccKind, resource, @"icc_"));
            AddAttribute(AttributeNames.OpacityAttr, this.ToString(resource.Alpha, 1d));
            // fallback refers to the base color's resource entry.
            AddAttribute(AttributeNames.FallbackAttr, this.ToString(context.resources[resource.BaseColor]));
            // icc-def lists Components2 as space-separated numbers at the document precision.
            AddAttribute(AttributeNames.IccDefAttr, this.ToString(resource.Components2));
            AddAttribute(AttributeNames.IccNameAttr, resource.ColorName);
            // Without a profile path no icc-profile reference is written.
            if (icc.Path != null)
            {
                // profiles is shared with VisitColorSpaceTable: each distinct path is numbered on
                // first sight, so the first path becomes icc_0 and a second icc_1, and later
                // colors using a known path reuse its id. The profile elements are written from
                // this dictionary afterwards.
                string id = profiles[icc.Path] as string;
                if (id == null)
                {
                    // profiles.Count is read before the new entry is stored, so numbering starts
                    // at 0.
                    profiles[icc.Path] = id = @"icc_" + profiles.Count;
                }
                AddAttribute(AttributeNames.IccProfileAttr, '{' + id + '}');
            }
            EndElement(ElementNames.IccBasedElement);
        }

        /// <summary>
        /// Writes the Document.Resources.Colors[resource](Spot)
        /// </summary>
        protected override void VisitSpotColorSpace(SeparationColor resource, Dalronia.Drawing.Document.AltXml.Resources.ColorSpaceEntry entry)
        {
            // Spot colors write the same fallback, icc-def and icc-name attributes as ICC colors,
            // plus the separation name and tint.
            StartElement(ElementNames.SpotColorElement);
            // Spot ids match the {spot_n} references produced by the color converter.
            AddAttribute(AttributeNames.IdAttr, GetId(ResourceKinds.SpotKind, resource, @"spot_"));
            AddAttribute(AttributeNames.OpacityAttr, this.ToString(resource.Alpha, 1d));
            AddAttribute(AttributeNames.FallbackAttr, this.ToString(context.resources[resource.BaseColor]));
            AddAttribute(AttributeNames.IccDefAttr, this.ToString(resource.Components3));
            AddAttribute(AttributeNames.IccNameAttr, resource.ColorName);
            AddAttribute(AttributeNames.ColorNameAttr, resource.SeparationName);
            // color-value is left out when Tint is -1.
            AddAttribute(AttributeNames.ColorValueAttr, this.ToString(resource.Tint, -1d));
            EndElement(ElementNames.SpotColorElement);
        }

        /// <summary>
        /// Writes the Document.Resources.IccProfiles
        /// </summary>
        protected override void VisitColorSpaceTable(IDictionary profiles)
        {
            // Writes one icc-profile element per path collected in profiles, using the id stored
            // for that path.
            StartElement(ElementNames.IccProfilesElement);
            foreach (DictionaryEntry item in profiles)
            {
                StartElement(ElementNames.IccProfileElement);
                AddAttribute(AttributeNames.IdAttr, item.Value as string);
                // The file path itself is written only when EmbedIccProfilesPaths is set.
                if (context.config.EmbedIccProfilesPaths)
                {
                    AddAttribute(AttributeNames.path, item.Key as string);
                }
                // The file is opened and read before WriteBase64 runs, so an unreadable profile is
                // reported as a warning and leaves an element carrying only its attributes.
                try
                {
                    if (context.config.EmbedIccProfiles)
                    {
                        // FileMode.Open needs an existing file; the using block closes the file
                        // once its bytes are copied.
                        using (FileStream file = new FileStream(item.Key as string, FileMode.Open, FileAccess.Read))
                        {
                            AddBinary(file);
                        }
                    }
                }
                catch (Exception exc)
                {
                    // The warning carries the exception message and the profile path.
                    context.Tracker.Warnings.Add(new Warning(exc.Message, @"PDFP", item.Key as string));
                }
                EndElement(ElementNames.IccProfileElement);
            }
            EndElement(ElementNames.IccProfilesElement);
        }
        #endregion

        #region Document.Resources.Forms
        /// <summary>
        /// Writes the Document.Resources.Forms
        /// </summary>
        protected override void VisitXObjects()
        {
            // The forms element wraps whatever form resources the base implementation writes.
            StartElement(ElementNames.FormsElement);
            base.VisitXObjects();
            EndElement(ElementNames.FormsElement);
        }

        /// <summary>
        /// Writes the Document.Resources.Forms[resource]
        /// </summary>
        protected override void VisitXObjectEntry(AltLayer resource, Dalronia.Drawing.Document.AltXml.Resources.ImageEntry entry)
        {
            StartElement(ElementNames.FormElement);
            // Form ids come from the form kind table keyed by the AltLayer object.
            AddAttribute(AttributeNames.IdAttr, GetId(ResourceKinds.Form, resource, "form_"));
            // media-box is written as left bottom right top.
            AddAttribute(AttributeNames.MediaBoxAttr, this.ToString(resource.Bounds));

            // The base call runs between the start and end calls, so whatever it writes for the
            // form ends up inside this element.
            base.VisitXObjectEntry(resource, entry);
            EndElement(ElementNames.FormElement);
        }

        /// <summary>
        /// Writes the Document.Resources.Forms[resource] contents
        /// </summary>
        protected override void VisitObjectEntry(AltGraphicsRecorder resource, Dalronia.Drawing.Document.AltXml.Resources.ImageEntry entry)
        {
        }
        #endregion

        #region Document.Resources.Masks
        /// <summary>
        /// Writes the Document.Resources.Masks
        /// </summary>
        protected override void VisitGraphicsStates()
        {
            // The masks element wraps whatever mask resources the base implementation writes.
            StartElement(ElementNames.MasksElement);
            base.VisitGraphicsStates();
            EndElement(ElementNames.MasksElement);
        }

        /// <summary>
        /// Writes the Document.Resources.Masks[resource]
        /// </summary>
        protected override void VisitGraphicsState(Dalronia.Drawing.Images.ImagePlacement resource, Dalronia.Drawing.Document.AltXml.Resources.PictureEntry entry)
        {
            StartElement(ElementNames.MaskElement);
            // Mask ids come from the mask kind table, matching {mask_n} references built from
            // PictureEntry values.
            AddAttribute(AttributeNames.IdAttr, GetId(ResourceKinds.MaskKind, resource, "mask_"));
            AddAttribute(AttributeNames.MediaBoxAttr, this.ToString(resource.Bounds));
            // image refers to the resource entry of the mask's source document.
            AddAttribute(AttributeNames.image, this.ToString(context.resources[resource.Document as AltLayer]));
            EndElement(ElementNames.MaskElement);
        }
        #endregion

        #region Document.Resources.Ocgs
        /// <summary>
        /// Writes the Document.Resources.Ocgs
        /// </summary>
        protected override void VisitGroupIndex(IDictionary radioGroups)
        {
            // OCG definitions are written first; the radio groups after them only reference those
            // ids.
            StartElement(ElementNames.OcgsElement);
            base.VisitGroupIndex(radioGroups);
            EndElement(ElementNames.OcgsElement);

            // radioGroups maps a key to an IList of OptionalContentGroup members; the key itself
            // is not written, and an empty dictionary writes no radio-groups element.
            if (radioGroups.Count > 0)
            {
                StartElement(ElementNames.OcgRadioGroupsElement);
                foreach (DictionaryEntry item in radioGroups)
                {
                    StartElement(ElementNames.OcgRadioGroupElement);
                    // The cast expects each value to be an IList whose items are all
                    // OptionalContentGroup.
                    foreach (OptionalContentGroup value in (IList)item.Value)
                    {
                        StartElement(ElementNames.OcgElement);
                        // GetReference uses the kind and prefix of VisitGroup, so each member's
                        // reference matches the id on its own ocg element.
                        AddAttribute(AttributeNames.OcgAttr, GetReference(ResourceKinds.OcgKind, value, @"ocg_"));
                        EndElement(ElementNames.OcgElement);
                    }
                    EndElement(ElementNames.OcgRadioGroupElement);
                }
                EndElement(ElementNames.OcgRadioGroupsElement);
            }
        }

        /// <summary>
        /// Writes the Document.Resources.Ocgs[resource]
        /// </summary>
        protected override void VisitGroup(OptionalContentGroup resource, Dalronia.Drawing.Document.AltXml.Resources.DocumentObjectEntry entry)
        {
            StartElement(ElementNames.OcgElement);
            // The same OCG id is used by visibility rules formatted through AppendRule.
            AddAttribute(AttributeNames.IdAttr, GetId(ResourceKinds.OcgKind, resource, @"ocg_"));
            AddAttribute(AttributeNames.name, resource.Name);
            // print and show are written only as false and locked only as true; default values
            // produce no attribute.
            AddAttribute(AttributeNames.PrintAttr, ToString(resource.Print, true));
            AddAttribute(AttributeNames.ShowAttr, ToString(resource.Show, true));
            AddAttribute(AttributeNames.LockedAttr, ToString(resource.Locked, false));
            EndElement(ElementNames.OcgElement);
        }
        #endregion

        #region Document.Pages
        /// <summary>
        /// Writes the Document.Pages
        /// </summary>
        protected override void VisitPages()
        {
            // The pages element wraps whatever the base implementation writes for each page.
            StartElement(ElementNames.PagesElement);
            base.VisitPages();
            EndElement(ElementNames.PagesElement);
        }

        /// <summary>
        /// Writes the Document.Pages[page]
        /// </summary>
        protected override void VisitPage(AltPage page)
        {
            StartElement(ElementNames.PageElement);
            // A page with a non-empty label uses the label itself as its id; otherwise an id such
            // as page_0 comes from the page table. VisitPatternParts applies the same rule when it
            // references pages.
            if (page.pageLabel != null && page.pageLabel.Length > 0)
            {
                AddAttribute(AttributeNames.IdAttr, page.pageLabel);
            }
            else
            {
                AddAttribute(AttributeNames.IdAttr, GetId(ResourceKinds.Page, page, @"page_"));
            }
            // media-box is written as left bottom right top.
            AddAttribute(AttributeNames.MediaBoxAttr, this.ToString(page.Bounds));
            // page-label comes from Label, which is separate from the pageLabel field used for the
            // id.
            AddAttribute(AttributeNames.PageLabelAttr, page.Label);
            // The base call runs inside the page element, so anything it writes for the page nests
            // under it.
            base.VisitPage(page);
            EndElement(ElementNames.PageElement);
        }

        /// <summary>
        /// Writes the Document.Pages[page].Links
        /// </summary>
        protected override void VisitPageItems(AltPage page, IList links)
        {
            // Writes the links element even when the list is empty.
            StartElement(ElementNames.LinksElement);
            // Each entry is cast to ResolvedDestination; position, name, uri and level are each
            // written only when their value is present.
            foreach (ResolvedDestination item in links)
            {
                StartElement(ElementNames.LinkElement);
                AddAttribute(AttributeNames.position, this.ToString(item.Position));
                AddAttribute(AttributeNames.name, item.Attributes[@"ID"] as string);
                AddAttribute(AttributeNames.uri, item.Attributes[@"URI"] as string);
                AddAttribute(AttributeNames.level, this.ToString(item.Level));
                EndElement(ElementNames.LinkElement);
            }
            EndElement(ElementNames.LinksElement);
        }

        /// <summary>
        /// Writes the Document.Page[page].Layers
        /// </summary>
        protected override void VisitEntries(IList layers)
        {
            // The layers element wraps whatever the base implementation writes for the layers
            // list.
            StartElement(ElementNames.LayersElement);
            base.VisitEntries(layers);
            EndElement(ElementNames.LayersElement);
        }

        /// <summary>
        /// Writes the Document.Page[page].Layers[layer]
        /// </summary>
        protected override void VisitEntry(AltGraphicsRecorder layer)
        {
            StartElement(ElementNames.LayerElement);
            // level comes from layer.Level; no attribute is written when it formats to null or
            // empty.
            AddAttribute(AttributeNames.level, this.ToString(layer.Level));
            base.VisitEntry(layer);
            EndElement(ElementNames.LayerElement);
        }
        #endregion

        #region Document.Pages[].Layers[].Graphics.*
        /// <summary>
        /// Writes the Document.Pages[].Layers[].Graphics
        /// </summary>
        public override void WriteContent(Stream output)
        {
            // A local with the field's name is configured first and then stored in the field;
            // every helper writes through the field.
            XmlTextWriter dest = new XmlTextWriter(output, System.Text.Encoding.UTF8);
            // Output is indented by three spaces per nesting level.
            dest.Formatting = Formatting.Indented;
            dest.IndentChar = ' ';
            dest.Indentation = 3;
            this.dest = dest;            
            // The XML declaration is written before the root; VisitResources then produces the
            // whole document element.
            dest.WriteStartDocument();
            VisitResources();
            // WriteEndDocument closes any elements still open, and Flush pushes buffered text into
            // output; the writer is not disposed here.
            dest.WriteEndDocument();
            dest.Flush();
        }

        /// <summary>
        /// Writes the Document.Pages[].Layers[].Graphics.Group
        /// </summary>
        protected internal override void VisitGroupItems(ShapeGroup group)
        {
            StartElement(ElementNames.GroupElement);
            // transform comes from group.matrix and is left out when it is null or identity.
            AddAttribute(AttributeNames.TransformAttr, this.ToString(group.matrix));
            // The ocg attribute is formatted from softMask, the mask attribute from pattern and
            // clip-path from pathData, each through the converter for its type.
            AddAttribute(AttributeNames.OcgAttr, this.ToString(group.softMask));
            AddAttribute(AttributeNames.MaskAttr, this.ToString(group.pattern));
            AddAttribute(AttributeNames.ClipPathAttr, this.ToString(group.pathData));
            // The base call writes the group's children inside the group element.
            base.VisitGroupItems(group);
            EndElement(ElementNames.GroupElement);
        }

        /// <summary>
        /// Writes the Document.Pages[].Layers[].Graphics.Path
        /// </summary>
        protected internal override void VisitPath(PathShape path)
        {
            // Paths without coordinates produce no element at all.
            if (path.Path.CoordCount == 0)
            {
                return;
            }
            StartElement(ElementNames.path);
            // Fill, stroke and geometry are all attributes of the path element; the element has no
            // child content.
            this.AddFill(path.Fill);
            this.AddStroke(path.Stroke);
            this.AddPath(path.Path);
            EndElement(ElementNames.path);
        }

        /// <summary>
        /// Writes the Document.Pages[].Layers[].Graphics.Text
        /// </summary>
        protected internal override void VisitShape(TextShape text)
        {
            StartElement(ElementNames.TextElement);
            // With no outline matrix, neither origin nor transform is written.
            if (text.Outline != null)
            {
                // A matrix whose linear part is identity is written as an origin x y pair from its
                // offsets, even when both are 0; any other matrix is written in full as transform.
                if (text.Outline.IsLinearIdentity)
                {
                    AddAttribute(AttributeNames.OriginAttr, this.ToString(new double[] { text.Outline.OffsetX, text.Outline.OffsetY }));
                }
                else
                {
                    AddAttribute(AttributeNames.TransformAttr, this.ToString(text.Outline));
                }
            }
                        
            this.AddFill(text.Fill);
            this.AddStroke(text.Stroke);
            // writing-mode is formatted from RenderMode and left out for a null or RightUp
            // orientation.
            AddAttribute(AttributeNames.WritingModeAttr, ToString(text.RenderMode));
            // glyph-orientation is Options times 90 followed by a percent sign, left out when
            // Options is 0.
            AddAttribute(AttributeNames.GlyphOrientationAttr, FormatGlyphOrientation(text.Options));
                        
            // Glyph data is written last, as a set of run-length encoded attributes.
            this.AddGlyphs(text.Glyphs);

            EndElement(ElementNames.TextElement);
        }

        /// <summary>
        /// Writes the Document.Pages[].Layers[].Graphics.Image
        /// </summary>
        protected internal override void VisitImageElement(ImageElement image)
        {
            StartElement(ElementNames.image);
            // transform, image reference and position are each left out when their converters
            // return null.
            AddAttribute(AttributeNames.TransformAttr, this.ToString(image.matrix));
            AddAttribute(AttributeNames.image, this.ToString(image.image));
            AddAttribute(AttributeNames.position, this.ToString(image.position));
            EndElement(ElementNames.image);
        }



        /// <summary>
        /// A null fill writes nothing; otherwise its color space entry becomes either an inline
        /// device color or a resource reference.
        /// </summary>
        private void AddFill(ColorSpaceScope fill)
        {
            if (fill == null)
            {
                return;
            }
            AddAttribute(AttributeNames.FillAttr, this.ToString(fill.colorSpace));
        }

        /// <summary>
        /// A null stroke writes no stroke attributes at all.
        /// </summary>
        private void AddStroke(StrokeStyle stroke)
        {
            if (stroke == null)
            {
                return;
            }
            // The stroke paint is formatted like a fill color.
            AddAttribute(AttributeNames.StrokeAttr, this.ToString(stroke.Paint));
            // Defaults are omitted: width 1, miter joins, caps other than round or square, and
            // miter limit 10.
            AddAttribute(AttributeNames.LineWidthAttr, this.ToString(stroke.Width, 1d));
            AddAttribute(AttributeNames.LineJoinAttr, ToString(stroke.JoinStyle));
            AddAttribute(AttributeNames.LineCapAttr, ToString(stroke.CapStyle));
            // A dash pattern is written unless it is null or the single value 0, which is treated
            // like having no dash.
            if (stroke.DashPattern != null)
            {
                if(stroke.DashPattern.Length != 1 || stroke.DashPattern[0] != 0d)
                    AddAttribute(AttributeNames.LineDashAttr, this.ToString(stroke.DashPattern));
            }
            AddAttribute(AttributeNames.MiterLimitAttr, this.ToString(stroke.MiterLimit, 10d));
        }

        /// <summary>
        /// Builds one attribute per glyph property by run-length encoding. Each cursor position
        /// carries flags; when a property's flag is set, the previous run is closed (appending :n;
        /// for a run of n &gt; 1 positions, or ; for a run of 1) and the new value starts a run of
        /// 1, while an unflagged position only lengthens the current run. The length of the last
        /// run is never written.
        /// </summary>
        private void AddGlyphs(TextShape.GlyphRun run)
        {
            if (run == null)
            {
                return;
            }

            System.Text.StringBuilder unicodeText = new System.Text.StringBuilder();
            System.Text.StringBuilder glyphText = new System.Text.StringBuilder();
            System.Text.StringBuilder fontText = new System.Text.StringBuilder();
            System.Text.StringBuilder emText = new System.Text.StringBuilder();
            System.Text.StringBuilder riseText = new System.Text.StringBuilder();
            System.Text.StringBuilder wordSpacingText = new System.Text.StringBuilder();
            System.Text.StringBuilder charSpacingText = new System.Text.StringBuilder();
            System.Text.StringBuilder kerningText = new System.Text.StringBuilder();

            // One run counter per property. Example for glyphs over five positions with the flag
            // at positions 0 and 3 and indices 5 and 9: position 0 appends 5, positions 1 and 2
            // grow the run to 3, position 3 appends :3; then 9, position 4 grows the run to 2,
            // giving 5:3;9.
            int glyphCount = 0, fontCount = 0, emCount = 0, riseCount = 0, line = 0, line1 = 0, line2 = 0;
            int length = 0;
            // length counts the positions visited and is compared with the final run lengths after
            // the loop.
            foreach (TextShape.GlyphRun.Cursor cursor in run)
            {
                length++;
                // Flags are read at the cursor's position in the run; each bit marks a new value
                // for one property.
                int flags = run.Flags[cursor.position];

                // Characters are appended only at positions flagged 0x01, so unicodes has no
                // separators and may be shorter than the number of positions.
                if ((flags & 0x01) != 0)
                    unicodeText.Append((char)cursor.Unicode);

                if ((flags & 0x02) != 0)
                {
                    // Before the first flagged position the count is 0, so nothing is closed and
                    // no separator precedes the first value.
                    if (glyphCount > 1)
                    {
                        glyphText.AppendFormat(@":{0};", glyphCount);
                    }
                    else if (glyphCount == 1)
                    {
                        glyphText.Append(';');
                    }
                    // A new glyph index starts a run of length 1, which the next flagged position
                    // closes.
                    glyphCount = 1;
                    glyphText.Append(cursor.GlyphIndex);
                }
                else
                    glyphCount++;

                // Font changes use the same encoding, with each font formatted by its converter.
                if ((flags & 0x04) != 0)
                {
                    if (fontCount > 1)
                    {
                        fontText.AppendFormat(@":{0};", fontCount);
                    }
                    else if (fontCount == 1)
                    {
                        fontText.AppendFormat(@";");
                    }
                    fontCount = 1;
                    fontText.Append(this.ToString(cursor.Font));
                }
                else
                    fontCount++;

                // Bit 0x08 marks a new em size, taken from cursor.Size.
                if ((flags & 0x08) != 0)
                {
                    if (emCount > 1)
                    {
                        emText.AppendFormat(@":{0};", emCount);
                    }
                    else if (emCount == 1)
                    {
                        emText.Append(';');
                    }
                    emCount = 1;
                    emText.Append(this.ToString(cursor.Size));
                }
                else
                    emCount++;

                // Bit 0x10 marks a new rise value, taken from cursor.Advance.
                if ((flags & 0x10) != 0)
                {
                    if (riseCount > 1)
                    {
                        riseText.AppendFormat(@":{0};", riseCount);
                    }
                    else if (riseCount == 1)
                    {
                        riseText.Append(';');
                    }
                    riseCount = 1;
                    riseText.Append(this.ToString(cursor.Advance));
                }
                else
                    riseCount++;

                // Bit 0x20 marks a new kerning value from OriginX, counted in line.
                if ((flags & 0x20) != 0)
                {
                    if (line > 1)
                    {
                        kerningText.AppendFormat(@":{0};", line);
                    }
                    else if (line == 1)
                    {
                        kerningText.Append(';');
                    }
                    line = 1;
                    kerningText.Append(this.ToString(cursor.OriginX));
                }
                else
                    line++;

                // Bit 0x80 marks a new word spacing from Spacing, counted in line1.
                if ((flags & 0x80) != 0)
                {
                    if (line1 > 1)
                    {
                        wordSpacingText.AppendFormat(@":{0};", line1);
                    }
                    else if (line1 == 1)
                    {
                        wordSpacingText.Append(';');
                    }
                    line1 = 1;
                    wordSpacingText.Append(this.ToString(cursor.Spacing));
                }
                else
                    line1++;

                // Bit 0x40 marks a new char spacing from OriginY, counted in line2.
                if ((flags & 0x40) != 0)
                {
                    if (line2 > 1)
                    {
                        charSpacingText.AppendFormat(@":{0};", line2);
                    }
                    else if (line2 == 1)
                    {
                        charSpacingText.Append(';');
                    }
                    line2 = 1;
                    charSpacingText.Append(this.ToString(cursor.OriginY));
                }
                else
                    line2++;
            }

            // Unicodes, glyphs, fonts and em sizes are written whenever their text is non-empty.
            AddAttribute(AttributeNames.UnicodesAttr, unicodeText.ToString());
            AddAttribute(AttributeNames.GlyphsAttr, glyphText.ToString());
            AddAttribute(AttributeNames.FontRefAttr, fontText.ToString());
            AddAttribute(AttributeNames.EmAttr, emText.ToString());
            // The optional arrays are left out when their encoding is a single run across all
            // positions whose value is 0. A count equal to length means either one flagged value
            // at the first position or no flag at all, and element 0 of the source array tells
            // whether that value is non-zero. These checks read element 0, so those arrays must
            // not be empty.
            if (riseCount != length || run.Advances[0] != 0)
            {
                AddAttribute(AttributeNames.RiseAttr, riseText.ToString());
            }
            // Same rule for kerning, checked against the first OriginsX value.
            if (line != length || run.OriginsX[0] != 0)
            {
                AddAttribute(AttributeNames.KerningAttr, kerningText.ToString());
            }
            // Same rule for word spacing, checked against the first Spacings value.
            if (line1 != length || run.Spacings[0] != 0)
            {
                AddAttribute(AttributeNames.WordSpacingAttr, wordSpacingText.ToString());
            }
            // Same rule for char spacing, checked against the first OriginsY value.
            if (line2 != length || run.OriginsY[0] != 0)
            {
                AddAttribute(AttributeNames.CharSpacingAttr, charSpacingText.ToString());
            }
        }

        /// <summary>
        /// A null path data writes no path attribute.
        /// </summary>
        private void AddPath(PathShape.PathData data)
        {
            if (data == null)
            {
                return;
            }
            AddAttribute(AttributeNames.path, this.ToString(data));
        }
        #endregion

        #region Convertors
        /// <summary>
        /// Returns null when value exactly equals defaultValue, so the attribute is omitted; any
        /// other value, however close, is formatted.
        /// </summary>
        private string ToString(double value, double defaultValue)
        {
            if (value != defaultValue)
            {
                return this.ToString(value);
            }
            return null;
        }

        /// <summary>
        /// Formats one number at the document's precision.
        /// </summary>
        private string ToString(double value)
        {
            StringBuilder dest = new StringBuilder();
            AppendNumber(value, context.Precision, dest);
            return dest.ToString();
        }

        /// <summary>
        /// Appends value in plain decimal notation with at most precision fractional digits and no
        /// trailing zeros. Example with precision 2 and 123.45: the integer part 123 is written as
        /// digits 3, 2, 1 and reversed in place to 123, then the fraction adds .4 and a final
        /// rounded 5, giving 123.45. With precision 0 nothing is rounded and the fraction is
        /// dropped, so 2.7 becomes 2.
        /// </summary>
        private static void AppendNumber(double value, int precision, StringBuilder dest)
        {
            // The sign is written on its own so the digit loop works on a non-negative value;
            // -0.25 becomes a minus followed by the digits of 0.25.
            if (value < 0)
            {
                dest.Append('-');
                value = -value;
            }
            // Math.Round accepts only 0 to 15 digits, which is why rounding is limited to that
            // range.
            if (precision > 0 && precision <= 15)
            {
                value = Math.Round(value, precision);
            }
            // w holds the truncated integer part and value keeps only the fraction; b counts the
            // integer digits appended.
            int b = 0, w = (int)value;
            value -= w;
            // Digits are produced least significant first, so they land reversed in the builder.
            while (w > 0)
            {
                dest.Append((char)('0' + (w % 10)));
                w /= 10;
                b++;
            }
            if (b > 0)
            {
                // Swaps the last b characters end to end, putting the integer digits in reading
                // order without touching a sign or earlier numbers already in the builder.
                for (int j = dest.Length - b, e = dest.Length -1; j < e; j++, e--)
                {
                    char k = dest[j];
                    dest[j] = dest[e];
                    dest[e] = k;
                }
            }
            else
            {
                // An integer part of zero is written as a single 0, so 0.25 starts as 0.
                dest.Append('0');
            }
            // No decimal point is written for a whole number or when precision is 0 or less.
            if (value > 0 && precision > 0)
            {
                dest.Append('.');
                // The first precision - 1 fractional digits are each taken by shifting one place
                // left and truncating.
                for (int i = 1; i < precision; i++)
                {
                    value *= 10;
                    w = (int)value;
                    dest.Append((char)('0' + (w % 10)));
                }
                // The last digit is rounded rather than truncated, and w % 10 keeps it a single
                // character.
                value *= 10;
                w = (int)Math.Round(value);
                dest.Append((char)('0' + (w % 10)));

                // Trims trailing zeros from the end; if the scan reaches the point, the point is
                // removed too. Example: 2.500 becomes 2.5 and 3.00 becomes 3.
                int j = dest.Length - 1;
                while (j >= 0)
                {
                    switch (dest[j])
                    {
                        case '0':
                            j--;
                            break;
                        case '.':
                            dest.Remove(j, dest.Length - j);
                            j = -1;
                            break;
                        // The first non-zero digit ends the scan, and everything after it is
                        // removed.
                        default:
                            j++;
                            dest.Remove(j, dest.Length - j);
                            j = -1;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Space-separated numbers; null gives null and an empty array an empty string, which
        /// AddAttribute also skips.
        /// </summary>
        private string ToString(double[] values)
        {
            if (values == null)
            {
                return null;
            }
            StringBuilder dest = new StringBuilder();
            for (int i = 0; i < values.Length; i++)
            {
                if (i != 0)
                {
                    dest.Append(' ');
                }
                AppendNumber(values[i], context.Precision, dest);
            }
            return dest.ToString();
        }

        /// <summary>
        /// Written as left bottom right top, the order used for media boxes.
        /// </summary>
        private string ToString(Rectangle2 rect)
        {
            if (rect == null)
            {
                return null;
            }
            StringBuilder dest = new StringBuilder();
            AppendNumber(rect.Left, context.Precision, dest);
            dest.Append(' ');
            AppendNumber(rect.Bottom, context.Precision, dest);
            dest.Append(' ');
            AppendNumber(rect.Right, context.Precision, dest);
            dest.Append(' ');
            AppendNumber(rect.Top, context.Precision, dest);
            return dest.ToString();
        }

        /// <summary>
        /// Styles other than bold, italic and bold-italic give null, so a plain bookmark has no
        /// title-style.
        /// </summary>
        private static string ToString(Bookmark.Style style)
        {
            switch (style)
            {
                case Bookmark.Style.Bold:
                    return @"bold";
                case Bookmark.Style.Italic:
                    return @"italic";
                case Bookmark.Style.BoldItalic:
                    return @"bold-italic";
            }
            return null;
        }

        /// <summary>
        /// Formats a color entry either inline or as a reference. Device colors become a hex
        /// function with each component times 255 and truncated: gray 0.5 gives (int)127.5 = 127,
        /// written Gray(7F). When alpha is not 1 it comes first, so alpha 0.5 with gray 1 gives
        /// Gray(7F,FF).
        /// </summary>
        private string ToString(ColorSpaceEntry colorSpace)
        {
            if (colorSpace == null)
            {
                return null;
            }
            IColor c = (IColor)colorSpace.Resource;
            // Device entries are written inline; any other entry is referenced by id after this
            // block.
            if (colorSpace is ColorSpaceEntry.DeviceColorSpaceEntry)
            {
                switch (c.ColorSpace.Name)
                {
                    case @"DeviceGray":
                        if (c.Alpha == 1)
                        {
                            GrayColor cg = (GrayColor)c;
                            // {0:X2} pads each component to two uppercase hex digits, so 0 is
                            // written as 00.
                            return string.Format(@"Gray({0:X2})", (int)(cg.Gray * 255));
                        }
                        else
                        {
                            GrayColor cg = (GrayColor)c;
                            return string.Format(@"Gray({0:X2},{1:X2})", (int)(c.Alpha * 255), (int)(cg.Gray * 255));
                        }
                    // DeviceRGB breaks out to the shared RGB formatting below the switch.
                    case @"DeviceRGB":
                        break;
                    case @"DeviceCMYK":
                        if (c.Alpha == 1)
                        {
                            CmykColor ccmyk = (CmykColor)c;
                            // Four components in cyan, magenta, yellow, black order; cyan 1 with
                            // the rest 0 gives CMYK(FF,00,00,00).
                            return string.Format(@"CMYK({0:X2},{1:X2},{2:X2},{3:X2})", (int)(ccmyk.Cyan * 255), (int)(ccmyk.Magenta * 255), (int)(ccmyk.Yellow * 255), (int)(ccmyk.Black * 255));
                        }
                        else
                        {
                            CmykColor ccmyk = (CmykColor)c;
                            return string.Format(@"CMYK({0:X2},{1:X2},{2:X2},{3:x2},{4:x2})", (int)(c.Alpha * 255), (int)(ccmyk.Cyan * 255), (int)(ccmyk.Magenta * 255), (int)(ccmyk.Yellow * 255), (int)(ccmyk.Black * 255));
                        }
                    case @"HSL":
                        if (c.Alpha == 1)
                        {
                            HslColor chsl = (HslColor)c;
                            // Hue, saturation and lightness are scaled by 255 and truncated like
                            // the other spaces.
                            return string.Format(@"HSL({0:X2},{1:X2},{2:X2})", (int)(chsl.Hue * 255), (int)(chsl.Saturation * 255), (int)(chsl.Lightness * 255));
                        }
                        else
                        {
                            HslColor chsl = (HslColor)c;
                            return string.Format(@"HSL({0:X2},{1:X2},{2:X2},{3:x2})", (int)(c.Alpha * 255), (int)(chsl.Hue * 255), (int)(chsl.Saturation * 255), (int)(chsl.Lightness * 255));
                        }
                    // Any other device color space is converted to RGB and then formatted as RGB;
                    // the cast below expects ToRgb to return an RgbColor.
                    default:
                        c = (IColor)c.ToRgb();
                        break;
                }
                RgbColor crgb = (RgbColor)c;
                if (c.Alpha == 1)
                {
                    // Red 1, green 0.5 and blue 0 give RGB(FF,7F,00).
                    return string.Format(@"RGB({0:X2},{1:X2},{2:X2})", (int)(crgb.Red * 255), (int)(crgb.Green * 255), (int)(crgb.Blue * 255));
                }
                return string.Format(@"RGB({0:X2},{1:X2},{2:X2},{3:x2})", (int)(c.Alpha * 255), (int)(crgb.Red * 255), (int)(crgb.Green * 255), (int)(crgb.Blue * 255));
            }
            // Non-device colors are referenced with the same kind and prefix as their resource
            // elements, so {gradient_0} points at the gradient element with id gradient_0. Any
            // other color space name gives null.
            switch (c.ColorSpace.Name)
            {
                case @"GradientCS":
                    return '{' + GetId(ResourceKinds.GradientKind, c, @"gradient_") + '}';
                case @"PatternCS":
                    return '{' + GetId(ResourceKinds.PatternKind, c, @"pattern_") + '}';
                case @"ICCBased":
                    return '{' + GetId(ResourceKinds.IccKind, c, @"icc_") + '}';
                case @"Spot":
                    return '{' + GetId(ResourceKinds.SpotKind, c, @"spot_") + '}';
            }
            return null;
        }

        /// <summary>
        /// Returns null for the default, else true or false; ToString(false, true) gives false,
        /// while ToString(true, true) gives null.
        /// </summary>
        private static string ToString(bool value, bool defaultValue)
        {
            if (value == defaultValue)
            {
                return null;
            }
            if (!value)
            {
                return @"false";
            }
            return @"true";
        }

        /// <summary>
        /// Writes x y, plus the radius when the point is a Circle.
        /// </summary>
        private string ToString(Dalronia.Core.Point point)
        {
            if (point == null)
            {
                return null;
            }
            StringBuilder dest = new StringBuilder();
            AppendNumber(point.X, context.Precision, dest);
            dest.Append(' ');
            AppendNumber(point.Y, context.Precision, dest);
            if (point is Circle)
            {
                dest.Append(' ');
                AppendNumber(((Circle)point).Radius, context.Precision, dest);
            }
            return dest.ToString();
        }

        /// <summary>
        /// A null or identity matrix gives null, so no transform attribute is written; otherwise
        /// its Elements are written space-separated.
        /// </summary>
        private string ToString(AffineMatrix value)
        {
            if (value == null || value.IsIdentity)
            {
                return null;
            }
            return ToString(value.Elements);
        }

        /// <summary>
        /// Only repeat and reflect are named; other kinds give null and no spread-mode attribute.
        /// </summary>
        private static string ToString(GradientFill.GradientKind value)
        {
            switch (value)
            {
                case GradientFill.GradientKind.Repeat:
                    return @"repeat";
                case GradientFill.GradientKind.Reflect:
                    return @"reflect";
            }
            return null;
        }

        /// <summary>
        /// References an image by id, adding a colon and the formatted level when the entry has
        /// one, such as {img_0} when it has none.
        /// </summary>
        private string ToString(Dalronia.Drawing.Document.AltXml.Resources.ImageEntry entry)
        {
            if (entry == null)
            {
                return null;
            }
            string id = GetId(ResourceKinds.Image, entry.Resource, @"img_");
            return '{' + id + (entry.level == null ? "" : @":" + this.ToString(entry.level)) + '}';
        }

        /// <summary>
        /// References a font by the id VisitFont writes for the same resource.
        /// </summary>
        private string ToString(Dalronia.Drawing.Document.AltXml.Resources.ResourceKeyEntry entry)
        {
            if (entry == null)
            {
                return null;
            }
            return '{' + GetId(ResourceKinds.Font, entry.Resource, @"font_") + '}';
        }

        /// <summary>
        /// References a mask by the id VisitGraphicsState writes for the same resource.
        /// </summary>
        private string ToString(Dalronia.Drawing.Document.AltXml.Resources.PictureEntry entry)
        {
            if (entry == null)
            {
                return null;
            }
            return '{' + GetId(ResourceKinds.MaskKind, entry.Resource, @"mask_") + '}';
        }

        /// <summary>
        /// Writes a visibility rule as an expression. A NotOr group of two OCGs with ids ocg_0 and
        /// ocg_2 gives !({ocg_0}|{ocg_2}); nested groups recurse and each adds its own parentheses.
        /// A rule that is neither an OCG nor a ClipGroup appends nothing.
        /// </summary>
        private void AppendRule(IVisibilityRule rule, StringBuilder dest)
        {
            if (rule is OptionalContentGroup)
            {
                dest.Append('{');
                // Uses the kind and prefix of VisitGroup so the reference names the matching ocg
                // element.
                dest.Append(GetId(ResourceKinds.OcgKind, rule, "ocg_"));
                dest.Append('}');
                return;
            }
            if (rule is ClipGroup)
            {
                ClipGroup clip = (ClipGroup)rule;
                switch (clip.Kind)
                {
                // And joins every item with an ampersand inside parentheses.
                case ClipGroup.ClipGroupKind.And:
                    dest.Append('(');
                    for (int i = 0; i < clip.Items.Length; i++)
                    {
                        if (i != 0)
                        {
                            dest.Append(@"&");
                        }
                        this.AppendRule(clip.Items[i], dest);
                    }
                    dest.Append(')');
                    break;
                // Or joins every item with a vertical bar inside parentheses.
                case ClipGroup.ClipGroupKind.Or:
                    dest.Append('(');
                    for (int i = 0; i < clip.Items.Length; i++)
                    {
                        if (i != 0)
                        {
                            dest.Append(@"|");
                        }
                        this.AppendRule(clip.Items[i], dest);
                    }
                    dest.Append(')');
                    break;
                // Not writes only the first item, which must exist.
                case ClipGroup.ClipGroupKind.Not:
                    dest.Append(@"!(");
                    this.AppendRule(clip.Items[0], dest);
                    dest.Append(')');
                    break;
                // NotAnd and NotOr negate the whole combined group, e.g. !({ocg_0}&{ocg_1}).
                case ClipGroup.ClipGroupKind.NotAnd:
                    dest.Append(@"!(");
                    for (int i = 0; i < clip.Items.Length; i++)
                    {
                        if (i != 0)
                        {
                            dest.Append(@"&");
                        }
                        this.AppendRule(clip.Items[i], dest);
                    }
                    dest.Append(')');
                    break;
                case ClipGroup.ClipGroupKind.NotOr:
                    dest.Append(@"!(");
                    for (int i = 0; i < clip.Items.Length; i++)
                    {
                        if (i != 0)
                        {
                            dest.Append(@"|");
                        }
                        this.AppendRule(clip.Items[i], dest);
                    }
                    dest.Append(')');
                    break;
                }
            }
        }

        /// <summary>
        /// A null resource, or one that is not a visibility rule, yields an empty string, which
        /// AddAttribute skips.
        /// </summary>
        private string ToString(Dalronia.Drawing.Document.AltXml.Resources.DocumentObjectEntry entry)
        {
            if (entry == null)
            {
                return null;
            }
            StringBuilder dest = new StringBuilder();
            this.AppendRule(entry.Resource as IVisibilityRule, dest);
            return dest.ToString();
        }

        /// <summary>
        /// When the quadrilateral converts to a rectangle, four numbers are written as for a
        /// rectangle; otherwise all four corners as eight numbers in point order. quad itself must
        /// not be null.
        /// </summary>
        private string ToString(Quadrilateral quad)
        {
            Rectangle2 r = quad.ToRect();
            if (r != null)
            {
                return ToString(r);
            }
            StringBuilder dest = new StringBuilder();
            AppendNumber(quad.X1, context.Precision, dest);
            dest.Append(' ');
            AppendNumber(quad.Y1, context.Precision, dest);
            dest.Append(' ');
            AppendNumber(quad.X2, context.Precision, dest);
            dest.Append(' ');
            AppendNumber(quad.Y2, context.Precision, dest);
            dest.Append(' ');
            AppendNumber(quad.X3, context.Precision, dest);
            dest.Append(' ');
            AppendNumber(quad.Y3, context.Precision, dest);
            dest.Append(' ');
            AppendNumber(quad.X4, context.Precision, dest);
            dest.Append(' ');
            AppendNumber(quad.Y4, context.Precision, dest);
            return dest.ToString();
        }

        /// <summary>
        /// Writes the level's Depth values space-separated at the document precision.
        /// </summary>
        private string ToString(OutlineLevel level)
        {
            if (level == null)
            {
                return null;
            }
            StringBuilder dest = new StringBuilder();
            for (int i = 0; i < level.Depth; i++)
            {
                if (i != 0)
                {
                    dest.Append(' ');
                }
                AppendNumber(level.GetValue(i), context.Precision, dest);
            }
            return dest.ToString();
        }

        /// <summary>
        /// Appends the operator and count coordinates, each followed by a space, and advances the
        /// shared coordinate index so the next operation starts where this one ended.
        /// </summary>
        private void AppendOperation(string op, int count, ref int index, StringBuilder dest, PathShape.PathData data)
        {
            dest.Append(op);
            dest.Append(' ');
            for (int i = 0; i < count; i++)
            {
                AppendNumber(data.Coords[index++], context.Precision, dest);
                dest.Append(' ');
            }
        }

        /// <summary>
        /// Encodes path operations in order as operator tokens followed by their coordinates; j
        /// walks Operations and k walks Coords. Example: MoveTo 0,0, LineTo 10,0 and CloseFigure
        /// give m 0 0 l 10 0 h.
        /// </summary>
        private string ToString(PathShape.PathData data)
        {
            if (data == null)
            {
                return null;
            }
            StringBuilder dest = new StringBuilder();
            int j = 0, k = 0;
            while (j < data.OpCount)
            {
                // An operation not listed in the switch writes nothing and consumes no
                // coordinates.
                switch (data.Operations[j++])
                {
                    case PathShape.PathOperation.MoveTo:
                        AppendOperation(@"m", 2, ref k, dest, data);
                        break;
                    case PathShape.PathOperation.LineTo:
                        AppendOperation(@"l", 2, ref k, dest, data);
                        break;
                    case PathShape.PathOperation.ArcTo:
                        AppendOperation(@"L", 4, ref k, dest, data);
                        break;
                    case PathShape.PathOperation.RectTo:
                        AppendOperation(@"r", 4, ref k, dest, data);
                        break;
                    case PathShape.PathOperation.CircleTo:
                        AppendOperation(@"ci", 3, ref k, dest, data);
                        break;
                    case PathShape.PathOperation.EllipseTo:
                        AppendOperation(@"e", 4, ref k, dest, data);
                        break;
                    case PathShape.PathOperation.CurveTo:
                        AppendOperation(@"c", 6, ref k, dest, data);
                        break;
                    case PathShape.PathOperation.CloseFigure:
                        // CloseFigure takes no coordinates.
                        dest.Append(@"h ");
                        break;
                    // A polyline writes L+ with its first point, then the two coordinates of each
                    // following PolyContinue with no operator, while j skips those operations.
                    // Example: PolyStart 0,0 followed by continues at 1,1 and 2,0 gives L+ 0 0 1 1
                    // 2 0.
                    case PathShape.PathOperation.PolyStart:
                        AppendOperation(@"L+", 2, ref k, dest, data);
                        while (j < data.OpCount && data.Operations[j] == PathShape.PathOperation.PolyContinue)
                        {
                            AppendNumber(data.Coords[k++], context.Precision, dest);
                            dest.Append(' ');
                            AppendNumber(data.Coords[k++], context.Precision, dest);
                            dest.Append(' ');
                            j++;
                        }
                        break;
                    // EndPath writes eo and consumes no coordinates.
                    case PathShape.PathOperation.EndPath:
                        dest.Append(@"eo ");
                        break;
                }
            }
            // Every token is followed by a space, so dropping the last character removes the
            // trailing one; this needs at least one written token.
            return dest.ToString(0, dest.Length - 1);
        }

        /// <summary>
        /// Builds a writing-mode such as bt-rl from the start and end directions; null or RightUp
        /// gives null. Left2 maps to rl, Up to tb, Down to bt, and any other direction to lr.
        /// </summary>
        private static string ToString(Orientation orientation)
        {
            if (orientation == null || orientation == Orientation.RightUp)
            {
                return null;
            }
            StringBuilder method = new StringBuilder();

            switch (orientation.StartDirection)
            {
                case FlowDirection.Left2:
                    method.Append(@"rl");
                    break;
                case FlowDirection.Up:
                    method.Append(@"tb");
                    break;
                case FlowDirection.Down:
                    method.Append(@"bt");
                    break;
                default:
                    method.Append(@"lr");
                    break;
            }
            method.Append('-');
            // The end direction uses the same mapping after the hyphen.
            switch (orientation.EndDirection)
            {
                case FlowDirection.Left2:
                    method.Append(@"rl");
                    break;
                case FlowDirection.Up:
                    method.Append(@"tb");
                    break;
                case FlowDirection.Down:
                    method.Append(@"bt");
                    break;
                default:
                    method.Append(@"lr");
                    break;
            }
            return method.ToString();
        }

        /// <summary>
        /// 0 gives null; otherwise value times 90 with a percent sign, so 1 gives 90% and 3 gives
        /// 270%.
        /// </summary>
        private static string FormatGlyphOrientation(byte value)
        {
            if (value == 0)
            {
                return null;
            }
            return string.Format(@"{0}%", value * 90);
        }

        /// <summary>
        /// Converts specified value (internal path draw settings) to the ALT string representation.
        /// </summary>
        private static string ToString(System.Drawing.Drawing2D.LineJoin join)
        {
            // Miter and MiterClipped give null and are omitted; Bevel and any unlisted join give
            // bevel.
            switch (join)
            {
                case System.Drawing.Drawing2D.LineJoin.Bevel:
                default:
                    return "bevel";
                case System.Drawing.Drawing2D.LineJoin.Miter:
                case System.Drawing.Drawing2D.LineJoin.MiterClipped:
                    return null;
                case System.Drawing.Drawing2D.LineJoin.Round:
                    return "round";
            }
        }

        /// <summary>
        /// Converts specified value (internal path draw settings) to the ALT string representation.
        /// </summary>
        private static string ToString(System.Drawing.Drawing2D.LineCap cap)
        {
            // Round and square caps, including their anchor forms, are named; every other cap
            // gives null and is omitted.
            switch (cap)
            {
                case System.Drawing.Drawing2D.LineCap.Round:
                case System.Drawing.Drawing2D.LineCap.RoundAnchor:
                    return "round";
                case System.Drawing.Drawing2D.LineCap.Square:
                case System.Drawing.Drawing2D.LineCap.SquareAnchor:
                    return "square";
                default:
                    return null;
            }
        }
        #endregion
    }
}
