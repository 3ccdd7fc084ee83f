/*
 * Splits text units into runs of equal script code from a glyph buffer, gives each run an
 * embedding level, and regroups the units by level through a caller-supplied factory. Callers set
 * BaseLevel, call Add once per unit, then call Resolve. Resolve runs ComputeLevels,
 * MergeAdjacentRuns and BuildLevelSpans over the shared Text list and LevelRuns table, then splits
 * and merges units into the result. Text holds TextRun entries whose Type and Level are rewritten
 * in place, and LevelRuns maps each level to the RunSpan objects at that level. A Resolve that
 * reaches its end clears Text and LevelRuns, so each batch needs fresh Add calls.
 */
namespace Dalronia.Unicode
{
	/// <summary>
	/// class implements Unicode Bidi Algorithm
	/// </summary>
	internal class BidiRunResolver
	{
		/// <summary>
		/// Builds a replacement unit from a source unit, a direction and a child collection.
		/// Resolve passes null children when it cuts a text unit into pieces, and MergeRuns passes
		/// the group of units it is combining, with the group's first parent as the source.
		/// </summary>
		public delegate ITextUnit RunFactory(ITextUnit source, BidiClass direction, System.Collections.ICollection children);

		#region interior classes

		/// <summary>
		/// Override state kept while ComputeLevels walks the explicit runs: None leaves run types
		/// alone, while LeftToRight and R rewrite some of them.
		/// </summary>
		private enum Direction : int
		{
			None = 0,
			LeftToRight = 1,
			R = 2,
		}

		/// <summary>
		/// artifical class - information about the place in the source text
		/// </summary>
		protected class TextRun
		{
			/// <summary>
			/// Inclusive glyph indexes of the run. Both are -1 for a run added without a glyph
			/// buffer, and the glyph loops in ComputeLevels skip such runs through their g &gt;= 0
			/// test.
			/// </summary>
			public int StartIndex;
			public int EndIndex;
			/// <summary>
			/// Type starts as the type set by Add and is rewritten by ComputeLevels, which also
			/// assigns Level.
			/// </summary>
			public ScriptCode Type;
			public int Level;
			public ITextUnit Source;

			/// <summary>
			/// constructor
			/// </summary>
			public TextRun(int start, int end, ITextUnit source, ScriptCode type)
			{
				StartIndex = start;
				EndIndex = end;
				Source = source;
				Type = type;
			}
		}

		/// <summary>
		/// ArrayList with a read-only typed indexer; the cast uses as, so an entry that is not a
		/// TextRun reads as null rather than throwing.
		/// </summary>
		protected class RunList : System.Collections.ArrayList
		{
			public RunList()
			{
			}

			public new TextRun this[int index]
			{
				get
				{
					return base[index] as TextRun;
				}
			}

		}

		/// <summary>
		/// A stretch at one level, linked to its neighbours. In ComputeLevels, Start and End index
		/// into Text. BuildLevelSpans fills spans with glyph indexes taken from the runs, and
		/// Resolve and MergeRuns compare those against unit indexes.
		/// </summary>
		protected class RunSpan
		{
			public int Start;
			public int End;
			public int Level;
			public RunSpan Previous;
			public RunSpan Next;

			public RunSpan(int start, int level)
			{
				this.Start = start;
				this.Level = level;
			}

			public RunSpan(int start, int end, int level)
			{
				this.Start = start;
				this.Level = level;
				this.End = end;
			}

			/// <summary>
			/// True when either end of the span lies inside the unit, inclusive. A span that covers
			/// the unit on both sides, for example span 0–10 against unit 3–5, gives false; Resolve
			/// tests containment before calling this.
			/// </summary>
			public bool Overlaps(ITextUnit unit)
			{
				return Start >= unit.StartIndex && Start <= unit.EndIndex ||
					End >= unit.StartIndex && End <= unit.EndIndex;
			}

			/// <summary>
			/// Odd levels read as right-to-left and even ones as left-to-right: level 3 gives
			/// RightToLeft and level 2 gives LeftToRight.
			/// </summary>
			public BidiClass TextDirection
			{
				get
				{
					if (Level % 2 != 0)
						return BidiClass.RightToLeft;
					else
						return BidiClass.LeftToRight;
				}
			}

		}

		#endregion interior classes

		/// <summary>
		/// Highest level an explicit run may push. A push that would go past it leaves the level
		/// unchanged and saves nothing on the stacks.
		/// </summary>
		protected const int MaxLevel = 61;
		protected RunList Text;
		/// <summary>
		/// Base embedding level. Its parity picks the fallback types, and it supplies the level at
		/// the text ends and for runs that ComputeLevels resets.
		/// </summary>
		protected int LevelBase;

		public Dalronia.Core.Orientation Shaper;

