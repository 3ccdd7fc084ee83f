/*
 * Reads the padding attributes of one XML node into four per-side builders and returns the padding
 * of each side as a SideMap. Read stores the node and its AttributeNode owner in fields, walks the
 * node's attributes, and sends each known attribute id to ReadLength, ReadConditionality or
 * ReadShorthand. The owner's Edges turns each attribute's edge (Left, Before, Start and so on)
 * into a Side, and that Side picks the builder. Values that are not a length, a list or a
 * conditionality keyword go back to the owner's HandleAttributeBegin.
 */
using System;
using System.Collections.Generic;
using Dalronia.Collections;
using Dalronia.Formatting.Contents;
using Dalronia.Formatting.Layout.Nodes;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
namespace Dalronia.Formatting
{
	using AttributeName = Dalronia.Xml.AttributeFactory;
	using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;
	using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
    /// <summary>
    /// The XSL-FO (gen A) part of Padding: the padding reader that reports to the box layout's
    /// AttributeNode; it stays out with gen A (moved unchanged from Padding.cs).
    /// </summary>
    public partial class Padding
    {
        #region PaddingReader
        /// <summary>
        /// The builders it writes to are shared with the caller through Builders; the reader itself
        /// keeps only the node and owner being read.
        /// </summary>
        internal class PaddingReader
        {
            /// <summary>
            /// Set only while Read runs its attribute loop, so that the Read helpers can reach the
            /// node and owner without taking them as parameters.
            /// </summary>
            IXmlNode currentNode;
            AttributeNode currentOwner;
            readonly SideMap<PaddingBuilder> builders;
            public PaddingReader(SideMap<PaddingBuilder> builders)
            {
                this.builders = builders;
            }
            public SideMap<PaddingBuilder> Builders
            {
                get { return builders; }
            }
            /// <summary>
            /// Builds the padding from the builders after applying the node's attributes; with
            /// force set, a result is built even when there is nothing to read.
            /// </summary>
            public IMutableSideValues<Padding> Read(IXmlNode source, AttributeNode owner, bool force)
            {
                // Returns before the loop when there is no node, no attribute set, or flag bit 16
                // of Depth is clear.
                if (source == null || source.Attributes == null || (source.Depth & 16) == 0)
                {
                    // Without force the shared BoxModel.EmptyPaddings is returned, so callers must
                    // not change that result.
                    if (force)
                        return new SideMap<Padding>(builders[Side.Left].Create(), builders[Side.Bottom].Create(), builders[Side.Right].Create(), builders[Side.Top].Create());
                    return BoxModel.EmptyPaddings;
                }
                currentNode = source;
                currentOwner = owner;
                foreach (var attribute in source.Attributes)
                {

                    // Each case names the edge and a priority; the builder's SetLength or
                    // SetEnabled gets that priority. Per-side attributes pass 5, the Before,
                    // After, Start and End attributes pass 4 or 6, and the shorthand passes 1.
                    switch (attribute.Key.Id)
                    {
                        case 576:
                            ReadLength(attribute, owner.Edges.Left, 5);
                            break;
                        case 572:
                            ReadLength(attribute, owner.Edges.Bottom, 5);
                            break;
                        case 577:
                            ReadLength(attribute, currentOwner.Edges.Right, 5);
                            break;
                        case 581:
                            ReadLength(attribute, currentOwner.Edges.Top, 5);
                            break;
                        case 569:
                            ReadLength(attribute, currentOwner.Edges.Before, 4);
                            break;
                        case 571:
                            ReadLength(attribute, currentOwner.Edges.Before, 6);
                            break;
                        case 570:
                            // The Read helpers use the currentOwner field; here it is the same
                            // object as owner, set just before the loop.
                            ReadConditionality(attribute, currentOwner.Edges.Before, 6);
                            break;
                        case 566:
                            ReadLength(attribute, currentOwner.Edges.After, 4);
                            break;
                        case 568:
                            ReadLength(attribute, currentOwner.Edges.After, 6);
                            break;
                        case 567:
                            ReadConditionality(attribute, currentOwner.Edges.After, 6);
                            break;
                        case 578:
                            ReadLength(attribute, currentOwner.Edges.Start, 4);
                            break;
                        case 580:
                            ReadLength(attribute, currentOwner.Edges.Start, 6);
                            break;
                        case 579:
                            ReadConditionality(attribute, currentOwner.Edges.Start, 6);
                            break;
                        case 573:
                            ReadLength(attribute, currentOwner.Edges.End, 4);
                            break;
                        case 575:
                            ReadLength(attribute, currentOwner.Edges.End, 6);
                            break;
                        case 574:
                            ReadConditionality(attribute, currentOwner.Edges.End, 6);
                            break;
                        // Fills all four sides from one list value; see ReadShorthand.
                        case 565:
                            ReadShorthand(attribute, 1);
                            break;
                    }
                }
                // Cleared so the reader does not keep the node and owner after this call.
                currentNode = null;
                currentOwner = null;
                // The builders are read in Left, Bottom, Right, Top order, the same order as the
                // forced result above.
                return new SideMap<Padding>(builders[Side.Left].Create(), builders[Side.Bottom].Create(), builders[Side.Right].Create(), builders[Side.Top].Create());
            }
            /// <summary>
            /// Evaluates the attribute through its key against the current node; a null value
            /// changes nothing.
            /// </summary>
            private void ReadLength(KeyValuePair<AttributeName, Dalronia.Xml.IAttribute> attribute, Side side, int priority)
            {
                var value = attribute.Key.GetValue(currentNode, attribute.Value);
                if (value != null)
                {
                    double l;
                    switch (value.Type)
                    {
                        // A length is resolved against the owner with flag 512 combined with the
                        // side's number.
                        case -1:
                            l = ((LengthAttribute)value).GetLength(AttributeKind.Scale, currentOwner, 512 | (int)side);
                            // When the result is NaN, only a NumberAttribute whose number is 0
                            // still sets a length (0); any other NaN result leaves the builder
                            // unchanged.
                            if (!Double.IsNaN(l))
                            {
                                builders[side].SetLength(l, priority);
                            }
                            else if (value is NumberAttribute && ((NumberAttribute)value).Number == 0)
                            {
                                builders[side].SetLength(0, priority);
                            }
                            break;
                        // Any other kind of value is passed to the owner unchanged.
                        default:
                            currentOwner.HandleAttributeBegin(value, attribute.Key, currentNode);
                            break;
                    }
                }
            }
            /// <summary>
            /// Type 1 turns the side's conditionality on and type 2 turns it off, at the given
            /// priority.
            /// </summary>
            private void ReadConditionality(KeyValuePair<AttributeName, Dalronia.Xml.IAttribute> attribute, Side side, int priority)
            {
                var value = attribute.Key.GetValue(currentNode, attribute.Value);
                if (value != null)
                {
                    switch (value.Type)
                    {
                        case 1: builders[side].SetEnabled(true, priority); break;
                        case 2: builders[side].SetEnabled(false, priority); break;
                        default: currentOwner.HandleAttributeBegin(value, attribute.Key, currentNode); break;
                    }
                }
            }

