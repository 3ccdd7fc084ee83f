using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace Dalronia.Publisher.Controls.Rendering
{
	using System.Drawing;
	using System.Text;
	using System.Windows.Forms;

	/// <summary>
	/// Tree view with wrapping of long node text.
	/// </summary>
	internal class WrappingTreeView : global::Ui.Controls.NodeTree
	{
		private bool wraptext = true;

		/// <summary>
		/// Initializes a new instance of the <see cref="WrappingTreeView"/> class.
		/// </summary>
		public WrappingTreeView()
		{
			this.Resize += new System.EventHandler(this.OnResize);
			this.NodeAfterDrag += new global::Ui.Controls.GroupSelectHandler( this.OnNodeAfterDrag );
		}

		private void OnResize(object sender, System.EventArgs e)
		{
			this.RewrapNodes();
		}

		private void OnNodeAfterDrag(global::Ui.Controls.NodeTree sender, global::Ui.Controls.NodeEventArgs e)
		{
			RewrapNodes();
		}

		/// <summary>
		/// Wraps text by words to fit the given width.
		/// </summary>
		/// <param name="text">
		/// The text.
		/// </param>
		/// <param name="lineToFitWidth">
		/// The line to fit width.
		/// </param>
		/// <param name="font">
		/// The font.
		/// </param>
		/// <returns>
		/// The <see cref="string"/>.
		/// </returns>
		private string GetWrappedText(string text, int lineToFitWidth, Font font)
		{
			List<string> wrappedLines = new List<string>();
			StringBuilder actualLine = new StringBuilder();
			StringBuilder actualLineWithNextWord = new StringBuilder();

			// Splits on spaces and line breaks and drops empty entries, so runs of whitespace
			// collapse to a single space.
			string[] splits = text.Split(new[] { "\n", " ", "\r" }, System.StringSplitOptions.RemoveEmptyEntries);

			for (int j = 0; j < splits.Length; j++)
			{
				string newWordtoProceed = splits[j];
				actualLineWithNextWord = new StringBuilder();
				actualLineWithNextWord.Append(actualLine.ToString());
				actualLineWithNextWord.Append(newWordtoProceed);

				// The 45-pixel allowance is added to every measurement. For example, a 200-pixel
				// width accepts only text narrower than 155 pixels.
				int actualLength = TextRenderer.MeasureText(actualLineWithNextWord.ToString(), font).Width + 45;
				if (actualLength < lineToFitWidth)
				{
					actualLine.Append(newWordtoProceed);
					actualLine.Append(" ");
				}
				else
				{
					// The current line is full, so it is flushed and j is stepped back to retry
					// the same word on a fresh line.
					if (actualLine.ToString().Trim().Length != 0)
					{
						wrappedLines.Add(actualLine.ToString().TrimEnd());
						actualLine = new StringBuilder();
						j--;
					}
					else
					{
						// new word has bigger size as control width
						wrappedLines.Add(this.GetCharacterWrappedText(newWordtoProceed,lineToFitWidth,font));
					}
				}
			}

			// The last partial line, ending in a space, is added here; the final TrimEnd removes
			// the trailing space.
			wrappedLines.Add(actualLine.ToString());

			return this.GetStringFromStringCollection(wrappedLines.ToArray(), "\n");
		}

		/// <summary>
		/// Wraps a single word by characters to fit the given width.
		/// </summary>
		private string GetCharacterWrappedText(string text, int lineToFitWidth, Font font)
		{
			List<string> wrappedLines = new List<string>();
			StringBuilder actualLine = new StringBuilder();
			StringBuilder actualLineWithNextWord = new StringBuilder();

			char[] chars = text.ToCharArray();
			// chars[0] assumes a non-empty word. The word-split caller never passes an empty one.
			actualLine.Append(chars[0]);

			for (int i = 1; i < chars.Length; i++)
			{
				actualLineWithNextWord = new StringBuilder();
				actualLineWithNextWord.Append(actualLine.ToString());
				actualLineWithNextWord.Append(chars[i]);
				// The first character of each line is always kept, even when it alone is wider
				// than the limit.
				if (TextRenderer.MeasureText(actualLineWithNextWord.ToString(), font).Width < lineToFitWidth)
				{
					// fit
					actualLine.Append(chars[i]);
					continue;
				}

				// else make new strings
				wrappedLines.Add(actualLine.ToString());
				actualLine = new StringBuilder();
				actualLine.Append(chars[i]);
				continue;
			}
			wrappedLines.Add(actualLine.ToString());

			return this.GetStringFromStringCollection(wrappedLines.ToArray(), "\n");
		}

		private string GetStringFromStringCollection(object[] collection, string separator)
		{
			string textString = string.Empty;
			for (int i = 0; i < collection.Length; i++)
			{
				// TrimEnd removes the trailing separator, and also any whitespace at the end of
				// the final line.
				textString += collection[i] + separator;
			}

			return textString.TrimEnd();
		}

		/// <summary>
		/// Wraps the text of all nodes.
		/// </summary>
		public void RewrapNodes()
		{
			// Does nothing unless WrapNodeText is set. The field defaults to true, matching
			// the attribute.
			if ( this.WrapNodeText )
			{
				for (int i = 0; i < this.Nodes.Count; i++)
				{
					this.WrapNode( this.Nodes[ i ] as WrappingTreeNode );
				}

				this.MarkDirty();
				this.InvalidateItem( this.Nodes );
			}
		}

		/// <summary>
		/// Wraps the text of the node and of its expanded children.
		/// </summary>
		/// <param name="node">
		/// The node.
		/// </param>
		public void WrapNode(WrappingTreeNode node)
		{
			WrappingTreeView wrappingTreeView = node.OwnerTree as WrappingTreeView;
			AttachmentItemRenderer renderer = node.Tree as AttachmentItemRenderer;
			string tag = node.Tag as string;
			int tagWidth = 0;

			int startLocation;

			Rectangle nodeBounds = node.Bounds;

			startLocation = nodeBounds.Left;

			if ( tag != null )
			{
				tagWidth = TextRenderer.MeasureText( tag, node.Font ).Width;
			}

			// A left bound of 0 is treated as a node that has not been laid out, so the start is
			// estimated from the parent's bounds plus the renderer's width.
			if ( startLocation == 0 && wrappingTreeView != null && renderer != null && node.Parent != null )
			{
				var left = node.Parent.Bounds;
				startLocation = left.Left + renderer.CalculateWidth( wrappingTreeView, node );
			}

			// The text is always rewrapped from OriginalText, so repeated rewraps never wrap text
			// that is already wrapped. The available width is reduced by the width of the tag.
			node.Text = GetWrappedText(node.OriginalText, this.ClientRectangle.Right - startLocation - tagWidth, node.Font);

			// Children of collapsed nodes are skipped and keep their previous wrapping.
			if ( node.Expanded )
			{
				for ( int i = 0; i < node.Nodes.Count; i++ )
				{
					this.WrapNode( node.Nodes[ i ] as WrappingTreeNode );
				}
			}
		}

		/// <summary>
		/// Specifies whether node text should be wrapped to fit tree width.
		/// </summary>
		[System.ComponentModel.Description("Specifies whether node text should be wrapped to fit tree width")]
		[System.ComponentModel.DefaultValue(true)]
		public bool WrapNodeText
		{
			get
			{
				return this.wraptext;
			}

			set
			{
				this.wraptext = value;
			}
		}
	}
}

namespace Dalronia.Publisher.Controls.Rendering
{
	using System.Drawing;

	/// <summary>
	/// Node that keeps its original text for wrapping.
	/// </summary>
	internal class WrappingTreeNode : global::Ui.Controls.TreeNode2
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="WrappingTreeNode"/> class.
		/// </summary>
		public WrappingTreeNode()
		{
			// Each node gets its own renderer, which WrapNode uses to estimate the indent of nodes
			// that are not yet laid out.
			this.Tree = new AttachmentItemRenderer();
		}

		/// <summary>
		/// Gets or sets the unwrapped node text.
		/// </summary>
		public string OriginalText { get; set; }
	}
}