		/// <summary>
		/// Highest level recorded while spans are built; it is the upper bound of the level walks
		/// in BuildLevelSpans, Resolve and MergeRuns.
		/// </summary>
		protected int MaxLevelSeen;
		/// <summary>
		/// Lowest odd level among the runs after ComputeLevels, or MaxLevel when every run is even;
		/// the downward level walks stop at it.
		/// </summary>
		protected int MinOddLevel;
		/// <summary>
		/// Even level chosen by BuildLevelSpans when the base level is 1 and no run sits at level
		/// 1; MergeRunsAtReversal groups the spans at that level.
		/// </summary>
		protected int ReversalStart;
		/// <summary>
		/// Maps a boxed int level to an ArrayList of RunSpan objects at that level. ComputeLevels
		/// fills it with Text-index spans, and BuildLevelSpans refills the existing lists with
		/// glyph-index spans.
		/// </summary>
		protected System.Collections.Hashtable LevelRuns = new System.Collections.Hashtable();

		/// <summary>
		/// constructor
		/// </summary>
		public BidiRunResolver()
		{
			Text = new RunList();
		}

		/// <summary>
		/// add part of plain text
		/// </summary>
		public void Add(TextShaper glyphs, ITextUnit unit, ScriptCode type)
		{
			// Without a glyph buffer the unit becomes one placeholder run with indexes -1, so it
			// still takes part in leveling without any glyph lookups.
			if (glyphs == null)
			{
				Text.Add(new TextRun(-1, -1, unit, type));
				return;
			}

			// A unit whose StartIndex is past its EndIndex adds no run.
			if (unit.StartIndex <= unit.EndIndex)
			{
				int index = unit.StartIndex;
				// When the start index lies beyond the glyph buffer, the first run's type falls
				// back to Common for an even base level and to Runic for an odd one.
				ScriptCode before = (index < glyphs.Count) ? glyphs[index].Category.Script : ((LevelBase % 2 == 0) ? ScriptCode.Common : ScriptCode.Runic);
				TextRun q;
				int from = index;

				for (index++; index <= unit.EndIndex; index++)
				{
					ScriptCode form = glyphs[index].Category.Script;

					// A run closes when the script changes, and also before every Syriac or
					// Bengali glyph, so each of those stands in a run of its own. Example: scripts
					// A A Syriac Syriac B at 0–4 give runs 0–1, 2, 3 and 4.
					if (form != before || form == ScriptCode.Syriac || form == ScriptCode.Bengali)
					{
						//1.4 section part one: End of category

						q = new TextRun(from, index - 1, unit, before);

						Text.Add(q);

						before = form;
						from = index;
					}
				}

				// The pending run always closes at EndIndex, so a one-glyph unit yields exactly
				// one run.
				q = new TextRun(from, unit.EndIndex, unit, before);

				Text.Add(q);
			}
		}

		/// <summary>
		/// bidi algorithm processing
		/// </summary>
		public void Resolve(TextShaper glyphs, FlowNodeList units, FlowNodeList result, RunFactory factory, Dalronia.Drawing.FontProvider fontProvider)
		{
			//no characters
			if (Text.Count == 0)
				return;

			// 3.3.3 - step X4-X9
			ComputeLevels(glyphs, fontProvider);

			//formatting characters - only control characters
			if (Text.Count == 0)
				return;

			//step L1
			MergeAdjacentRuns();

			//step L2
			BuildLevelSpans();

			//step L3
			FlowNodeList resolved = new FlowNodeList();

			// Each input unit is kept, rebuilt or cut against the level spans, searching from the
			// highest level down so that the highest-level span touching a unit decides it.
			foreach (ITextUnit unit in units)
				Resolve(unit, resolved, factory, MaxLevelSeen);

			// Groups consecutive results that exactly cover a span into one factory unit. It goes
			// from MaxLevelSeen down to MinOddLevel, so higher-level groups end up nested inside
			// lower-level ones.
			MergeRuns(MaxLevelSeen, resolved, factory);

			// Adds one more grouping pass at ReversalStart when BuildLevelSpans chose that even
			// level.
			MergeRunsAtReversal(resolved, factory);

			foreach (ITextUnit item in resolved)
				result.Add(item);

			// Only Text and LevelRuns are reset. BaseLevel and ReversalStart keep their values,
			// and ComputeLevels recomputes the level counters on the next call.
			Clear();
		}

