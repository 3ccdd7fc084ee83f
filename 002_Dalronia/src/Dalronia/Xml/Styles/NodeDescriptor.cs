using System;
using Dalronia.Xml.Collections;

namespace Dalronia.Xml.Styles
{
	/// <summary>
	/// One style rule: its selector and the declarations read for it, the !important ones apart.
	/// Rules sort by the weight of their selector and then by the order they were added in.
	/// </summary>
	public class NodeDescriptor : IComparable<NodeDescriptor>
	{
		private readonly Selector selector;

		private readonly AttributeCollection2 properties = new AttributeCollection2(null);

		private AttributeCollection2 importantProperties;

		private int index;

		private int depth;

		public NodeDescriptor(Selector selector)
		{
			this.selector = selector;
		}

		public Selector Selector
		{
			get
			{
				return selector;
			}
		}

		/// <summary>
		/// The position of the rule in its style sheet.
		/// </summary>
		public int Index
		{
			get
			{
				return index;
			}
			set
			{
				index = value;
			}
		}

		/// <summary>
		/// The flags the declarations of the rule set on the parser's node (its Depth bits), which
		/// the style resolver ORs into the element's style flags.
		/// </summary>
		public int Depth
		{
			get
			{
				return depth;
			}
			set
			{
				depth = value;
			}
		}

		public int StyleFlags
		{
			get
			{
				return depth;
			}
		}

		public AttributeCollection2 Declarations
		{
			get
			{
				return properties;
			}
		}

		public AttributeCollection2 ImportantDeclarations
		{
			get
			{
				return importantProperties;
			}
		}

		public AttributeCollection2 Properties
		{
			get
			{
				return properties;
			}
		}

		/// <summary>
		/// Null while the rule has no !important declaration.
		/// </summary>
		public AttributeCollection2 ImportantProperties
		{
			get
			{
				return importantProperties;
			}
		}

		/// <summary>
		/// Copies the declarations into the rule; a later declaration of a property replaces an
		/// earlier one.
		/// </summary>
		public void AddAttributes(AttributeCollection2 attributes, bool important)
		{
			if (attributes.Count == 0)
			{
				return;
			}
			AttributeCollection2 target;
			if (important)
			{
				if (importantProperties == null)
				{
					importantProperties = new AttributeCollection2(null);
				}
				target = importantProperties;
			}
			else
			{
				target = properties;
			}
			foreach (System.Collections.Generic.KeyValuePair<AttributeFactory, IAttribute> attribute in attributes)
			{
				target[attribute.Key] = attribute.Value;
			}
		}

		public int CompareTo(NodeDescriptor other)
		{
			int result = selector.Weight.CompareTo(other.selector.Weight);
			if (result != 0)
			{
				return result;
			}
			return index.CompareTo(other.index);
		}
	}
}
