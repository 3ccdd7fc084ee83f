/*
 * Parses attribute values that name XML Schema built-in data types, mapping the 45 type names from
 * anyType to unsignedShort onto the constants 0 to 44. Parse tries the name table first and uses
 * the inherited single-attribute compile only when that pass reports false. The base class is
 * CssAttributeParser, referred to here by the alias EnumAttributeBase, and the constructor passes
 * its start and end tags straight to it.
 */
using System;
using System.Xml;
using Dalronia.Xml;
using Dalronia.Collections;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
using AttributeMap=Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute>;

    public class XmlSchemaType: EnumAttributeBase
    {
        /// <summary>
        /// Inside this class, Boolean, Byte, DateTime, Decimal, Double, String and similar names
        /// refer to these int constants, so code here must reach the System types by keyword or
        /// full name, such as System.DateTime.
        /// </summary>
        public const int AnyType = 0;
        public const int AnyUri = 1;
        public const int Base64Binary = 2;
        public const int Boolean = 3;
        public const int Byte = 4;
        public const int Date = 5;
        public const int DateTime = 6;
        public const int Decimal = 7;
        public const int Double = 8;
        public const int Duration = 9;
        public const int Entities = 10;
        public const int Entity = 11;
        public const int Float = 12;
        public const int GDay = 13;
        public const int GMonth = 14;
        public const int GMonthDay = 15;
        public const int GYear = 16;
        public const int GYearMonth = 17;
        public const int HexBinary = 18;
        /// <summary>
        /// XmlId is the constant for the schema name "ID" and QualifiedName is the one for "QName",
        /// so constant names need not match the schema names.
        /// </summary>
        public const int XmlId = 19;
        public const int IdRef = 20;
        public const int IdRefs = 21;
        public const int Int = 22;
        public const int Integer = 23;
        public const int Language = 24;
        public const int Long = 25;
        public const int Name = 26;
        public const int NcName = 27;
        public const int NegativeInteger = 28;
        public const int NmToken = 29;
        public const int NmTokens = 30;
        public const int NonNegativeInteger = 31;
        public const int NonPositiveInteger = 32;
        public const int NormalizedString = 33;
        public const int Notation = 34;
        public const int PositiveInteger = 35;
        public const int QualifiedName = 36;
        public const int Short = 37;
        public const int String = 38;
        public const int Time = 39;
        public const int Token = 40;
        public const int UnsignedByte = 41;
        public const int UnsignedInt = 42;
        public const int UnsignedLong = 43;
        public const int UnsignedShort = 44;
        /// <summary>
        /// Pairs list the value before its name and keep the schema's exact case, so the
        /// all-capital names ENTITIES, ENTITY, ID, IDREF, IDREFS, NMTOKEN, NMTOKENS and NOTATION
        /// sit beside Name, NCName and QName.
        /// </summary>
        private readonly AttributeMap attributeList = AttributeFactory.CreateAttributeMap(new object[]
        {
            AnyType,"anyType",
            AnyUri,"anyURI",
            Base64Binary,"base64Binary",
            Boolean,"boolean",
            Byte,"byte",
            Date,"date",
            DateTime,"dateTime",
            Decimal,"decimal",
            Double,"double",
            Duration,"duration",
            Entities,"ENTITIES",
            Entity,"ENTITY",
            Float,"float",
            GDay,"gDay",
            GMonth,"gMonth",
            GMonthDay,"gMonthDay",
            GYear,"gYear",
            GYearMonth,"gYearMonth",
            HexBinary,"hexBinary",
            XmlId,"ID",
            IdRef,"IDREF",
            IdRefs,"IDREFS",
            Int,"int",
            Integer,"integer",
            Language,"language",
            Long,"long",
            Name,"Name",
            NcName,"NCName",
            NegativeInteger,"negativeInteger",
            NmToken,"NMTOKEN",
            NmTokens,"NMTOKENS",
            NonNegativeInteger,"nonNegativeInteger",
            NonPositiveInteger,"nonPositiveInteger",
            NormalizedString,"normalizedString",
            Notation,"NOTATION",
            PositiveInteger,"positiveInteger",
            QualifiedName,"QName",
            Short,"short",
            String,"string",
            Time,"time",
            Token,"token",
            UnsignedByte,"unsignedByte",
            UnsignedInt,"unsignedInt",
            UnsignedLong,"unsignedLong",
            UnsignedShort,"unsignedShort"
        });

        /// <summary>
        /// Because the constructor is internal, only code in this assembly constructs this parser.
        /// </summary>
        internal XmlSchemaType(Tag startTag, Tag endTag)
            : base(startTag,endTag)
        {
        }

        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            // CompileAttributes receives the whole 45-entry table, and a false result sends the
            // node to the inherited CompileAttribute along with its line info and tree.
            if(!CompileAttributes(context, node, attributeList))
            {
                this.CompileAttribute(context, node, lineInfo, tree);
            }
        }
    }
}