		/// <summary>
		/// this method implements algorithm steps X1-X8
		/// </summary>
		protected virtual void ComputeLevels(TextShaper glyphs, Dalronia.Drawing.FontProvider fontProvider)
		{
			//return category
			System.Collections.ArrayList Endings = new System.Collections.ArrayList();
			// Endings and Startings act as paired stacks. Each accepted push saves the level and
			// override in force, and a PDF run pops both only when both have entries.
			System.Collections.ArrayList Startings = new System.Collections.ArrayList();

// explicit formatting characters processing
			int level = LevelBase;
			// Override applied to ordinary runs until the next push or pop; Armenian and Latin
			// pushes clear it.
			Direction Overrides = Direction.None;
			// First span of a linked chain over Text indexes; a new span starts wherever an
			// ordinary run's level differs from the current span's level.
			RunSpan span = new RunSpan(0, LevelBase);

			RunSpan first = span;

			MaxLevelSeen = LevelBase;
			System.Collections.ArrayList list;

			// Lowest odd level seen. It starts at the base level when that is odd and at MaxLevel
			// + 1 otherwise, so any odd level found is smaller.
			int RightLevel = (LevelBase % 2 == 1) ? LevelBase : MaxLevel + 1;

			// Level of the span currently being built.
			int Initial = LevelBase;

			for (int i = 0; i < Text.Count; )
			{
				ScriptCode Category = Text[i].Type;

				switch (Category)
				{
					case ScriptCode.Armenian:
					case ScriptCode.Latin:
					case ScriptCode.Hebrew:
					case ScriptCode.Greek:
					case ScriptCode.PDF:
					case ScriptCode.Gujarati:

						// The six explicit types change the level or override and are then removed
						// from Text. Gujarati has no branch below, so its run is removed with
						// nothing else changed.
						int temp = level;

						switch (Category)
						{
							case ScriptCode.Armenian:
								// Armenian raises the level to the next odd level: 0 becomes 1 and
								// 1 becomes 3. Hebrew does the same and also sets the R override.
								level += (level % 2 == 0) ? 1 : 2;
								// Past MaxLevel the old level is restored and nothing is pushed.
								if (level <= MaxLevel)
								{
									Endings.Add(temp);
									Startings.Add(Overrides);
									Overrides = Direction.None;
								}
								else
									level = temp;
								break;
							case ScriptCode.Latin:
								// Latin raises the level to the next even level: 0 becomes 2 and 1
								// becomes 2. Greek does the same and also sets the LeftToRight
								// override.
								level += (level % 2 == 0) ? 2 : 1;
								if (level <= MaxLevel)
								{
									Endings.Add(temp);
									Startings.Add(Overrides);
									Overrides = Direction.None;
								}
								else
									level = temp;
								break;
							case ScriptCode.Hebrew:
								level += (level % 2 == 0) ? 1 : 2;
								if (level <= MaxLevel)
								{
									Endings.Add(temp);
									Startings.Add(Overrides);
									Overrides = Direction.R;
								}
								else
									level = temp;
								break;
							case ScriptCode.Greek:
								level += (level % 2 == 0) ? 2 : 1;
								if (level <= MaxLevel)
								{
									Endings.Add(temp);
									Startings.Add(Overrides);
									Overrides = Direction.LeftToRight;
								}
								else
									level = temp;
								break;
							case ScriptCode.PDF:
								// A PDF with nothing pushed changes nothing and is only removed.
								if (Endings.Count > 0 && Startings.Count > 0)
								{
									level = (int)Endings[Endings.Count - 1];
									Endings.RemoveAt(Endings.Count - 1);
									Overrides = (Direction)Startings[Startings.Count - 1];
									Startings.RemoveAt(Startings.Count - 1);
								}
								break;
						}

						// i is not advanced, because the removal shifts the next run into slot i;
						// span indexes therefore refer to the compacted list.
						Text.RemoveAt(i);

						continue;
					default:

						// Ordinary runs take the current level. Under LeftToRight, Runic and
						// Cyrillic become Common; under R, only a type with numeric value 0
						// becomes Runic.
						Text[i].Level = level;

						if (Overrides == Direction.LeftToRight && (Text[i].Type == ScriptCode.Runic || Text[i].Type == ScriptCode.Cyrillic))
							Text[i].Type = ScriptCode.Common;	
	
						if (Overrides == Direction.R && Text[i].Type == 0)
							Text[i].Type = ScriptCode.Runic;

						if (Initial != level)
						{
							// At the first remaining run no span has been closed yet, so the first
							// span's level is rewritten instead of a new span being started.
							if (i != 0)
							{
								// The span closes at the previous run and is filed under its level
								// before the new span becomes current.
								span.End = i - 1;

								RunSpan lastSchough = new RunSpan(i, level);
								span.Next = lastSchough;
								lastSchough.Previous = span;

								if (level > MaxLevelSeen)
									MaxLevelSeen = level;

								if (level % 2 == 1 && level < RightLevel)
									RightLevel = level;

								if (LevelRuns.ContainsKey(Initial))
									(LevelRuns[Initial] as System.Collections.ArrayList).Add(span);
								else
								{
									list = new System.Collections.ArrayList();
									list.Add(span);
									LevelRuns.Add(Initial, list);
								}

								span = lastSchough;
								Initial = level;
							}
							else
							{
								Initial = level;
								span.Level = Initial;

								if (level > MaxLevelSeen)
									MaxLevelSeen = level;

								if (level % 2 == 1 && level < RightLevel)
									RightLevel = level;
							}
						}
						break;
				}

				i++;
			}

			//last schough end
			span.End = Text.Count - 1;

			// The open span is closed at the last remaining run and filed. If every run was
			// removed, End becomes -1 and the method returns just below.
			if (LevelRuns.ContainsKey(span.Level))
				(LevelRuns[span.Level] as System.Collections.ArrayList).Add(span);
			else
			{
				list = new System.Collections.ArrayList();
				list.Add(span);
				LevelRuns.Add(Initial, list);
			}

			//from now only LTR or RTL categories

			if (Text.Count == 0)
				return;

			// First pass over the spans. Each span's edge types come from the higher of its edge
			// run's level and the neighbouring run's level, or the base level at the text ends;
			// even gives Common and odd gives Runic. Example: a span at level 1 after a run at
			// level 2 starts as Common.
			RunSpan current = first;

			// algorithm steps X10
			while (current != null)
			{
				int start = current.Start;
				int end = current.End;
				int neighbourLevel;

				neighbourLevel = (current.Previous != null) ? Text[start -1].Level : LevelBase;
				int higherLevel = System.Math.Max(Text[start].Level, neighbourLevel);

				ScriptCode startType = ((higherLevel % 2) == 0) ? ScriptCode.Common : ScriptCode.Runic;

				neighbourLevel = (current.Next != null) ? Text[end +1].Level : LevelBase;
				higherLevel = System.Math.Max(Text[end].Level, neighbourLevel);

				ScriptCode endType = ((higherLevel % 2) == 0) ? ScriptCode.Common : ScriptCode.Runic;

				ScriptCode lastStrong = startType;
				ScriptCode lastType = startType;

				for (int j = start; j <= end; j++)
				{
					ScriptCode type = Text[j].Type;

					switch (type)
					{
						// Common and Runic update both the last strong type and the last seen
						// type.
						case ScriptCode.Common:
						case ScriptCode.Runic:
							lastStrong = lastType = type;
							break;
						// Cyrillic is stored as Runic but is remembered as the last strong type,
						// which later turns Arabic into Devanagari and blocks Thaana joins.
						case ScriptCode.Cyrillic:
							lastStrong = type;
							Text[j].Type = ScriptCode.Runic;
							lastType = type;
							break;
						// Gurmukhi copies the previous type, and j-- reprocesses the run under
						// that type. lastType is never set to Gurmukhi, so this repeats at most
						// once.
						case ScriptCode.Gurmukhi:
							Text[j].Type = lastType;
							j--;
							break;
						// Arabic becomes Devanagari after a Cyrillic strong type, and Common when
						// the last strong type has numeric value 0.
						case ScriptCode.Arabic:
							lastType = type;
							if (lastStrong == ScriptCode.Cyrillic)
							{
								Text[j].Type = ScriptCode.Devanagari;
								lastType = ScriptCode.Devanagari;
							}
							else if (lastStrong == 0)
								Text[j].Type = ScriptCode.Common;
							break;
						case ScriptCode.Devanagari:
							lastType = type;
							break;
						case ScriptCode.Syriac:
						case ScriptCode.Bengali:

							// A Syriac or Bengali run keeps a number type only when the runs
							// before and after it share that type, Arabic or Devanagari; otherwise
							// it becomes Hiragana. Bengali counts a following Arabic as Devanagari
							// after a Cyrillic strong type.
							ScriptCode nextType = (j < end) ? Text[j + 1].Type : ScriptCode.Common;

							if (nextType == ScriptCode.Arabic && lastStrong == ScriptCode.Cyrillic && type == ScriptCode.Bengali)
								nextType = ScriptCode.Devanagari;

							if (j < end && (lastType == ScriptCode.Arabic || lastType == ScriptCode.Devanagari) && lastType == nextType)
								Text[j].Type = lastType;
							else
								Text[j].Type = ScriptCode.Hiragana;

							// lastType records the run's original Syriac or Bengali type, not the
							// rewritten one.
							lastType = type;

							if (j < end && Text[j].Type == ScriptCode.Arabic && lastStrong == 0)
								Text[j].Type = ScriptCode.Common;

							break;
						case ScriptCode.Thaana:

							// k finds the end of a Thaana sequence. The sequence joins as Arabic,
							// or as Common when the last strong type has value 0, if the run
							// before it is Arabic or if Arabic follows it with no Cyrillic strong
							// type; otherwise every run in it becomes Hiragana. Example: Runic,
							// Thaana, Thaana, Common gives two Hiragana runs.
							int k = j + 1;
							for (; k <= end && Text[k].Type == ScriptCode.Thaana; k++) ;

							bool Fault = lastType != ScriptCode.Arabic && (k > end || Text[k].Type != ScriptCode.Arabic || lastStrong == ScriptCode.Cyrillic);

							if (Fault)
								lastType = ScriptCode.Hiragana;
							else
								lastType = ScriptCode.Thaana;

							for (int m = j; m <= k - 1; m++)
							{
								if (Fault)
									Text[m].Type = ScriptCode.Hiragana;
								else if (lastStrong == 0)
									Text[m].Type = ScriptCode.Common;
								else
									Text[m].Type = ScriptCode.Arabic;
							}

							// j moves to the sequence's last run, so the loop resumes after it.
							j = k - 1;
							break;
					}
				}

				current = current.Next;
				startType = endType;
			}

			//algorithm step X11-X17
			current = first;

			while (current != null)
			{
				int start = current.Start;
				int end = current.End;
				int neighbourLevel;
				
				neighbourLevel = (current.Previous != null) ? Text[start -1].Level : LevelBase;
				int higherLevel = System.Math.Max(Text[start].Level, neighbourLevel);

				ScriptCode startType = ((higherLevel % 2) == 0) ? ScriptCode.Common : ScriptCode.Runic;

				neighbourLevel = (current.Next != null) ? Text[end +1].Level : LevelBase;
				higherLevel = System.Math.Max(Text[end].Level, neighbourLevel);

				ScriptCode endType = ((higherLevel % 2) == 0) ? ScriptCode.Common : ScriptCode.Runic;

				ScriptCode lastDirection = startType;
				// level tracks the level of the span being extended, so a run whose new level
				// differs from it splits the span below.
				level = current.Level;
				// Each run's level is raised by its resolved type against the parity of the span's
				// first run. With parity 0, Common stays, Runic adds 1, and Arabic and Devanagari
				// add 2; with parity 1, Common adds 1, Runic stays, and Arabic and Devanagari add
				// 1.
				int parity = Text[start].Level % 2;
			
				for (int j = start; j <= end; j++)
				{
					ScriptCode type = Text[j].Type;

					switch (type)
					{
						case ScriptCode.Common:
						{
							lastDirection = ScriptCode.Common;
							Text[j].Level += parity;
							break;
						}
						case ScriptCode.Runic:
						{
							Text[j].Level += (parity + 1) % 2;
							lastDirection = ScriptCode.Runic;
							break;
						}
						case ScriptCode.Arabic:
						case ScriptCode.Devanagari:
						{
							Text[j].Level += (parity + 1) % 2 + 1;
							lastDirection = ScriptCode.Runic;
							break;
						}
						case ScriptCode.Braille:
						case ScriptCode.Han:
						case ScriptCode.Hangul:
						case ScriptCode.Hiragana:
						{
							// next scans to the first non-neutral run in the span. trailing and
							// trailingStart follow a Hangul-led tail toward the last run of Text,
							// and at that last run Braille may also continue the tail.
							bool trailing = (type == ScriptCode.Hangul && current.Next == null);
							int trailingStart = j;
							int next = j + 1;

							bool reachedEnd = (j == Text.Count - 1);

							for (; next <= end; next++)
							{
								switch (type = Text[next].Type)
								{
									case ScriptCode.Braille:
									case ScriptCode.Han:
									case ScriptCode.Hangul:
									case ScriptCode.Hiragana:
									{
										if (next != Text.Count - 1)
										{
											if (trailing)
											{
												if (type != ScriptCode.Hangul)
													trailing = false;
											}
											else
											{
												if (type == ScriptCode.Hangul)
												{
													trailing = true;
													trailingStart = next;
												}
											}
										}
										else
										{
											reachedEnd = true;
											if (trailing)
											{
												trailing = type == ScriptCode.Hangul || type == ScriptCode.Braille;
											}
											else
											{
												if (type == ScriptCode.Hangul)
												{
													trailing = true;
													trailingStart = next;
												}
											}
										}

										break;
									}
									default:
										break;
								}

								if (!(type == ScriptCode.Braille || type == ScriptCode.Han || type == ScriptCode.Hangul || type == ScriptCode.Hiragana))
									break;
							}

							// The tail counts only when the scan reached the last run of Text.
							trailing = trailing ? reachedEnd : false;

							//algorithm step N0 tell me what color has the letter after word (in situation neutral)
							ScriptCode followingType = ScriptCode.Common;

							// The run that ends the sequence decides the following direction:
							// numeric type 0 gives Common and any other gives Runic. A sequence
							// that reaches the span's end uses the span's end type.
							if (next <= end)
								followingType = (byte)type == 0 ? ScriptCode.Common : ScriptCode.Runic;
							else
								followingType = endType;

							// Neutrals take the embedding direction of the span's parity when they
							// reach the span end or when the directions on their two sides differ,
							// and they take the shared direction otherwise.
							bool useEmbedding = (next > end || !(lastDirection == followingType));

							ScriptCode embeddingType = (parity == 0) ? ScriptCode.Common : ScriptCode.Runic;

							//algorithm step N0 (if you wasn't neutral initiate this letter as the RTL or LTR)
							for (int m = j; m <= next - 1; m++)
							{
								bool resetLevel;
								// Braille runs, Han runs and runs in a counted tail drop to the
								// base level. Other neutrals keep their level and are then raised
								// by the parity rule under their new type.
								if ((trailing == false || m < trailingStart) && (type = Text[m].Type) != ScriptCode.Braille)
									resetLevel = type == ScriptCode.Han;
								else
									resetLevel = true;
							
								if (resetLevel)
									Text[m].Level = LevelBase;

								if (useEmbedding)
									Text[m].Type = embeddingType;
								else
									Text[m].Type = followingType;
							
								if (!resetLevel)
								{
									if ((byte)Text[m].Type == 0)
										Text[m].Level +=  parity;
									else
										Text[m].Level += (parity + 1) % 2;
								}

								//algorithm step L4
								if (Text[m].Level % 2 == 1)
								{
									for (int g = Text[m].StartIndex; g >= 0 && g <= Text[m].EndIndex; g++)
									{
										if (glyphs[g].Category.MirrorOffset != 0)
										{
											if (glyphs[g].Category.MirrorOffset != 32767)
											{
												TextShaper.Glyph glyph = glyphs[g];
												glyph.CodePoint += glyph.Category.MirrorOffset;

												if (glyph.Font.HasGlyph(glyph.CodePoint, true))
													glyph.GlyphIndex = (int)glyph.Font.Glyphs[glyph.CodePoint];
												else
												{
													bool alternate = false;
													glyph.Font = fontProvider.FindFont(glyph.Container.FontFamily, glyph.CodePoint, glyph.Font.Style, ref alternate);
													object index = glyph.Font.Glyphs[glyph.CodePoint];

													if (index != null)
														glyph.GlyphIndex = (int)index;
													else
														glyph.GlyphIndex = 0;
												}
											}
											else
											{
												glyphs[g].BidiLevel |= 4;
											}

										}
									}
								}

								// A level change splits the span. At the span's first run, the
								// span is dropped from the old level's list and filed under the
								// new level. Later in the span, it is cut before this run, and a
								// new span starting here is linked after it and filed; a new key
								// can raise MaxLevelSeen.
								if (Text[m].Level != level)
								{
									if (m == start)
									{
										current.Level = level;
										System.Collections.ArrayList runs = LevelRuns[level] as System.Collections.ArrayList;
										runs.Remove(current);
										if (runs.Count == 0)
											LevelRuns.Remove(level);
										level = Text[m].Level;
									}
									else
									{
										level = Text[m].Level;
										current.End = m - 1;
										RunSpan newSpan = new RunSpan(m, level);
										newSpan.Next = current.Next;
										if (current.Next != null)
										{
											current.Next.Previous = newSpan;
											current.Next = newSpan;
										}
										newSpan.Previous = current;
										current = newSpan;
									}
								
									if (LevelRuns.ContainsKey(level))
										(LevelRuns[level] as System.Collections.ArrayList).Add(current);
									else
									{
										list = new System.Collections.ArrayList();
										list.Add(current);
										LevelRuns.Add(level, list);

										if (level > MaxLevelSeen)
											MaxLevelSeen = level;

										if (level % 2 == 1 && level < RightLevel)
											RightLevel = level;
									}
								}
							}

							// Resumes after the neutral sequence.
							j = next - 1;

							break;
						}
						default:
							break;
					}

					bool cond = type == ScriptCode.Braille || type == ScriptCode.Han || type == ScriptCode.Hangul || type == ScriptCode.Hiragana;

					// Runs outside the neutral handling get the same mirroring and span split when
					// their level differs from the span's level.
					if (!cond && Text[j].Level != level)
					{
						if (Text[j].Level % 2 == 1)
						{
							for (int g = Text[j].StartIndex; g >= 0 && g <= Text[j].EndIndex; g++)
							{
								if (glyphs[g].Category.MirrorOffset != 0)
								{
									if (glyphs[g].Category.MirrorOffset != 32767)
									{
										TextShaper.Glyph glyph = glyphs[g];
										glyph.CodePoint += glyph.Category.MirrorOffset;

										if (glyph.Font.HasGlyph(glyph.CodePoint, true))
											glyph.GlyphIndex = (int)glyph.Font.Glyphs[glyph.CodePoint];
										else
										{
											bool alternate = false;
											glyph.Font = fontProvider.FindFont(glyph.Container.FontFamily, glyph.CodePoint, glyph.Font.Style, ref alternate);
											object index = glyph.Font.Glyphs[glyph.CodePoint];

											if (index != null)
												glyph.GlyphIndex = (int)index;
											else
												glyph.GlyphIndex = 0;
										}
									}
									else
									{
										glyphs[g].BidiLevel |= 4;
									}
								}
							}
						}

						if (j == start)
						{
							System.Collections.ArrayList runs = LevelRuns[level] as System.Collections.ArrayList;
							runs.Remove(current);
							if (runs.Count == 0)
								LevelRuns.Remove(level);
							current.Level = level;
							level = Text[j].Level;
						}
						else
						{
							level = Text[j].Level;
							current.End = j - 1;
							RunSpan newSpan = new RunSpan(j, level);
							newSpan.Next = current.Next;
							if (current.Next != null)
							{
								current.Next.Previous = newSpan;
								current.Next = newSpan;
							}
							newSpan.Previous = current;
							current = newSpan;
						}
								
						if (LevelRuns.ContainsKey(level))
							(LevelRuns[level] as System.Collections.ArrayList).Add(current);
						else
						{
							list = new System.Collections.ArrayList();
							list.Add(current);
							LevelRuns.Add(level, list);

							if (level > MaxLevelSeen)
								MaxLevelSeen = level;

							if (level % 2 == 1 && level < RightLevel)
								RightLevel = level;
						}
					}
				}

				// The last span produced from this span keeps the span's original end.
				current.End = end;

				start = end + 2;

				current = current.Next;
			}

			current = first;

			// Lowest odd run level, or MaxLevel if there is none: levels 0, 2, 3, 5 give 3.
			MinOddLevel = MaxLevel;

			for (int i = 0; i < Text.Count; i++)
			{
				if (Text[i].Level % 2 == 1)
				{
					//lowest odd level
					MinOddLevel = System.Math.Min(MinOddLevel, Text[i].Level);
				}
			}
		}

