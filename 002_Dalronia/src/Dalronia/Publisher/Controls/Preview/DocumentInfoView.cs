/*
 * Shows a document's properties as a tree whose text wraps to fit the control width. Name/value
 * pairs go into four dictionaries keyed by attribute name: general, statistics, details and
 * custom. An empty string marks a value that was not supplied. ProcessAttribute flattens nested
 * dictionaries into these collections, and FillNodes turns every non-empty entry into a node.
 * General entries become top-level nodes, while the other three collections go under three
 * reusable group nodes. Assigning Document first clears the tree and resets the dictionaries for
 * the previous document, then assigns the new one. The context menu copies the focused node as
 * "Header: value".
 */
using System;
using System.Collections.Generic;
using System.Text;
using Dalronia.Publisher.Controls;
using System.Drawing;
using Dalronia.Publisher.Controls.Options;
using Dalronia.Publisher.Controls.Rendering;
using System.Windows.Forms;
using System.ComponentModel;
using Ui.Controls;

namespace Dalronia.Publisher.Controls.Preview
{
	using ImageResources = Dalronia.Publisher.Controls.EmbeddedImages;
  /// <summary>
  /// control which represents document information tree node
  /// <example>
  /// <code lang="C#">
  /// <![CDATA[
  /// DocumentInfoView docinfoView = new DocumentInfoView();
  /// docinfoView.Document = _document;
  /// docinfoView.Update();
  /// panel2.Controls.Add(docinfoView);
  /// ]]>
  /// </code>
  /// </example>
  /// </summary>
  internal class DocumentInfoView : WrappedTreeView
  {
    /// <summary>
    /// document from which document info comes.
    /// </summary>
    private Document _document;

    /// <summary>
    /// collection of nodes which represents document general specifications.
    /// </summary>
    private Dictionary<string, string> _attributeNodesCommon;

    /// <summary>
    /// collection which containes statistics about document.
    /// </summary>
    private Dictionary<string, string> _attributeNodesDif;
    /// <summary>
    /// collection which containes miscellaneous details
    /// </summary>
    private Dictionary<string, string> _attributeNodesMiscellaneous;

    /// <summary>
    /// collection of document custom filds.
    /// </summary>
    private Dictionary<string, string> _attributeNodesCustom;


  /// <summary>
    /// images for orfan(without parent container) tree nodes.
    /// </summary>
    private Dictionary<string, Image> _attributeNodesImages;
    /// <summary>
    /// The three group nodes are created once and reused; their children are cleared when the document changes.
    /// </summary>
    private DocumentInfoNode _documentStatistics;
    private DocumentInfoNode _documentDetails;
    private DocumentInfoNode _additional;

    private IContainer components;

    /// <summary>
    /// Recreates the four collections, discarding earlier values. It pre-registers every known name
    /// with an empty value, which tells ProcessAttribute which collection a name belongs to.
    /// FillNodes skips any entry still empty.
    /// </summary>
    private void InitializeAttributeNodes()
    {
      _attributeNodesCommon = new Dictionary<string, string>();
      _attributeNodesDif = new Dictionary<string, string>();
      _attributeNodesMiscellaneous = new Dictionary<string, string>();
      _attributeNodesCustom = new Dictionary<string, string>();

      // ProcessAttribute looks these names up in lower case, so a setting name containing
      // upper-case letters would never match and its value would land in the custom collection.
      _attributeNodesCommon[DocumentPropertySettings.Default.AuthorAttributeNameString] = string.Empty;
      _attributeNodesCommon[DocumentPropertySettings.Default.SubjectAttributeNameString] = string.Empty;
      _attributeNodesCommon[DocumentPropertySettings.Default.DescriptionAttributeNameString] = string.Empty;
      _attributeNodesCommon[DocumentPropertySettings.Default.KeywordsAttributeNameString] = string.Empty;
      _attributeNodesCommon[DocumentPropertySettings.Default.ProducerAttributeNameString] = string.Empty;
      _attributeNodesCommon[DocumentPropertySettings.Default.CompanyAttributeNameString] = string.Empty;
      _attributeNodesDif[DocumentPropertySettings.Default.PagesAttributeNameString] = string.Empty;
      _attributeNodesDif[DocumentPropertySettings.Default.ParagraphsAttributeNameString] = string.Empty;
      _attributeNodesDif[DocumentPropertySettings.Default.LinesAttributeNameString] = string.Empty;
      _attributeNodesDif[DocumentPropertySettings.Default.WordsAttributeNameString] = string.Empty;
      _attributeNodesDif[DocumentPropertySettings.Default.CharactersWithSpacesAttributeNameString] = string.Empty;
      _attributeNodesDif[DocumentPropertySettings.Default.CharactersAttributeNameString] = string.Empty;
      _attributeNodesDif[DocumentPropertySettings.Default.TotalTimeAttributeNameString] = string.Empty;
      _attributeNodesMiscellaneous[DocumentPropertySettings.Default.CreatedAttributeNameString] = string.Empty;
      _attributeNodesMiscellaneous[DocumentPropertySettings.Default.LastAuthorAttributeNameString] = string.Empty;
      _attributeNodesMiscellaneous[DocumentPropertySettings.Default.RevisionAttributeNameString] = string.Empty;
      _attributeNodesMiscellaneous[DocumentPropertySettings.Default.VersionAttributeNameString] = string.Empty;
      _attributeNodesMiscellaneous[DocumentPropertySettings.Default.CategoryAttributeNameString] = string.Empty;
    }

