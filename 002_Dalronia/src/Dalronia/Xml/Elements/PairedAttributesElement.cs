/*
 * Reads a list attribute whose items alternate and passes them to AttributePairWriter two at a
 * time, sending the first pair through WriteFirstPair and the rest through WritePair before
 * flushing. Instances come only from the static Create factory.
 */
using Dalronia.Xml.ValueParsers;

namespace Dalronia.Xml.Elements
{
	using IElementContext = Dalronia.Xml.QualifiedName;
	using INodeInfo = Dalronia.Xml.IXmlNode;
	using IElementSettings = Dalronia.Xml.XmlTree;
    internal class PairedAttributesElement : ElementBase
    {
        private PairedAttributesElement(IElementContext parent, INodeInfo header, IElementSettings aux)
            : base(parent, header, aux)
        {
        }

        internal static Dalronia.Xml.n2EEB.IElement Create(IElementContext parent, INodeInfo header, IElementSettings aux)
        {
            return new PairedAttributesElement(parent, header, aux);
        }
        /// <inheritdoc/>		
        public override void ApplyAttributePairs()
        {
            ListAttribute arr = (ListAttribute)Attributes[AttributeNames.AttributePairs];
            if (arr == null)
                return;
            int q = arr.Items.Count / 2;                                                    // Getting a count of pairs
            // An odd count or an empty list writes nothing and skips Flush. For example, 5 items
            // give q = 2, and 4 ≠ 5 makes it return.
            if (2 * q != arr.Items.Count || q < 1)                                          // Checking consistency
                return;
            AttributePairWriter.WriteFirstPair(arr.Items[0], arr.Items[1]);
            // With 6 items, q = 3, so the loop writes (2,3) and (4,5) after the first pair (0,1).
            for (int i = 1; i < q; i++)
                AttributePairWriter.WritePair(arr.Items[2*i], arr.Items[2*i+1]);
            AttributePairWriter.Flush();
        }
    }
}