		/// <summary>
		/// 3.4 section - reset
		/// </summary>
		protected void MergeAdjacentRuns()
		{
			// Neighbouring runs with equal level and the same source unit collapse into the first
			// of them, whose EndIndex is stretched to the last one's. Example: (0–2, level 1),
			// (3–4, level 1) and (5–6, level 2) from one unit become (0–4) and (5–6).
			RunList merged = new RunList();

			int index = 0;

			// Number of runs already joined onto the pending first run, which sits at index -
			// count.
			int count = 0;

			for (; index + 1 < Text.Count; index++)
			{
				if (Text[index].Level == Text[index + 1].Level &&
					Text[index].Source == Text[index + 1].Source)
					count++;
				else
				{
					if (count > 0)
					{
						Text[index -count].EndIndex = Text[index].EndIndex;
						merged.Add(Text[index -count]);
					}
					else
						merged.Add(Text[index]);

					count = 0;
				}
			}

			// The last pending group is flushed after the loop, with index on the last run;
			// Resolve calls this only when at least one run remains.
			if (count > 0)
			{
				Text[index -count].EndIndex = Text[index].EndIndex;
				merged.Add(Text[index -count]);
			}
			else
				merged.Add(Text[index]);

			// merged holds the same TextRun objects, so clearing the old list loses no run.
			Text.Clear();
			Text = merged;
		}

