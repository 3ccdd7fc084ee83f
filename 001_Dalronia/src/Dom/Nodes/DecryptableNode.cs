namespace Dalronia.Dom.Nodes
{
	/// <summary>
	/// A node whose data is encrypted in the file (a string or a stream). The standard security
	/// handler derives its key from the number and generation of the indirect object that holds
	/// the node, so the holder passes both when it loads the node.
	/// </summary>
	internal interface DecryptableNode
	{
		int ObjectNumber { get; set; }

		int ObjectGeneration { get; set; }
	}
}
