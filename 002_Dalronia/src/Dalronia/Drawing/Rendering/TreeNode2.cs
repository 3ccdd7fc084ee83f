using Dalronia.Collections;
using Dalronia.Publisher.Graphics;
using Dalronia.Fonts;


namespace Dalronia.Drawing.Rendering
{
	using TreeSource = Dalronia.Drawing.OptionalContent.OptionalContentGroup;
	/// <summary>
	///     Представляет элемент объектно деления изображения
	/// </summary>
	public class TreeNode2
	{
		private readonly object key;
		private readonly TreeSource source;
		private readonly string label;
		private ChainedDictionary<object, TreeNode2> children;

		/// <summary>
		///     Создаёт сегмент.
		/// </summary>
		/// <param name="source">Слой, связанный с сегментом.</param>
		/// <param name="comment">Коментарий.</param>
		public TreeNode2(TreeSource source, object comment)
		{
			this.source = source;
			// The node's key is the comment, or the source when no comment is given. This lets one
			// source appear under several keys.
			key = comment ?? source;
		}

		/// <summary>
		///     Создаёт элемент.
		/// </summary>
		/// <param name="label">Меть первого сегмента.</param>
		/// <param name="comment">Коментарий.</param>
		public TreeNode2(string label, object comment)
		{
			this.label = label;
			key = comment ?? label;
		}

		/// <summary>
		///     Создаёт сегмент.
		/// </summary>
		/// <param name="source">Слой, связанный с сегментом.</param>
		/// <returns></returns>
		public TreeNode2 Add(TreeSource source)
		{
			return Add(source, null);
		}

		/// <summary>
		///     Метка.
		/// </summary>
		public string LocalName
		{
			get { return label; }
		}

		/// <summary>
		///     Слой.
		/// </summary>
		public TreeSource Source
		{
			get { return source; }
		}

		/// <summary>
		///     Создаёт сегмент.
		/// </summary>
		/// <param name="source">Слой, связанный с сегментом.</param>
		/// <param name="comment">Коментарий.</param>
		/// <returns></returns>
		public TreeNode2 Add(TreeSource source, object comment)
		{
			if (children == null)
				children = new ChainedDictionary<object, TreeNode2>();
			// When the key already exists, the existing child is returned and the given source is
			// ignored. So Add never creates two nodes with the same key.
			comment = comment ?? source;
			TreeNode2 node;
			if (!children.TryGetValue(comment, out node))
				children.Add(comment, node = new TreeNode2(source, comment));
			return node;
		}

		/// <summary>
		///     Создаёт сегмент.
		/// </summary>
		/// <param name="label">Метка сегмента.</param>
		/// <returns></returns>
		public TreeNode2 GetChild(string label)
		{
			if (children == null)
				children = new ChainedDictionary<object, TreeNode2>();
			TreeNode2 node;
			// Labels share the same key space as sources and comments, so a label equal to an
			// existing comment key returns that node.
			if (!children.TryGetValue(label, out node))
				children.Add(label, node = new TreeNode2(label, null));
			return node;
		}

		/// <summary>
		///     Коллекция вложенных сегментов.
		/// </summary>
		public System.Collections.Generic.ICollection<TreeNode2> Items
		{
			get
			{
				// Items is null, not empty, until the first child is added.
				if(children == null)
					return null;
				return children.Values;
			}
		}

		/// <summary>
		///     Имя сегмента.
		/// </summary>
		public string Name
		{
			// A node built from a source has no label, so its name falls back to the source's
			// name.
			get { return label ?? source.Name; }
		}
	}
}