		/// <summary>
		/// step L2
		/// </summary>
		protected void BuildLevelSpans()
		{
			int startLevel = 0;

			// With base level 1 and no run at level 1, the highest even level below MinOddLevel
			// that has spans becomes both the starting level and ReversalStart. Otherwise spans
			// are rebuilt from MinOddLevel up.
			if (LevelBase == 1 && MinOddLevel > 1)
			{
				for (int level = 0; level <= MaxLevelSeen && level < MinOddLevel; level += 2)
				{
					System.Collections.ArrayList runs = LevelRuns[level] as System.Collections.ArrayList;

					if (runs != null && runs.Count > 0)
						startLevel = level;
				}

				ReversalStart = startLevel;
			}
			else
			{
				startLevel = MinOddLevel;
			}

			// For each level, the stored list is emptied and refilled with maximal stretches of
			// runs at that level or above that contain at least one run exactly at it, in glyph
			// indexes. Example: run levels 0, 1, 2, 1, 0 give a level-1 span over runs 1–3 and a
			// level-2 span over run 2.
			for (int currentLevel = startLevel; currentLevel <= MaxLevelSeen; currentLevel++)
			{
				System.Collections.ArrayList spans = (System.Collections.ArrayList)(LevelRuns[currentLevel]) as System.Collections.ArrayList;

				if (spans == null)
					spans = new System.Collections.ArrayList();

				spans.Clear();

				for (int pos = 0; pos < Text.Count; )
				{
					while (pos < Text.Count && Text[pos].Level < currentLevel)
					{
						pos++;
					}

					if (pos >= Text.Count)
						break;

					int start = pos;
					bool hasLevel = Text[pos].Level == currentLevel;

					while (pos + 1 < Text.Count && Text[pos + 1].Level >= currentLevel)
					{
						pos++;

						if (!hasLevel)
							hasLevel = Text[pos].Level == currentLevel;
					}

					if (hasLevel && pos < Text.Count)
						spans.Add(new RunSpan(Text[start].StartIndex, Text[pos].EndIndex, currentLevel));
					pos++;
				}
			}
		}

