/*
 * Registers the tab-stop vocabulary in the schema tables and turns a tabs-positions element into
 * an array of Tab stops. Load fills the static names, binding tabs-positions to
 * TabsPositionsParser and tab to the TabElement loader, with attributes for each stop's side and
 * offset and for a default stop series. The parser reads tab-position children, sorts them by
 * offset, appends evenly spaced default stops and stores the array as a TabsAttribute under the
 * #tabs-positions key on the source element, where TabBox.Format looks it up. As an attribute
 * value the class only carries Positions: every length query yields NaN.
 */
using ParseHandler = Dalronia.Xml.ElementTree.AttributeFactory;
using ResolveContext = Dalronia.Xml.IContext;
using ParserFactory = Dalronia.Xml.FO.Formatting.FoFactory;
using ElementName = Dalronia.Xml.PropertyName;
using IElementFactory = Dalronia.Xml.FO.Formatting.ElementHandlerBase;
namespace Dalronia.Xml.FO.Elements.Tabs
{
    using System.Collections;
    using System.Xml;
    using Dalronia.Xml.ElementTree;
    using Dalronia.Xml.FO.Flow.Iterators;
    using Dalronia.Xml.FO.Attributes;
    using Dalronia.Xml.FO.Formatting;
    using Dalronia.Xml.FO.Formatting.Elements;

    internal class TabsAttribute : IAttributeValue
    {
        public static ElementName TabsPositionsElement;
        public static ElementName TabPositionElement;
        public static ElementName TabElementName;
        public static ElementName TabSideName;
        public static ElementName TabOffsetName;
        public static ElementName TabsPositionsKey;
        public static ElementName DefaultTabStartName;
        public static ElementName DefaultTabStepName;
        public static ElementName DefaultTabEndName;
        public static ElementName DefaultTabSideName;
        public Tab[] Positions;

        /// <summary>
        /// Until Load runs every static name is null, so it must precede any parsing or layout that
        /// reads them.
        /// </summary>
        public static void Load()
        {
            TabsPositionsElement = XslFoSchema.ElementTable["tabs-positions", new TabsPositionsParser()];
            TabPositionElement = XslFoSchema.ElementTable["tab-position"];
            TabElementName = XslFoSchema.ElementTable["tab", new Dalronia.Xml.FO.Elements.Tabs.TabElement.TabElementLoader()];
            TabSideName = XslFoSchema.AttributeTable["dalronia:tab-side", new PropertyDescriptor2(new ParseHandler(FreeTextParser.Parse), null, false)];
            TabOffsetName = XslFoSchema.AttributeTable["dalronia:tab-offset", new PropertyDescriptor2(new ParseHandler(AutoLengthParser.Parse), null, false)];
            // This key has no parser; TabsPositionsParser attaches the stop array under it.
            TabsPositionsKey = XslFoSchema.AttributeTable["#tabs-positions", new PropertyDescriptor2(null, null, true)];
            DefaultTabStartName = XslFoSchema.AttributeTable["dalronia:default-tab.start", new PropertyDescriptor2(new ParseHandler(AutoLengthParser.Parse), new LengthValue(0.0, LengthValue.LengthUnit.Inch), false)];
            DefaultTabStepName = XslFoSchema.AttributeTable["dalronia:default-tab.step", new PropertyDescriptor2(new ParseHandler(AutoLengthParser.Parse), new LengthValue(0.5, LengthValue.LengthUnit.Inch), false)];
            DefaultTabEndName = XslFoSchema.AttributeTable["dalronia:default-tab.end", new PropertyDescriptor2(new ParseHandler(AutoLengthParser.Parse), new LengthValue(10.0, LengthValue.LengthUnit.Inch), false)];
            DefaultTabSideName = XslFoSchema.AttributeTable["dalronia:default-tab.side", new PropertyDescriptor2(new ParseHandler(FreeTextParser.Parse), new String("left"), false)];
        }

        int IAttributeValue.Type => -10;

        /// <summary>
        /// Resolve returns the instance itself, so the stops computed at parse time are kept as
        /// they are.
        /// </summary>
        IAttributeValue IAttributeValue.Resolve(IContext context)
        {
            return this;
        }

        /// <summary>
        /// A stop list has no single length, so each length and absolute query yields NaN and
        /// HasSameUnit is false.
        /// </summary>
        LengthValue IAttributeValue.ToLength(IContext context, double reference)
        {
            return new LengthValue(double.NaN, LengthValue.LengthUnit.Point);
        }

        LengthValue IAttributeValue.ToLength(IContext context, ElementName property)
        {
            return new LengthValue(double.NaN, LengthValue.LengthUnit.Point);
        }

        LengthValue IAttributeValue.ToLength(IContext context, ElementName property, ElementName name)
        {
            return new LengthValue(double.NaN, LengthValue.LengthUnit.Point);
        }

        double IAttributeValue.GetAbsolute(IContext context, ElementName property)
        {
            return double.NaN;
        }

        bool IAttributeValue.HasSameUnit(IAttributeValue other)
        {
            return false;
        }

