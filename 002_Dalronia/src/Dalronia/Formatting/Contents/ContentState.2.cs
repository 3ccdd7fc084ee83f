/*
 * Classifies content as inline, block or empty, optionally tied to a source node. Create returns
 * the shared Block or Inline instance when there is no source node, and a new instance otherwise.
 * Empty is never produced by Create and must be used directly.
 */
using Dalronia.Xml;

namespace Dalronia.Formatting.Contents
{
    internal sealed class ContentState
    {
        internal readonly bool isBlock;

        internal readonly bool isInline;

        internal readonly bool isEmpty;

        internal bool isDirty;

        internal XmlNode source;

        public ContentState(
            XmlNode source,
            bool isInline,
            bool isBlock,
            bool isEmpty)
        {
            this.source = source;
            this.isInline = isInline;
            this.isBlock = isBlock;
            this.isEmpty = isEmpty;
        }

        /// <summary>
        /// With a non-null source, isBlock is always the opposite of isInline and isEmpty is false.
        /// For example, Create(true, node) yields inline, not block, not empty.
        /// </summary>
        public static ContentState Create(
            bool isInline,
            XmlNode source)
        {
            if (source == null)
            {
                if (isInline)
                    return Inline;
                else
                    return Block;
            }

            return new ContentState(source, isInline,
                !isInline, false);
        }

        public static readonly ContentState Block =
            new ContentState(null, false, true, false);
        public static readonly ContentState Inline =
            new ContentState(null, true, false, false);
        public static readonly ContentState Empty =
            new ContentState(null, false, false, true);
    }
}
