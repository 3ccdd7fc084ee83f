/*
 * Holds the state of one parsed document: its source resource, log, root node and style sheet, a
 * name-to-node map and per-kind attached data. While parsing is under way, it also holds the
 * reader's line information, which nodes read when they are created. URI resolution asks a
 * registered handler first, then falls back to creating a resource relative to this tree's Source.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Dalronia.Collections;
using Dalronia.IO;
using Dalronia.Publisher;
using Dalronia.Xml.Css;

namespace Dalronia.Xml
{
	internal class XmlTree : IXmlLineInfo
	{
		public delegate Resource UriResolver(string uri, string baseUri, ResourceResolver resolver, XmlTree tree, IXmlNode node);

		protected IXmlNode rootNode;

		private readonly Log log;

		private Resource source;

		private StyleSheet store;

		internal int elementCount;

		private IXmlLineInfo lineInfo;

		private object userData;

		private UriResolver resolving;

		private object userState;

		internal Dictionary<string, IXmlNode> nodesByName = new Dictionary<string, IXmlNode>();

		private TagMap<NodeKind, object> attachedData = new TagMap<NodeKind, object>();

		public object UserData
		{
			get
			{
				return userData;
			}
			set
			{
				userData = value;
			}
		}

		public StyleSheet Store
		{
			get
			{
				return store;
			}
			set
			{
				store = value;
			}
		}

		public Resource Source
		{
			get
			{
				return source;
			}
			internal set
			{
				source = value;
			}
		}

		public IXmlNode RootNode
		{
			get
			{
				return rootNode;
			}
			internal set
			{
				rootNode = value;
			}
		}

		public Log Log
		{
			get
			{
				return log;
			}
		}

		public object UserState
		{
			get
			{
				return userState;
			}
			set
			{
				userState = value;
			}
		}

		public event UriResolver Resolving
		{
			add
			{
				if (resolving == null)
				{
					resolving = value;
				}
			}
			remove
			{
			}
		}

		/// <summary>
		/// A non-null result from the handler is returned as is. A null result falls through to
		/// Resource.Create with the document's own Source as the base.
		/// </summary>
		public Resource ResolveStream(string uri, string baseUri, ResourceResolver resolver, IXmlNode node)
		{
			if (resolving != null)
			{
				Resource resource;
				if ((resource = resolving(uri, baseUri, resolver, this, node)) != null)
				{
					return resource;
				}
			}
			return Resource.Create(uri, baseUri, Source, null, resolver);
		}

		public Dictionary<string, IXmlNode> NodesByName
		{
			get
			{
				return nodesByName;
			}
		}

		public TagMap<NodeKind, object> AttachedData
		{
			get
			{
				return attachedData;
			}
		}

		public XmlTree(Resource source, Log log, IXmlLineInfo lineInfo)
		{
			this.log = log;
			this.source = source;
			this.lineInfo = lineInfo;
		}

		public bool HasLineInfo()
		{
			if (lineInfo != null)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// While lineInfo is null, LineNumber and LinePosition throw, so callers check HasLineInfo
		/// first, as XmlElementNode's constructor does.
		/// </summary>
		public int LineNumber
		{
			get
			{
				if (lineInfo != null)
				{
					return lineInfo.LineNumber;
				}
				throw new InvalidOperationException("XmlTree.LineNumber has no sense.");
			}
		}

		public int LinePosition
		{
			get
			{
				if (lineInfo != null)
				{
					return lineInfo.LinePosition;
				}
				throw new InvalidOperationException("XmlTree.LinePosition has no sense.");
			}
		}

		/// <summary>
		/// The parser sets this to the reader when parsing starts and to null when it ends, so line
		/// queries work only during parsing.
		/// </summary>
		public IXmlLineInfo LineInfo
		{
			get
			{
				return lineInfo;
			}
			set
			{
				lineInfo = value;
			}
		}
	}
}
