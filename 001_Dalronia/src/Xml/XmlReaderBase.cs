using System;
using System.Xml;
using System.IO;
using System.Collections;

namespace Dalronia.XML
{
    using XmlEventReader = Dalronia.XML.SvgReader;
    /// <summary>
    /// The abstract class for StAX event readers.
    /// </summary>
    internal abstract class XmlReaderBase
    {
        /// <summary>
        /// The Name table.
        /// </summary>
        protected Dalronia.Collections.NameTable Names;

        /// <summary>
        /// Tag pool
        /// </summary>
        private Hashtable tagPool;

        /// <summary>
        /// Gets the qualified name of the current event.
        /// </summary>
        protected string PrefixValue;

        /// <summary>
        /// if true, handles all character data as Characters.
        /// </summary>
        protected bool IsRawText;

        /// <summary>
        /// The current tag.
        /// </summary>
        protected QualifiedName CurrentElement;

        /// <summary>
        /// The flag of the attribute-text mode.
        /// </summary>
        private bool attributeMode;

        /// <summary>
        /// The index of the currenet attribute in attribute-text mode.
        /// </summary>
        private int attributeIndex;

        /// <summary>
        /// The attributes of the current tag.
        /// </summary>
        protected Dalronia.Core.TextSlice Buffer;

        /// <summary>
        /// The value of the current attribute in attribute-text mode.
        /// </summary>
        private Dalronia.Core.TextSlice attributeValue;

        /// <summary>
        /// The prefix and the local part of the current tag.
        /// </summary>
        protected QualifiedName BaseTag;

        /// <summary>
        /// The prefix and the local part of the current attribute in attribute-text mode.
        /// </summary>
        private QualifiedName attributeTag;

        /// <summary>
        /// Reads the state transition to the next event.
        /// </summary>
        /// <returns>
        /// false when the state reaches the event EndDocument.
        /// true otherwise.
        /// </returns>
        public abstract bool Read();

        /// <summary>
        /// Reads the inner xml.
        /// </summary>
        /// <returns>The string of the inner xml.</returns>
        public abstract string ReadInnerXml();

        /// <summary>
        /// Skips any events until the inverse event of the current event.
        /// </summary>
        public abstract void Skip();

        /// <summary>
        /// Gets the type of current node.
        /// </summary>
        public abstract XmlNodeType NodeType
        {
            get;
        }

        /// <summary>
        /// Gets whether the current node is an empty element or not.
        /// </summary>
        public abstract bool IsEmptyElement
        {
            get;
        }

        /// <summary>
        /// Moves to the first attribute.
        /// </summary>
        /// <returns>False when no attribute.</returns>
        public abstract bool MoveToFirstAttribute();

        /// <summary>
        /// Moves to the next attribute.
        /// </summary>
        /// <returns>False when no more attributes.</returns>
        public abstract bool MoveToNextAttribute();

        /// <summary>
        /// Creates a new instance of XMlEventReader.
        /// </summary>
        /// <param name="stream">The stream that the instance will read from</param>
        /// <param name="nameTable">The name table for namespaces</param>
        /// <param name="tagPool">The pool of tags</param>
        public static XmlReaderBase Create
            (Stream stream, Dalronia.Collections.NameTable nameTable, Hashtable tagPool)
        {
            // Only the stream is required; a missing name table or tag pool is replaced by a fresh
            // empty one, so callers may pass null for either.
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            if (nameTable == null)
            {
                nameTable = new Dalronia.Collections.NameTable();
            }
            if (tagPool == null)
            {
                tagPool = new Hashtable();
            }
            return new XmlEventReader(stream, nameTable, tagPool);
        }

        /// <summary>
        /// Creates a new instance of XMlEventReader.
        /// </summary>
        /// <param name="stream">The stream that the instance will read from</param>
        /// <param name="nameTable">The name table for namespaces</param>
        public static XmlReaderBase Create
            (Stream stream, Dalronia.Collections.NameTable nameTable)
        {
            // Unlike the three-argument overload, this one passes a null tag pool through, so
            // GetTag on the resulting reader throws until TagCache is set.
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            if (nameTable == null)
            {
                nameTable = new Dalronia.Collections.NameTable();
            }
            return new XmlEventReader(stream, nameTable, null);
        }

        /// <summary>
        /// The tag pool is stored as given, including null; GetTag checks for it on every call
        /// rather than here.
        /// </summary>
        protected XmlReaderBase(Dalronia.Collections.NameTable names, Hashtable tagPool)
        {
            this.tagPool = tagPool;
            this.Names = names;

            IsRawText = false;
        }

        /// <summary>
        /// Gets the qualified name of the current event.
        /// </summary>
        public string Prefix
        {
            get { return PrefixValue; }
        }

        /// <summary>
        /// Gets the tag which the specified arguments describes from the tag pool
        /// or creates a new tag when there's no any appropriate items in the pool.
        /// </summary>
        /// <param name="name">The local part.</param>
        /// <param name="namespaceUri">The namespace's uri.</param>
        /// <param name="prefix">The prefix.</param>
        /// <returns>The tag for the specified arguments.</returns>
        protected QualifiedName GetTag(string name, string namespaceUri, string prefix)
        {
            // Both strings are resolved through the name table first, so equal strings map to the
            // same Tag and therefore the same Id used as the pool key.
            return GetTag(Names[name], Names[namespaceUri], prefix);
        }

