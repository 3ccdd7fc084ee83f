/*
 * A reference-counted cache of resources used while writing a document. ResourceCache indexers
 * return the stored entry for a resource, or create one and store it in an insertion-ordered
 * table. Callers then AddRef and Release the entry. When the count falls to zero or below,
 * OnRemove takes the entry out of its table and disposes the resource if it is disposable. Device
 * color spaces and visibility rules that are not optional content groups get fresh entries that
 * are never stored. Looking up patterns, gradients, ICC colors and pictures also creates entries
 * for the resources they depend on.
 */
using System;
using System.Collections;
using System.Drawing;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Document.Content;
using Dalronia.Drawing.Fonts;
using Dalronia.Drawing.Images;

namespace Dalronia.Drawing.Document.AltXml.Resources
{
    using Image = System.Drawing.Image;
    #region RefCountedEntry

    /// <summary>
    /// Cache is the owning cache whose tables the subclasses clear. Resource is the wrapped object
    /// and, for every entry except a recorder's, also its table key. usingCount starts at zero, so
    /// a new entry counts no users until AddRef is called.
    /// </summary>
    internal abstract class RefCountedEntry
    {
        protected internal ResourceCache Cache;
        protected internal Object Resource;
        private int usingCount;

        public RefCountedEntry(ResourceCache cache, Object resource)
        {
            this.Cache = cache;
            this.Resource = resource;
        }

        public void AddRef()
        {
            usingCount++;
        }

        /// <summary>
        /// OnRemove runs whenever the count reaches zero or lower, so a Release without a matching
        /// AddRef still removes the entry, and each further Release calls OnRemove again. Example:
        /// AddRef twice then Release leaves 1; the next Release drops it to 0 and calls OnRemove.
        /// </summary>
        public void Release()
        {
            usingCount--;
            if (usingCount <= 0)
                OnRemove();
        }

        public abstract void OnRemove();
    }

    abstract class ColorSpaceEntry : RefCountedEntry
    {
        internal ColorSpaceEntry(ResourceCache cache, Object resource)
            : base(cache, resource)
        {
        }

        #region Internal Classes

        /// <summary>
        /// Used for device and HSL color spaces, which the cache never stores, so there is nothing
        /// to remove when the count runs out.
        /// </summary>
        public class DeviceColorSpaceEntry : ColorSpaceEntry
        {
            public DeviceColorSpaceEntry(ResourceCache cache, Object resource)
                : base(cache, resource)
            {
            }

            public override void OnRemove()
            {
            }
        }

        public class CachedColorSpaceEntry : ColorSpaceEntry
        {
            public CachedColorSpaceEntry(ResourceCache cache, Object resource)
                : base(cache, resource)
            {
            }

            /// <summary>
            /// Dropping the key means the next lookup of this color creates a new entry with a zero
            /// count.
            /// </summary>
            public override void OnRemove()
            {
                Cache.colorSpaceEntries.Remove(Resource);
                if (Resource is IDisposable)
                    ((IDisposable)Resource).Dispose();
            }
        }

        #endregion
    }

    #endregion

    #region ResourceKeyEntry

    internal class ResourceKeyEntry : RefCountedEntry
    {
        internal ResourceKeyEntry(ResourceCache cache, Object resource)
            : base(cache, resource)
        {
        }

        public override void OnRemove()
        {
            Cache.resourceKeyEntries.Remove(Resource);
            if (Resource is IDisposable)
                ((IDisposable)Resource).Dispose();
        }
    }

    #endregion

    #region ImageEntry

    /// <summary>
    /// One entry type serves images, layers and recorders. level is null except for entries built
    /// through the recorder indexer, and recorder is set only for those entries.
    /// </summary>
    internal class ImageEntry : RefCountedEntry
    {
        internal OutlineLevel level;
        internal AltGraphicsRecorder recorder;

        internal ImageEntry(ResourceCache cache, object resource, OutlineLevel level)
            : base(cache, resource)
        {
            this.level = level;
        }

        #region Overrides of RefCountedEntry

        /// <summary>
        /// The resource may be keyed in either the image or level table, so both are cleared. A
        /// recorder's entry is keyed by the recorder and only refers to its parent, so it clears
        /// its own key and leaves the parent and the parent's entry alone.
        /// </summary>
        public override void OnRemove()
        {
            if (recorder != null)
            {
                Cache.levelEntries.Remove(recorder);
                return;
            }
            // Only the table used by the indexer that created the entry holds the key, and Remove
            // on a missing key does nothing, so clearing both is harmless.
            Cache.imageEntries.Remove(Resource);
            Cache.levelEntries.Remove(Resource);
            if (Resource is IDisposable)
                ((IDisposable)Resource).Dispose();
        }