    /// <summary>
    /// Holds one icon per general attribute. It is keyed by the same six names as
    /// _attributeNodesCommon, so FillNodes can index it for any general entry without a missing-key
    /// failure.
    /// </summary>
    private void InitializeAttributeImages()
    {
      _attributeNodesImages = new Dictionary<string, Image>();
      _attributeNodesImages[DocumentPropertySettings.Default.AuthorAttributeNameString] = (Image)ImageResources.LoadEmbeddedBitmap("Dalronia.Publisher.Controls.Resources.author.png");
      _attributeNodesImages[DocumentPropertySettings.Default.SubjectAttributeNameString] = (Image)ImageResources.LoadEmbeddedBitmap("Dalronia.Publisher.Controls.Resources.subject.png");
      _attributeNodesImages[DocumentPropertySettings.Default.DescriptionAttributeNameString] = (Image)ImageResources.LoadEmbeddedBitmap("Dalronia.Publisher.Controls.Resources.title.png");
      _attributeNodesImages[DocumentPropertySettings.Default.KeywordsAttributeNameString] = (Image)ImageResources.LoadEmbeddedBitmap("Dalronia.Publisher.Controls.Resources.keywords.png");
      _attributeNodesImages[DocumentPropertySettings.Default.ProducerAttributeNameString] = (Image)ImageResources.LoadEmbeddedBitmap("Dalronia.Publisher.Controls.Resources.producer.png");
      _attributeNodesImages[DocumentPropertySettings.Default.CompanyAttributeNameString] = (Image)ImageResources.LoadEmbeddedBitmap("Dalronia.Publisher.Controls.Resources.company.png");
    }

    /// <summary>
    /// These group nodes must exist before PreviewDocument runs, because it clears their children.
    /// </summary>
    private void InitializeTreeNodes()
    {
      _documentStatistics = new DocumentInfoNode(DocumentPropertySettings.Default.DocumentStatisticsAttributeNameString, string.Empty, ImageResources.LoadEmbeddedBitmap("Dalronia.Publisher.Controls.Resources.statistics.png"));
      _documentDetails = new DocumentInfoNode(DocumentPropertySettings.Default.DocumentDetailsAttributeNameString, string.Empty, ImageResources.LoadEmbeddedBitmap("Dalronia.Publisher.Controls.Resources.details.png"));
      _additional = new DocumentInfoNode(DocumentPropertySettings.Default.MiscellaneousAttributeNameString, string.Empty, ImageResources.LoadEmbeddedBitmap("Dalronia.Publisher.Controls.Resources.custom_2.png"));
    }

    /// <summary>
    /// setup gui elements
    /// </summary>
    private void InitializeGUI()
    {
      // The single menu item copies the focused node's header and value through CopyToClipboard.
      this.ContextMenuStrip = new ContextMenuStrip();
      this.ContextMenuStrip.Items.Add(new ToolStripMenuItem("Copy to clipboard", null, new EventHandler(CopyToClipboard)));
    }

    /// <summary>
    /// gets or sets the document from which document info comes
    /// </summary>
    public Document Document
    {
      get { return this._document; }
      // PreviewDocument runs while the old document is still assigned, so the tree is cleared only
      // when a previous document exists. The first assignment, after null, clears nothing.
      set { PreviewDocument(); this._document = value; PreviewDocinfo(); }
    }

    /// <summary>
    /// Public constructor which does <b>basic details</b>
    /// </summary>
    public DocumentInfoView()
    {
      // InitializeComponent sets WrapText, and InitializeTreeNodes creates the group nodes that
      // PreviewDocument and FillNodes depend on.
      InitializeComponent();
      InitializeAttributeNodes();
      InitializeAttributeImages();
      InitializeTreeNodes();
      InitializeGUI();
    }