            /// <summary>
            /// Only a list value is split over the sides; any other value goes to the owner.
            /// </summary>
            void ReadShorthand(KeyValuePair<AttributeName, Dalronia.Xml.IAttribute> attribute, int priority)
            {
                var value = attribute.Key.GetValue(currentNode, attribute.Value);
                if (value != null)
                {
                    switch (value.Type)
                    {
                        case -6:
                            var items = (Dalronia.Xml.Attributes.ListValue)value;
                            int i;
                            // Counts the leading non-null items, at most 4, into i.
                            for (i = 0; i < 4 && items.Items[i] != null; i++) ;
                            // With two items a and b, i is 2: Top gets a, Right gets b, Bottom
                            // gets a (i is not above 2) and Left gets b. With three items a, b and
                            // c: Top a, Right b, Bottom c, Left b. One item sets all four sides.
                            ReadLength(new KeyValuePair<AttributeName, Dalronia.Xml.IAttribute>(attribute.Key, items.Items[0]), currentOwner.Edges.Top, priority);
                            ReadLength(new KeyValuePair<AttributeName, Dalronia.Xml.IAttribute>(attribute.Key, items.Items[i > 1 ? 1 : 0]), currentOwner.Edges.Right, priority);
                            ReadLength(new KeyValuePair<AttributeName, Dalronia.Xml.IAttribute>(attribute.Key, items.Items[i > 2 ? 2 : 0]), currentOwner.Edges.Bottom, priority);
                            ReadLength(new KeyValuePair<AttributeName, Dalronia.Xml.IAttribute>(attribute.Key, items.Items[i > 3 ? 3 : i > 1 ? 1 : 0]), currentOwner.Edges.Left, priority);
                            break;
                        default:
                            currentOwner.HandleAttributeBegin(value, attribute.Key, currentNode);
                            break;
                    }
                }
            }
        }
        #endregion
    }
}
