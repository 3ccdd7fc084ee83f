/*
 * Implements an in-memory tree of PDF-style value nodes (arrays, dictionaries, numbers, strings,
 * names, booleans and null) built on ObjectNode and ContainedNode. Containers never store a
 * caller's node as given. They pass it through ObjectNode.Attach, which may clone it, turn it into
 * an indirect object, or swap it for its holding object, and then sets its Parent. Document
 * ownership and the modified flag travel upward: a contained value asks its Parent for
 * OwnerDocument and pushes IsModified = true up the chain. The Value setters and the container
 * edit methods raise Changing first, then any container-specific before and after events, and
 * Changed last; RawValue setters skip all of that.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;

using Dalronia.Core;
using Dalronia.Pdf;

namespace Dalronia.Dom.Nodes
{
	using INode = Dalronia.Pdf.PdfObject;
	using IDirectNode = Dalronia.Pdf.PdfDirectObject;
	using IDirectObject = Dalronia.Pdf.PdfIndirectObject;
	using INodeArray = Dalronia.Pdf.PdfArray;
	using INumericNode = Dalronia.Pdf.PdfNumber;
	using ILongNode = Dalronia.Pdf.PdfNumber2;
	using IDoubleNode = Dalronia.Pdf.PdfInteger;
	using IStringNode = Dalronia.Pdf.PdfString;
	using INameKey = Dalronia.Pdf.PdfName;
	using IBooleanNode = Dalronia.Pdf.PdfBoolean;
	using INullNode = Dalronia.Pdf.PdfDirectObject;
	using IDictionaryNode = Dalronia.Pdf.PdfDictionary;
	using NodeType = Dalronia.Pdf.PdfType;
	using NodeAnnotation = Dalronia.Pdf.ActionBase;
	using NodeChangedHandler = Dalronia.Pdf.ObjectChangedHandler;
	using ArrayChangeHandler = Dalronia.Pdf.ArrayChangedHandler;
	using DictionaryChangeHandler = Dalronia.Pdf.DictionaryChangedHandler;
	using Document = Dalronia.Pdf.Document;
	using NodeFactory = Dalronia.Pdf.PdfFactory;

	#region base class implementation
	/// <summary>
	/// Base of every node: it holds the metadata slot, a per-instance sequence number, the Changing
	/// and Changed events and the Parent link, and leaves document, modified and direct/holding
	/// behaviour to subclasses.
	/// </summary>
	internal abstract class ObjectNode : INode, ICloneable
	{
		NodeAnnotation annotation;
		public NodeAnnotation Metadata
		{
			get { return this.annotation; }
			set { this.annotation = value; }
		}

		public abstract object RawValue
		{
			get;
			set;
		}

		public abstract NodeType Type
		{
			get;
		}

		public abstract bool IsContained
		{
			get;
		}

		public abstract Document OwnerDocument
		{
			get;
		}

		public abstract bool IsModified
		{
			get;
			set;
		}

		public abstract IDirectObject HoldingObject
		{
			get;
		}

		public abstract IDirectNode Direct
		{
			get;
			set;
		}

		/// <summary>
		/// Prepares a node for storage in container and returns what the container must actually
		/// store. A free node that already has a parent is cloned first, so one node never sits in
		/// two containers. A node of type Indirect is then replaced by an indirect object,
		/// registered in the container's document when there is one. A contained node is instead
		/// swapped for its HoldingObject, after checking that the two documents agree; if it has no
		/// document, it takes the container's.
		/// </summary>
		internal static INode Attach(IDirectNode container, INode node)
		{
			if (!node.IsContained)
			{
				if (node.Parent != null)
				{
					// Clone throws NotSupportedException for any node kind that keeps ObjectNode's
					// default Clone.
					node = (INode)node.Clone();
				}
				if (node.Type == NodeType.Indirect)
				{
					if (container.OwnerDocument != null)
						node = container.OwnerDocument.IndirectObjects.Add(node.Direct);
					else
						node = NodeFactory.CreateIndirect(node.Direct);
				}
				node.Parent = container;
			}
			else
			{
				// This compares references; a null document on either side is accepted, and only
				// two different non-null documents are rejected.
				if ((object)node.OwnerDocument != (object)container.OwnerDocument && node.OwnerDocument != null && container.OwnerDocument != null)
				{
					throw new InvalidOperationException("Can not connect objects from different documents");
				}
				if (node.OwnerDocument == null && container.OwnerDocument != null)
				{
					((ObjectNode)node.HoldingObject).AssignDocument(container.OwnerDocument);
				}
				node = node.HoldingObject;
			}
			return node;
		}

		long id;
		static long lastId;
		/// <summary>
		/// Interlocked.Increment gives each instance a unique, increasing number even when nodes
		/// are built on several threads; Size returns that number.
		/// </summary>
		public ObjectNode()
		{
			this.id = System.Threading.Interlocked.Increment(ref ObjectNode.lastId);
		}
		public long Size
		{
			get { return this.id; }
		}
		

		public event NodeChangedHandler Changing
		{
			// Synchronized makes add and remove lock on this instance, so concurrent subscriptions
			// don't overwrite each other's Delegate.Combine result; every custom event in this
			// file uses the same pattern.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add 
			{ 
				this.changingHandler = (NodeChangedHandler)System.Delegate.Combine(this.changingHandler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.changingHandler = (NodeChangedHandler)System.Delegate.Remove(this.changingHandler, value);
			}
		}
		NodeChangedHandler changingHandler;
		public event NodeChangedHandler Changed
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add 
			{ 
				this.changedHandler = (NodeChangedHandler)System.Delegate.Combine(this.changedHandler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.changedHandler = (NodeChangedHandler)System.Delegate.Remove(this.changedHandler, value);
			}
		}
		NodeChangedHandler changedHandler;
		internal virtual void AssignDocument(Document document) { }
		public virtual object Clone()
		{
			throw new NotSupportedException();
		}
		/// <summary>
		/// Subclasses call this before a change and RaiseChanged after it; the handler receives
		/// this node as the sender.
		/// </summary>
		internal void RaiseChanging()
		{
			if (this.changingHandler != null) this.changingHandler(this);
		}
		internal void RaiseChanged()
		{
			if (this.changedHandler != null) this.changedHandler(this);
		}


		/// <summary>
		/// Backing field for Parent; the setter ensures it only ever holds ObjectNode instances or
		/// null.
		/// </summary>
		protected ObjectNode parentNode;
		public INode Parent
		{
			get
			{
				return this.parentNode;
			}
			// The cast lets null through, which detaches the node; a value from another INode
			// implementation fails the cast and is rethrown as ArgumentException.
			set
			{
				try
				{
					this.parentNode = (ObjectNode)value;
				}
				catch (InvalidCastException)
				{
					throw new ArgumentException("Parent object must be created by the same library", "value");
				}
			}
		}
	}
	#endregion

	#region direct object implementation
	/// <summary>
	/// Base for values stored inline in a container: their document and modified state come from
	/// the parent, and Direct is the node itself.
	/// </summary>
	internal abstract class ContainedNode : ObjectNode, IDirectNode
	{
		public ContainedNode()
		{
		}
		public override bool IsContained
		{
			// This is an exact runtime type test, so a parent whose class derives from
			// NodeContainer does not count.
			get { return this.Parent != null && this.Parent.GetType().Equals(typeof(NodeContainer)); }
		}
		public override Document OwnerDocument
		{
			get
			{
				if (this.Parent != null)
				{
					return this.Parent.OwnerDocument;
				}
				else
				{
					return null;
				}
			}
		}
		public override bool IsModified
		{
			get
			{
				return this.Parent != null && this.Parent.IsModified;
			}
			// Only true is propagated; assigning false is ignored, so a child can never clear its
			// parent's flag. The Value setters rely on this so that they mark only real changes.
			set
			{
				if (value && this.Parent != null)
				{
					this.Parent.IsModified = true;
				}
			}
		}
		public override IDirectObject HoldingObject
		{
			get
			{
				if (this.IsContained)
				{
					return (IDirectObject)this.Parent;
				}
				else
				{
					return null;
				}
			}
		}
		/// <summary>
		/// Resolving an inline node yields the node itself, so the resolveDirect indexers return
		/// stored inline values unchanged.
		/// </summary>
		public override IDirectNode Direct
		{
			get
			{
				return (IDirectNode)this;
			}
			set
			{
				throw new System.NotSupportedException("Can't set direct of DIRECT object");
			}
		}
	}
	#endregion

	#region CosArray implementation
	/// <summary>
	/// Ordered container that keeps attached nodes in an ArrayList and reports each edit through
	/// index-based events.
	/// </summary>
	internal sealed class NodeArray : ContainedNode, INodeArray
	{
		ArrayChangeHandler clearingHandler;
		public event ArrayChangeHandler Clearing
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add 
			{ 
				this.clearingHandler = (ArrayChangeHandler)System.Delegate.Combine(this.clearingHandler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.clearingHandler = (ArrayChangeHandler)System.Delegate.Remove(this.clearingHandler, value);
			}
		}
		ArrayChangeHandler clearedHandler;
		public event ArrayChangeHandler Cleared
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add 
			{ 
				this.clearedHandler = (ArrayChangeHandler)System.Delegate.Combine(this.clearedHandler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.clearedHandler = (ArrayChangeHandler)System.Delegate.Remove(this.clearedHandler, value);
			}
		}
		ArrayChangeHandler insertingHandler;
		public event ArrayChangeHandler Inserting
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add 
			{ 
				this.insertingHandler = (ArrayChangeHandler)System.Delegate.Combine(this.insertingHandler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.insertingHandler = (ArrayChangeHandler)System.Delegate.Remove(this.insertingHandler, value);
			}
		}
		ArrayChangeHandler insertedHandler;
		public event ArrayChangeHandler Inserted
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add 
			{ 
				this.insertedHandler = (ArrayChangeHandler)System.Delegate.Combine(this.insertedHandler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.insertedHandler = (ArrayChangeHandler)System.Delegate.Remove(this.insertedHandler, value);
			}
		}
		ArrayChangeHandler removingHandler;
		public event ArrayChangeHandler Removing
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add 
			{ 
				this.removingHandler = (ArrayChangeHandler)System.Delegate.Combine(this.removingHandler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.removingHandler = (ArrayChangeHandler)System.Delegate.Remove(this.removingHandler, value);
			}
		}
		ArrayChangeHandler removedHandler;
		public event ArrayChangeHandler Removed
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add 
			{ 
				this.removedHandler = (ArrayChangeHandler)System.Delegate.Combine(this.removedHandler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.removedHandler = (ArrayChangeHandler)System.Delegate.Remove(this.removedHandler, value);
			}
		}
		ArrayChangeHandler replacingHandler;
		public event ArrayChangeHandler Replacing
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add 
			{ 
				this.replacingHandler = (ArrayChangeHandler)System.Delegate.Combine(this.replacingHandler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.replacingHandler = (ArrayChangeHandler)System.Delegate.Remove(this.replacingHandler, value);
			}
		}
		ArrayChangeHandler replacedHandler;
		public event ArrayChangeHandler Replaced
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add 
			{ 
				this.replacedHandler = (ArrayChangeHandler)System.Delegate.Combine(this.replacedHandler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.replacedHandler = (ArrayChangeHandler)System.Delegate.Remove(this.replacedHandler, value);
			}
		}
		/// <summary>
		/// The clear events carry index -1 and no item, because no single slot is involved.
		/// </summary>
		void OnClearing()
		{
			if (this.clearingHandler != null) this.clearingHandler(this, -1, null);
		}
		void OnCleared()
		{
			if (this.clearedHandler != null) this.clearedHandler(this, -1, null);
		}
		void OnInserting(int index, INode item)
		{
			if (this.insertingHandler != null) this.insertingHandler(this, index, item);
		}
		void OnInserted(int index, INode item)
		{
			if (this.insertedHandler != null) this.insertedHandler(this, index, item);
		}
		void OnRemoving(int index)
		{
			if (this.removingHandler != null) this.removingHandler(this, index, null);
		}
		void OnRemoved(int index)
		{
			if (this.removedHandler != null) this.removedHandler(this, index, null);
		}
		void OnReplacing(int index, INode item)
		{
			if (this.replacingHandler != null) this.replacingHandler(this, index, item);
		}
		void OnReplaced(int index, INode item)
		{
			if (this.replacedHandler != null) this.replacedHandler(this, index, item);
		}

		/// <summary>
		/// Containers have no scalar value: reads give null and writes are ignored.
		/// </summary>
		public override object RawValue
		{
			get
			{
				return null;
			}
			set
			{
			}
		}

		/// <summary>
		/// Pre-sizes the copy with null nodes and fills each slot through the indexer, so every
		/// item goes through Attach. IDirectObject items are shared by reference and all other
		/// items are cloned.
		/// </summary>
		public override object Clone()
		{
			NodeArray result = new NodeArray(this.Count);
			for (int i = 0; i < this.Count; i++)
			{
				INode item = this[i, false];
				result[i] = item is IDirectObject ? item : (INode)item.Clone();
			}
			return result;
		}

		public override NodeType Type
		{
			get { return NodeType.Array; }
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			return this.items.GetEnumerator();
		}
		ArrayList items = new ArrayList();

		/// <summary>
		/// Each slot gets its own NullNode, because Instance builds a new one on every read.
		/// </summary>
		internal NodeArray(int count)
		{
			for (int i = 0; i < count; i++)
			{
				this.items.Add(NullNode.Instance);
			}
		}
		public INode this[int index]
		{
			get
			{
				return this[index, true];
			}
			set
			{
				// Assigning at index Count appends, and a lower index replaces. For example, with
				// 3 items, this[3] = x raises Inserting(3) and Inserted(3), while this[1] = x
				// raises Replacing(1) and Replaced(1). A negative index throws at the lookup after
				// Changing; an index past Count throws at the store, after Inserting has also
				// fired.
				this.RaiseChanging();
				ObjectNode oldItem = null;
				if (index < this.items.Count)
				{
					oldItem = this.items[index] as ObjectNode;
				}
				else
				{
					oldItem = null;
				}
				if (oldItem != null)
				{
					#region replace old object
					this.OnReplacing(index, value);
					// Only a replaced node that isn't contained loses its parent.
					if (!oldItem.IsContained)
					{
						oldItem.Parent = null;
					}
					#endregion
				}
				else
				{
					#region add new object
					this.OnInserting(index, value);
					#endregion
				}
				// The stored value is whatever Attach returns, which may be a clone, an indirect
				// object or a holding object. The events after this line report that stored value,
				// while the earlier ones received the caller's node.
				value = ObjectNode.Attach(this, value);
				if (index == this.items.Count)
				{
					this.items.Add(value);
				}
				else
				{
					this.items[index] = value;
				}
				this.IsModified = true;
				if (oldItem != null)
				{
					this.OnReplaced(index, value);
				}
				else
				{
					this.OnInserted(index, value);
				}
				this.RaiseChanged();
			}
		}
		/// <summary>
		/// Out-of-range indexes, negative ones included, return null instead of throwing. With
		/// resolveDirect, the stored node's Direct is returned, which for an inline value is the
		/// node itself.
		/// </summary>
		public INode this[int index, bool resolveDirect]
		{
			get
			{
				if (index < 0 || index >= this.items.Count)
				{
					return null;
				}
				else
				{
					INode result = (INode)this.items[index];
					if (result != null)
					{
						if (resolveDirect)
						{
							result = result.Direct;
						}
					}
					return result;
				}
			}
		}

		public int Count
		{
			get
			{
				return this.items.Count;
			}
		}
		/// <summary>
		/// Items that aren't contained lose their parent before the list is emptied; Clearing and
		/// Cleared bracket the whole operation.
		/// </summary>
		public void Clear()
		{
			this.RaiseChanging();
			this.OnClearing();
			foreach (ObjectNode i in this.items)
			{
				if (i != null && !i.IsContained)
				{
					i.Parent = null;
				}
			}
			this.items.Clear();
			this.IsModified = true;
			this.OnCleared();
			this.RaiseChanged();
		}
		/// <summary>
		/// Inserting reports the index the item is about to get (the old Count), and Inserted
		/// reports the index it got (Count - 1). Both are 4 for a list that held 4 items.
		/// </summary>
		public void Add(INode item)
		{
			this.RaiseChanging();
			this.OnInserting(this.Count, item);
			item = ObjectNode.Attach(this, item);
			this.items.Add(item);
			this.IsModified = true;
			this.OnInserted(this.Count - 1, item);
			this.RaiseChanged();
		}
		/// <summary>
		/// ArrayList.Insert accepts 0 to Count and throws for anything else, after Changing and
		/// Inserting have already fired.
		/// </summary>
		public void Insert(int index, INode item)
		{
			this.RaiseChanging();
			this.OnInserting(index, item);
			item = ObjectNode.Attach(this, item);
			this.items.Insert(index, item);
			this.IsModified = true;
			this.OnInserted(index, item);
			this.RaiseChanged();
		}
		/// <summary>
		/// Returns the stored node, which for a contained node is its holding object, or null when
		/// the slot held something that isn't an ObjectNode. A bad index throws at the lookup after
		/// Changing and Removing.
		/// </summary>
		public INode RemoveAt(int index)
		{
			this.RaiseChanging();
			this.OnRemoving(index);
			ObjectNode p = this.items[index] as ObjectNode;
			if (p != null && !p.IsContained)
			{
				p.Parent = null;
			}
			this.items.RemoveAt(index);
			this.IsModified = true;
			this.OnRemoved(index);
			this.RaiseChanged();
			return p;
		}
		/// <summary>
		/// Maps a contained node to its holding object, because that is what Attach stored, then
		/// searches by reference rather than by Equals. Only the first match is removed, and if
		/// nothing matches no event is raised.
		/// </summary>
		public void Remove(INode item)
		{
			if (item.IsContained)
			{
				item = item.HoldingObject;
			}
			for (int count = Count, i = 0; i < count; i++)
			{
				if (item == (object)this[i, false])
				{
					RemoveAt(i);
					return;
				}
			}
		}
		public bool IsSynchronized
		{
			get
			{
				return this.items.IsSynchronized;
			}
		}
		public object SyncRoot
		{
			get
			{
				return this.items.SyncRoot;
			}
		}
		public void CopyTo(System.Array array, int index)
		{
			this.items.CopyTo(array, index);
		}
		/// <summary>
		/// Passes the document on only to items that don't already report it.
		/// </summary>
		internal override void AssignDocument(Document document)
		{
			foreach (ObjectNode item in this)
			{
				if (item.OwnerDocument != document) item.AssignDocument(document);
			}
		}
	}
	#endregion

	#region number base implementation
	/// <summary>
	/// Shared numeric view, so callers can read any number node as a double, int or long without
	/// checking its kind.
	/// </summary>
	internal abstract class NumericNode : ContainedNode, INumericNode
	{
		public abstract double AsDouble
		{
			get;
		}
		public abstract int AsInt
		{
			get;
		}
		public abstract long AsLong
		{
			get;
		}
	}
	#endregion

	#region CosInt implementation
	internal sealed class LongNode : NumericNode, ILongNode
	{
		long number;

		public override string ToString()
		{
			return this.number.ToString();
		}
		public override object Clone()
		{
			return new LongNode(this.number);
		}
		public override NodeType Type
		{
			get { return NodeType.Integer; }
		}
		internal LongNode(long value)
		{
			this.number = value;
		}
		public override double AsDouble
		{
			get
			{
				return number;
			}
		}
		public override int AsInt
		{
			get
			{
				// This is a plain cast with no range test, unlike DoubleNode.AsInt.
				return (int)number;
			}
		}
		public override long AsLong
		{
			get { return number; }
		}
		public long Value
		{
			get
			{
				return this.number;
			}
			set
			{
				// Changing and Changed are raised even when the value is unchanged, but IsModified
				// is pushed up only when it differs. Setting 5 over 5 raises both events and marks
				// nothing.
				this.RaiseChanging();
				this.IsModified = (this.number != value);
				this.number = value;
				this.RaiseChanged();
			}
		}
		public override object RawValue
		{
			get
			{
				return this.number;
			}
			// This bypasses the events and the modified flag. A boxed int or a boxed long is taken.
			set
			{
				// Any other type, null included, leaves the number untouched without error.
				if (value is int)
				{
					this.number = (int)value;  
				}
				else if (value is long)
				{
					this.number = (long)value;
				}
			}
		}
	}
	#endregion

	#region CosReal implementation
	internal sealed class DoubleNode : NumericNode, IDoubleNode
	{
		double number;
		
		public override NodeType Type
		{
			get { return NodeType.Real; }
		}
		public override object Clone()
		{
			return new DoubleNode(this.number);
		}
		public override string ToString()
		{
			return this.number.ToString();
		}
		internal DoubleNode(double value)
		{
			this.number = value;
		}
		public double Value
		{
			get
			{
				return this.number;
			}
			set
			{
				this.RaiseChanging();
				this.IsModified = (this.number != value);
				this.number = value;
				this.RaiseChanged();
			}
		}
		public override double AsDouble
		{
			get
			{
				return number;
			}
		}
		public override int AsInt
		{
			get
			{
				// Values beyond int range throw, for example 3e9. Inside the range the cast
				// truncates toward zero, so 2.9 gives 2 and -2.9 gives -2.
				if (Math.Abs(number) > int.MaxValue) throw new OverflowException("Value is outside integer range");
				return (int)number;
			}
		}
		public override long AsLong
		{
			// There is no range test here; the cast truncates toward zero.
			get { return (long)number; }
		}
		public override object RawValue
		{
			get
			{
				return this.number;
			}
			set
			{
				// Only a boxed double is accepted; a boxed int or long is ignored, unlike in
				// LongNode.RawValue.
				if (value is double)
				{
					this.number = (double)value;
				}
			}
		}		
	}
	#endregion

	#region CosString implementation
	internal sealed class StringNode : ContainedNode, IStringNode
	{
		internal string text;

		/// <summary>
		/// Equality and the hash both use the text, so only another StringNode with the same Value
		/// compares equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			StringNode other = obj as StringNode;
			if (other == null) return false;
			return (this.Value.Equals(other.Value));
		}
		public override int GetHashCode()
		{
			return (this.Value.GetHashCode());
		}
		public override object Clone()
		{
			return new StringNode(this.Value);
		}

		public override NodeType Type
		{
			get { return NodeType.String; }
		}

		public override string ToString()
		{
			return this.Value;
		}
		internal StringNode(string value)
		{
			// Going through the Value setter raises the events and sets IsModified, although a new
			// node has no subscribers or parent for them to reach.
			this.Value = value;
		}
		public string Value
		{
			get
			{
				return this.text;
			}
			set
			{
				// Unlike the numeric setters, every assignment marks the node modified, even when
				// the text is the same.
				this.RaiseChanging();
				this.text = value;
				this.IsModified = true;
				this.RaiseChanged();
			}
		}
		/// <summary>
		/// Converts through CodecUtils in both directions; the setter goes through Value, so it
		/// raises the events and marks the node modified.
		/// </summary>
		public byte[] Bytes
		{
			get { return CodecUtils.StringToBytes(text); }
			set { this.Value = CodecUtils.BytesToString(value); }
		}
		public override object RawValue
		{
			get
			{
				return this.text;
			}
			set
			{
				// Only strings are accepted, and no event or modified flag results.
				if (value is string)
				{
					this.text = (string)value;
				}
			}
		}
	}
	#endregion

	#region CosName implementation
	/// <summary>
	/// Names are the keys of DictionaryNode's Hashtable, so their Equals and GetHashCode decide how
	/// keys are looked up.
	/// </summary>
	internal sealed class NameKey : ContainedNode, INameKey
	{
		string name;

		public override bool Equals(object obj)
		{
			// Any INameKey with the same Value is equal, so a fresh NameKey built from a string
			// finds an entry stored under a different instance.
			INameKey i = obj as INameKey;
			if (i == null) return false;
			return (name.Equals(i.Value));
		}

		public override int GetHashCode()
		{
			return (name.GetHashCode());
		}
		public override object Clone()
		{
			return new NameKey(this.name);
		}

		public override NodeType Type
		{
			get { return NodeType.Name; }
		}

		public override string ToString()
		{
			return name;
		}

		internal NameKey(string value)
		{
			// NameValidator returns the exception to throw, or null when the name is accepted.
			Exception e = NameValidator.Validate(value);
			if (e != null) throw e;
			name = value;
		}

		public string Value
		{
			get
			{
				return name;
			}
			set
			{
				// Changing is raised before validation, so a rejected name raises Changing, then
				// throws without raising Changed, and the old name stays.
				this.RaiseChanging();
				Exception e = NameValidator.Validate(value);
				if (e != null) throw e;
				this.IsModified = this.name != value;
				this.name = value;
				this.RaiseChanged();
			}
		}

		public override object RawValue
		{
			get
			{
				return name;
			}
			set
			{
				// Accepts any string without NameValidator and without events.
				if (value is string)
				{
					name = (string)value;
				}
			}
		}
	}
	#endregion

	#region CosBool implementation
	internal sealed class BooleanNode : ContainedNode, IBooleanNode
	{
		bool flag;
		
		public override NodeType Type
		{
			get { return NodeType.Boolean; }
		}
		public override object Clone()
		{
			return new BooleanNode(this.flag);
		}
		public override string ToString()
		{
			return this.flag.ToString();
		}
		internal BooleanNode(bool value)
		{
			this.flag = value;
		}
		public bool Value
		{
			get
			{
				return this.flag;
			}
			set
			{
				// Same pattern as the numeric setters: the events always fire, and the node is
				// marked modified only when the flag flips.
				this.RaiseChanging();
				this.IsModified = (this.flag != value);
				this.flag = value;
				this.RaiseChanged();
			}
		}

		public override object RawValue
		{
			get
			{
				return this.flag;
			}
			set
			{
				if (value is bool)
				{
					this.flag = (bool)value;
				}
			}
		}	
	}
	#endregion

	#region CosNull implementation
	internal sealed class NullNode : ContainedNode, INullNode
	{
		public override NodeType Type
		{
			get { return NodeType.Null; }
		}
		public override object Clone()
		{
			// Returns the same instance rather than a copy.
			return this;
		}
		public override string ToString()
		{
			return "null";
		}

		/// <summary>
		/// Each read builds a new NullNode, so separate slots never share one node or its Parent.
		/// </summary>
		internal static NullNode Instance
		{
			get
			{
				return new NullNode();
			}
		}
		private NullNode()
		{
		}

		public override object RawValue
		{
			get
			{
				return null;
			}
			set
			{
			}
		}
	}
	#endregion

	#region CosDictionary implementation
	/// <summary>
	/// Keyed container that stores attached nodes in a Hashtable under NameKey keys and reports
	/// each edit with the key's text.
	/// </summary>
	internal sealed class DictionaryNode : ContainedNode, IDictionaryNode
	{
		/// <summary>
		/// These private event fields are only backing stores; the public events below combine
		/// handlers into them.
		/// </summary>
		private event DictionaryChangeHandler clearingHandler;
		public event DictionaryChangeHandler Clearing
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add 
			{ 
				this.clearingHandler = (DictionaryChangeHandler)System.Delegate.Combine(this.clearingHandler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.clearingHandler = (DictionaryChangeHandler)System.Delegate.Remove(this.clearingHandler, value);
			}
		}
		private event DictionaryChangeHandler clearedHandler;
		public event DictionaryChangeHandler Cleared
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add 
			{ 
				this.clearedHandler = (DictionaryChangeHandler)System.Delegate.Combine(this.clearedHandler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.clearedHandler = (DictionaryChangeHandler)System.Delegate.Remove(this.clearedHandler, value);
			}
		}
		private event DictionaryChangeHandler insertingHandler;
		public event DictionaryChangeHandler Inserting
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add 
			{ 
				this.insertingHandler = (DictionaryChangeHandler)System.Delegate.Combine(this.insertingHandler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.insertingHandler = (DictionaryChangeHandler)System.Delegate.Remove(this.insertingHandler, value);
			}
		}
		private event DictionaryChangeHandler insertedHandler;
		public event DictionaryChangeHandler Inserted
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add 
			{ 
				this.insertedHandler = (DictionaryChangeHandler)System.Delegate.Combine(this.insertedHandler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.insertedHandler = (DictionaryChangeHandler)System.Delegate.Remove(this.insertedHandler, value);
			}
		}
		private event DictionaryChangeHandler removingHandler;
		public event DictionaryChangeHandler Removing
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add 
			{ 
				this.removingHandler = (DictionaryChangeHandler)System.Delegate.Combine(this.removingHandler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.removingHandler = (DictionaryChangeHandler)System.Delegate.Remove(this.removingHandler, value);
			}
		}
		private event DictionaryChangeHandler removedHandler;
		public event DictionaryChangeHandler Removed
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add 
			{ 
				this.removedHandler = (DictionaryChangeHandler)System.Delegate.Combine(this.removedHandler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.removedHandler = (DictionaryChangeHandler)System.Delegate.Remove(this.removedHandler, value);
			}
		}
		private event DictionaryChangeHandler replacingHandler;
		public event DictionaryChangeHandler Replacing
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add 
			{ 
				this.replacingHandler = (DictionaryChangeHandler)System.Delegate.Combine(this.replacingHandler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.replacingHandler = (DictionaryChangeHandler)System.Delegate.Remove(this.replacingHandler, value);
			}
		}
		private event DictionaryChangeHandler replacedHandler;
		public event DictionaryChangeHandler Replaced
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add 
			{ 
				this.replacedHandler = (DictionaryChangeHandler)System.Delegate.Combine(this.replacedHandler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.replacedHandler = (DictionaryChangeHandler)System.Delegate.Remove(this.replacedHandler, value);
			}
		}
		private void OnClearing()
		{
			// The clear events carry no entry's key and no item.
			if (this.clearingHandler != null) this.clearingHandler(this, "", null);
		}
		private void OnCleared()
		{
			if (this.clearedHandler != null) this.clearedHandler(this, "", null);
		}
		private void OnInserting(string key, INode item)
		{
			if (this.insertingHandler != null) this.insertingHandler(this, key, item);
		}
		private void OnInserted(string key, INode item)
		{
			if (this.insertedHandler != null) this.insertedHandler(this, key, item);
		}
		private void OnRemoving(string key)
		{
			if (this.removingHandler != null) this.removingHandler(this, key, null);
		}
		private void OnRemoved(string key)
		{
			if (this.removedHandler != null) this.removedHandler(this, key, null);
		}
		private void OnReplacing(string key, INode item)
		{
			if (this.replacingHandler != null) this.replacingHandler(this, key, item);
		}
		private void OnReplaced(string key, INode item)
		{
			if (this.replacedHandler != null) this.replacedHandler(this, key, item);
		}
		public override NodeType Type
		{
			get { return NodeType.Dictionary; }
		}

		public override object RawValue
		{
			get
			{
				return null;
			}
			set
			{
			}
		}

		/// <summary>
		/// Copies each entry through the indexer: IDirectObject values are shared by reference and
		/// all others are cloned. The original keys already have this dictionary as their Parent,
		/// so the indexer gives the copy new NameKey objects.
		/// </summary>
		public override object Clone()
		{
			DictionaryNode result = new DictionaryNode();
			INode item; //value of object in dictionary
			foreach (DictionaryEntry i in this)
			{
				item = (INode)i.Value;
				result[(INameKey)i.Key] = item is IDirectObject ? item : (INode)item.Clone();
			}
			return result;
		}
		public System.Collections.IEnumerator GetEnumerator()
		{
			return entries.GetEnumerator();
		}

		public INode this[INameKey key]
		{
			get
			{
				return this[key, true];
			}
			set
			{
				// An entry under an equal key is replaced; otherwise a new one is inserted. A
				// replaced value loses its parent only if it isn't contained. Replacing and
				// Inserting receive the caller's node, and Replaced and Inserted receive the
				// stored node that Attach returned.
				this.RaiseChanging();
				ObjectNode oldItem = entries[key] as ObjectNode;
				if (oldItem != null)
				{
					this.OnReplacing(key.Value, value);
					if (!oldItem.IsContained)
					{
						oldItem.Parent = null;
					}
				}
				else
				{
					#region add new object
					this.OnInserting(key.Value, value);
					#endregion
				}
				value = ObjectNode.Attach(this, value);
				// Only a new key is adopted, and a key that already has a parent is copied first,
				// so the caller's key object is never re-parented.
				if (!this.entries.ContainsKey(key))
				{
					if (key.Parent != null)
					{
						key = new NameKey(key.Value);
					}
					key.Parent = this;
				}
				entries[key] = value;
				this.IsModified = true;
				if (oldItem != null)
				{
					this.OnReplaced(key.Value, value);
				}
				else
				{
					this.OnInserted(key.Value, value);
				}
				this.RaiseChanged();
			}
		}
		/// <summary>
		/// Builds a NameKey from the text, so text that NameValidator rejects throws here; the
		/// lookup relies on NameKey equality by Value.
		/// </summary>
		public INode this[string key]
		{
			get
			{
				return this[(INameKey)new NameKey(key)]; 
			}
			set
			{
				this[(INameKey)new NameKey(key)] = value; 
			}
		}
		public INode this[INameKey key, bool resolveDirect]
		{
			get
			{
				// Hashtable returns null for a missing key, so absent entries read as null;
				// resolveDirect then applies Direct, as in the array.
				INode value = (INode)this.entries[key];
				if (value != null)
				{
					if (resolveDirect)
					{
						value = value.Direct;
					}
				}
				return value;
			}
		}
		public INode this[string key, bool resolveDirect]
		{
			get
			{
				return this[(INameKey)new NameKey(key), resolveDirect]; 
			}
		}
		/// <summary>
		/// Raises all four events and marks the dictionary modified even when the key is absent; in
		/// that case Hashtable.Remove does nothing and null is returned.
		/// </summary>
		public INode Remove(INameKey key)
		{
			this.RaiseChanging();
			this.OnRemoving(key.Value);
			ObjectNode i = entries[key] as ObjectNode;
			if (i != null && !i.IsContained)
			{
				i.Parent = null;
			}
			this.entries.Remove(key);
			this.IsModified = true;
			this.OnRemoved(key.Value);
			this.RaiseChanged();
			return i;
		}
		public INode Remove(string key)
		{
			return Remove((INameKey)new NameKey(key));
		}
		public int Count
		{
			get
			{
				return entries.Count;
			}
		}
		public void Clear()
		{
			this.RaiseChanging();
			this.OnClearing();
			// Values that aren't contained lose their parent before the table is emptied.
			foreach (ObjectNode i in this.entries.Values)
			{
				if (i != null && !i.IsContained)
				{
					i.Parent = null;
				}
			}
			this.entries.Clear();
			this.IsModified = true;
			this.OnCleared();
			this.RaiseChanged();
		}
		public bool ContainsKey(INameKey key)
		{
			return entries.ContainsKey(key);
		}
		public bool ContainsKey(string key)
		{
			return this.ContainsKey((INameKey)new NameKey(key));
		}
		/// <summary>
		/// Hashtable compares with Equals against the stored values, which for contained nodes are
		/// their holding objects after Attach.
		/// </summary>
		public bool ContainsValue(INode value)
		{
			return entries.ContainsValue(value);
		}
		public bool IsSynchronized
		{
			get
			{
				return entries.IsSynchronized;
			}
		}
		public object SyncRoot
		{
			get
			{
				return entries.SyncRoot;
			}
		}
		public void CopyTo(System.Array array, int index)
		{
			entries.CopyTo(array, index);
		}
		/// <summary>
		/// Maps NameKey keys to stored nodes; key equality comes from NameKey.Equals and
		/// GetHashCode.
		/// </summary>
		Hashtable entries = new Hashtable();
		public System.Collections.ICollection Keys
		{
			get
			{
				return this.entries.Keys;
			}
		}
		public System.Collections.ICollection Values
		{
			get
			{
				return this.entries.Values;
			}
		}
		/// <summary>
		/// Unlike NodeArray, this passes the document to every value without first checking
		/// OwnerDocument.
		/// </summary>
		internal override void AssignDocument(Document document)
		{
			foreach (ObjectNode i in this.Values) i.AssignDocument(document);
		}
	}
	#endregion
}