        #endregion
    }

    #endregion

    #region PictureEntry

    internal class PictureEntry : RefCountedEntry
    {
        internal PictureEntry(ResourceCache cache, Object resource)
            : base(cache, resource)
        {
        }

        #region Overrides of RefCountedEntry

        public override void OnRemove()
        {
            Cache.pictureEntries.Remove(Resource);
            if (Resource is IDisposable)
                ((IDisposable)Resource).Dispose();
        }

        #endregion
    }

    #endregion

    #region DocumentObjectEntry

    /// <summary>
    /// Optional content groups get the cached subclass; any other visibility rule gets the static
    /// one, which is never stored.
    /// </summary>
    internal abstract class DocumentObjectEntry : RefCountedEntry
    {
        internal DocumentObjectEntry(ResourceCache cache, Object resource)
            : base(cache, resource)
        {
        }

        #region Internal Classes

        public class StaticDocumentObjectEntry : DocumentObjectEntry
        {
            public StaticDocumentObjectEntry(ResourceCache cache, Object resource)
                : base(cache, resource)
            {
            }

            public override void OnRemove()
            {
            }
        }

        public class CachedDocumentObjectEntry : DocumentObjectEntry
        {
            public CachedDocumentObjectEntry(ResourceCache cache, Object resource)
                : base(cache, resource)
            {
            }

            public override void OnRemove()
            {
                Cache.documentObjectEntries.Remove(Resource);
                if (Resource is IDisposable)
                {
                    ((IDisposable)Resource).Dispose();
                }
            }
        }

        #endregion
    }
    #endregion

    #region OrderedTable

    /// <summary>
    /// A Hashtable paired with a key list, so enumeration yields DictionaryEntry pairs in
    /// first-insertion order, which a Hashtable alone does not give. Reading a missing key returns
    /// null rather than throwing, and the cache indexers use that to detect a miss.
    /// </summary>
    internal class OrderedTable : IEnumerable
    {
        private readonly Hashtable _dictionary = new Hashtable();
        private readonly ArrayList _keys = new ArrayList();


        public void Remove(object key)
        {
            if (_dictionary.ContainsKey(key))
            {
                _dictionary.Remove(key);
                // ArrayList.Remove searches linearly, so each removal costs time in proportion to
                // the number of keys.
                _keys.Remove(key);
            }
        }

        public int Count
        {
            get { return _dictionary.Count; }
        }

        public object this[object key]
        {
            get { return _dictionary[key]; }
            set
            {
                // Replacing a value keeps the key at its original position; only keys not yet
                // present are appended.
                if (!_dictionary.ContainsKey(key))
                {
                    _keys.Add(key);
                }

                _dictionary[key] = value;
            }
        }

        public void Add(object key, object value)
        {
            if (_dictionary.ContainsKey(key))
            {
                throw new ArgumentException("Key is already in dictionary.", "key");
            }

            _keys.Add(key);
            _dictionary[key] = value;
        }

        public IEnumerator GetEnumerator()
        {
            // The enumerator walks the live key list, so changing the table during enumeration
            // makes MoveNext throw, as an ArrayList enumerator does.
            return new OrderedTableEnumerator(_dictionary, _keys.GetEnumerator());
        }

        private class OrderedTableEnumerator : IEnumerator
        {
            private readonly IEnumerator keysEnum;
            private readonly IDictionary mapa;

            public OrderedTableEnumerator(IDictionary mapa, IEnumerator keysEnum)
            {
                this.keysEnum = keysEnum;
                this.mapa = mapa;
            }

            public object Current
            {
                // The value is read from the hashtable each time Current is accessed, not when
                // MoveNext ran.
                get { return new DictionaryEntry(keysEnum.Current, mapa[keysEnum.Current]); }
            }

            public bool MoveNext()
            {
                return keysEnum.MoveNext();
            }

            public void Reset()
            {
                keysEnum.Reset();
            }
        }
    }

    #endregion

    #region ResourceCache

    /// <summary>
    /// Each indexer returns the existing entry for a resource or creates and stores one. No indexer
    /// calls AddRef on the entry it returns, so the caller keeps the count. referenced holds, with
    /// the value true, every layer looked up directly or as a recorder's parent.
    /// </summary>
    internal class ResourceCache
    {
        internal OrderedTable referenced = new OrderedTable();
        internal OrderedTable levelEntries = new OrderedTable();
        internal OrderedTable pictureEntries = new OrderedTable();
        internal OrderedTable resourceKeyEntries = new OrderedTable();
        internal OrderedTable imageEntries = new OrderedTable();
        internal OrderedTable documentObjectEntries = new OrderedTable();
        internal OrderedTable colorSpaceEntries = new OrderedTable();

