/*
 * Gives typed access to CollectionItem values stored in the base class's List, with each method
 * passing straight to that list. Add returns its argument, and AddRange reuses Add.
 */
using System;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Painting;
namespace Shell.Docking {
    internal class ElementCollection : Crownwood.DotNetMagic.Painting.ItemListBase {
        public CollectionItem Add(CollectionItem value) {
            List.Add(value);
            return value;
        }
        public void AddRange(CollectionItem[] values) {
            foreach (CollectionItem item in values) {
                // Each item goes in one at a time, in array order, and a null array throws before
                // anything is added.
                Add(item);
            }
        }
        public void Remove(CollectionItem value) {
            List.Remove(value);
        }
        public void Insert(int index, CollectionItem value) {
            List.Insert(index, value);
        }
        public bool Contains(CollectionItem value) {
            return List.Contains(value);
        }
        public CollectionItem this[int index] {
            get {
                // The 'as' cast yields null instead of throwing if an entry is not a
                // CollectionItem.
                return List[index] as CollectionItem;
            }
        }
        public int IndexOf(CollectionItem value) {
            return List.IndexOf(value);
        }
    }
}
