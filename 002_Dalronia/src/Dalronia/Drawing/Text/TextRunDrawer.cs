/*
 * Splits a text drawing into runs of consecutive glyphs that share one font and the properties
 * held constant per run. Each finished run is handed, with the current transform, to RunFlushed
 * subscribers. DrawText walks the characters and flushes when the font changes or when a property
 * marked in renderingFeatures changes; other properties are recorded per character in RunState
 * lists. Flush moves the shared transform by the run's width, so the transform carries from one
 * run to the next. InitializeRun must run before the loop, because the width math reads the last
 * font size entry.
 */
using Dalronia.Fonts;
using Dalronia.Publisher.Documents.Graphics;
using Dalronia.Text;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using AffineTransform = Dalronia.Drawing.Matrix2;

namespace Dalronia.Drawing.Text
{
	internal class TextRunDrawer
	{
		/// <summary>
		/// Mutable state of the run being built. Handlers receive this same instance, which is
		/// reset and reused after every flush.
		/// </summary>
		public class RunState
		{
			public double RunWidth;

			public Font RunFont;

			public List<double> FontSizes = new List<double>();

			public List<double> Spacings = new List<double>();

			public List<double> OffsetYs = new List<double>();

			public List<double> OffsetXs = new List<double>();

			public List<double> Advances = new List<double>();

			public List<double> Trackings = new List<double>();

			public List<FontGlyphRun> Glyphs = new List<FontGlyphRun>();

			public List<LayoutFrame> Tags = new List<LayoutFrame>();

			public readonly TextBuilder Text = new TextBuilder();
		}

		public delegate bool FontPredicate(Font font);

		public delegate void RunFlushHandler(AffineTransform transform, RunState run);

		private readonly bool assignSubsetIndices;

		private AffineTransform transform;

		private Edge edge;

		/// <summary>
		/// Set just before a flush caused by a property change and cleared after the next
		/// character's updates, so the per-character lists start over instead of keeping values
		/// from the previous run.
		/// </summary>
		private bool runRestarted;

		/// <summary>
		/// Each single flag means the matching list holds one value that is overwritten in place
		/// for the whole run; otherwise the list gains a value per change.
		/// </summary>
		private bool singleFontSize = true;

		private bool singleSpacing;

		private bool singleOffsetY;

		private bool singleOffsetX;

		private bool singleAdvance;

		private bool singleTracking;

		private bool singleTag;

		private FontPredicate fontFilter;

		private RunFlushHandler runFlushed;

		private readonly RunState currentRun = new RunState();

