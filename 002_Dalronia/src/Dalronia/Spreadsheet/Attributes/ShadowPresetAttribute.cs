/*
 * Parses an attribute naming one of twenty shadow presets, shdw1 through shdw20, mapped to the
 * integer constants 0 through 19.
 */
using Dalronia.Xml;
using Dalronia.Collections;
using System.Xml;
using Dalronia.Xml.DocumentObjectModel;
using XmlNode = Dalronia.Xml.XmlNode;

namespace Dalronia.Spreadsheet.Attributes {

    class ShadowPresetAttribute : EnumAttributeBase {
        /// <summary>
        /// Numbering follows the text order of the tokens, not the preset number. For example,
        /// shdw1 is 0, shdw10 is 1, shdw19 is 10, shdw2 is 11, shdw20 is 12 and shdw9 is 19, so a
        /// value can't be found by subtracting one from a preset number.
        /// </summary>
        public const int Shadow1 = 0;
        public const int Shadow10 = 1;
        public const int Shadow11 = 2;
        public const int Shadow12 = 3;
        public const int Shadow13 = 4;
        public const int Shadow14 = 5;
        public const int Shadow15 = 6;
        public const int Shadow16 = 7;
        public const int Shadow17 = 8;
        public const int Shadow18 = 9;
        public const int Shadow19 = 10;
        public const int Shadow2 = 11;
        public const int Shadow20 = 12;
        public const int Shadow3 = 13;
        public const int Shadow4 = 14;
        public const int Shadow5 = 15;
        public const int Shadow6 = 16;
        public const int Shadow7 = 17;
        public const int Shadow8 = 18;
        public const int Shadow9 = 19;
        readonly ChoiceCollection<IAttribute> choices = AttributeName.n2FE6(new object[] { 0, "shdw1", 1, "shdw10", 2, "shdw11", 3, "shdw12", 4, "shdw13", 5, "shdw14", 6, "shdw15", 7, "shdw16", 8, "shdw17", 9, "shdw18", 10, "shdw19", 11, "shdw2", 12, "shdw20", 13, "shdw3", 14, "shdw4", 15, "shdw5", 16, "shdw6", 17, "shdw7", 18, "shdw8", 19, "shdw9" });
        public ShadowPresetAttribute() {

        }

        internal ShadowPresetAttribute(Tag tag, Tag parentTag)
            : base(tag, parentTag) {

        }

        /// <summary>
        /// Falls back to n23AB with line info and context only when n23AA returns false.
        /// </summary>
        public override void Parse(CharCursor cursor, XmlNode node, IXmlLineInfo lineInfo, ParseContext context) {
            if (!n23AA(cursor, node, choices)) {
                n23AB(cursor, node, lineInfo, context);
            }
        }
    }
}
