/*
 * Pairs a start and end index with the CharacterGroup they came from. Source, Start and End only
 * return the public fields, which callers can also change directly.
 */
using System;
using System.Drawing.Printing;

namespace Dalronia.Text
{
	/// <summary>
	/// Summary description for TextSpan.
	/// </summary>
	public class TextSpan
	{
		public CharacterGroup SourceNode;
		public char Filler = '-';
		public Int32 StartIndex;
		public Int32 EndIndex;

		/// <summary>
		/// Both bounds are stored as given, with no check that startIndex is at most endIndex.
		/// </summary>
		public TextSpan(Int32 startIndex, Int32 endIndex, CharacterGroup sourceNode)
		{
			this.SourceNode = sourceNode;
			this.StartIndex = startIndex;
			this.EndIndex = endIndex;
		}

		public CharacterGroup Source
		{
			get
			{
				return SourceNode;
			}
		}

		public Int32 Start
		{
			get
			{
				return StartIndex;
			}
		}

		public Int32 End
		{
			get
			{
				return EndIndex;
			}
		}
	}
}
