using System.Collections;
using Dalronia.Collections;
using Dalronia.XML;

namespace Dalronia.Xml.Html.Parsing
{
    /// <summary>
    /// The container of the instances of Tag
    /// </summary>
    internal sealed class TagRegistry
    {
        /// <summary>
        /// Shared placeholder tag for character data, created on the first Initialize.
        /// </summary>
        public static Dalronia.XML.QualifiedName PcData;
        private static Hashtable tags;

        private TagRegistry() 
        {
        }

        /// <summary>
        /// Gets the dictionary which contains the instances of Tags
        /// </summary>
        public static Hashtable Tags
        {
            get { return tags; }
        }

        public static void Initialize(Dalronia.Collections.NameTable nameTable)
        {
            // Only the first call creates the table and PcData; later calls with another name
            // table keep the first one's tag.
            if (ReferenceEquals(tags, null))
            {
                tags = new Hashtable(154);
                PcData = new Dalronia.XML.QualifiedName(nameTable.Add("#PCDATA", 1), null);
            }
        }
    }
}
