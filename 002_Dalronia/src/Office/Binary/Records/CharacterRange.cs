/*
 * Holds a start and end integer pair as given; nothing checks that Start does not exceed End.
 */
namespace Office.Binary.Records
{
    internal class CharacterRange
    {
        /// <summary>
        /// Starting value of the range
        /// </summary>
        public int Start;

        /// <summary>
        /// Ending value of the range.
        /// </summary>
        public int End;

        public CharacterRange(int start, int end)
        {
            Start = start;
            End = end;
        }
    }
}
