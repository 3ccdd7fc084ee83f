/*
 * Shows document properties as a wrapping tree: a fixed set of summary properties as top-level
 * nodes, followed by group nodes for statistics, details and everything else. ProcessAttribute
 * files each name/value pair into one of four dictionaries, flattening nested dictionaries along
 * the way. FillNodes then turns each non-empty value into a node and adds a group only when it has
 * children. Closing a document resets the dictionaries to their known keys with empty values and
 * empties the reused group nodes. A context menu copies a node's text, prefixed with its property
 * name when it has one.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;
using System.Drawing;

using Dalronia.Publisher.Controls.Rendering;
using Ui.Controls;
using Dalronia.Publisher.Controls.Properties;

namespace Dalronia.Publisher.Controls.Attachments
{
    internal class InfoPanel: WrappingTreeView
    {
        /// <summary>
        /// Node for either a group heading or a property value. An empty value makes a heading,
        /// with the name as text in underlined 11-point type. Otherwise the value is the text and
        /// the name goes in Tag, where CopyNodeText finds it.
        /// </summary>
        private class InfoNode: WrappingTreeNode
        {
            public InfoNode(String name, String value, Image image)
            {
                DateTime dateTime;
                // Any value that parses as a date is rewritten as the current culture's short date
                // and short time joined by a comma. This applies to every property, not only date
                // ones.
                if (DateTime.TryParse(value, out dateTime))
                {
                    value = dateTime.ToShortDateString() + ", " + dateTime.ToShortTimeString();
                }

                // Capitalizes the first letter, then splits the camel case: "lastAuthor" becomes
                // "LastAuthor", then "Last Author". name must be non-empty, or name[0] throws.
                name = Char.ToUpper(name[0]) + name.Substring(1);
                name = SplitCamelCase(name);

                Font fontKey = null;
                if (value == String.Empty)
                {
                    Text = name;
                    OriginalText = name;
                    fontKey = new Font(SystemFonts.DefaultFont.FontFamily, 11, FontStyle.Underline);
                }
                else
                {
                    Tag = name;
                    Text = value;
                    OriginalText = value;
                    fontKey = new Font(SystemFonts.DefaultFont.FontFamily, 11);
                }

                NodeFont = fontKey;
                Image = image;
            }

            /// <summary>
            /// The pattern matches four characters: any letter or digit, a lowercase letter or
            /// digit, an uppercase letter, then any letter or digit. Each match is replaced by its
            /// first two characters, a space and its last two. For "LastAuthor", the match "stAu"
            /// becomes "st Au", giving "Last Author". Matches do not overlap, so "abCdEf" yields
            /// only "ab CdEf", and Replace changes every occurrence of the matched text.
            /// </summary>
            private String SplitCamelCase(string text)
            {
                System.Text.StringBuilder strBuilder = null;
                System.Text.RegularExpressions.Regex expressionAnyString = new System.Text.RegularExpressions.Regex("[a-z0-9A-Z][a-z0-9][A-Z][a-z0-9A-Z]");
                System.Text.RegularExpressions.MatchCollection matchesAnyString = expressionAnyString.Matches(text);
                for (int i = 0; i < matchesAnyString.Count; i++)
                {
                    strBuilder = new System.Text.StringBuilder();
                    strBuilder.Append(matchesAnyString[i].Value.Substring(0, 2));
                    strBuilder.Append(" ");
                    strBuilder.Append(matchesAnyString[i].Value.Substring(2, 2));
                    text = text.Replace(matchesAnyString[i].Value, strBuilder.ToString());
                }

                return text;
            }
        }

        private Document _doc = null;

        /// <summary>
        /// Icons for the summary properties, keyed by the same settings names as summaryAttributes.
        /// FillNodes indexes this with each summary key, so every summary key needs an entry here.
        /// </summary>
        private Dictionary<String, Image> attributeImages = null;

        /// <summary>
        /// The group headings are created once and reused for every document; only their children
        /// are cleared on close.
        /// </summary>
        private InfoNode statisticsNode = null;
        private InfoNode detailsNode = null;
        private InfoNode miscellaneousNode = null;

        /// <summary>
        /// The known-property dictionaries map a name to its value, and String.Empty means "not
        /// present," so FillNodes skips it. customAttributes collects every name that matched no
        /// known key.
        /// </summary>
        private Dictionary<String, String> summaryAttributes = null;
        private Dictionary<String, String> detailAttributes = null;
        private Dictionary<String, String> statisticAttributes = null;
        private Dictionary<String, String> customAttributes = null;

        private new System.ComponentModel.IContainer components = null;

        public Document Document
        {
            get { return _doc; }
            set
            {
                execute_doc_closed();
                _doc = value;
                execute_doc_opened();
            }
        }

        public InfoPanel()
        {
            InitializeComponent();

            InitializeAttributes();
            InitializeGroupNodes();
            InitializeImages();
            InitializeContextMenu();
        }

        /// <summary>
        /// This constructor does the same attribute, group node, image and menu setup as the
        /// parameterless one.
        /// </summary>
        public InfoPanel(System.ComponentModel.IContainer container)
        {
            container.Add(this);

            InitializeComponent();

            InitializeAttributes();
            InitializeGroupNodes();
            InitializeImages();
            InitializeContextMenu();
        }

        /// <summary>
        /// Known keys are seeded with empty values so ProcessAttribute can recognize them with
        /// ContainsKey. Because the lookup uses the lower-cased name, a key here matches only if
        /// its settings string is lower-case. New dictionaries replace the old ones on each call,
        /// so earlier values and custom entries are dropped.
        /// </summary>
        private void InitializeAttributes()
        {
            detailAttributes = new Dictionary<String, String>();

            summaryAttributes = new Dictionary<String, String>();
            summaryAttributes[DocumentSettings.Default.AuthorAttributeNameString] = String.Empty;
            summaryAttributes[DocumentSettings.Default.SubjectAttributeNameString] = String.Empty;
            summaryAttributes[DocumentSettings.Default.DescriptionAttributeNameString] = String.Empty;
            summaryAttributes[DocumentSettings.Default.KeywordsAttributeNameString] = String.Empty;
            summaryAttributes[DocumentSettings.Default.ProducerAttributeNameString] = String.Empty;
            summaryAttributes[DocumentSettings.Default.CompanyAttributeNameString] = String.Empty;

            statisticAttributes = new Dictionary<String, String>();
            statisticAttributes[DocumentSettings.Default.PagesAttributeNameString] = String.Empty;
            statisticAttributes[DocumentSettings.Default.ParagraphsAttributeNameString] = String.Empty;
            statisticAttributes[DocumentSettings.Default.LinesAttributeNameString] = String.Empty;
            statisticAttributes[DocumentSettings.Default.WordsAttributeNameString] = String.Empty;
            statisticAttributes[DocumentSettings.Default.CharactersWithSpacesAttributeNameString] = String.Empty;
            statisticAttributes[DocumentSettings.Default.CharactersAttributeNameString] = String.Empty;
            statisticAttributes[DocumentSettings.Default.TotalTimeAttributeNameString] = String.Empty;

            detailAttributes[DocumentSettings.Default.CreatedAttributeNameString] = String.Empty;
            detailAttributes[DocumentSettings.Default.LastAuthorAttributeNameString] = String.Empty;
            detailAttributes[DocumentSettings.Default.RevisionAttributeNameString] = String.Empty;
            detailAttributes[DocumentSettings.Default.VersionAttributeNameString] = String.Empty;
            detailAttributes[DocumentSettings.Default.CategoryAttributeNameString] = String.Empty;

            customAttributes = new Dictionary<String, String>();
        }

        /// <summary>
        /// Passing an empty value makes each of the three nodes a heading rather than a value node
        /// (see InfoNode).
        /// </summary>
        private void InitializeGroupNodes()
        {
            statisticsNode = new InfoNode(
                DocumentSettings.Default.DocumentStatisticsAttributeNameString,
                String.Empty,
                ImageLoader.LoadBitmap("Dalronia.Publisher.Controls.Resources.statistics.png")
                );

            detailsNode = new InfoNode(
                DocumentSettings.Default.DocumentDetailsAttributeNameString,
                String.Empty,
                ImageLoader.LoadBitmap("Dalronia.Publisher.Controls.Resources.details.png")
                );

            miscellaneousNode = new InfoNode(
                DocumentSettings.Default.MiscellaneousAttributeNameString,
                String.Empty,
                ImageLoader.LoadBitmap("Dalronia.Publisher.Controls.Resources.custom_2.png"));
        }

        /// <summary>
        /// Only summary properties get their own icons; grouped entries share one sub-item icon
        /// loaded in FillNodes.
        /// </summary>
        private void InitializeImages()
        {
            attributeImages = new Dictionary<String, Image>();
            attributeImages[DocumentSettings.Default.AuthorAttributeNameString] = ImageLoader.LoadBitmap("Dalronia.Publisher.Controls.Resources.author.png");
            attributeImages[DocumentSettings.Default.SubjectAttributeNameString] = ImageLoader.LoadBitmap("Dalronia.Publisher.Controls.Resources.subject.png");
            attributeImages[DocumentSettings.Default.DescriptionAttributeNameString] = ImageLoader.LoadBitmap("Dalronia.Publisher.Controls.Resources.title.png");
            attributeImages[DocumentSettings.Default.KeywordsAttributeNameString] = ImageLoader.LoadBitmap("Dalronia.Publisher.Controls.Resources.keywords.png");
            attributeImages[DocumentSettings.Default.ProducerAttributeNameString] = ImageLoader.LoadBitmap("Dalronia.Publisher.Controls.Resources.producer.png");
            attributeImages[DocumentSettings.Default.CompanyAttributeNameString] = ImageLoader.LoadBitmap("Dalronia.Publisher.Controls.Resources.company.png");
        }

        /// <summary>
        /// Adds a single menu entry, handled by CopyNodeText.
        /// </summary>
        private void InitializeContextMenu()
        {
            ContextMenuStrip = new ContextMenuStrip();
            ContextMenuStrip.Items.Add(new ToolStripMenuItem("Copy to clipboard", null, new EventHandler(CopyNodeText)));
        }

        /// <summary>
        /// Nothing is reset when no document was shown. The tree is cleared, the dictionaries are
        /// reseeded, and the group children are emptied, because FillNodes adds these same group
        /// objects again.
        /// </summary>
        private void execute_doc_closed()
        {
            if (_doc == null)
                return;

            Nodes.Clear();
            InitializeAttributes();
            statisticsNode.Nodes.Clear();
            detailsNode.Nodes.Clear();
            miscellaneousNode.Nodes.Clear();
        }

        private void execute_doc_opened()
        {
            if (_doc == null)
                return;

            this.SuspendLayout();

            this.ResumeLayout();
        }

        private void CopyNodeText(Object sender, EventArgs e)
        {
            // Acts on whatever TopNode returns; if that is null or not a WrappingTreeNode, nothing
            // is copied.
            WrappingTreeNode node = TopNode as WrappingTreeNode;
            if (node == null)
            {
                return;
            }

            // Value nodes carry their name in Tag, so the clipboard gets "Name: value". Headings
            // have no Tag and copy their text alone.
            String nodeKey = node.Tag as String;
            if (nodeKey != null)
            {
                nodeKey += ": ";
            }

            Clipboard.SetDataObject(
                nodeKey == null ? node.OriginalText : nodeKey + node.OriginalText
                );
        }

        /// <summary>
        /// Nested dictionaries are flattened: each inner key is processed as if it were top level,
        /// and the parent name is dropped. Keys must be strings, and values must not be null
        /// because ToString is called on them.
        /// </summary>
        private void ProcessAttribute(String name, Object value)
        {
            System.Collections.IDictionary dictValue = value as System.Collections.IDictionary;
            if (dictValue != null)
            {
                foreach (String subKey in dictValue.Keys)
                {
                    ProcessAttribute(subKey, dictValue[subKey]);
                }
            }
            else
            {
                // The key is lower-cased for lookup and stored under the lower-case name.
                if (summaryAttributes.ContainsKey(name.ToLower()))
                {
                    summaryAttributes[name.ToLower()] = value.ToString();
                }
                else if (statisticAttributes.ContainsKey(name.ToLower()))
                {
                    statisticAttributes[name.ToLower()] = value.ToString();
                }
                else if (detailAttributes.ContainsKey(name.ToLower()))
                {
                    detailAttributes[name.ToLower()] = value.ToString();
                }
                else
                {
                    // Unknown names keep their original casing. A repeated name overwrites the
                    // earlier value, in the known dictionaries as well.
                    customAttributes[name] = value.ToString();
                }
            }
        }

        /// <summary>
        /// Only adds nodes, so running it twice without execute_doc_closed in between duplicates
        /// them. Summary nodes come first, then the groups in a fixed order: statistics, details,
        /// miscellaneous.
        /// </summary>
        private void FillNodes()
        {
            foreach (String key in summaryAttributes.Keys)
            {
                // Empty values are skipped, so a property that arrived with an empty string
                // appears nowhere.
                if (summaryAttributes[key] != String.Empty)
                {
                    Nodes.Add(
                        new InfoNode(
                            key, summaryAttributes[key], attributeImages[key]
                            )
                        );
                }
            }

            foreach (String key in statisticAttributes.Keys)
            {
                if (statisticAttributes[key] != String.Empty)
                {
                    // Statistic entries are added under the statistics node and detail entries under
                    // the details node.
                    statisticsNode.Nodes.Add(
                        new InfoNode(
                            key,
                            statisticAttributes[key],
                            ImageLoader.LoadBitmap("Dalronia.Publisher.Controls.Resources.sub_info.png"))
                        );
                }
            }

            foreach (String key in detailAttributes.Keys)
            {
                if (detailAttributes[key] != String.Empty)
                {
                    detailsNode.Nodes.Add(
                        new InfoNode(
                            key,
                            detailAttributes[key],
                            ImageLoader.LoadBitmap("Dalronia.Publisher.Controls.Resources.sub_info.png"))
                        );
                }
            }

            foreach (String key in customAttributes.Keys)
            {
                if (customAttributes[key] != String.Empty)
                {
                    miscellaneousNode.Nodes.Add(
                        new InfoNode(
                            key,
                            customAttributes[key],
                            ImageLoader.LoadBitmap("Dalronia.Publisher.Controls.Resources.sub_info.png"))
                        );
                }
            }

            // A group appears only with at least one child; for example, a document with no
            // statistics shows no statistics heading.
            if (statisticsNode.Nodes.Count > 0)
                Nodes.Add(statisticsNode);

            if (detailsNode.Nodes.Count > 0)
                Nodes.Add(detailsNode);

            if (miscellaneousNode.Nodes.Count > 0)
                Nodes.Add(miscellaneousNode);
        }

        /// <summary>
        /// The designer container is disposed only on an explicit dispose, before the base tree
        /// view cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.SuspendLayout();

            this.EditOnSecondClick = false;
            this.HorizontalScrollBar = global::Ui.Controls.ScrollBarVisibility.Never;
            this.NodeShowTooltips = false;
            this.WrapNodeText = true;

            this.ResumeLayout(false);
        }

        #endregion
    }
}