        public ColorSpaceEntry this[IColor resource]
        {
            get
            {
                if (resource == null)
                    return null;

                // These spaces get a new unstored entry on every lookup, so two lookups of the
                // same color return different entries with separate counts.
                switch (resource.ColorSpace.Name)
                {
                        //Ne hranim
                    case "DeviceGray":
                    case "DeviceRGB":
                    case "DeviceCMYK":
                    case "HSL":
                        return new ColorSpaceEntry.DeviceColorSpaceEntry(this, resource);
                }

                var result = colorSpaceEntries[resource] as ColorSpaceEntry;

                if (result == null)
                {
                    // The entry is stored before its dependencies are looked up, so a dependency
                    // chain that reaches this same color again finds it cached and does not
                    // re-enter this branch.
                    colorSpaceEntries[resource] = result = new ColorSpaceEntry.CachedColorSpaceEntry(this, resource);

                    // The pattern's layer, each gradient stop's Color and Out, or the ICC base
                    // color gets a cached entry here, but their counts are not incremented. A null
                    // stop color returns null from the indexer and adds nothing.
                    switch (resource.ColorSpace.Name)
                    {
                        case "PatternCS":
                        {
                            var patternEntry = this[((PatternColor.PatternColorSpace)resource.ColorSpace).Document as AltLayer];
                            break;
                        }
                        case "GradientCS":
                        {
                            foreach (GradientFill.GradientStop stop in ((GradientFill.GradientGeometry)resource.ColorSpace).Stops)
                            {
                                var stopEntry = this[stop.Color];
                                var outEntry = this[stop.Out];
                            }
                            break;
                        }
                        case "ICCBased":
                        {
                            var baseEntry = this[((IccColor)resource).BaseColor];
                            break;
                        }
                    }
                }

                return result;
            }
        }

        public DocumentObjectEntry this[IVisibilityRule resource]
        {
            get
            {
                if (resource == null)
                {
                    return null;
                }

                if (resource is OptionalContentGroup)
                {
                    DocumentObjectEntry result = (documentObjectEntries[resource] as DocumentObjectEntry);
                    if (result == null)
                        documentObjectEntries[resource] = result = new DocumentObjectEntry.CachedDocumentObjectEntry(this, resource);

                    return result;
                }
                else
                {
                    return new DocumentObjectEntry.StaticDocumentObjectEntry(this, resource);
                }
            }
        }

        /// <summary>
        /// There is no null check here; a null image reaches the Hashtable lookup, which throws
        /// ArgumentNullException for a null key.
        /// </summary>
        public ImageEntry this[Image resource]
        {
            get
            {
                var result = imageEntries[resource] as ImageEntry;
                if (result == null)
                    imageEntries[resource] = result = new ImageEntry(this, resource, null);

                return result;
            }
        }

        public ResourceKeyEntry this[IFont resource]
        {
            get
            {
                var result = resourceKeyEntries[resource] as ResourceKeyEntry;
                if (result == null)
                    resourceKeyEntries[resource] = result = new ResourceKeyEntry(this, resource);

                return result;
            }
        }

        public PictureEntry this[ImagePlacement resource]
        {
            get
            {
                if (resource == null)
                {
                    return null;
                }

                PictureEntry result = (pictureEntries[resource] as PictureEntry);
                if (result == null)
                    pictureEntries[resource] = result = new PictureEntry(this, resource);

                // Every picture lookup, not only the first, also caches an entry for the picture's
                // layer and marks that layer in referenced.
                var documentEntry = this[resource.Document as AltLayer];

                return result;
            }
        }

        /// <summary>
        /// The entry wraps the recorder's parent with its clip mask holder as level, but is keyed
        /// by the recorder, which it keeps so that removing it deletes the recorder key.
        /// </summary>
        public ImageEntry this[AltGraphicsRecorder resource]
        {
            get
            {
                var result = levelEntries[resource] as ImageEntry;
                if (result == null)
                    levelEntries[resource] = result = new ImageEntry(this, resource.Parent, resource.Level) { recorder = resource };

                // The parent is marked on every lookup, hit or miss. Because setting an existing
                // key keeps its position, referenced lists each parent once, in the order first
                // seen.
                referenced[resource.Parent] = true;

                return result;
            }
        }

        /// <summary>
        /// Layers and recorders share levelEntries under different keys, so a layer looked up
        /// directly and through a recorder ends up with two separate entries.
        /// </summary>
        public ImageEntry this[AltLayer resource]
        {
            get
            {
                var result = levelEntries[resource] as ImageEntry;

                if (result == null)
                    levelEntries[resource] = result = new ImageEntry(this, resource, null);

                referenced[resource] = true;

                return result;
            }
        }
    }

    #endregion
}
