/*
 * Maps list items to their labels. Parse indexes a list's children by their numeric attribute,
 * Configure reads format, suffix, start and position settings, and CreateGenerator builds the
 * matching label generator from Format and Start. FormatNumber gets a node's number from its own
 * attribute or from the enclosing element found by walking up its parents, then caches one label
 * per number. A shared counter advances once per new number, so labels follow the order in which
 * numbers are first requested. Parse or Configure must run before FormatNumber, since both build
 * the generator.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Dalronia.Xml;
using Dalronia.Numbering;

namespace Dalronia.Layout.Formatting
{
    using ContentElement = Dalronia.Formatting.Contents.Fo.ContentElement;
    using ElementNode = Dalronia.Numbering.StyledElement;
    using NumberGenerator = Dalronia.Publisher.PageNumber.NumberStyle;
    using DecimalGenerator = Dalronia.Publisher.PageNumber.DecimalStyle;
    using RomanGenerator = Dalronia.Publisher.PageNumber.RomanStyle;
    using LetterGenerator = Dalronia.Publisher.PageNumber.RepeatedLetterStyle;
    internal class ListNumbering
    {

        public Dalronia.Numbering.NumberFormat Format = Dalronia.Numbering.NumberFormat.Decimal;
        public ModeKind Suffix = ModeKind.Continuous;
        private int start;
        private int counter;
        private NumberGenerator generator;
        private TextFormatKind position;

        /// <summary>
        /// Keyed by each child's number attribute; Dictionary.Add in Parse throws if two children
        /// carry the same number.
        /// </summary>
        private Dictionary<int /* Number */, ElementNode> items=new Dictionary<int,ElementNode>();
        /// <summary>
        /// Caches the generated label for each number, so repeated requests for a number return the
        /// same string without advancing counter.
        /// </summary>
        private Dictionary<int /* Number */, string> labels = new Dictionary<int, string>();
        /// <summary>
        /// Created lazily; gives elements that lack a number attribute a sequence index by first
        /// appearance, e.g. the first such id gets 0 and the second gets 1.
        /// </summary>
        private Dictionary<int /* id */, int /* number */> autoNumbers = null;
        
        public void Parse(ElementNode list)
        {
            int itemNumber;
            foreach (ElementNode i in list.Children)
            {
                // Children without the attribute are skipped and cannot be found later by
                // GetElement.
                if (i.Attributes[486541879] != null)
                {
                    itemNumber = (int)((Dalronia.Xml.Attributes.NumberAttribute)i.Attributes[486541879]).Number;
                    items.Add(itemNumber,i);
                }
            }
            CreateGenerator();
        }

        public ElementNode GetElement(IXmlNode node)
        {
            int number = 0;
            if (node.Attributes[486541879] != null)
                number = (int)((Xml.Attributes.NumberAttribute)node.Attributes[486541879]).Number;
            // A node without the attribute looks up key 0; a key that is not present throws
            // KeyNotFoundException.
            return items[number];
        }

        public string FormatNumber(IXmlNode node)
        {
            int number=0; 
            switch (node.Name.LocalName.Id)
            {
                case 2235:
                    IXmlNode o=node;
                    // Climbs from the node through its parents until reaching the element whose
                    // name id is 2230, whose numbering then applies.
                    while (o.Name.LocalName.Id != 2230)
                        o = o.Parent;
                    if(o.Attributes.Get(486541879)==null)
                    {
                        if (autoNumbers == null)
                            autoNumbers = new Dictionary<int, int>();
                        int id = ((Dalronia.Formatting.Contents.Fo.ContentElement)o).Id;
                        if (!autoNumbers.ContainsKey(id))
                            autoNumbers.Add(id, autoNumbers.Count);
                        number = autoNumbers[id];
                    }
                    else
                        number = (int)((Xml.Attributes.NumberAttribute)o.Attributes.Get(486541879)).Number;
                    break;
                case 2236:
                    number = (int)((Xml.Attributes.NumberAttribute)node.Attributes.Get(486541879)).Number;
                    break;
            } 
            // The generator receives the request order, not the number itself: requesting 5 then 2
            // gives 5 the label for counter 0 and 2 the label for counter 1.
            if (!labels.ContainsKey(number))
            {
                labels.Add(number, generator.GetString(counter++));
            }
            return labels[number];
        }

        /// <summary>
        /// Each generator gets one minus Start as its first argument, e.g. Start 3 gives -2.
        /// Bullet, None and unmatched formats leave generator null. Neither counter nor the cached
        /// labels are reset here.
        /// </summary>
        public void CreateGenerator()
        {
            switch (Format)
            {
                case NumberFormat.Decimal:
                {
                    generator = new DecimalGenerator(-Start + 1, "", "");
                }
                break;
                case NumberFormat.DecimalZero:
                {
                    generator = new DecimalGenerator(-Start + 1, "", "");
                }
                break;
                case NumberFormat.UpperRoman:
                {
                    generator = new RomanGenerator(-Start + 1, "", "", true);
                }
                break;
                case NumberFormat.NumberFormatDefault:
                {
                    generator = new RomanGenerator(-Start + 1, "", "", false);
                }
                break;
                case NumberFormat.LowerLetter:
                {
                    generator = new LetterGenerator(-Start + 1, "", "", "abcdefghijklmnopqrstuvwxyz");
                }
                break;
                case NumberFormat.UpperLetter:
                {
                    generator = new LetterGenerator(-Start + 1, "", "", "ABCDEFGHIJKLMNOPQRSTUVWXYZ");
                }
                break;
                case NumberFormat.Bullet:
                case NumberFormat.None:
                default:
                {
                    generator = null;
                }
                break;
            }
        }

        public void Configure(ElementNode settings)
        {
            // A null settings element leaves the current values and generator unchanged.
            if (settings == null)
                return;
            foreach (ElementNode i in settings.Children)
            {
                switch (i.Name.Key)
                {
                    case 3680:
                        Format = (NumberFormat)i.Attributes[486545120].Type;
                        break;
                    case 3694:
                        Suffix = (ModeKind)i.Attributes[486545120].Type;
                        break;
                    case 3696:
                        start = (int)((Xml.Attributes.NumberAttribute)i.Attributes[486545120]).Number;
                        break;
                    case 4085:
                        position = (TextFormatKind)i.Attributes[486545120].Type;
                        break;
                    // Children with key 3695, and keys not listed, are visited but change nothing.
                    case 3695:
                        break;
                }
            }
            // Rebuilt after the loop so that a changed Format or start takes effect.
            CreateGenerator();
        }

        public TextFormatKind Position
        {
            get
            {
                return position;
            }
        }

        public int Start
        {
            get
            {
                return start;
            }
        }
    }
}