		/// <summary>
		/// this method is used recursively for stripping bounds of characters with the same level
		/// </summary>
		protected void Resolve(ITextUnit unit, FlowNodeList result, RunFactory factory, int maxLevel)
		{
			bool hasAdded = false;
			
			int countBefore = result.Count;

			// Walks the levels from maxLevel down and stops at the first span that contains or
			// cuts the unit, so higher-level spans take precedence.
			for (int level = maxLevel; level >= MinOddLevel && !hasAdded; level--)
			{
				System.Collections.ArrayList spans = LevelRuns[level] as System.Collections.ArrayList;
				if (spans != null)
				{
					foreach (RunSpan span in spans)
					{
						if (hasAdded)
							break;

						// A contained unit is kept as it is when its direction matches the span.
						// Otherwise the factory rebuilds it with the span's direction and its own
						// children.
						if (span.Start <= unit.StartIndex && unit.EndIndex <= span.End)
						{
							hasAdded = true;
							if (unit.Direction != span.TextDirection)
								result.Add(factory(unit, span.TextDirection, GetChildren(unit)));
							else
								result.Add(unit);
						}
						else if (span.Overlaps(unit))
						{
							// A text unit crossing a span edge is cut into up to three pieces:
							// before the span with the unit's direction, the overlap with the
							// span's direction, and after the span. Each piece is resolved again
							// at the same level. Example: unit 0–9 against span 3–6 gives 0–2, 3–6
							// and 7–9.
							if (unit.Type == UnitKind.Text)
							{
								hasAdded = true;

								if (span.Start > unit.StartIndex)
								{
									ITextUnit part = factory(unit, unit.Direction, null);
								
									part.EndIndex = span.Start - 1;
								
									ResolveInto(part, result, factory, level);
								}
							
								ITextUnit middle = factory(unit, span.TextDirection, null);
							
								middle.StartIndex = System.Math.Max(span.Start, unit.StartIndex);
								middle.EndIndex = System.Math.Min(span.End, unit.EndIndex);

								ResolveInto(middle, result, factory, level);
							
								if (span.End < unit.EndIndex)
								{
									ITextUnit part = factory(unit, unit.Direction, null);
								
									part.StartIndex = span.End + 1;

									unit = part;
									countBefore = result.Count;
									ResolveInto(part, result, factory, level);
								}
							}
							else if (unit.Type == UnitKind.LineBreak && unit.Contents != null)
							{
								// A line break with contents resolves each child and wraps each
								// result in its own factory unit with that result's indexes and
								// direction. The wrappers are then merged from this level down.
								hasAdded = true;

								FlowNodeList children = new FlowNodeList();

								foreach (ITextUnit child in unit.Contents)
									Resolve(child, children, factory, level);

								FlowNodeList wrapped = new FlowNodeList();

								foreach (ITextUnit resolvedChild in children)
								{
									FlowNodeList single = new FlowNodeList();
									single.Add(resolvedChild);
									ITextUnit wrapper = factory(unit, resolvedChild.Direction, single);
									wrapper.StartIndex = resolvedChild.StartIndex;
									wrapper.EndIndex = resolvedChild.EndIndex;
									wrapped.Add(wrapper);
								}

								MergeRuns(level, wrapped, factory);

								foreach (ITextUnit item in wrapped)
									result.Add(item);
							}
						}
					}
				}
			}

			// A unit that no span contains or cuts is added unchanged.
			if (result.Count == countBefore)
				result.Add(unit);
		}