    /// <summary>
    /// constructor which adds the control to the given container.
    /// </summary>
    /// <param name="containerControls">Container which holds the control.</param>
    public DocumentInfoView(IContainer containerControls)
    {
      // Designer initialization runs first, then the attribute dictionaries, images, group nodes
      // and context menu are created.
      containerControls.Add(this);
      InitializeComponent();
      InitializeAttributeNodes();
      InitializeAttributeImages();
      InitializeTreeNodes();
      InitializeGUI();
    }

    /// <summary>
    /// preview document
    /// </summary>
    private void PreviewDocument()
    {
      // With no current document there is nothing shown, so the tree is left as is.
      if (this._document == null) { return; }
      this.Nodes.Clear();
      // Resetting the dictionaries drops values from the previous document, so they do not
      // reappear as nodes. The icons are kept.
      InitializeAttributeNodes();
      _documentStatistics.Nodes.Clear();
      _documentDetails.Nodes.Clear();
      _additional.Nodes.Clear();
    }

    /// <summary>
    /// preview document info 
    /// </summary>
    private void PreviewDocinfo()
    {
      if (this._document == null) { return; }
      this.SuspendLayout();
      this.ResumeLayout();
    }

    /// <summary>
    /// Copy to clipboard node text
    /// </summary>
    private void CopyToClipboard(object sender, EventArgs e)
    {
      // Group header nodes have no Tag, so only their text is copied. Attribute nodes carry their
      // display name in Tag.
      TextControl attribute = this.FocusNode as TextControl;
      if (attribute == null) { return; }

      string header = attribute.Tag as string;
      if (header != null)
      {
        header += ": ";
      }

      // For a node with Tag "Author" and Text2 "Smith", the clipboard receives "Author: Smith".
      // For a group node it receives just the group name.
      Clipboard.SetDataObject(header == null ? attribute.Text2 : header + attribute.Text2);
    }

    /// <summary>
    /// Flattens a value into the attribute collections. An IDictionary value is walked recursively,
    /// so nested entries are stored under their own keys, and a later duplicate key overwrites an
    /// earlier one. Any other value is stored as its ToString() text. Names not known to the three
    /// predefined collections go to the custom collection with their original casing.
    /// </summary>
    private void ProcessAttribute(string key, object value)
    {
      System.Collections.IDictionary dic = value as System.Collections.IDictionary;
      if (dic != null)
      {
        // Each key is cast to string, so a dictionary with non-string keys fails here.
        foreach (string currentKey in dic.Keys)
        {
          ProcessAttribute(currentKey, (object)dic[currentKey]);
        }
      }
      else
      {
        // The key is matched against the known names in lower case, and the value is stored under
        // the lower-case key.
        if (this._attributeNodesCommon.ContainsKey(key.ToLower()))
        {
          this._attributeNodesCommon[key.ToLower()] = value.ToString();
        }
        else if (this._attributeNodesDif.ContainsKey(key.ToLower()))
        {
          this._attributeNodesDif[key.ToLower()] = value.ToString();
        }
        else if (this._attributeNodesMiscellaneous.ContainsKey(key.ToLower()))
        {
          this._attributeNodesMiscellaneous[key.ToLower()] = value.ToString();
        }
        else { this._attributeNodesCustom[key] = value.ToString(); }
      }
    }

