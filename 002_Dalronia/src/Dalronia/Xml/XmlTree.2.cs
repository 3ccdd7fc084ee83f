/*
 * Holds the state shared while one XML document is parsed into nodes: the current element, the
 * log, the input source, the owning style sheet, three free object slots and one node dictionary.
 * Line numbers come from an inner IXmlLineInfo that may be absent. OpenSource turns a URI into a
 * DataSource by asking an optional resolver first, then falling back to DataSource.Create with
 * this tree's source.
 */
using System;

using System.IO;
using Dalronia;
using Dalronia.IO;
using System.Collections.Generic;
using System.Xml;
using Dalronia.Xml;

namespace Dalronia.Xml
{
    public class XmlTree : IXmlLineInfo
    {
        protected IXmlNode          currentElement;
        private readonly Log          _log;
        private DataSource          _areader;
        private Styles.StyleSheet   _owner;
        private object              _custom;
        private IXmlLineInfo        _mInner;
        private object              _customResource;

        /// <summary>
        /// Attributes and Ids both return this one dictionary, so an entry added through either is
        /// visible through the other.
        /// </summary>
        internal Dictionary<string, IXmlNode> attributesByName =
            new Dictionary<string, IXmlNode>();

        /// <summary>
        /// inner may be null; HasLineInfo is then false, and LineNumber and LinePosition throw
        /// until LineInfo is set.
        /// </summary>
        public XmlTree(DataSource ainputSource, Log log, IXmlLineInfo inner)
        {
            _log = log;
            _areader = ainputSource;
            _mInner = inner;
        }

        /// <summary>
        /// Context, UserData and Annotation are three separate slots that this class only stores
        /// and returns.
        /// </summary>
        public object Context
        {
            get { return _customResource; }
            set { _customResource = value; }
        }

        public Styles.StyleSheet Owner
        {
            set { _owner = value; }
            get { return _owner; }
        }

        public DataSource Source
        {
            internal set { _areader = value; }
            get { return _areader; }
        }

        public IXmlNode Element
        {
            internal set { currentElement = value; }
            get { return currentElement; }
        }

        /// <summary>
        /// Gets the last node of the tree in document order (the last descendant of the root element).
        /// </summary>
        public IXmlNode LastNode
        {
            get
            {
                // Example: a root R with children A and B, where B has a child C, goes from R to B
                // to C and returns C. A null element gives null, and an element with no children
                // is itself returned.
                IXmlNode node = currentElement;
                while (node != null && node.Children != null && node.Children.Count > 0)
                    node = node.Children[node.Children.Count - 1];
                return node;
            }
        }

        public Log Log
        {
            get { return _log; }
        }

        public object UserData
        {
            get { return _custom;}
            set { _custom = value; }
        }

        public event SourceResolver SourceResolving
        {
            // Only the first handler is kept; later adds are dropped while one is set. Remove does
            // nothing, so an attached resolver stays attached.
            add
            {
                if (_external == null)
                {
                    _external = value;
                }
            }
            remove { }
        }

        /// <summary>
        /// A non-null result from the resolver is used as is; a null result falls back to
        /// DataSource.Create, which also receives this tree's Source.
        /// </summary>
        public DataSource OpenSource(string uri, string baseUri,
                                                    FileProvider fileProvider, IXmlNode node)
        {
            if (_external != null)
            {
                DataSource ar = _external(uri, baseUri, fileProvider, this, node);
                if (ar!=null)
                {
                    return ar;
                }
            }

            return DataSource.Create(
                   uri,
                   baseUri,
                   this._areader,
                   null,
                   fileProvider);
        }

        public  Dictionary<string, IXmlNode> Attributes
        {
            get { return attributesByName; }
        }

        /// <summary>The nodes of the tree by their id (the id attribute parsers fill it).</summary>
        public Dictionary<string, IXmlNode> Ids
        {
            get { return attributesByName; }
        }

        #region IXmlLineInfo Members

        public bool HasLineInfo()
        {
            return (_mInner != null);
        }

        
        /// <summary>
        /// Without an inner line info object, both LineNumber and LinePosition throw
        /// InvalidOperationException, so callers need to check HasLineInfo first.
        /// </summary>
        public int LineNumber
        {
            get
            {
                if (_mInner != null)
                {
                    return _mInner.LineNumber;
                }
                else
                {
                    throw new InvalidOperationException(
                       "XmlTree.LineNumber has no sense.");
                }
            }
        }

        public int LinePosition
        {
            get
            {
                if (_mInner != null)
                {
                    return _mInner.LinePosition;
                }
                else
                {
                    throw new InvalidOperationException(
                       "XmlTree.LinePosition has no sense.");
                }
            }
        }

        /// <summary>
        /// Replacing or clearing this at any time changes what HasLineInfo, LineNumber and
        /// LinePosition report.
        /// </summary>
        public IXmlLineInfo LineInfo
        {
            set { _mInner = value; }
            get { return _mInner; }
        }
        #endregion

        #region event declarations

        private object _custom1;

        public object Annotation
        {
            set { _custom1 = value; }
            get { return _custom1; }
        }


        /// <summary>
        /// Receives the tree and the node that asked; returning null lets OpenSource use its
        /// default.
        /// </summary>
        public delegate DataSource SourceResolver(string uri,
            string baseUri, FileProvider fileProvider, XmlTree tree,
            IXmlNode node);

        private SourceResolver _external;

        #endregion

    }
}
