/*
 * Exposes every field parsed by Os2TableBase as a read-write property, so a table can be edited
 * after loading or built from scratch, and the base Save writes whatever is stored. Setters store
 * values without checks, so each value must fit the 16-bit field that Save writes it to.
 */
using System;

namespace Dalronia.Fonts
{
    internal class Os2Table : Os2TableBase
    {
        public Os2Table(System.IO.Stream stream) : base(stream)
        { }
        /// <summary>
        /// Leaves every field, including the version, at zero until the setters fill them.
        /// </summary>
        public Os2Table() { }
        /// <summary>
        /// Hides the base Version with one that also has a setter; both read the same field, so the
        /// value is the same through either type.
        /// </summary>
        [SinceVersion]
        public new double Version
        {
            get { return version; }
            set { version = value; }
        }
        [SinceVersion]
        public int AverageWidth
        {
            get { return averageWidth; }
            set { averageWidth = value; }
        }
        [SinceVersion]
        public int Weight
        {
            get { return weight; }
            set { weight = value; }
        }
        [SinceVersion]
        public int WidthClass
        {
            get { return widthClass; }
            set { widthClass = value; }
        }
        [SinceVersion]
        public int FsType
        {
            get { return fsType; }
            set { fsType = value; }
        }
        [SinceVersion]
        public int SubscriptXSize
        {
            get { return subscriptXSize; }
            set { subscriptXSize = value; }
        }
        [SinceVersion]
        public int SubscriptYSize
        {
            get { return subscriptYSize; }
            set { subscriptYSize = value; }
        }
        [SinceVersion]
        public int SubscriptXOffset
        {
            get { return subscriptXOffset; }
            set { subscriptXOffset = value; }
        }
        [SinceVersion]
        public int SubscriptYOffset
        {
            get { return subscriptYOffset; }
            set { subscriptYOffset = value; }
        }
        [SinceVersion]
        public int SuperscriptXSize
        {
            get { return superscriptXSize; }
            set { superscriptXSize = value; }
        }
        [SinceVersion]
        public int SuperscriptYSize
        {
            get { return superscriptYSize; }
            set { superscriptYSize = value; }
        }
        [SinceVersion]
        public int FamilyClass
        {
            get { return familyClass; }
            set { familyClass = value; }
        }
        /// <summary>
        /// Setting this has the same effect as the base SetFirstCharIndex.
        /// </summary>
        [SinceVersion]
        public int FirstCharIndex
        {
            get { return firstCharIndex; }
            set { firstCharIndex = value; }
        }
    }
}
