/*
 * Wraps PDF dictionaries in typed properties. ImageInfo reads and writes image entries: two
 * strings, an ink list, a two-element dimensions array and an integer quality. Its getters return
 * null, NaN or int.MinValue when an entry is missing or holds another type.
 * AlternateImageCollection has no storage of its own and presents the owner's "Alternates" array
 * as a collection. Its setters create that array on first write, and its getters resolve each
 * element through the document's resources as an AlternateImage.
 */
using System;
using System.Collections;
using Dalronia.n0001;
namespace Dalronia.Core
{
    internal class ImageInfo : DictionaryWrapper
    {
        /// <summary>
        /// Cache filled on the first Inks read. Later reads return it without looking at the
        /// dictionary again.
        /// </summary>
        private NameValuePairCollection inks;
        /// <summary>
        /// Array shared by the width and height properties: slot 0 holds the width and slot 1 the
        /// height.
        /// </summary>
        private PdfArray dimensions;

        public ImageInfo(PdfDictionary dictionary)
            : base(dictionary)
        {
        }

        public string MainImage
        {
            get
            {
                PdfString text = this.Dictionary["MainImage"] as PdfString;
                if (text == null)
                    return null;
                return text.Value;
            }
            set
            {
                this.Dictionary["MainImage"] = (PdfBaseObject)PdfObjectFactory.CreateTextString(value);
                return;
            }
        }

        public NameValuePairCollection Inks
        {
            get
            {
                if (this.inks != null)
                    return this.inks;
                // If "Inks" holds something other than an array, such as the string InksText
                // writes, the getter returns the current cache, which may be null.
                PdfArray array = this.Dictionary["Inks"] as PdfArray;
                if (array != null)
                    this.inks = new NameValuePairCollection(array);
                return this.inks;
            }
            set
            {
                // A null value keeps the cached collection and only writes it back to the
                // dictionary.
                if (value != null)
                    this.inks = value;
                this.Dictionary["Inks"] = (PdfBaseObject)this.inks.PdfObject;
                return;
            }
        }

        /// <summary>
        /// Uses the same "Inks" key as Inks but stores a plain string, so each form replaces the
        /// other in the dictionary.
        /// </summary>
        public string InksText
        {
            get
            {
                PdfString text = this.Dictionary["Inks"] as PdfString;
                if (text == null)
                    return null;
                return text.Value;
            }
            set
            {
                this.Dictionary["Inks"] = (PdfBaseObject)PdfObjectFactory.CreateString(value);
                return;
            }
        }

        public double IncludedImageWidth
        {
            get
            {
                if (this.dimensions == null)
                    this.dimensions = this.Dictionary["IncludedImageDimensions"] as PdfArray;
                // NaN marks missing dimensions. The cache stays null, so the next read checks the
                // dictionary again.
                if (this.dimensions == null)
                    return double.NaN;
                return (this.dimensions[0] as PdfReal).DoubleValue;
            }
            set
            {
                if (this.dimensions == null)
                    this.dimensions = this.Dictionary["IncludedImageDimensions"] as PdfArray;
                if (this.dimensions == null)
                    this.dimensions = PdfObjectFactory.CreateArray(2);
                this.dimensions[0] = (PdfBaseObject)PdfObjectFactory.CreateReal(value);
                // The whole array is stored again on each set, which attaches a newly created
                // array to the dictionary.
                this.Dictionary["IncludedImageDimensions"] = (PdfBaseObject)this.dimensions;
                return;
            }
        }

        public double IncludedImageHeight
        {
            get
            {
                if (this.dimensions == null)
                    this.dimensions = this.Dictionary["IncludedImageDimensions"] as PdfArray;
                if (this.dimensions == null)
                    return double.NaN;
                return (this.dimensions[1] as PdfReal).DoubleValue;
            }
            set
            {
                if (this.dimensions == null)
                    this.dimensions = this.Dictionary["IncludedImageDimensions"] as PdfArray;
                if (this.dimensions == null)
                    this.dimensions = PdfObjectFactory.CreateArray(2);
                this.dimensions[1] = (PdfBaseObject)PdfObjectFactory.CreateReal(value);
                this.Dictionary["IncludedImageDimensions"] = (PdfBaseObject)this.dimensions;
                return;
            }
        }

        public int IncludedImageQuality
        {
            get
            {
                PdfNumber number = this.Dictionary["IncludedImageQuality"] as PdfNumber;
                // int.MinValue stands for a missing entry or one that is not a number.
                if (number == null)
                    return int.MinValue;
                return number.IntValue;
            }
            set
            {
                this.Dictionary["IncludedImageQuality"] = (PdfBaseObject)PdfObjectFactory.CreateInteger(value);
                return;
            }
        }
    }

    /// <summary>
    /// Every member reads the owner's "Alternates" entry again, so the collection always reflects
    /// the current dictionary.
    /// </summary>
    internal class AlternateImageCollection : ICollection, IEnumerable
    {
        private AlternateImage owner;

        internal AlternateImageCollection(AlternateImage image)
        {
            this.owner = image;
        }

        public int Count
        {
            get
            {
                PdfArray array = this.owner.Dictionary["Alternates"] as PdfArray;
                // A missing array counts as an empty collection.
                if (array == null)
                    return 0;
                return array.Count;
            }
        }

        public AlternateImage this[int index]
        {
            get
            {
                PdfArray array = this.owner.Dictionary["Alternates"] as PdfArray;
                if (array == null)
                    throw new IndexOutOfRangeException(
                        "Alternate image dictionary is absent");
                // The raw element is turned into an AlternateImage through the document's
                // resources, keyed by the element and the requested type.
                return (AlternateImage)array.Document.Resources[array[index], typeof(AlternateImage)];
            }
            set
            {
                PdfArray array = this.owner.Dictionary["Alternates"] as PdfArray;
                if (array == null)
                    this.owner.Dictionary["Alternates"] = (PdfBaseObject)(array = PdfObjectFactory.CreateArray(1));
                array[index] = (PdfBaseObject)value.PdfObject;
                return;
            }
        }

        public void Add(AlternateImage image)
        {
            PdfArray array = this.owner.Dictionary["Alternates"] as PdfArray;
            if (array == null)
            {
                // Add starts from an empty array and appends the image's PDF object.
                this.owner.Dictionary["Alternates"] =
                    (PdfBaseObject)(array = PdfObjectFactory.CreateArray(0));
            }
            array.Add(image.PdfObject);
        }

        public bool IsSynchronized
        {
            get
            {
                return true;
            }
        }

        public object SyncRoot
        {
            get
            {
                // The collection itself serves as the lock object.
                return this;
            }
        }

        public void CopyTo(
            Array array, int index)
        {
            // Items are written from the given index onward, one slot each. For example, index 3
            // with two alternates fills slots 3 and 4.
            int position = index;
            foreach (object item in this)
                array.SetValue(item, position++);
            return;
        }

        public IEnumerator GetEnumerator()
        {
            return new CollectionEnumerator(this);
        }
    }
}
