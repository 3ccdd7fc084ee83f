/*
 * Reads list settings from an XML node once, when the object is built, and exposes them read-only.
 * It looks only inside children whose local-name code is 1405. Within those, a child with code
 * 1150 sets the level from its length, and a child with code 1460 sets the on/off flag. Later
 * changes to the source are not re-read.
 */
using Dalronia.Xml;

namespace Dalronia.Components
{
    public class ListProperties
    {
        private Dalronia.Xml.IXmlNode source;
        private ComponentGroup components;

        /// <summary>
        /// Null means no 1460 child was seen, which is different from an explicit false.
        /// </summary>
        private System.Nullable<bool> isEnabled = default(System.Nullable<bool>);
        /// <summary>
        /// Stays at 1 when no 1150 child is found. A later match overwrites an earlier one.
        /// </summary>
        private int level = 1;

        public int Level { get { return level; } }

        public Dalronia.Xml.IXmlNode Source { get { return source; } }

        public System.Nullable<bool> IsEnabled { get { return this.isEnabled; } }

        public ListProperties(Dalronia.Xml.IXmlNode source, ComponentGroup components)
        {
            this.source = source;
            this.components = components;
            ReadProperties();
        }

        private void ReadProperties()
        {
            foreach (var element in source.Children)
            {
                var elementType = (int)element.Name.LocalName.Code;
                switch (elementType)
                {
                    case 1405:
                        {
                            // Each child is cast to ElementNode, so a child of any other node type
                            // throws InvalidCastException.
                            foreach (ElementNode element1 in element.Children)
                            {
                                var element1Type = (int)element1.Name.LocalName.Code;
                                switch (element1Type)
                                {
                                    case 1150:
                                        level = (int)element1.GetLength(components.NumberValue);
                                        break;
                                    case 1460:
                                        // Gives true only when the attribute exists and its Type
                                        // is 1. An element without the attribute gives false, not
                                        // null.
                                        isEnabled = new System.Nullable<bool>(element1.Attributes[components.OnOffValue] != null && element1.Attributes[components.OnOffValue].Type == 1);
                                        break;
                                }
                            }
                        }
                        break;
                }
            }
        }
    }
}
