/*
 * Turns a line-style attribute value into a list of NumberAttribute items held in an
 * n2FA0Attribute and stores that list on the node. When n2FDA returns one of the seven keyword
 * choices, the value expands to a fixed number sequence. Otherwise items are read one by one
 * through n3EC6. After either path, the result of n2318 decides between storing the list under
 * this attribute and handing the input to n23AB instead.
 */
namespace Dalronia.LineStyles.Attributes
{
    #region Using Directives

    using System;

    using Dalronia.Xml.Attributes;

    using Dalronia.Collections;
    using Dalronia.Xml;

    #endregion

    internal class LineStyleAttribute : AttributeBase2
    {
        /// <summary>
        /// The seven codes are paired with their keyword text in choices, and Parse switches on the
        /// same values through keyword.Type.
        /// </summary>
        public const System.Int32 Solid = 51;
        public const System.Int32 Dot = 52;
        public const System.Int32 Dash = 53;
        public const System.Int32 DashDot = 54;
        public const System.Int32 LongDash = 55;
        public const System.Int32 LongDashDot = 56;
        public const System.Int32 LongDashDotDot = 57;

        /// <summary>
        /// Built per instance by n23A9 from alternating code and text entries; Parse passes it to
        /// n2FDA.
        /// </summary>
        private readonly ChoiceCollection<IAttribute> choices = AttributeName.n23A9(new System.Object[]
        {
            Solid, "solid",
            Dot, "dot",
            Dash, "dash",
            DashDot, "dashDot",
            LongDash, "longDash",
            LongDashDot, "longDashDot",
            LongDashDotDot, "longDashDotDot",
        });

        public LineStyleAttribute() { }
        internal LineStyleAttribute(Tag primaryTag, Tag secondaryTag) : base(primaryTag, secondaryTag) { }

        public override void Parse(CharCursor cursor, XmlNode node, System.Xml.IXmlLineInfo lineInfo, ParseContext context)
        {
            // The same index is passed by ref to every call below, so any position one call
            // advances carries into the next.
            System.Int32 index = 0;

            IAttribute keyword;
            n2FA0Attribute pattern = new n2FA0Attribute();

            // A null result from n2FDA sends parsing to the list branch below, starting from the
            // same index.
            if ((keyword = AttributeDefinition.n2FDA(cursor, ref index, node, choices)) != null)
            {
                // Each case fills the list with fixed numbers, e.g. DashDot gives 4, 3, 1, 3 and
                // LongDashDotDot gives 8, 3, 1, 3, 1, 3. Solid and any unlisted type add nothing
                // and leave the list empty.
                switch (keyword.Type)
                {
                    case Dot:
                        pattern.Items.Add(new NumberAttribute(1d));
                        pattern.Items.Add(new NumberAttribute(3d));
                        break;
                    case Dash:
                        pattern.Items.Add(new NumberAttribute(4d));
                        pattern.Items.Add(new NumberAttribute(3d));
                        break;
                    case DashDot:
                        pattern.Items.Add(new NumberAttribute(4d));
                        pattern.Items.Add(new NumberAttribute(3d));
                        pattern.Items.Add(new NumberAttribute(1d));
                        pattern.Items.Add(new NumberAttribute(3d));
                        break;
                    case LongDash:
                        pattern.Items.Add(new NumberAttribute(8d));
                        pattern.Items.Add(new NumberAttribute(3d));
                        break;
                    case LongDashDot:
                        pattern.Items.Add(new NumberAttribute(8d));
                        pattern.Items.Add(new NumberAttribute(3d));
                        pattern.Items.Add(new NumberAttribute(1d));
                        pattern.Items.Add(new NumberAttribute(3d));
                        break;
                    case LongDashDotDot:
                        pattern.Items.Add(new NumberAttribute(8d));
                        pattern.Items.Add(new NumberAttribute(3d));
                        pattern.Items.Add(new NumberAttribute(1d));
                        pattern.Items.Add(new NumberAttribute(3d));
                        pattern.Items.Add(new NumberAttribute(1d));
                        pattern.Items.Add(new NumberAttribute(3d));
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // The loop runs while n2B9D with ',' returns true and ends at the first null from
                // n3EC6, keeping whatever items were added before it.
                while (cursor.n2B9D(',', ref index))
                {
                    n2F9FAttribute result;

                    if ((result = n3EC6(cursor, ref index, node)) == null)
                    {
                        break;
                    }

                    pattern.Items.Add(result);
                }
            }

            // Only a false result from n2318 stores the pattern; otherwise the pattern is dropped
            // and n23AB receives the cursor, node, line info and context.
            if (!cursor.n2318(ref index))
            {
                node.Attributes[this] = pattern;
                return;
            }

            n23AB(cursor, node, lineInfo, context);
        }
    }
}
