namespace Ui.Controls
{
	/// <summary>
	/// Base class for all elements used in the implementation of the <see cref="TabbedGroupsControl"/>.
	/// </summary>
	public abstract class TabNode : System.IDisposable
	{
		#region Class Variables
		// ************************************
		// CLASS VARIABLE
		// ************************************
		static int nextId = 0;
		#endregion
		#region Instance Variables
		// ************************************
		// INSTANCE VARIABLE
		// ************************************
		int id;
		bool hidden;
		object tag;
		TabNode parent;
		internal System.Drawing.Size minimumSize;
		internal decimal percentValue;
		internal TabbedGroupsControl context;
		#endregion

		// *************************************
		// C O N S T R U C T O R
		// *************************************
		/// <summary>
		/// Initializes a new instance of the <see cref="TabNode"/> class.
		/// </summary>
		/// <param name="owner">The control that owns the element.</param>
		public TabNode(TabbedGroupsControl owner)
		{
			Initialize(owner, null);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TabNode"/> class.
		/// </summary>
		/// <param name="owner">The control that owns the element.</param>
		/// <param name="parentNode">The parent element within the visual tree.</param>
		public TabNode(TabbedGroupsControl owner, TabNode parentNode)
		{
			Initialize(owner, parentNode);
		}

		private void Initialize(TabbedGroupsControl owner, TabNode parentNode)
		{
			context = owner;
			parent = parentNode;
			// Ids come from one static counter and start at 0, so they follow creation order.
			id = nextId++;
			hidden = false;
			tag = null;
			// A new node claims the full share of 100 until its parent redistributes space.
			percentValue = new decimal(100);
			// owner must not be null, because the minimum size is read from its margins.
			minimumSize = new System.Drawing.Size(context.HorizontalMargin, context.VerticalMargin);
		}


		// ********************************
		// P U B L I C  M E T H O D S
		// ********************************

		/// <summary>
		/// Gets the base amount of space this element is allowed to take relative to the siblings within the parent sequence. The value is relative to the other siblings in this parent element.
		/// </summary>
		public decimal Percent
		{
			get
			{
				// While a leaf is active, the getter may return 100 or 0 instead of the stored
				// value. Here parent must not be null. PercentDecimal always returns the stored
				// value.
				TabLeaf activeLeaf = context.ActiveLeaf;
				if (activeLeaf != null)
				{
					if (parent.Parent == null)
					{
						if (IsActive(true))
						{
							return new decimal(100);
						}
						else
						{
							return new decimal(0);
						}
					}
					else
					{
						if (parent.IsActive(true))
						{
							if (IsActive(true))
							{
								return new decimal(100);
							}
							else
							{
								return new decimal(0);
							}
						}
						else
						{
							return percentValue;
						}
					}
				}
				else
				{
					return percentValue;
				}
			}
			set
			{
				// The setter always stores the value, even when the getter currently reports
				// something else.
				percentValue = value;
			}
		}

		/// <summary>
		/// Changes the amount of the base space this element is allowed to take relative to the siblings within the parent sequence.
		/// </summary>
		/// <param name="ratio">The ratio number. positive numbers expands, while negative numbers contracts.</param>
		public void RemoveFromParent(int ratio)
		{
			if (parent != null)
			{
				TabGroup group = parent as TabGroup;
				group.ChangeSpace(this, ratio);
			}
		}

		/// <summary>
		/// Gets or sets the minimum size this element should take. Note that if a parent node wants to be smaller than the total of the minimum size of all its children, then the parent node's size request will be ignored.
		/// </summary>
		public System.Drawing.Size MinimumSize
		{
			get
			{
				return minimumSize;
			}
			set
			{
				// The parent is asked to relayout only on a real change of width or height, and a
				// node without a parent is never relaid out.
				if (!minimumSize.Equals(value))
				{
					minimumSize = value;
					if (parent != null)
					{
						parent.OnNodeChanged(TabNode.TabNodeChange.Resized);
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets value indicating if this element is pinned to the immediate sides.
		/// </summary>
		public bool Hidden
		{
			get
			{
				return hidden;
			}
			set
			{
				// Unlike MinimumSize, changing this does not trigger a relayout.
				hidden = value;
			}
		}

		/// <summary>
		/// Gets the parent of the current element.
		/// </summary>
		public TabNode Parent
		{
			get
			{
				return parent;
			}
		}

		/// <summary>
		/// Gets the <see cref="TabbedGroupsControl"/> for this element.
		/// </summary>
		public TabbedGroupsControl Context
		{
			get { return context; }
		}

		/// <summary>
		/// Gets or sets a user specified object that is intended to help the developer with debugging the visual tree.
		/// </summary>
		public object Tag
		{
			get
			{
				return tag;
			}
			set
			{
				tag = value;
			}
		}

		/// <summary>
		/// Gets or sets the unique id of this visual element.
		/// </summary>
		public int Id
		{
			get
			{
				return id;
			}
			// Assigning here bypasses the counter, and nextId does not move, so a later node can
			// receive the same id.
			set
			{
				id = value;
			}
		}

		internal decimal PercentDecimal
		{
			get
			{
				return percentValue;
			}
			set
			{
				percentValue = value;
			}
		}

		internal void SetParent(TabNode node)
		{
			// Only the link is changed. The old and new parents are not notified and no relayout
			// follows.
			parent = node;
		}

		/// <summary>
		/// Calls to this method, including evaluation of their arguments, are removed from builds
		/// without DEBUG.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUG")]
		internal static void ValidateSpaces(TabGroup sequence)
		{
			decimal total = new decimal(0);
			for (int i = 0; i < sequence.Count; i++)
			{
				total += sequence[i].Percent;
			}
			// Siblings must sum to 100, or to 0 when all report 0. Shares of 40 and 60 pass, while
			// 40 and 50 are printed as an error.
			if (total != new decimal(100) && total != new decimal(0))
			{
				System.Console.WriteLine("** ERROR ** Inaccurate Space = {0}", total);
				for (int i = 0; i < sequence.Count; i++)
				{
					System.Console.WriteLine("Base %:{0} ID:{1}", sequence[i].Percent, sequence[i].Id);
				}
				System.Console.WriteLine("");
			}
		}


		[System.Diagnostics.Conditional("DEBUG")]
		internal static void DumpStructure(TabGroup sequence, string title)
		{
			System.Console.WriteLine("Structure {0}", title);
			System.Console.WriteLine("");
		}

		[System.Diagnostics.Conditional("DEBUG")]
		internal static void DumpSequence(TabGroup sequence, int indent)
		{
			int parentId = -1;
			if (sequence.Parent != null)
			{
				parentId = sequence.Parent.Id;
			}
			// This is the sum of the children's shares, printed next to the group's own share.
			decimal Sequence = new decimal(0);
			for (int i = 0; i < sequence.Count; i++)
			{
				Sequence += sequence[i].Percent;
			}
			for (int i = 0; i < indent; i++)
			{
				System.Console.Write(" ");
			}
			System.Console.WriteLine("Sequence({0}) %:{1} ID:{2} P:{3} nChild:{4} Dir:{5}", Sequence, sequence.Percent, sequence.Id, parentId, sequence.Count, sequence.Direction);
			indent++;
			for (int i = 0; i < sequence.Count; i++)
			{
				TabNode node = sequence[i];
				if (!(node is TabGroup))
				{
					if (node.Parent != null)
					{
						parentId = node.Parent.Id;
					}
					for (int k = 0; k < indent; k++)
					{
						System.Console.Write(" ");
					}
					System.Console.WriteLine("Leaf %:{0} ID:{1} P:{2} nChild:{3}",
						node.Percent,
						node.Id,
						parentId,
						(node.Control as TabControl).Pages.Count);
				}
			}
		}
		#region IDisposable interface
		/// <summary>
		/// Disposes this element.
		/// </summary>
		public abstract void Dispose();
		#endregion

		#region Abstract interface.
		/// <summary>
		/// Abstract property. Gets the total number of child element.
		/// </summary>
		public abstract int Count
		{
			get;
		}

		/// <summary>
		/// Abstract property. Gets value indicating if the size of this element request should be ignored by its parent.
		/// </summary>
		public abstract bool IsGroup
		{
			get;
		}

		/// <summary>
		/// Abstract method that indicates if the element can be scalable within the parent.
		/// </summary>
		/// <param name="recursive">The flag passed to the element.</param>
		public abstract bool IsActive(bool recursive);

		/// <summary>
		/// Gets value indicating if the immediate child container is a leaf(not scalable by the user).
		/// </summary>
		public abstract bool IsLeaf
		{
			get;
		}

		/// <summary>
		/// Gets the first child element.
		/// </summary>
		public abstract System.Windows.Forms.Control Control
		{
			get;
		}

		/// <summary>
		/// A method to tell non-container element that there is incoming action on the specified edge of the target.
		/// </summary>
		/// <param name="change">The change.</param>
		public abstract void OnNodeChanged(TabNode.TabNodeChange change);

		#endregion

		#region Serialization
		/// <summary>
		/// Writes the current element into medium.
		/// </summary>
		/// <param name="writer">The writer.</param>
		public abstract void WriteXml(System.Xml.XmlTextWriter writer);

		/// <summary>
		/// Reads the current element from medium.
		/// </summary>
		/// <param name="reader">The reader.</param>
		public abstract void ReadXml(System.Xml.XmlTextReader reader);
		#endregion

		#region Nested type
		/// <summary>
		/// Defines the kind of change applied to an element.
		/// </summary>
		public enum TabNodeChange
		{
			Unchanged,
			Created,
			Removed,
			Split,
			Resized,
			Merged,
			Reordered,
			Collapsed,
			Expanded,
			Hidden,
			Shown,
			Reset,
			Closed,
			Style, ColorScheme, TabLook, NewTabIndex, TabBackColor, TabDarkColor, TabLightColor, ActiveLeaf, Margins,
			ImageList, ImageListChanging, ImageListChanged, ImageListRemoving, DisplayMode, HotkeyPrefix,
		}
		#endregion
	}
}