		/// <summary>
		/// Image units hand their Children to a rebuilt unit; every other kind hands over its
		/// Contents.
		/// </summary>
		protected System.Collections.ICollection GetChildren(ITextUnit unit)
		{
			//hold return for image contents
			if (unit.Type == UnitKind.Image)
				return unit.Children;

			return unit.Contents;
		}

		protected void ResolveInto(ITextUnit unit, FlowNodeList result, RunFactory factory, int maxLevel)
		{
			// Resolves into a fresh list, then appends those items to result in order.
			FlowNodeList children = new FlowNodeList();

			Resolve(unit, children, factory, maxLevel);

			foreach (ITextUnit item in children)
				result.Add(item);
		}

		protected void MergeRuns(int fromLevel, FlowNodeList units, RunFactory factory)
		{
			MergeRuns(fromLevel, MinOddLevel, units, factory);
		}

		protected void MergeRuns(int fromLevel, int toLevel, FlowNodeList units, RunFactory factory)
		{
			// For each level from fromLevel down to toLevel and each span there, the first unit
			// starting at the span's start and a later unit ending at the span's end bound a
			// group. The group is replaced by one factory unit with the span's direction and the
			// group's outer indexes. Example: units 0–2, 3–4 and 5–9 with a level-1 span 0–4
			// become a right-to-left unit 0–4 followed by 5–9.
			for (int level = fromLevel; level >= toLevel; level--)
			{
				System.Collections.ArrayList spans = LevelRuns[level] as System.Collections.ArrayList;
				if (spans != null)
				{
					foreach (RunSpan span in spans)
					{
						int first = -1, last = -1;

						for (int pos = 0; pos < units.Count && last == -1; pos++)
						{
							ITextUnit unit = units[pos];

							if (unit.StartIndex == span.Start)
								first = pos;

							// pos != first means a group needs at least two units, so a span that
							// matches a single unit leaves it in place.
							if (first != -1 && pos != first && unit.EndIndex == span.End)
								last = pos;
						}

						// When no group is found and only one unit remains, that unit just takes
						// the span's direction.
						if (last != -1)
						{
							FlowNodeList group = new FlowNodeList();

							for (int pos = first; pos <= last; pos++)
								group.Add(units[pos]);

							// Removing at first repeatedly deletes the whole group, because the
							// later units shift down each time.
							for (int pos = first; pos <= last; pos++)
								units.RemoveAt(first);

							ITextUnit parent = null;

							if (group.Count > 0)
								parent = group[0].Parent;

							ITextUnit merged = factory(parent, span.TextDirection, group);

							merged.StartIndex = group[0].StartIndex;
							merged.EndIndex = group[group.Count - 1].EndIndex;

							units.Insert(first, merged);
						}
						else if (units.Count == 1)
							units[0].Direction = span.TextDirection;
					}
				}
			}
		}

		protected void MergeRunsAtReversal(FlowNodeList units, RunFactory factory)
		{
			// Runs only under the same condition in which BuildLevelSpans sets ReversalStart.
			if (LevelBase == 1 && MinOddLevel > 1)
			{
				MergeRuns(ReversalStart, ReversalStart, units, factory);
			}
		}

		/// <summary>
		/// free memory
		/// </summary>
		protected void Clear()
		{
			Text.Clear();
			LevelRuns.Clear();
		}

		/// <summary>
		/// base embedding level
		/// </summary>
		public int BaseLevel
		{
			// Set this before calling Add, which reads the base parity for its fallback type.
			set { LevelBase = value; }
			get { return LevelBase; }
		}
	}
}
