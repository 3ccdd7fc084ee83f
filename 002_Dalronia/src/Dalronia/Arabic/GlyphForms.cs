namespace Dalronia.Arabic {
	/// <summary>
	/// Presentation forms of one Arabic letter: the glyphs it takes in the middle of a word, at
	/// the start and at the end (0 where the letter has no such form), and how it joins: 1 joins
	/// on both sides, 0 only to the preceding letter, -1 not at all. The isolated form is the
	/// letter itself.
	/// </summary>
	internal class GlyphForms {
		private readonly int character;
		private readonly int medial;
		private readonly int initial;
		private readonly int final;
		private readonly int joiningType;

		public GlyphForms(int character, int medial, int initial, int final, int joiningType) {
			this.character = character;
			this.medial = medial;
			this.initial = initial;
			this.final = final;
			this.joiningType = joiningType;
		}

		public int Medial {
			get { return medial; }
		}

		public int Initial {
			get { return initial; }
		}

		public int Final {
			get { return final; }
		}

		public int Isolated {
			get { return character; }
		}

		public int JoiningType {
			get { return joiningType; }
		}
	}
}
