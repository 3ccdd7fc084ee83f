/*
 * Holds one tab stop: its leader, alignment, a default flag, and a position that is stored raw and
 * read back divided by 20.
 */
using Dalronia.Formatting.Layout;

namespace Dalronia.Numbering
{
    partial class Tab
    {
        public bool IsDefault { get; set; }
        LeaderKind leader = LeaderKind.None;
        public LeaderKind Leader { get { return leader; } set { leader = value; } } //тип заполнителя
        double position = 0;
        /// <summary>
        /// Example: setting 1440 stores 1440 and reads back as 72.
        /// </summary>
        public double Position { get { return position / 20; } set { position = value; } } //позиция в twips
        TabStopKind alignment = TabStopKind.Left;
        public TabStopKind Alignment { get { return alignment; } set { alignment = value; } } //выравнивание    

    }
}
