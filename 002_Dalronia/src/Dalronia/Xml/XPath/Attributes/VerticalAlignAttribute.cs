namespace Dalronia.Xml.XPath.Attributes
{
	using n34BA = Dalronia.Xml.XmlTree;
	using n340C = Dalronia.Xml.IXmlNode;
	using n1CC5 = Dalronia.Xml.ParseContext;
	using System;
	using System.Xml;
    using Dalronia.Collections;
    

    /// <summary>
    /// Represents the vertical alignment of the image to surrounding text
    /// </summary>
    internal class VerticalAlignAttribute : n34BD
	{
        /// <summary>
        /// vertical alignment type Top
        /// </summary>
        public const Int32 Top = 1;
        /// <summary>
        /// vertical alignment type Bottom
        /// </summary>
        public const Int32 Bottom = 2;
        /// <summary>
        /// vertical alignment type Center
        /// </summary>
        public const Int32 Center = 3;
        /// <summary>
        /// vertical alignment type Baseline
        /// </summary>
        public const Int32 Baseline = 4;
        /// <summary>
        /// vertical alignment type Axis
        /// </summary>
        public const Int32 Axis = 5;

        /// <summary>
        /// Pairs each alignment constant with its keyword; Parse and DefaultValue both look values
        /// up through this map, so a keyword added or renamed here changes what input is accepted.
        /// </summary>
        private readonly StringKeyDictionary<IAttribute> valueMap = AttributeFactory.CreateAttributeMap(
            Top, "top",
            Bottom, "bottom",
            Center, "center",
            Baseline, "baseline",
            Axis, "axis"
            );

        /// <summary>
        /// constructs vertical align attribute
        /// </summary>
        public VerticalAlignAttribute()
			: base()
		{
		}

        public VerticalAlignAttribute(Tag name, Tag value)
            : base(name, value)
        {
        }

        /// <summary>
        /// parse vertical align value
        /// </summary>
        /// <param name="source" />
        /// <param name="target" />
        /// <param name="lineInfo"/>
        /// <param name="context"/>
        public override void Parse(
            n1CC5 source,
            n340C target,
            IXmlLineInfo lineInfo,
            n34BA context
            )
		{
            // Passed by reference so the value lookup and the following check on the source share
            // one status flag.
            Int32 flag = 0;
            Dalronia.Xml.Attributes.n4079Attribute result = n508A(source, ref flag, target, this.valueMap);
			// Stores the result on the target only when this check on the source fails; otherwise
			// the input is handed on through n34C3 and nothing is stored here.
			if (!source.n3433(ref flag))
			{
                // Keyed by this attribute instance, so a second parse for the same target replaces
                // the earlier value.
                target.Attributes[this] = (IAttribute)result;
				return;
			}
			ReportInvalidValue(source, target, lineInfo, context);
		}

        /// <summary>
        /// returns default value
        /// </summary>
        protected override IAttribute DefaultValue
        {
            get
            {                
                // Looks the default up by its keyword, so it depends on "baseline" staying in the
                // value map.
                var defaultValue = valueMap["baseline"];
                return defaultValue;
            }
        }
		
	}
}
