/*
 * Stands between simple selectors to record how neighbouring parts relate, printing as a spaced
 * symbol so Selector.ToString reads like div > p.
 */
namespace Dalronia.Xml.Styles {
	using ParseException = global::Parsing.Errors.ParseException;
	public class CombinatorSelector : IStyleFilter {
		private readonly TextDirection combinator;

		internal CombinatorSelector(TextDirection combinator) {
			this.combinator = combinator;
		}

		public BorderStyle2 Kind {
			get { return BorderStyle2.Combinator; }
		}

		public TextDirection Combinator {
			get { return combinator; }
		}

		/// <summary>
		/// Selector.MatchesFrom stops at combinator items and reads Combinator instead, so calling
		/// Matches here throws.
		/// </summary>
		public bool Matches(IXmlNode node) {
			throw new ParseException("This can't be invoked!");
		}

		public override string ToString() {
			switch (combinator) {
				case TextDirection.Child: return " > ";
				case TextDirection.Descendant: return " ";
				case TextDirection.Sibling: return " ~ ";
				case TextDirection.Adjacent: return " + ";
				default: return " #ERR# ";
			}
		}
	}
}