        /// <summary>
        /// Gets the tag which the specified arguments describes from the tag pool
        /// or creates a new tag when there's no any appropriate items in the pool.
        /// </summary>
        /// <param name="name">The local part.</param>
        /// <param name="namespaceUri">The namespace's uri.</param>
        /// <param name="prefix">The prefix.</param>
        /// <returns>The tag for the specified arguments.</returns>
        protected QualifiedName GetTag(Tag name, Tag namespaceUri, string prefix)
        {
            // A reader built without a pool fails here on the first lookup instead of silently
            // creating unshared tags.
            if (ReferenceEquals(tagPool, null))
            {
                throw new XmlParseException("Dictionary of XMLTags is null.");
            }
            // The pool key is the sum of the two Ids, with a missing namespace counting as 0; for
            // example name Id 5 with namespace Id 7 and name Id 12 with no namespace both give key
            // 12.
            QualifiedName tag = tagPool[name.Id +
                (namespaceUri == null ? 0 : namespaceUri.Id)] as QualifiedName;
            
            if (tag != null)
            {
                return tag;
            }
           
            // A tag that is not found is built fresh and is not added to the pool, so later
            // lookups of the same name build another instance.
            return new QualifiedName(name, namespaceUri, prefix);
        }

        /// <summary>
        /// Gets and sets the dictionary which is the pool of tags.
        /// </summary>
        public Hashtable TagCache
        {
            get { return tagPool; }
            set { tagPool = value; }
        }

        /// <summary>
        /// Gets the current tag.
        /// </summary>
        public QualifiedName Element
        {
            get { return CurrentElement; }
        }

        /// <summary>
        /// Gets the current tag when attribute-text mode is off.
        /// Gets the current attribute's tag when attribute-text mode is on.
        /// </summary>
        public QualifiedName CurrentAttributeTag
        {
            get
            {
                // Outside attribute-text mode the whole current tag is reported; inside it, the
                // attribute found by the last MoveToNextAttributeText.
                if (!attributeMode)
                {
                    return BaseTag;
                }
                return attributeTag;
            }
        }

        /// <summary>
        /// Gets the value when attribute-text mode is off.
        /// Gets the current attribute's value when attribute-text mode is on.
        /// </summary>
        public Dalronia.Core.TextSlice AttributeValue
        {
            get
            {
                if (!attributeMode)
                {
                    return Buffer;
                }
                return attributeValue;
            }
        }

        private static bool InvalidAttribute()
        {
            return false;
        }

        /// <summary>
        /// Pushes down attribut-text mode, and turns it on.
        /// </summary>
        /// <returns>False when no more attributes.</returns>
        public bool MoveToFirstAttributeText()
        {
            // Clearing the mode makes MoveToNextAttributeText restart its scan at index 0 even if
            // a previous walk stopped partway.
            attributeMode = false;
            return MoveToNextAttributeText();
        }

        /// <summary>
        /// Moves on to the next attribute in attribute-text mode.
        /// </summary>
        /// <returns>False when no more attributes.</returns>
        public bool MoveToNextAttributeText()
        {
            // With nothing to scan the mode flag is left unchanged, so a stale attribute-text mode
            // can survive an empty buffer.
            if (Dalronia.Core.TextSlice.IsNullOrEmpty(Buffer))
            {
                return InvalidAttribute();
            }

            // Cleared before parsing so that a failed step leaves no value or tag from the
            // previous attribute visible.
            attributeValue = null;
            attributeTag = null;

            if (!attributeMode)
            {
                attributeIndex = 0;
                attributeMode = true;
            }

            // Reaching the end of the buffer after whitespace is the normal end of the list and
            // turns attribute-text mode off.
            if (!Buffer.SkipWhitespace(ref attributeIndex))
            {
                attributeMode = false;
                return false;
            }
            int length = Buffer.ReadIdentifier(attributeIndex);
            if (length == 0)
            {
                return InvalidAttribute();
            }
            // Attributes inherit the namespace and prefix of the current tag.
            attributeTag = GetTag(Buffer.Capture(Names, attributeIndex, length), BaseTag.NamespaceURI, BaseTag.Prefix);
            attributeIndex += length;

            // The expected shape is "name : value;" with a colon right after the name; a false
            // result from SkipWhitespace here means the text ran out before the colon.
            if (!Buffer.SkipWhitespace(ref attributeIndex) || Buffer[attributeIndex] != ':')
            {
                return InvalidAttribute();
            }
            attributeIndex++;
            // The length is measured from the character after the colon up to the
            // semicolon or end, and the index then moves past the value and the semicolon;
            // for "a:bc;" the index moves from 2 to 2+2+1=5.
            length = Buffer.IndexOfOrEnd(';', attributeIndex) - attributeIndex;
            attributeValue = Buffer.Substring(attributeIndex, length);
            attributeIndex += length + 1;

            return true;
        }
    }
}