    /// <summary>
    /// Builds the tree from the collections. General entries are added directly as top-level nodes.
    /// Statistics, details and custom entries become children of the three group nodes. Groups are
    /// appended after the general entries, in that order, and only when they received at least one
    /// child.
    /// </summary>
    private void FillNodes()
    {
      DocumentInfoNode tempNode = null;
      foreach (string attributeName in this._attributeNodesCommon.Keys)
      {

        if (this._attributeNodesCommon[attributeName] != string.Empty)
        {
          // The icon comes from _attributeNodesImages, which shares its keys with this collection.
          tempNode = new DocumentInfoNode(attributeName, this._attributeNodesCommon[attributeName], this._attributeNodesImages[attributeName]);
          this.Nodes.Add(tempNode);
        }
      }

      foreach (string attributeName in this._attributeNodesDif.Keys)
      {
        if (this._attributeNodesDif[attributeName] != string.Empty)
        {
          // All non-general entries share the same sub_info icon.
          tempNode = new DocumentInfoNode(attributeName, this._attributeNodesDif[attributeName], ImageResources.LoadEmbeddedBitmap("Dalronia.Publisher.Controls.Resources.sub_info.png"));
          // Entries from _attributeNodesDif go under the _documentStatistics node.
          _documentStatistics.Nodes.Add(tempNode);
        }
      }

      foreach (string attributeName in this._attributeNodesMiscellaneous.Keys)
      {
        if (this._attributeNodesMiscellaneous[attributeName] != string.Empty)
        {
          tempNode = new DocumentInfoNode(attributeName, this._attributeNodesMiscellaneous[attributeName], ImageResources.LoadEmbeddedBitmap("Dalronia.Publisher.Controls.Resources.sub_info.png"));
          // Entries from _attributeNodesMiscellaneous go under the _documentDetails node.
          _documentDetails.Nodes.Add(tempNode);
        }
      }

      foreach (string attributeName in this._attributeNodesCustom.Keys)
      {
        if (this._attributeNodesCustom[attributeName] != string.Empty)
        {
          tempNode = new DocumentInfoNode(attributeName, this._attributeNodesCustom[attributeName], ImageResources.LoadEmbeddedBitmap("Dalronia.Publisher.Controls.Resources.sub_info.png"));
          _additional.Nodes.Add(tempNode);
        }
      }

      // An empty group is never added, so a document with no statistics shows no statistics
      // header.
      if (_documentStatistics.Nodes.Count > 0)
      {
        this.Nodes.Add(_documentStatistics);
      }

      if (_documentDetails.Nodes.Count > 0)
      {
        this.Nodes.Add(_documentDetails);
      }

      if (_additional.Nodes.Count > 0)
      {
        this.Nodes.Add(_additional);
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Turning WrapText on here lets WrappedTreeView.RewrapAllNodes wrap node text on resize and on
    /// selection.
    /// </summary>
    private void InitializeComponent()
    {
      this.SuspendLayout();
      this.EditOnDelayedClick = false;
      this.HorizontalScrollBarVisibility = ScrollBarVisibility.Never;
      this.ShowNodeHints = false;
      this.WrapText = true;
      this.ResumeLayout(false);
    }

    /// <summary>
    /// node relisebale object for specified attribute
    /// </summary>
    private class DocumentInfoNode : TextControl
    {
      /// <summary>
      /// Builds one display node. If the value is empty, the node is a group header that shows the
      /// name in underlined 11pt text and has no Tag. Otherwise the node shows the value and keeps
      /// the formatted name in Tag, which CopyToClipboard and RewrapNode use as a header.
      /// </summary>
      public DocumentInfoNode(string name, string value, System.Drawing.Image image)
      {
        DateTime date;
        // Any value that parses as a date or time under the current culture is reformatted as
        // short date, then ", ", then short time.
        if (DateTime.TryParse(value, out date))
        {
          value = date.ToShortDateString() + ", " + date.ToShortTimeString();
        }
        // Capitalises the first letter, for example "lastauthor" becomes "Lastauthor". Splitting
        // into words then relies on any remaining upper-case letters.
        name = char.ToUpper(name[0]) + name.Substring(1);
        name = NameToTwoWords(name);

        Font font = null;
        if (value == string.Empty)
        {
          this.Text = name;
          // Text2 keeps the unwrapped text. RewrapNode rewraps from Text2 and writes the result
          // into Text.
          Text2 = name;
          font = new Font(System.Drawing.SystemFonts.DefaultFont.FontFamily, 11, FontStyle.Underline);
        }
        else
        {
          this.Tag = name;
          this.Text = value;
          Text2 = value;
          font = new Font(System.Drawing.SystemFonts.DefaultFont.FontFamily, 11);
        }

        this.NodeFont = font;
        this.Image = image;
      }

      /// <summary>
      /// Inserts a space at each lower-to-upper-case boundary found by a four-character window. For
      /// "LastAuthor" the match "stAu" becomes "st Au", giving "Last Author". A name with no such
      /// boundary is returned unchanged.
      /// </summary>
      private string NameToTwoWords(string name)
      {
        System.Text.StringBuilder spaceBuilder = null;
        System.Text.RegularExpressions.Regex patternMatcher = new System.Text.RegularExpressions.Regex(@"[a-z0-9A-Z][a-z0-9][A-Z][a-z0-9A-Z]");
        System.Text.RegularExpressions.MatchCollection matches = patternMatcher.Matches(name);
        for (int index = 0; index < matches.Count; index++)
        {
          spaceBuilder = new System.Text.StringBuilder();
          spaceBuilder.Append(matches[index].Value.Substring(0, 2));
          spaceBuilder.Append(" ");
          spaceBuilder.Append(matches[index].Value.Substring(2, 2));
          // Replace changes every occurrence of the matched text in the name, not only the match
          // at that position.
          name = name.Replace(matches[index].Value, spaceBuilder.ToString());
        }

        return name;
      }
    }
  }
}
