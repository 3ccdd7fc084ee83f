/*
 * Declares CSS selector parts: flags, an element match test with its combinator, combinator kinds,
 * structural pseudo-classes and node kinds.
 */
using System;

namespace Dalronia.XML.Css {
    using XmlTreeElement = Dalronia.XML.XmlTreeElement;

    [Flags]
    internal enum SelectorFlags {
        /// <summary>
        /// None is 1, not 0, so it is a set bit of its own, and a value of 0 matches no named flag.
        /// </summary>
        None = 1,
        Universal = 2,
        Pseudo = 4,
        Attribute = 8,
    }

    internal interface ISelectorMatch {
        Combinator Combinator { get; }
        bool Matches(XmlTreeElement element);
    }

    internal enum Combinator {
        None = 0,
        Descendant = 1,
        Child = 2,
        AdjacentSibling = 3,
        GeneralSibling = 4,
        Column = 5,
        Namespace = 6,
        Or = 7,
        Not = 8,
        Has = 9,
    }

    internal enum PseudoKind {
        FirstChild = 0,
        LastChild = 1,
        OnlyChild = 2,
        Empty = 3,
    }

    internal enum NodeKind {
        None = 0,
        Tag = 1,
        Text = 2,
    }
}
