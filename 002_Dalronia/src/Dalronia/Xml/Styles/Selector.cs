/*
 * Holds one selector as an ordered array of simple filters and combinators, left to right as
 * written. Matches checks media flags and then walks the array from its right end, testing the
 * node against each run of simple filters and stepping through a combinator to a parent, ancestor
 * or earlier sibling by recursion. Weight counts the items into a Specificity, which compares ids,
 * then classes, then types.
 */
namespace Dalronia.Xml.Styles {
	using System;
	using System.Collections.Generic;
	using System.Text;

	public class Selector {
		private readonly IStyleFilter[] items;
		private PrintFlags matchFlags;
		private readonly BorderFlags origin;

		internal Selector(IStyleFilter[] selectorItems, PrintFlags matchFlags, BorderFlags origin) {
			if (ReferenceEquals(selectorItems, null))
				throw new ArgumentNullException("selectorItems");

			items = selectorItems;
			this.matchFlags = matchFlags;
			this.origin = origin == 0 ? BorderFlags.None : origin;
		}

		public override string ToString() {
			StringBuilder result = new StringBuilder();
			foreach (IStyleFilter item in items)
				result.Append(item.ToString());
			return result.ToString();
		}

		public Specificity Weight {
			get {
				Specificity result = new Specificity();
				foreach (IStyleFilter item in items)
					switch (item.Kind) {
						case BorderStyle2.Id:
							result.IdCount++;
							break;
						case BorderStyle2.Attribute:
						case BorderStyle2.Class:
						case BorderStyle2.PseudoClass:
						case BorderStyle2.Structural:
							result.ClassCount++;
							break;
						case BorderStyle2.Element:
							result.TypeCount++;
							break;
						case BorderStyle2.Not:
							switch (((NotSelector)item).NegatedKind) {
								case BorderStyle2.Id:
									result.IdCount++;
									break;
								case BorderStyle2.Attribute:
								case BorderStyle2.Class:
								case BorderStyle2.PseudoClass:
								case BorderStyle2.Structural:
									result.ClassCount++;
									break;
								case BorderStyle2.Element:
									result.TypeCount++;
									break;
							}
							break;
					}
				return result;
			}
		}

		public IStyleFilter[] Items {
			get { return items; }
		}

		public PrintFlags Media {
			get { return matchFlags; }
			set { matchFlags = value; }
		}

		public BorderFlags Origin {
			get { return origin; }
		}

		public bool Matches(IXmlNode node, PrintFlags flags) {
			// An empty selector matches every node before the media flags are tested.
			if (items.Length == 0)
				return true;

			return (matchFlags & flags) != 0
				&& MatchesFrom(node, items.Length - 1);
		}

		private bool MatchesFrom(IXmlNode node, int index) {
			if (ReferenceEquals(node, null))
				return false;

			// 1 - узнать, соответствует ли текущий XML-тэг последнему Selector'у в
			// массиве selectorItems, при условии, что текущий XML-тэг не null
			// 1.1 - если да, то уменьшить (index) и перейти к пункту 1
			// 1.2 - если нет, то вернуть false

			int position;
			// Filters are gathered right to left up to the next combinator; enumerating the stack
			// yields them back in written order.
			Stack<IStyleFilter> filters = new Stack<IStyleFilter>();
			while (index >= 0) {
				if (items[index].Kind == BorderStyle2.Combinator)
					break;
				filters.Push(items[index]);
				index--;
			}
			foreach (IStyleFilter filter in filters)
				if (!filter.Matches(node))
					return false;
			// An index of -1 means the whole selector was consumed with every part matched.
			if (index == -1)
				return true;

			CombinatorSelector combinator = items[index] as CombinatorSelector;
			if (combinator == null)
				return false;

			// Steps past the combinator so the recursion starts at the part left of it.
			index--;

			switch (combinator.Combinator) {
				case TextDirection.Child: // parent node
					// 2.2.1 - попытаться подняться к родительскому тэгу и попробовать спуститься
					return MatchesFrom(node.Parent, index);

				case TextDirection.Descendant: // descendant
					// Tries each ancestor in turn, nearest first; the recursion returns false once
					// it reaches a null parent. For div p, any div ancestor of a p node matches.
					do {
						if (MatchesFrom(node.Parent, index))
							return true;
						node = node.Parent;
					} while (node != null);
					return false;

				case TextDirection.Sibling: // siblings
					if (node.Parent == null)
						return false;
					position = node.Parent.Children.IndexOf(node) - 1;
					// Tries every earlier sibling, nearest first.
					while (position >= 0) {
						if (MatchesFrom(node.Parent.Children[position], index))
							return true;
						position--;
					}
					return false;

				case TextDirection.Adjacent:
					if (node.Parent == null)
						return false;
					position = node.Parent.Children.IndexOf(node) - 1;
					if (position < 0)
						return false;
					// Only the immediately preceding sibling is tried.
					return MatchesFrom(node.Parent.Children[position], index);

				default:
					return false;
			}
		}
	}

	public struct Specificity {
		public byte IdCount;
		public byte ClassCount;
		public byte TypeCount;

		/// <summary>Сравнить две специфичности.</summary>
		/// <returns>-1 при (this &lt; other), 0 при (this = other)
		/// и 1 при (this &gt; other)</returns>
		public int CompareTo(Specificity other) {
			// Ids outweigh any number of classes, and classes outweigh any number of types: 0,2,0
			// beats 0,1,5 at the class step.
			if (IdCount < other.IdCount)
				return -1;
			if (IdCount > other.IdCount)
				return 1;

			if (ClassCount < other.ClassCount)
				return -1;
			if (ClassCount > other.ClassCount)
				return 1;

			if (TypeCount < other.TypeCount)
				return -1;
			if (TypeCount > other.TypeCount)
				return 1;

			return 0;
		}
	}

	/// <summary>
	/// One simple selector or combinator of a style rule's selector.
	/// </summary>
	public interface IStyleFilter
	{
		/// <summary>
		/// Selector reads Kind to route counts in Weight and to find combinators while matching.
		/// </summary>
		BorderStyle2 Kind { get; }

		bool Matches(IXmlNode node);
	}
}