        private class TabsPositionsParser : IElementFactory
        {
            public FoElement Parse(ElementName name, XmlReader reader, ParserFactory factory, FoElement source, ElementContext context, IXmlLineInfo lineInfo)
            {
                // The created element's Contents supply the tab-position entries; the method
                // itself returns null rather than this element.
                FoElement element = factory.CreateElement(name, source, null) as FoElement;
                ArrayList tabs = new ArrayList();
                if (element.Contents != null)
                {
                    Tab tab;
                    String side;
                    IAttributeValue offset;
                    foreach (FoElement child in element.Contents)
                    {
                        // Only tab-position children count; any other child is ignored.
                        if (child.Name == TabPositionElement)
                        {
                            tab = new Tab();
                            // The side starts as left, and a value other than left, center or
                            // right leaves it left.
                            tab.Alignment = TabAlignment.Left;
                            side = child[TabSideName] as String;
                            if (side != null)
                            {
                                switch (side.Value)
                                {
                                    case "left":
                                        tab.Alignment = TabAlignment.Left;
                                        break;
                                    case "center":
                                        tab.Alignment = TabAlignment.Center;
                                        break;
                                    case "right":
                                        tab.Alignment = TabAlignment.Right;
                                        break;
                                }
                            }
                            // A stop without an offset keeps NaN and is dropped below.
                            tab.Offset = double.NaN;
                            offset = child[TabOffsetName];
                            if (offset != null)
                            {
                                // The offset is converted with no context and a NaN reference
                                // length.
                                LengthValue length = offset.ToLength(null, double.NaN);
                                tab.Offset = length.GetPoints();
                            }
                            if (!double.IsNaN(tab.Offset))
                            {
                                tabs.Add(tab);
                            }
                        }
                    }
                }
                if (tabs.Count > 0)
                {
                    // Sorting uses Tab's CompareTo, putting explicit stops in ascending offset
                    // order; it runs before defaults are appended, so defaults follow the explicit
                    // stops in the array whatever their offsets, and TabBox.Format takes the first
                    // qualifying stop in that order.
                    tabs.Sort();
                }
                {
                    double end;
                    double position;
                    TabAlignment defaultAlignment;
                    // Start, end and step resolve through the factory's resolver, with end - start
                    // passed as the step's reference length.
                    LengthValue startValue = element[DefaultTabStartName].ToLength(factory.Resolver, double.NaN);
                    position = startValue.GetPoints();
                    {
                        LengthValue endValue = element[DefaultTabEndName].ToLength(factory.Resolver, double.NaN);
                        end = endValue.GetPoints();
                        double step = element[DefaultTabStepName].ToLength(factory.Resolver, end - position).GetPoints();
                        defaultAlignment = TabAlignment.Left;
                        String defaultSide = element[DefaultTabSideName] as String;
                        // Only right and center are matched here; anything else keeps the left
                        // default.
                        if (defaultSide != null)
                        {
                            switch (defaultSide.Value)
                            {
                                case "right":
                                    defaultAlignment = TabAlignment.Right;
                                    break;
                                case "center":
                                    defaultAlignment = TabAlignment.Center;
                                    break;
                            }
                        }
                        // The product is positive only when the step is non-zero and points toward
                        // end, and NaN fails too; otherwise no defaults are added and the while
                        // loop cannot run forever. Start 0, step 0.5 and end 10 give stops at 0.5,
                        // 1.0, … 10, twenty in all, the start excluded.
                        if (step * (end - position) > 0)
                        {
                            position += step;
                            while (position <= end)
                            {
                                Tab stop;
                                stop.Offset = position;
                                stop.Alignment = defaultAlignment;
                                tabs.Add(stop);
                                position += step;
                            }
                        }
                        // With neither explicit nor default stops nothing is stored, and
                        // TabBox.Format then finds no tabs attribute.
                        if (tabs.Count > 0)
                        {
                            Tab[] positions = new Tab[tabs.Count];
                            tabs.CopyTo(positions);
                            Dalronia.Xml.FO.Elements.Tabs.TabsAttribute attribute = new Dalronia.Xml.FO.Elements.Tabs.TabsAttribute();
                            attribute.Positions = positions;
                            // The array is attached to source, not to the element built above, and
                            // the attribute collection is created if needed.
                            if (source.Attributes == null) source.Attributes = new AttributeCollection2(XslFoSchema.AttributeTable);
                            source.Attributes[TabsPositionsKey] = attribute;
                        }
                    }
                }
                // The parse result lives only in the attribute set on source.
                return null;
            }

            /// <summary>
            /// The tabs-positions element yields no box or cursor and reports itself as neither
            /// block- nor inline-level.
            /// </summary>
            public Dalronia.Xml.FO.Flow.Iterators.AlignmentContext CreateBox(FoElement element, Dalronia.Xml.FO.Flow.Iterators.AlignmentContext parent, Dalronia.Xml.FO.Flow.Iterators.LayoutState state)
            {
                return null;
            }

            public Dalronia.Xml.FO.Flow.Iterators.ContentCursor CreateCursor(FoElement element, Dalronia.Xml.FO.Flow.Iterators.ContentCursor cursor, Dalronia.Xml.FO.Flow.Iterators.LayoutState state)
            {
                return null;
            }

            public Dalronia.Unicode.UnitKind GetUnitKind(FoElement element)
            {
                return Dalronia.Unicode.UnitKind.Space;
            }

            public bool IsBlockLevel(FoElement element)
            {
                return false;
            }

            public bool IsInlineLevel(FoElement element)
            {
                return false;
            }

            public ElementName ElementName => Dalronia.Xml.FO.Elements.Tabs.TabsAttribute.TabsPositionsElement;
        }
    }
}
