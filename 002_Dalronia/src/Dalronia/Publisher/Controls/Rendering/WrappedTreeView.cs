/*
 * Tree control that re-wraps node text to the control width after each resize and each selection
 * change, but only while WrapText is true. RewrapAllNodes goes through the top-level nodes.
 * RewrapNode computes the width available to a node and recurses into expanded children. WrapWords
 * breaks text into lines at spaces, and WrapWord breaks by character any single word too wide for
 * a line.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using Ui.Controls;

namespace Dalronia.Publisher.Controls.Rendering
{
  /// <summary>
  /// Tree control which wraps the text of its nodes to fit the tree width.
  /// </summary>
  public class WrappedTreeView : NodeTreeControl
  {
    private bool _wrap;

    /// <summary>
    /// Creates a tree which rewraps its nodes when resized or when nodes change.
    /// </summary>
    public WrappedTreeView()
      : base()
    {
      // Both handlers rebuild every wrapped text, so each resize or selection re-measures all
      // visible node text.
      this.Resize += delegate(object sender, EventArgs e) { this.RewrapAllNodes(); };
      this.AfterSelect += delegate(NodeTreeControl sender, NodeEventArgs e) { this.RewrapAllNodes(); };
    }

    /// <summary>
    /// Specifies whether node text should be wrapped to fit tree width
    /// </summary>
    [Description("Specifies whether node text should be wrapped to fit tree width"), DefaultValue(false)]
    public bool WrapText
    {
      get { return this._wrap; }
      set { this._wrap = value; }
    }

    /// <summary>
    /// Insert line feeds into words and phrases that exceed the width of the container.
    /// </summary>
    /// <param name="original">String to check</param>
    /// <param name="maxWidth">Width of container</param>
    /// <param name="font">Font to be used</param>
    /// <returns>Reformatted string</returns>
    private string WrapWords(string original, int maxWidth, Font font)
    {
      // Text is split on spaces, CR and LF, with empty pieces dropped, and words are packed
      // greedily into lines. Input with no words returns an empty string.
      List<string> newPieces = new List<string>();
      StringBuilder newLineCheck = new StringBuilder();
      String[] pieces = original.Split(new string[] { "\n", " ", "\r" }, StringSplitOptions.RemoveEmptyEntries);
      StringBuilder newLine = new StringBuilder();

      int index;
      for (index = 0; index < pieces.Length; index++)
      {
        newLineCheck = new StringBuilder();
        newLineCheck.Append(newLine.ToString());
        newLineCheck.Append(pieces[index]);

        // A word is kept on the current line only if the line's measured width plus 45 is below
        // maxWidth. With maxWidth 200, the line must measure under 155 pixels.
        if (TextRenderer.MeasureText(newLineCheck.ToString(), font).Width + 45 < maxWidth)
        {
          newLine.Append(pieces[index]);
          newLine.Append(" ");
        }
        else if (newLine.ToString().Trim().Length != 0)
        {
          newPieces.Add(newLine.ToString().TrimEnd());
          newLine = new StringBuilder();
          // Stepping back re-tests the same word against a fresh, empty line.
          index--;
        }
        else
        {
          // The word alone is too wide even on an empty line, so it is broken by character.
          newPieces.Add(WrapWord(pieces[index], maxWidth, font));
        }
      }
      // The last partial line is always added. Its trailing space is removed by ConcatFromArray's
      // TrimEnd.
      newPieces.Add(newLine.ToString());
      return ConcatFromArray(newPieces.ToArray(), "\n");
    }

    /// <summary>
    /// Appends characters to a line until the next one would reach maxWidth, then starts a new
    /// line. The first character of each line is taken without measuring, so every line holds at
    /// least one character. The input must be non-empty, which WrapWords guarantees by dropping
    /// empty pieces.
    /// </summary>
    private string WrapWord(string original, int maxWidth, Font font)
    {
      List<string> newPieces = new List<string>();
      StringBuilder newLineCheck = new StringBuilder();
      char[] pieces = original.ToCharArray();
      StringBuilder newLine = new StringBuilder();

      newLine.Append(pieces[0]);
      for (int index = 1; index < pieces.Length; index++)
      {
        newLineCheck = new StringBuilder();
        newLineCheck.Append(newLine.ToString());
        newLineCheck.Append(pieces[index]);

        if (TextRenderer.MeasureText(newLineCheck.ToString(), font).Width < maxWidth)
        {
          newLine.Append(pieces[index]);
        }
        else
        {
          newPieces.Add(newLine.ToString());
          newLine = new StringBuilder();
          newLine.Append(pieces[index]);
        }
      }
      newPieces.Add(newLine.ToString());
      return ConcatFromArray(newPieces.ToArray(), "\n");
    }

    /// <summary>
    /// Joins the items with the separator and then trims trailing whitespace, which removes the
    /// final separator.
    /// </summary>
    private string ConcatFromArray(object[] array, string separator)
    {
      string result = String.Empty;
      for (int index = 0; index < array.Length; index++)
      {
        result += array[index].ToString() + separator;
      }
      return result.TrimEnd();
    }

    /// <summary>
    /// wrap tree nodes
    /// </summary>
    public void RewrapAllNodes()
    {

      if (this.WrapText)
      {
        // Only root nodes are visited here. RewrapNode handles descendants.
        for (int index = 0; index < Nodes.Count; index++)
        {
          RewrapNode(Nodes[index] as TextControl);
        }
        EndUpdate();
        RequestNodeLayout(Nodes);
      }
    }

    /// <summary>
    /// wrap single tree node
    /// </summary>
    public void RewrapNode(TextControl node)
    {
      // The width left for a node's value is the client right edge minus the node's left edge and
      // minus the width of its Tag header. For example, with right edge 300, left 40 and header
      // width 60, WrapWords gets 200.
      WrappedTreeView tree = node.OwnerTree as WrappedTreeView;
      LabelRenderer renderer = node.Observer as LabelRenderer;
      string name = node.Tag as string;
      int length = 0;
      int startX, startY;

      System.Drawing.Rectangle bounds = node.Bounds;

      startX = bounds.Left;
      if (name != null)
      {
        length = TextRenderer.MeasureText(name, node.NodeFont).Width;
      }

      // A left edge of 0 is treated as not yet laid out, so the start is estimated from the
      // parent's left edge plus the renderer's measured width.
      if (startX == 0 && tree != null && renderer != null && node.Parent != null)
      {
        System.Drawing.Rectangle parentBounds = node.Parent.Bounds;
        startX = parentBounds.Left + renderer.MeasureTotalWidth(tree, node);
      }

      node.Text = WrapWords(node.Text2, this.ClientRectangle.Right - startX - length, node.NodeFont);

      // Collapsed children are skipped. They are wrapped on a later rewrap once they are expanded.
      if (node.Expanded)
      {
        for (startY = 0; startY < node.Nodes.Count; startY++)
        {
          RewrapNode(node.Nodes[startY] as TextControl);
        }
      }
    }
  }
}
