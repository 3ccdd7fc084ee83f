using System;
using System.Collections;

namespace Ui.Rendering
{
	/// <summary>
	/// The list the tree's node collections keep their nodes in.
	/// </summary>
	public class NodeCollection : CollectionBase
	{
	}
}
