/*
 * Wraps one numbered entry of a parsed document as an indirect object whose value is loaded on
 * first access to Direct. Changes are recorded through the entry's Modified flag, and a container
 * is queued on the document's ModifiedQueue when it first turns dirty. A container built without
 * an owner has number -1 and stays detached until AssignDocument registers it in the owner's
 * indirect object table. PdfObjectEnumerator walks the document's entries from index 1, skips
 * entries of type 0 and creates each entry's holder container on demand.
 */
using System;
using Dalronia.Pdf;

namespace Dalronia.Dom.Nodes
{
    using INode = Dalronia.Pdf.PdfObject;
    using IDirectNode = Dalronia.Pdf.PdfDirectObject;
    using IDirectObject = Dalronia.Pdf.PdfIndirectObject;
    using NodeType = Dalronia.Pdf.PdfType;
    using Document = Dalronia.Pdf.Document;

    internal sealed class NodeContainer: ObjectNode, IDirectObject, INode, System.ICloneable
    {
  /// <summary>
  /// Two containers are equal when they have the same object number and the same owner, so two
  /// detached containers with number -1 compare equal.
  /// </summary>
  public override bool Equals(object obj) {
   IDirectObject other = obj as IDirectObject;
   if (other == null) {
    return false;
   }
   return (this.objectNumber == other.Number && this.OwnerDocument == other.OwnerDocument);
  }
  private ContainedNode content;
  internal int objectNumber;
  private ParsedDocument document;
  public override object RawValue {
   get {
    return null;
   }
   set {
   }
  }
  /// <summary>
  /// Hashes on Number alone, which agrees with Equals because equal objects always share a number.
  /// </summary>
  public override int GetHashCode() {
   return this.Number;
  }
  /// <summary>
  /// An owned container is cloned by adding its Direct value to the owner's indirect object table
  /// and returning what Add gives back. A detached one gets a new detached container holding a
  /// clone of the value.
  /// </summary>
  public override object Clone() {
   if (OwnerDocument != null)
    return OwnerDocument.IndirectObjects.Add(this.Direct);
   NodeContainer copy = new NodeContainer();
   copy.Direct = (IDirectNode)this.Direct.Clone();
   return copy;
  }
  internal NodeContainer(ParsedDocument owner, int number) {
   this.document = owner;
   this.objectNumber = number;
  }
  /// <summary>
  /// Detached state: there is no document and the number is -1; Generation then reports -1 and
  /// IsModified reports true.
  /// </summary>
  internal NodeContainer() {
   this.document = null;
   this.objectNumber = -1;
  }
  /// <summary>
  /// Reading Direct here may first load the value from the document; the container is then left
  /// holding the shared NullNode, and the caller takes the old value.
  /// </summary>
  public IDirectNode TakeValue() {
   IDirectNode value = this.Direct;
   this.content = NullNode.Instance;
   return value;
  }
  public int Generation {
   get {
    if (this.document == null)
     return -1;
    // Entries is indexed by object number, so the number must lie within the document's entry
    // list.
    return ((OrderedItem)this.document.Entries[this.objectNumber]).Generation;
   }
  }
  public int Number {
   get {
    return this.objectNumber;
   }
  }
  public override NodeType Type {
   get {
    if (this.Direct == null)
     return NodeType.Null;
    return this.Direct.Type;
   }
  }
  public override bool IsContained {
   get {
    return true;
   }
  }
  public override Document OwnerDocument {
   get {
    return this.document;
   }
  }
  public override bool IsModified {
   get {
    if (this.document == null)
     return true;
    return ((OrderedItem)this.document.Entries[this.objectNumber]).Modified;
   }
   // The container is queued only when the entry goes from clean to dirty and a queue exists, so
   // repeated true assignments queue it once. Detached containers ignore the setter.
   set {
    if (this.document == null)
     return;
    if (this.document.ModifiedQueue != null && !((OrderedItem)this.document.Entries[this.objectNumber]).Modified) {
     if (value == true)
      this.document.ModifiedQueue.Enqueue(this);
    }
    ((OrderedItem)this.document.Entries[this.objectNumber]).Modified = value;
   }
  }
  public override IDirectObject HoldingObject {
   get {
    return this;
   }
  }
  public override IDirectNode Direct {
   get {
    // Lazy load: only when nothing is cached and an owner exists. When the document is encrypted,
    // the object's number and generation are copied onto a decryptable value, and the loaded
    // value's Parent is set to this container.
    if (this.content == null && this.document != null) {
     this.content = this.document.LoadObject(this.objectNumber);
     if (this.document.Encryption != null) {
      DecryptableNode rev = this.content as DecryptableNode;
      if (rev != null) {
       rev.ObjectGeneration = this.Generation;
       rev.ObjectNumber = this.Number;
      }
     }
     this.content.Parent = this;
    }
    // An absent value is replaced by the NullNode singleton, so callers never receive null.
    if (this.content == null) {
     this.content = NullNode.Instance;
    }
    return this.content;
   }
   set {
    // TakeValue forces any pending load and clears the old content before the new value is stored.
    // After that, the new value's Parent points here, and the entry is marked modified, which may
    // queue the container.
    this.TakeValue();
    if (value == null)
     content = NullNode.Instance;
    else {
     content = (ContainedNode)value;
     value.Parent = this;
    }
    this.IsModified = true;
   }
  }
  /// <summary>
  /// Assigning the same owner again does nothing. Moving a container from one document to another
  /// throws. A detached container records the owner, inserts itself into the owner's table and then
  /// passes the owner on to its contained value.
  /// </summary>
  internal override void AssignDocument(Document owner) {
   if (owner == this.document)
    return;
   if (this.document != null)
    throw new System.InvalidOperationException("Can't change ownership of indirect object");
   this.document = (ParsedDocument)owner;
   ((IndirectObjectTable)owner.IndirectObjects).Insert(this);
   ((ContainedNode)Direct).AssignDocument(owner);
  }
 }


 /// <summary>
 /// Index 0 is the position before the first element; entry 0 itself is never returned because
 /// MoveNext increments before it reads.
 /// </summary>
 internal class PdfObjectEnumerator: System.Collections.IEnumerator 
 {

  internal PdfObjectEnumerator(ParsedDocument owner) {
   this.document = owner;
   this.index = 0;
  }

  private ParsedDocument document;
  private int index;

  public object Current {
   get {
    if (this.index == 0)
     return null;
    return ((OrderedItem)document.Entries[this.index]).Holder;
   }
  }
  public void Reset() {
   this.index = 0;
  }
  /// <summary>
  /// Advances past every entry whose type is 0 and returns false once the index reaches
  /// Entries.Count. On success the entry's Holder is created if it is missing, so Current then
  /// returns a container.
  /// </summary>
  public bool MoveNext() {
   do {
    this.index ++;
    if (this.index >= this.document.Entries.Count)
     return false;
   }
   while(((OrderedItem)(this.document.Entries[this.index])).type == 0);
   if (((OrderedItem)(this.document.Entries[this.index])).Holder == null)
    ((OrderedItem)(this.document.Entries[this.index])).Holder = new NodeContainer(this.document, this.index);
   return true;
  }
 }

}
