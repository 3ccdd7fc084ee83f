/*
 * Tests a node against one pseudo-class state using only its position among its parent's children,
 * its own children and its name, and prints the state back as colon text. States that take
 * arguments or name pseudo-elements are refused at construction, and states tied to user
 * interaction never match. Kind reports PseudoClass, which Selector.Weight counts as class-level.
 */
namespace Dalronia.Xml.Styles {
    using System;
    using NameComparer = Dalronia.Utils;

    public class PseudoClassSelector : IStyleFilter {
        /// <summary>
        /// Set once by the constructor and read by Matches and ToString.
        /// </summary>
        private readonly PseudoState pseudoClass;

        internal PseudoClassSelector(PseudoState pseudoClass) {
            // The ten listed states, pseudo-elements plus those needing an argument such as Lang
            // and the Nth forms, throw ArgumentException; every other state is stored.
            switch (pseudoClass) {
                case PseudoState.After:
                case PseudoState.Before:
                case PseudoState.FirstLetter:
                case PseudoState.FirstLine:
                case PseudoState.Lang:
                case PseudoState.NthChild:
                case PseudoState.NthLastChild:
                case PseudoState.NthLastOfType:
                case PseudoState.NthOfType:
                case PseudoState.Selection:
                    throw new ArgumentException("pseudoClass");
                default:
                    this.pseudoClass = pseudoClass;
                    break;
            }
        }

        public BorderStyle2 Kind {
            get { return BorderStyle2.PseudoClass; }
        }

        public PseudoState PseudoClass {
            get { return pseudoClass; }
        }

        /// <summary>
        /// A null node fails every state before the switch is reached.
        /// </summary>
        public bool Matches(IXmlNode node) {
            if (node == null)
                return false;

            switch (pseudoClass) {
                // Active and the other interaction states (Checked, Disabled, Enabled, Focus,
                // Hover, Indeterminate, Target, Visited) return false for every node.
                case PseudoState.Active:
                    return false;
                case PseudoState.Checked:
                    return false;
                case PseudoState.Disabled:
                    return false;
                case PseudoState.Empty:
                    // Empty only looks at Children, so any entry there makes this false.
                    if (node.Children.Count == 0)
                        return true;
                    return false;
                case PseudoState.Enabled:
                    return false;
                case PseudoState.FirstChild:
                    // A node without a parent fails FirstChild and the other position tests, while
                    // Root below succeeds for it.
                    if (node.Parent == null)
                        return false;
                    if (node.Parent.Children.IndexOf(node) == 0)
                        return true;
                    return false;
                case PseudoState.FirstOfType:
                    if (node.Parent == null)
                        return false;
                    // The first sibling with the same name decides: for children p, div, p, the
                    // first p returns true and the second p returns false.
                    foreach (IXmlNode sibling in node.Parent.Children)
                        if (NameComparer.Equals(sibling.Name, node.Name)) {
                            if (ReferenceEquals(sibling, node))
                                return true;
                            return false;
                        }
                    return false;
                case PseudoState.Focus:
                    return false;
                case PseudoState.Hover:
                    return false;
                case PseudoState.Indeterminate:
                    return false;
                case PseudoState.LastChild:
                    if (node.Parent == null)
                        return false;
                    // The node's index is compared with Count - 1; among three children only index
                    // 2 matches.
                    if (node.Parent.Children.IndexOf(node) == node.Parent.Children.Count - 1)
                        return true;
                    return false;
                case PseudoState.LastOfType:
                    if (node.Parent == null)
                        return false;
                    // Scans from the last child back, so the mirror case holds: for p, div, p only
                    // the final p matches.
                    for (int index = node.Parent.Children.Count - 1; index >= 0; index--) {
                        IXmlNode sibling = node.Parent.Children[index];
                        if (sibling.Name == node.Name) {
                            if (sibling.Equals(node))
                                return true;
                            return false;
                        }
                    }
                    return false;
                case PseudoState.Link:
                    if (node.Name.LocalNameId == 2 && node.Attributes.Get(345) != null)
                        return true;
                    return false;
                case PseudoState.OnlyChild:
                    if (node.Parent == null)
                        return false;
                    // Counts every child, so one sibling of any name makes OnlyChild fail.
                    if (node.Parent.Children.Count == 1)
                        return true;
                    return false;
                case PseudoState.OnlyOfType:
                    if (node.Parent == null)
                        return false;
                    // Fails on any other sibling with the same name; the node itself is skipped
                    // through Equals.
                    foreach (IXmlNode sibling in node.Parent.Children)
                        if (sibling.Name == node.Name && !sibling.Equals(node))
                            return false;
                    return true;
                case PseudoState.Root:
                    // Root holds for exactly the nodes without a parent.
                    if (node.Parent == null)
                        return true;
                    return false;
                case PseudoState.Target:
                    return false;
                case PseudoState.Visited:
                    return false;
                // Unlisted states never match.
                default:
                    return false;
            }
        }

        /// <summary>
        /// Maps each state back to its colon-prefixed text; unlisted states print :#ERR.
        /// </summary>
        public override string ToString() {
            switch (pseudoClass) {
                case PseudoState.Active:
                    return ":active";
                case PseudoState.Checked:
                    return ":checked";
                case PseudoState.Disabled:
                    return ":disabled";
                case PseudoState.Empty:
                    return ":empty";
                case PseudoState.Enabled:
                    return ":enable";
                case PseudoState.FirstChild:
                    return ":first-child";
                case PseudoState.FirstOfType:
                    return ":first-of-type";
                case PseudoState.Focus:
                    return ":focus";
                case PseudoState.Hover:
                    return ":hover";
                case PseudoState.Indeterminate:
                    return ":indeterminate";
                case PseudoState.LastChild:
                    return ":last-child";
                case PseudoState.LastOfType:
                    return ":last-of-type";
                case PseudoState.Link:
                    return ":link";
                case PseudoState.OnlyChild:
                    return ":only-child";
                case PseudoState.OnlyOfType:
                    return ":only-of-type";
                case PseudoState.Root:
                    return ":root";
                case PseudoState.Target:
                    return ":target";
                case PseudoState.Visited:
                    return ":visited";
                default:
                    return ":#ERR";
            }
        }
    }
}