		public event FontPredicate FontFilter
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				fontFilter += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				fontFilter -= value;
			}
		}

		public event RunFlushHandler RunFlushed
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				runFlushed += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				runFlushed -= value;
			}
		}

		public TextRunDrawer(bool assignSubsetIndices)
		{
			this.assignSubsetIndices = assignSubsetIndices;
		}

		public void DrawText(TextDrawing context, int renderingFeatures)
		{
			// The edge is set before the empty check, so empty text still updates it but flushes
			// nothing.
			edge = LayoutFrame.Create(0, context.n1F28).End;
			if (context.Text.IsEmpty)
			{
				return;
			}
			n2406 properties = new n2406(context.Text.n2CEE);
			InitializeRun(renderingFeatures, properties);
			// When the mode differs from n1F28.n2344, a flush is requested before every character,
			// so each character becomes its own run.
			bool flag = context.n1F28 != n1F28.n2344;
			// Clears bit 4 so that an advance change alone never forces a flush through this mask;
			// flag3 covers that case when advances are single.
			renderingFeatures &= -5;
			bool flag2 = false;
			transform = context.Transform;
			bool flag3 = false;
			while (properties.MoveNext(context.Text.n2412, 65535))
			{
				n2372.n2373 character = properties.n2373;
				if (!(character.n140D == null) && (character.n0ACD & n2377.n2CF4) == 0)
				{
					int num = character.n2414;
					// flag2 was set by the previous character, a space in a font accepted by the
					// filter with nonzero n22B5, so the run ends after that space.
					if (flag2)
					{
						runRestarted = true;
						Flush();
					}
					flag2 = false;
					// A changed per-run property cannot fit in a single-value list, so the run
					// ends first; a nonzero single advance, recorded in flag3, forces the same.
					if ((num & renderingFeatures) != 0 || flag3 || flag)
					{
						runRestarted = true;
						Flush();
					}
					if (singleAdvance && (num & 4) != 0)
					{
						flag3 = (properties.n215E != 0.0);
					}
					if (fontFilter != null && properties.n22B5 != 0.0 && character.n20BE == 32 && fontFilter(character.n140D.n04DB))
					{
						flag2 = true;
					}
					// A font change flushes without setting runRestarted, so non-single lists keep
					// their earlier entries.
					if (!character.n140D.n04DB.Equals(currentRun.RunFont))
					{
						Flush();
						currentRun.RunFont = character.n140D.n04DB;
					}
					if (num != 0)
					{
						if ((num & 4) != 0)
						{
							UpdateAdvance(properties);
							num ^= 4;
						}
						if (num != 0)
						{
							if ((num & 2) != 0)
							{
								UpdateFontSize(properties);
								num ^= 2;
							}
							if ((num & 0x10) != 0)
							{
								UpdateOffsetY(properties);
								num ^= 16;
							}
							if ((num & 0x20) != 0)
							{
								UpdateOffsetX(properties);
								num ^= 32;
							}
							if (num != 0)
							{
								if ((num & 8) != 0)
								{
									UpdateSpacing(properties);
								}
								if ((num & 0x40) != 0)
								{
									UpdateTag(properties);
								}
								if ((num & 0x80) != 0)
								{
									UpdateTracking(properties);
								}
							}
						}
					}
					runRestarted = false;
					currentRun.Text.Append((char)character.n20BE);
					// The subset index is looked up once per glyph, only for embedded fonts and
					// only while it is still -1.
					if (assignSubsetIndices && character.n140D.n2416 == -1 && character.n140D.Font.IsEmbedded)
					{
						character.n140D.n2416 = character.n140D.n04DB.GetSubsetIndex(character.n140D.n2CFC);
					}
					currentRun.Glyphs.Add(character.n140D);
					// The width adds font size times (glyph width plus last advance), then n22B8,
					// all scaled by n22BE. For example, size 10, width 0.5, advance 0.1, n22B8 2
					// and n22BE 1 give (10 × 0.6 + 2) × 1 = 8.
					currentRun.RunWidth += (currentRun.FontSizes[currentRun.FontSizes.Count - 1] * (character.n140D.Width(LayoutFrame.Default) + ((currentRun.Advances.Count > 0) ? currentRun.Advances[currentRun.Advances.Count - 1] : 0.0)) + properties.n22B8) * properties.n22BE;
					if (character.n20BE == 32)
					{
						currentRun.RunWidth += properties.n22B5 * properties.n22BE;
					}
					// A flagged character gets a '-' appended after it. Its glyph is found through
					// the font encoding for code 45, and its width is added without any advance.
					if ((character.n0ACD & n2377.n2CFD) != 0)
					{
						currentRun.Text.Append('-');
						int hyphenCode = character.n140D.n04DB.Encoding.n20AB(45);
						FontGlyphRun hyphenGlyph = character.n140D.n04DB.GetCachedGlyph(hyphenCode);
						if (assignSubsetIndices && hyphenGlyph.n2416 == -1 && hyphenGlyph.Font.IsEmbedded)
						{
							hyphenGlyph.n2416 = character.n140D.n04DB.GetSubsetIndex(hyphenCode);
						}
						currentRun.Glyphs.Add(hyphenGlyph);
						currentRun.RunWidth += (currentRun.FontSizes[currentRun.FontSizes.Count - 1] * hyphenGlyph.Width(LayoutFrame.Default) + properties.n22B8) * properties.n22BE;
					}
				}
			}
			Flush();
		}

		private void InitializeRun(int renderingFeatures, n1F21 properties)
		{
			// When n2D01 is -2, the lists are seeded with neutral values: 0.0, 1.0 for tracking
			// and null for tags.
			bool flag = properties.n2D01 == -2;
			singleFontSize = ((renderingFeatures & 2) != 0);
			if (singleFontSize)
			{
				currentRun.FontSizes.Clear();
				currentRun.FontSizes.Add(flag ? 0.0 : properties.n1F27);
			}
			if ((singleSpacing = ((renderingFeatures & 8) != 0)) && currentRun.Spacings.Count != 1)
			{
				currentRun.Spacings.Add(flag ? 0.0 : properties.n241F);
			}
			// Y offsets also stay single while a font filter is attached, which matches
			// UpdateOffsetY.
			if ((singleOffsetY = ((renderingFeatures & 0x10) != 0)) || fontFilter != null)
			{
				if (currentRun.OffsetYs.Count != 1)
				{
					currentRun.OffsetYs.Add(flag ? 0.0 : properties.n22B5);
				}
			}
			if (singleOffsetX = ((renderingFeatures & 0x20) != 0))
			{
				if (currentRun.OffsetXs.Count != 1)
				{
					currentRun.OffsetXs.Add(flag ? 0.0 : properties.n22B8);
				}
				else
				{
					currentRun.OffsetXs[0] = (flag ? 0.0 : properties.n22B8);
				}
			}
			if (singleAdvance = ((renderingFeatures & 4) != 0))
			{
				if (currentRun.Advances.Count != 1)
				{
					currentRun.Advances.Add(flag ? 0.0 : properties.n215E);
				}
			}
			else
			{
				// Without single advances the list restarts with one seed value, the entry for the
				// first character.
				currentRun.Advances.Clear();
				currentRun.Advances.Add((!flag) ? properties.n215E : 0.0);
			}
			if ((singleTracking = ((renderingFeatures & 128) != 0)) && currentRun.Trackings.Count != 1)
			{
				currentRun.Trackings.Add(flag ? 1.0 : properties.n22BE);
			}
			if ((singleTag = ((renderingFeatures & 0x40) != 0)) && currentRun.Tags.Count != 1)
			{
				currentRun.Tags.Add(flag ? null : properties.n22C1);
			}
		}

		private void Flush()
		{
			if (currentRun.Text.Length == 0)
			{
				return;
			}
			// For Edge.Left the transform is shifted by the run width before the handler sees it.
			// For Edge.Right it is shifted afterwards, so the next run starts past this one.
			if (edge == Edge.Left)
			{
				Location offset = EdgeHelper.ToPoint(edge, currentRun.RunWidth);
				transform = transform.Multiply(1.0, 0.0, 0.0, 1.0, offset.X, offset.Y);
			}
			if (runFlushed != null)
			{
				runFlushed(transform, currentRun);
			}
			if (edge == Edge.Right)
			{
				Location offset2 = EdgeHelper.ToPoint(edge, currentRun.RunWidth);
				transform = transform.Multiply(1.0, 0.0, 0.0, 1.0, offset2.X, offset2.Y);
			}
			// Only the text, glyphs, width and non-single advances are reset here; the other lists
			// carry over until runRestarted clears them.
			currentRun.Text.Length = 0;
			currentRun.Glyphs.Clear();
			currentRun.RunWidth = 0.0;
			if (!singleAdvance)
			{
				currentRun.Advances.Clear();
			}
		}

		private void UpdateTag(n2406 properties)
		{
			if (singleTag)
			{
				currentRun.Tags[0] = properties.n22C1;
				return;
			}
			if (runRestarted)
			{
				currentRun.Tags.Clear();
			}
			currentRun.Tags.Add(properties.n22C1);
		}

		private void UpdateTracking(n2406 properties)
		{
			if (singleTracking)
			{
				currentRun.Trackings[0] = properties.n22BE;
				return;
			}
			if (runRestarted)
			{
				currentRun.Trackings.Clear();
			}
			currentRun.Trackings.Add(properties.n22BE);
		}

		private void UpdateOffsetX(n2406 properties)
		{
			if (singleOffsetX)
			{
				currentRun.OffsetXs[0] = properties.n22B8;
				return;
			}
			if (runRestarted)
			{
				currentRun.OffsetXs.Clear();
			}
			currentRun.OffsetXs.Add(properties.n22B8);
		}

		private void UpdateOffsetY(n2406 properties)
		{
			if (singleOffsetY || fontFilter != null)
			{
				currentRun.OffsetYs[0] = properties.n22B5;
				return;
			}
			if (runRestarted)
			{
				currentRun.OffsetYs.Clear();
			}
			currentRun.OffsetYs.Add(properties.n22B5);
		}

		private void UpdateAdvance(n2406 properties)
		{
			if (singleAdvance)
			{
				currentRun.Advances[0] = properties.n215E;
				return;
			}
			// Pads the list so that each character already in the run has an advance. Padding
			// repeats the last value, or for an empty list uses a value looked up in n2426.n2D03.
			if (currentRun.Advances.Count < currentRun.Text.Length)
			{
				double num = (currentRun.Advances.Count == 0) ? properties.n2426.n2D03[properties.n2426.n2D03.n2482(properties.n2D04)] : currentRun.Advances[currentRun.Advances.Count - 1];
				for (int i = currentRun.Advances.Count; i < currentRun.Text.Length; i++)
				{
					currentRun.Advances.Add(num);
				}
			}
			// A count of Length + 1 means the entry for the coming character already exists, so it
			// is replaced. For example, text length 3 with [a] pads to [a, a, a], and the new
			// value is then appended as the fourth entry.
			if (currentRun.Advances.Count == currentRun.Text.Length + 1)
			{
				currentRun.Advances[currentRun.Advances.Count - 1] = properties.n215E;
				return;
			}
			currentRun.Advances.Add(properties.n215E);
		}

		private void UpdateFontSize(n2406 properties)
		{
			if (singleFontSize)
			{
				currentRun.FontSizes[0] = properties.n1F27;
				return;
			}
			if (runRestarted)
			{
				currentRun.FontSizes.Clear();
			}
			currentRun.FontSizes.Add(properties.n1F27);
		}

		private void UpdateSpacing(n2406 properties)
		{
			if (singleSpacing)
			{
				currentRun.Spacings[0] = properties.n241F;
				return;
			}
			if (runRestarted)
			{
				currentRun.Spacings.Clear();
			}
			currentRun.Spacings.Add(properties.n241F);
		}
	}
}
