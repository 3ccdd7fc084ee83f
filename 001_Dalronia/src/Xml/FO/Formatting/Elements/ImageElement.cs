/*
 * Defines an inline element whose attributes are parsed one by one and whose inner markup is kept
 * as a raw string. Parse reads every attribute of the reader's current element, stores the parsed
 * values that are not null, captures ReadInnerXml, and finishes with SetContents. Load then wraps
 * that string, with the element's line, column and the parser's current source, in a source object
 * that the Source property exposes. Layout uses an image rule for the box, and either a block
 * iterator or a layout cursor depending on whether the incoming cursor is positioned.
 */
using ParsedAttribute = Dalronia.Xml.FO.IAttributeValue;
using AttributeCollection2 = Dalronia.Xml.IAttributeCollection;
using ParserFactory = Dalronia.Xml.FO.Formatting.FoFactory;
using ElementName = Dalronia.Xml.PropertyName;
using ElementType = Dalronia.Xml.PropertyName;
using IElementFactory = Dalronia.Xml.FO.Formatting.ElementHandlerBase;
#pragma warning disable
using Dalronia.Core;
using Dalronia.Unicode;
using System.Xml;
using Dalronia.Xml.FO.Flow.Iterators;

namespace Dalronia.Xml.FO.Formatting.Elements
{
    internal class ImageElement : TableColumn
    {
        /// <summary>
        /// Filled by the factory's Parse and read by Load, so Load must follow Parse.
        /// </summary>
        private string innerXml;
        protected Source source = null;

        public ImageElement(ElementType name, IXmlElement parentElement, ElementContext context, IXmlLineInfo lineInfo)
            : base(name, parentElement, context, lineInfo)
        {

        }

        /// <summary>
        /// Reads and writes the attribute collection field directly, so the factory's assignment
        /// replaces any earlier collection.
        /// </summary>
        public override AttributeCollection2 Attributes
        {
            get
            {
                return attributeSet;
            }
            set
            {
                attributeSet = value;
            }
        }

        public override void Load(System.Collections.IList list, Dalronia.Xml.ElementTree.Element container, object data, Dalronia.Xml.Parsing.IParserContext documentFactory)
        {
            // documentFactory must be a FoFactory to give a current source. Line and column come
            // from the base element.
            source = new Source.XmlNode(innerXml, line, column, (documentFactory as ParserFactory).CurrentSource);
            // The source object is built before the base load runs.
            base.Load(list, container, data, documentFactory);
        }

        public Source Source { get { return source; } }

        public new static IElementFactory Factory
        {
            get
            {
                return new ImageElementFactory();
            }
        }

        private class ImageElementFactory : IElementFactory
        {
            FoElement IElementFactory.Parse(ElementType name, XmlReader reader, ParserFactory factory, FoElement parentElement, ElementContext context, IXmlLineInfo lineInfo)
            {
                ImageElement item = new ImageElement(name, parentElement, context, lineInfo);
                AttributeCollection2 attribs = new Dalronia.Xml.ElementTree.AttributeCollection2(XslFoSchema.AttributeTable);

                // Each attribute name is resolved through the schema attribute table and parsed
                // against the new element. A null parse result leaves the attribute unset rather
                // than storing null.
                if (reader.HasAttributes)
                {
                    while (reader.MoveToNextAttribute())
                    {
                        ElementType attr = XslFoSchema.AttributeTable[reader.Name];

                        ParsedAttribute atr = factory.ParseAttribute(attr, item, attribs, reader.Value);
                        if (atr != null)
                        {
                            attribs[attr] = atr;
                        }
                    }
                    // Returns the reader to the element node so that ReadInnerXml reads the
                    // element's content rather than an attribute value.
                    reader.MoveToElement();
                }
                item.Attributes = attribs;
                // ReadInnerXml consumes the element's content from the reader, so the children are
                // kept as this string instead of being parsed into child elements here.
                item.innerXml = reader.ReadInnerXml();
                // SetContents gets the parsed attributes and no items. The cast turns a result of
                // any other type into null.
                return item.SetContents(attribs, null, factory.Context) as FoElement;
            }

            Dalronia.Xml.FO.Flow.Iterators.AlignmentContext IElementFactory.CreateBox(FoElement element, Dalronia.Xml.FO.Flow.Iterators.AlignmentContext alignment, Dalronia.Xml.FO.Flow.Iterators.LayoutState layout)
            {
                return new Dalronia.Xml.FO.Flow.Rules.Image(alignment, element, layout.State);
            }
            
            Dalronia.Xml.FO.Flow.Iterators.ContentCursor IElementFactory.CreateCursor(FoElement element, Dalronia.Xml.FO.Flow.Iterators.ContentCursor cursor, Dalronia.Xml.FO.Flow.Iterators.LayoutState layout)
            {
                // A positioned cursor continues as a block iterator over the cursor's element.
                // Otherwise a new layout cursor starts at this element.
                if (cursor.IsPositioned)
                {
                    return new Dalronia.Xml.FO.Flow.Iterators.BlockIterator(cursor.Element, cursor as Dalronia.Xml.FO.Flow.Iterators.ContentIterator, layout);
                }
                return new Dalronia.Xml.FO.Flow.Iterators.LayoutCursor(element);
            }
            
            UnitKind IElementFactory.GetUnitKind(FoElement element)          
            {
                return UnitKind.Image;
            }
            
            bool IElementFactory.IsBlockLevel(FoElement element)           
            {
                return false;
            }
            
            bool IElementFactory.IsInlineLevel(FoElement element)           
            {
                return true;
            }
                        
            ElementType IElementFactory.ElementName 
            { 
                get 
                { 
                    return XslFoSchema.InstreamForeignObjectElement;
                } 
            }
        }
    }
}
