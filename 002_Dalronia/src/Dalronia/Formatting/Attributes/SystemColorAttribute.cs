/*
 * Parses a system-colour attribute into one of thirty int codes, 0 to 29. The values map pairs
 * each public constant with its keyword through AttributeFactory.CreateAttributeMap. Parse gives
 * the map to the inherited TryReadKeyword and calls ReportInvalidValue when the lookup returns
 * false. Codes follow the order of the keyword list, with the two digit-led keywords first.
 */
using System.Xml;
using Dalronia.Xml;
using Dalronia.Collections;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using IAttribute = Dalronia.Xml.IAttribute;
    public class SystemColorAttribute : EnumAttributeBase
    {
        /// <summary>
        /// C# identifiers cannot begin with a digit, so the keywords "3dDkShadow" and "3dLight" are
        /// held by ThreeDDkShadow, 0, and ThreeDLight, 1.
        /// </summary>
        public const int ThreeDDkShadow = 0;
        public const int ThreeDLight = 1;
        /// <summary>
        /// From ActiveBorder, 2, codes rise by one per keyword down to WindowText, 29. As public
        /// consts they are copied into code compiled against them, so renumbering needs those
        /// callers rebuilt.
        /// </summary>
        public const int ActiveBorder = 2;
        public const int ActiveCaption = 3;
        public const int AppWorkspace = 4;
        public const int Background = 5;
        public const int BtnFace = 6;
        public const int BtnHighlight = 7;
        public const int BtnShadow = 8;
        public const int BtnText = 9;
        public const int CaptionText = 10;
        public const int GradientActiveCaption = 11;
        public const int GradientInactiveCaption = 12;
        public const int GrayText = 13;
        public const int Highlight = 14;
        public const int HighlightText = 15;
        public const int HotLight = 16;
        public const int InactiveBorder = 17;
        public const int InactiveCaption = 18;
        public const int InactiveCaptionText = 19;
        public const int InfoBk = 20;
        public const int InfoText = 21;
        public const int Menu = 22;
        public const int MenuBar = 23;
        public const int MenuHighlight = 24;
        public const int MenuText = 25;
        public const int ScrollBar = 26;
        public const int Window = 27;
        public const int WindowFrame = 28;
        public const int WindowText = 29;

        /// <summary>
        /// Arguments alternate code and keyword, so "btnFace" gives BtnFace, 6, and "menuBar" gives
        /// MenuBar, 23. The map is an instance field, so each parser builds all thirty entries when
        /// constructed.
        /// </summary>
        private readonly StringKeyDictionary<IAttribute> values =
            AttributeFactory.CreateAttributeMap(
                ThreeDDkShadow, "3dDkShadow",
                ThreeDLight, "3dLight",
                ActiveBorder, "activeBorder",
                ActiveCaption, "activeCaption",
                AppWorkspace, "appWorkspace",
                Background, "background",
                BtnFace, "btnFace",
                BtnHighlight, "btnHighlight",
                BtnShadow, "btnShadow",
                BtnText, "btnText",
                CaptionText, "captionText",
                GradientActiveCaption, "gradientActiveCaption",
                GradientInactiveCaption, "gradientInactiveCaption",
                GrayText, "grayText",
                Highlight, "highlight",
                HighlightText, "highlightText",
                HotLight, "hotLight",
                InactiveBorder, "inactiveBorder",
                InactiveCaption, "inactiveCaption",
                InactiveCaptionText, "inactiveCaptionText",
                InfoBk, "infoBk",
                InfoText, "infoText",
                Menu, "menu",
                MenuBar, "menuBar",
                MenuHighlight, "menuHighlight",
                MenuText, "menuText",
                ScrollBar, "scrollBar",
                Window, "window",
                WindowFrame, "windowFrame",
                WindowText, "windowText");

        /// <summary>
        /// Internal, so only this assembly creates the parser; both tags go straight to the base
        /// constructor.
        /// </summary>
        internal SystemColorAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
        {
        }

        /// <summary>
        /// One lookup per call; lineInfo and tree are read only on the failure path.
        /// </summary>
        public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            // A keyword that does not match is passed to ReportInvalidValue.
            if (!TryReadKeyword(context, node, values))
            {
                ReportInvalidValue(context, node, lineInfo, tree);
            }
        }
    }
}
