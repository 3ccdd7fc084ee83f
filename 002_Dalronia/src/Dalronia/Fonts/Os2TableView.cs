/*
 * Gives a read-only view over a parsed Os2TableBase record. It can only be created from a stream,
 * and its properties return the protected fields without setters, so SetFirstCharIndex inherited
 * from the base is the only way to change a value before Save.
 */
using System;

namespace Dalronia.Fonts
{
    internal class Os2TableView : Os2TableBase
    {
        public Os2TableView(System.IO.Stream stream) : base(stream) { }
        [SinceVersion]
        public new double Version { get { return version; } }
        [SinceVersion]
        public int AverageWidth { get { return averageWidth; } }
        [SinceVersion]
        public int Weight { get { return weight; } }
        [SinceVersion]
        public int WidthClass { get { return widthClass; } }
        [SinceVersion]
        public int FsType { get { return fsType; } }
        [SinceVersion]
        public int SubscriptXSize { get { return subscriptXSize; } }
        [SinceVersion]
        public int SubscriptYSize { get { return subscriptYSize; } }
        [SinceVersion]
        public int SubscriptXOffset { get { return subscriptXOffset; } }
        [SinceVersion]
        public int SubscriptYOffset { get { return subscriptYOffset; } }
        [SinceVersion]
        public int SuperscriptXSize { get { return superscriptXSize; } }
        [SinceVersion]
        public int SuperscriptYSize { get { return superscriptYSize; } }
        [SinceVersion]
        public int FamilyClass { get { return familyClass; } }
        [SinceVersion]
        public int FirstCharIndex { get { return firstCharIndex; } }
    }
}
