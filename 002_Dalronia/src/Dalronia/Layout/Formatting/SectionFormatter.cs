/*
 * A partial content formatter that keeps per-instance state for laying out sections: readers,
 * caches keyed by string or integer id, counters and pending content. Its Fields property builds a
 * FieldContext on first use and stamps it with the document creation time. IsStaticContent sorts
 * elements by the numeric id of their local name. BuildTree runs the base tree build and, for one
 * node id, also builds the element that Columns returns for that node into the same parent and
 * child list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Dalronia.Charting;
using Dalronia.Collections;
using Dalronia.Configuration;
using Dalronia.Drawing.Colors;
using Dalronia.Formatting.Contents;
using Dalronia.Formatting.CustomXml;
using Dalronia.Formatting.Fields;
using Dalronia.IO;
using Dalronia.Numbering;
using Dalronia.Packaging;
using Dalronia.Publisher;
using Dalronia.Publisher.Configuration;
using Dalronia.Publisher.Rendering;
using Dalronia.Xml;

namespace Dalronia.Layout.Formatting
{
    using ContentElement = Dalronia.Formatting.Contents.Fo.ContentElement;
    using PublisherContext = Dalronia.Publisher.DocumentPublisher;
    using DocumentFormat = Dalronia.Components.ComponentGroup;
    using Resource = Dalronia.IO.DataSource;
    using IRenderContext = Dalronia.Publisher.Rendering.IProcessingContext;
    using ElementNode = Dalronia.Numbering.StyledElement;
    [SuppressMessage("Microsoft.Maintainability", "CA1506")]
    internal partial class SectionFormatter : ContentFormatter
    {
        #region fields

        internal Dalronia.Numbering.NumberingReader Blocks;
        private StyleReader fieldManager;

        internal LayoutParser Layout2;

        internal ListNumbering Columns;

        private Dalronia.Formatting.Fields.FieldContext fieldContext;

        private readonly Hashtable groupMap = new Hashtable();

        private int autoNumber = 0;

        private Dalronia.Xml.IXmlNode separatorNote;
        private Dalronia.Xml.IXmlNode continuationNote;        
       
        private readonly Dalronia.Collections.TagTable tagNames = new Dalronia.Collections.TagTable(7, true) { AssignCodes = true };
        private ElementNode pendingRun;
        private Style currentStyle;
        /// <summary>
        /// Elements are collected here in the order they are added; every formatter instance starts
        /// with an empty list.
        /// </summary>
        readonly List<Dalronia.Formatting.Contents.Fo.ContentElement> pendingItems = new List<Dalronia.Formatting.Contents.Fo.ContentElement>();

        public System.Collections.Generic.Dictionary<int, n7B6A> pageEntries = new System.Collections.Generic.Dictionary<int, n7B6A>();

        internal Dalronia.Formatting.CustomXml.CustomXmlReader Lookup = new Dalronia.Formatting.CustomXml.CustomXmlReader();

        /// <summary>
        /// Each formatter instance owns its own stream and node caches, keyed by string and
        /// starting empty.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, System.IO.Stream> streamCache = new System.Collections.Generic.Dictionary<string, System.IO.Stream>();

        private System.Collections.Generic.Dictionary<string, Dalronia.Xml.IXmlNode> fieldCache = new System.Collections.Generic.Dictionary<string, Dalronia.Xml.IXmlNode>();

        private int pageOffset = -1;
        private int pageBase = -1;

        private bool lastPreviewState = true;


        private bool isEmitting = true;


        #region Eo
        private System.Collections.Generic.Dictionary<int, string> labelsById = new System.Collections.Generic.Dictionary<int, string>();
        private System.Collections.Generic.Dictionary<int, string> pageNamesById = new System.Collections.Generic.Dictionary<int, string>();
        public System.Collections.Generic.Dictionary<int, Dalronia.Components.LevelCounter> Counters = new System.Collections.Generic.Dictionary<int, Dalronia.Components.LevelCounter>();
        private System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Dalronia.Formatting.Contents.Fo.ContentElement>> contentsByPageName = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Dalronia.Formatting.Contents.Fo.ContentElement>>();
        private System.Collections.Generic.List<int> openPageIds = new System.Collections.Generic.List<int>();
        private System.Collections.Generic.List<Dalronia.Formatting.Contents.Fo.ContentElement> contentList = new System.Collections.Generic.List<Dalronia.Formatting.Contents.Fo.ContentElement>();
        private System.Collections.Generic.Dictionary<Dalronia.Formatting.Contents.Fo.ContentElement, string> contentTexts = new System.Collections.Generic.Dictionary<Dalronia.Formatting.Contents.Fo.ContentElement, string>();
        #endregion
        #endregion

        #region constantes
        /// <summary>
        /// All three components of this sRGB colour are zero, because a new double array is
        /// zero-filled.
        /// </summary>
        readonly ColorValue defaultColor = new ColorValue(SRgbColorSpace.Instance, new double[3]);

        #endregion

        #region costructors
        /// <summary>
        /// Both constructors only forward to the base constructor, and the field initializers above
        /// run before that base call. The two overloads differ only in taking a package part or a
        /// component group.
        /// </summary>
        public SectionFormatter(Resource source,
            PublisherContext context,
            IRenderContext renderContext,
            Dalronia.Packaging.PackagePart package,
            BoundingBox bounds)
            : base(source, context, renderContext, package, bounds)
        {
        }

        public SectionFormatter(Resource source,
            PublisherContext context,
            IRenderContext renderContext,
            BoundingBox bounds,
            DocumentFormat format)
            : base(source, context, renderContext, bounds, format)
        {
        }
        #endregion

        #region interface properties
        /// <summary>
        /// Возвращает ссылку на ячейку с функциями обработки полей.
        /// </summary>
        internal FieldContext Fields
        {
            get
            {
                // The context is built once and the same instance is returned on every later
                // access.
                if (fieldContext == null)
                {
                    // The field must be assigned before the creation time is set further down, so
                    // that the Fields access there finds a non-null context and returns it instead
                    // of entering this block again.
                    fieldContext = new FieldContext(Context3, RuleConfig, this);

                    System.DateTime creationTime;
                    //Установка текущего времени формирования документа.
                    string creationTimeText = ((Dalronia.Publisher.Configuration.GeneralOutputOptions)(object)Renderer.Factory.Settings[Dalronia.Configuration.PageSetting.Resolution]).CreationTime;

                    // A null, empty or unparsable text falls back to the local current time.
                    // TryParse reads the text with the current culture, so a string that parses on
                    // one machine can fail on another.
                    if (string.IsNullOrEmpty(creationTimeText)
                        || !System.DateTime.TryParse(creationTimeText, out creationTime))
                    {
                        creationTime = System.DateTime.Now;
                    }

                    // This reads the Fields property from inside its own getter. Because
                    // fieldContext was set above, the nested call returns that same instance.
                    Fields.n3AA2 = creationTime;
                }

                return fieldContext;
            }
        }

        /// <summary>
        /// The format's element and attribute names (its ComponentGroup), under the names the
        /// default section, field and caption builders read them by.
        /// </summary>
        internal DocumentFormat StructureNames
        {
            get { return Context3; }
        }

        /// <summary>The format's names, as StructureNames.</summary>
        internal DocumentFormat AttributeNames
        {
            get { return Context3; }
        }

        /// <summary>The format's names, as StructureNames.</summary>
        internal DocumentFormat DocumentSchema
        {
            get { return Context3; }
        }

        /// <summary>
        /// Callers get the live cache rather than a copy, so any entries they add or remove change
        /// streamCache itself.
        /// </summary>
        protected System.Collections.Generic.Dictionary<string, System.IO.Stream> Streams
        {
            get
            {
                return streamCache;
            }
        }

        public System.Collections.Generic.Dictionary<string, string> Anchors
        {
            get
            {
                return NamedAnchors;
            }
        }

        #endregion
        protected override bool IsStaticContent(ContentElement element)
        {
            // Only ids 2296 and 2465 return true. Id 512 and every id without a case return false.
            switch (element.SourceNode.Name.LocalName.Id)
            {
                case 512:
                    return false;
                case 2296:
                case 2465:
                    return true;
            }
            return false;
        }


        public override void BuildTree(IXmlNode node, ContentElement parent, List<ContentElement> children, bool deep)
        {
            // The base build runs first, so any nodes added by the extra pass below come after the
            // base build's entries in children.
            base.BuildTree(node, parent, children, deep);
            if (node.Name.LocalName.Id == 2236)
            {
                // Columns must be non-null by the time a node with id 2236 is reached, or this
                // line throws. A null result adds nothing. A non-null element is built with the
                // same parent, children list and deep flag, so its content joins the same list,
                // and the element is checked for id 2236 again when it is built.
                IXmlNode element = Columns.GetElement(node);
                if (element != null)
                    BuildTree(element, parent, children, deep);

            }
        }
    }
}
