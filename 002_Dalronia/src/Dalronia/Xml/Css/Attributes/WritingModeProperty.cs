/*
 * Accepts inherit plus the nine writing-mode forms listed above and reports any other text as
 * invalid. A match sets no Depth bits, and no default value is supplied.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyName = Dalronia.Xml.AttributeFactory;
    /*
     *  writing-mode = writing-mode | inherit 

        <writing-mode> = lr | rl | tb | lr-tb | rl-tb | tb-rl | bt-lr | bt-rl |tb-lr

     */

    internal class WritingModeProperty : CssAttributeParser
    {
        /// <summary>
        /// Values 0 to 9 follow the map order, with the compound forms first and the single forms
        /// lr, rl and tb last. This is not the order of the grammar comment above.
        /// </summary>
        private readonly Dalronia.Collections.StringKeyDictionary<IAttribute>
            keywords = AttributeFactory.CreateAttributeMap(
            Inherit, "inherit",
            LrTb, "lr-tb",
            RlTb, "rl-tb",
            TbRl, "tb-rl",
            TbLr, "tb-lr",
            BtLr, "bt-lr",
            BtRl, "bt-rl",
            Lr, "lr",
            Rl, "rl",
            Tb, "tb"
            );

        public const int Inherit = 0;
        public const int LrTb = 1;
        public const int RlTb = 2;
        public const int TbRl = 3;
        public const int TbLr = 4;
        public const int BtLr = 5;
        public const int BtRl = 6;
        public const int Lr = 7;
        public const int Rl = 8;
        public const int Tb = 9;

        internal WritingModeProperty(Tag tag, Tag alternateTag)
            : base(tag, alternateTag) { }

        /// <summary>
        /// Each form is its own table entry, so lr and lr-tb are distinct values, 7 and 1.
        /// </summary>
        public override void Parse(ParseInput text, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(text, node, keywords))
                ReportInvalidValue(text, node, lineInfo, tree);
        }
    }
}
