/*
 * Tree node whose constructor installs a LabelRenderer as its observer; Text2 only stores and
 * returns a string.
 */
namespace Dalronia.Publisher.Controls.Rendering
{
	public class TextControl : Ui.Controls.TreeNode2
	{
		private string groupID;

		public TextControl()
		{
			Observer = new LabelRenderer();
		}

		public string Text2
		{
			get { return groupID; }
			set { groupID = value; }
		}
	}
}
