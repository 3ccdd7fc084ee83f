/*
 * Builds formatted content for each child of a root, keeps it by number, and runs a page-number
 * counter. Parse builds and formats one tree per child through the SectionFormatter and stores the
 * ones carrying the number attribute; ReadSettings reads the format, mode, start and active flag
 * from a settings element. Both end by rebuilding the generator from Format and Start, so
 * whichever runs last decides it. NextNumber then hands out strings for 0, 1, 2 and so on until
 * Reset.
 */
namespace Dalronia.Layout.Formatting
{
    using ContentElement = Dalronia.Formatting.Contents.Fo.ContentElement;
    using ElementNode = Dalronia.Numbering.StyledElement;
    using NumberGenerator = Dalronia.Publisher.PageNumber.NumberStyle;
    using DecimalGenerator = Dalronia.Publisher.PageNumber.DecimalStyle;
    using RomanGenerator = Dalronia.Publisher.PageNumber.RomanStyle;
    using LetterGenerator = Dalronia.Publisher.PageNumber.RepeatedLetterStyle;
    using Dalronia.Formatting.Contents;
    using Dalronia.Numbering;
    using Dalronia.Xml.Attributes;
    using System;
    using System.Collections.Generic;
    internal class LayoutParser
    {
        private SectionFormatter formatter;
        /// <summary>
        /// Keyed by each child's number attribute cast to int; Dictionary.Add throws when a second
        /// child has the same number.
        /// </summary>
        private Dictionary<int, ContentElement> contents = new Dictionary<int, ContentElement>();
        /// <summary>
        /// These defaults hold until ReadSettings finds the matching settings children.
        /// </summary>
        public NumberFormat Format = NumberFormat.NumberFormatDefault;
        public ModeKind Mode = ModeKind.Continuous;
        private int start;
        /// <summary>
        /// Passed to the generator and then incremented; only Reset sets it back, not
        /// CreateGenerator.
        /// </summary>
        private int counter;
        private NumberGenerator generator;
        private bool isActive;
        public Dictionary<int, ContentElement> Contents
        {
            get
            {
                return this.contents;
            }
        }
        public int Start
        {
            get
            {
                return this.start;
            }
        }
        public LayoutParser(SectionFormatter formatter)
        {
            this.formatter = formatter;
        }
        public void Parse(ElementNode root)
        {
            foreach (ElementNode parentNode in root.Children)
            {
                List<ContentElement> nextTasks = new List<ContentElement>(1);
                this.formatter.BuildTree(parentNode, null, nextTasks, false);
                // Reads the first entry BuildTree leaves in nextTasks and formats each of its
                // Children3 with the flag true.
                foreach (ContentElement nodeMemory in nextTasks[0].Children3)
                {
                    this.formatter.FormatContent(nodeMemory, true);
                }
                if (parentNode.Attributes[486541879] != null)
                {
                    int key = (int) ((NumberAttribute) parentNode.Attributes[486541879]).Number;
                    this.contents.Add(key, nextTasks[0]);
                }
            }
            this.CreateGenerator();
        }
        /// <summary>
        /// Each generator gets the offset 1 - Start. Decimal and DecimalZero build the same
        /// generator, and the default format builds the same RomanGenerator as UpperRoman except
        /// for the last argument.
        /// </summary>
        public void CreateGenerator()
        {
            switch (this.Format)
            {
                case NumberFormat.Decimal:
                    this.generator = new DecimalGenerator(-this.Start + 1, "", "");
                    break;

                case NumberFormat.NumberFormatDefault:
                    this.generator = new RomanGenerator(-this.Start + 1, "", "", false);
                    break;

                case NumberFormat.UpperRoman:
                    this.generator = new RomanGenerator(-this.Start + 1, "", "", true);
                    break;

                case NumberFormat.LowerLetter:
                    this.generator = new LetterGenerator(-this.Start + 1, "", "", "abcdefghijklmnopqrstuvwxyz");
                    break;

                case NumberFormat.UpperLetter:
                    this.generator = new LetterGenerator(-this.Start + 1, "", "", "ABCDEFGHIJKLMNOPQRSTUVWXYZ");
                    break;

                // Bullet, None and unmatched formats leave no generator, so NextNumber relies on
                // one of the other formats having been set.
                case NumberFormat.Bullet:
                case NumberFormat.None:
                    this.generator = null;
                    break;

                case NumberFormat.DecimalZero:
                    this.generator = new DecimalGenerator(-this.Start + 1, "", "");
                    break;

                default:
                    this.generator = null;
                    break;
            }
        }
        public void ReadSettings(ElementNode settings)
        {
            // A null settings element leaves every value and the current generator unchanged.
            if (settings == null)
            {
                return;
            }
            foreach (ElementNode n in settings.Children)
            {
                // Every setting reads the same attribute, and a later child of the same kind
                // overwrites an earlier one; isActive is true only when that attribute's Type is
                // 1.
                switch (n.Name.Key)
                {
                    case 3680:
                        this.Format = (NumberFormat) n.Attributes[486545120].Type;
                        break;

                    case 3694:
                        this.Mode = (ModeKind) n.Attributes[486545120].Type;
                        break;

                    case 3696:
                        this.start = (int) ((NumberAttribute) n.Attributes[486545120]).Number;
                        break;

                    case 4085:
                        this.isActive = n.Attributes[486545120].Type == 1;
                        break;
                }
            }
            this.CreateGenerator();
        }
        public string NextNumber()
        {
            // Post-increment: the first call after Reset formats 0, and the next formats 1.
            return this.generator.GetString(this.counter++);
        }
        public bool IsActive
        {
            get
            {
                return this.isActive;
            }
        }
        public void Reset()
        {
            this.counter = 0;
        }
    }
}
