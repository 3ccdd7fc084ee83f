/*
 * Declares the contracts for cursors over page layouts and for building elements while XML is
 * read. A cursor source hands out a cursor. A cursor can be cloned, advanced with four boolean
 * flags, and asked for its current page layout given an index, a flow box, the formatting options
 * and an FO element. Two delegate types describe callbacks that read or create an element from a
 * property name, a parent and a factory or parser context. Two interfaces add a parser context to
 * an element and a boolean value to an attribute.
 */
namespace Dalronia.Xml.FO
{
    namespace Formatting
    {
        namespace Cursors
        {
            using CursorItem = Dalronia.Xml.FO.Core.PageMasters.PageLayout;
            using FlowBox = Dalronia.Xml.FO.Borders.FlowBox;
            using FormatConfig = Dalronia.Xml.FO.Formatting.FoOptions;

            internal interface ICursorSource
            {
                ICursor GetCursor();
            }

            internal interface ICursor
            {
                ICursor Clone();

                bool MoveNext(bool option1, bool option2, bool option3, bool option4);

                /// <summary>
                /// CursorItem, FlowBox and FormatConfig are local aliases, so this returns a
                /// PageLayout and takes a FlowBox and FoOptions.
                /// </summary>
                CursorItem Current(int index, FlowBox context, FormatConfig config, Elements.FoElement element);
            }
        }
    }
}
namespace Dalronia.Xml
{
    using XmlContext = Dalronia.Xml.PropertyName;
    using Factory = Dalronia.Xml.ElementTree.Factory;
    using IParserContext = Dalronia.Xml.Parsing.IParserContext;
    using IFoAttribute = Dalronia.Xml.FO.IAttributeValue;

    namespace Readers
    {
        #region Delegates

        internal delegate IXmlElement ReadElementHandler(XmlContext context, System.Xml.XmlReader reader, Factory factory, IXmlElement parent, IFactoryElement owner, System.Xml.IXmlLineInfo lineInfo);
        #endregion Delegates
    }
    namespace Builders
    {
        #region Delegates

        internal delegate IXmlElement CreateElementHandler(XmlContext context, IXmlElement parent, IParserContext factory, object state);
        #endregion Delegates
    }

    internal interface IFactoryElement : IXmlElement
    {
        IParserContext Factory { get; }
    }

    internal interface IFactoryBooleanAttribute : IFoAttribute
    {
        bool Value { get; }
    }
}
